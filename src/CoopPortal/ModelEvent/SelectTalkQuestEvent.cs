using UnityEngine;

namespace CoopPortal
{
	// <summary>
	// トーククエスト選択
	// </summary>
	public class SelectTalkQuestEvent : ModelEventBase
	{
		/// <summary>
		/// ModelManager passes quest.IsNew() as isNeedNotifyServer, so only quests still marked new
		/// ask for a server notification.
		/// </summary>
		public SelectTalkQuestEvent( int questId, string talkName, bool isNeedNotifyServer )
		{
			this.QuestId = questId;
			this.TalkName = talkName;
			this.IsNeedNotifyServer = isNeedNotifyServer;
		}

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.SelectTalkQuest;
		}
		
		/// <summary>
		/// クエストID
		/// </summary>
		public int QuestId{ get; private set; }
		
		/// <summary>
		/// トークイベント名
		/// </summary>
		public string TalkName{ get; private set; }
		
		/// <summary>
		/// サーバーへの通知が必要か
		/// </summary>
		public bool IsNeedNotifyServer{ get; private set; }
	}
}
