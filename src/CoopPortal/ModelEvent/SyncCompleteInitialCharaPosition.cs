using UnityEngine;

namespace CoopPortal
{
	// <summary>
	// 同期成功
	// </summary>
	public class SyncCompleteInitialCharaPosition : ModelEventBase
	{
		/// <summary>
		/// Position and direction are stored even when isSuccess is false, so receivers check
		/// IsSuccess first. Note that isSuccess comes first here but is assigned last.
		/// </summary>
		public SyncCompleteInitialCharaPosition( bool isSuccess, RoomSlotModel slot, UnityEngine.Vector3 position, UnityEngine.Vector3 direction )
		{
			this.Slot		= slot;
			this.Position	= position;
			this.Direction	= direction;
			this.IsSuccess	= isSuccess;
		}

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.SyncCompleteInitialCharaPosition;
		}
		
		/// <summary>
		/// スロットモデル
		/// </summary>
		public RoomSlotModel Slot{ get; private set; }
		
		/// <summary>
		/// 位置
		/// </summary>
		public UnityEngine.Vector3 Position{ get; private set; }
		
		/// <summary>
		/// 方向
		/// </summary>
		public UnityEngine.Vector3 Direction{ get; private set; }
		
		/// <summary>
		/// 成功したかどうか
		/// </summary>
		public bool IsSuccess{ get; private set; }
	}
}
