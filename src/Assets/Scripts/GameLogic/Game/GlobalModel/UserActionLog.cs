/*
 * Queues action-log entries, each a Status that holds a referer and location detail. SetReferer
 * adds a new Status at the tail. detail always works on the head, and creates an empty Status
 * first if the queue is empty. Details recorded after SetReferer therefore go to the oldest
 * pending entry. peek and dequeue both return null when the queue is empty.
 */
using System.Collections.Generic;

public class UserActionLog
{
	// ログ格納先
	public EventList eventList = new EventList();

	public class EventList
	{
		// レスポンス0の時に送る対象
		private Queue<Status> statusQueue = new Queue<Status>() ;

		public bool IsEventListEmpty { get { return statusQueue.Count <= 0 ; } }

		public Status dequeue
		{
			get { return statusQueue.Count > 0 ? statusQueue.Dequeue() : null ; }
		}

		public Status peek
		{
			get { return statusQueue.Count > 0 ? statusQueue.Peek() : null ; }
		}

		public bool IsSendEventList
		{
			// Reads the head's IsSendEventList, which is a separate flag from the SendEventList
			// that SetReferer sets.
			get { return peek != null && peek.IsSendEventList ; }
		}

		// リファラをセットする
		public Status SetReferer( EventListActionLogModel.eRefererType type, int referer = 0 )
		{
			Status _status = new Status() ;

			_status.SendEventList = true ;

			// リファラセット
			_status.referer.Set( type, referer ) ;

			statusQueue.Enqueue(_status) ;

			return _status;
		}

		public Status.ListDetail detail
		{
			get
			{
				if( statusQueue.Count <= 0 )
				{
					statusQueue.Enqueue(new Status()) ;
				}
				return statusQueue.Peek().detail ;
			}
		}

		// リファラ以外の情報を蓄積するクラス
		public class Status
		{
			public Referer referer = new Referer() ;

			public ListDetail detail = new ListDetail() ;

			/// <summary>
			/// eventList単体で送るかどうか。
			/// </summary>
			public bool SendEventList { set; get; }

			public bool IsSendEventList { set; get; }

			public class Referer
			{
				// リファラ主導権
				public EventListActionLogModel.eRefererType type ;

				// 画面によっては画面遷移時にrefererが必要
				public int referer ;

				public void Set( EventListActionLogModel.eRefererType type, int referer = 0 )
				{
					// Only a Set made while type is None takes effect; later calls keep the
					// earlier referer.
					if( this.type == EventListActionLogModel.eRefererType.None )
					{
						this.type = type ;
						this.referer = referer ;
					}
				}
			}

			public class ListDetail
			{
				// LocationIDログ
				public int areaId;
				public List<EventListActionLogModel.Request.LocationIdInfo> locationIdInfos = new List<EventListActionLogModel.Request.LocationIdInfo>() ;

				public void SetLocationId(int id)
				{
					EventListActionLogModel.Request.LocationIdInfo findInfo = locationIdInfos.Find(o => o.id == id) ;
					if(findInfo == null)
					{
						findInfo = new EventListActionLogModel.Request.LocationIdInfo() ;
						findInfo.id = id ;
						locationIdInfos.Add(findInfo) ;
					}
					// Calling this twice with id 5 leaves one entry for 5 whose count has grown by
					// two.
					findInfo.count++ ;
				}

				public bool CheckSend()
				{
					return 0 < locationIdInfos.Count || 0 != areaId ;
				}
			}
		}
	}
}
