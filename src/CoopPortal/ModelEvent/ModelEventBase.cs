namespace CoopPortal
{
	// <summary>
	// モデルで起きたことを通知するイベントのベースクラス
	// </summary>
	public abstract class ModelEventBase
	{
		// <summary>
		// ModelEventIdを返す
		// </summary>
		public abstract ModelEventId GetEventId();
	}
}
