namespace CoopPortal
{
	// <summary>
	// キャラクター生成
	// </summary>
	public class CreateCharacterModelEvent : ModelEventBase
	{
		/// <summary>
		/// Carries no data; receivers act on the event id alone.
		/// </summary>
		public CreateCharacterModelEvent()
		{
		}

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.CreateCharacterModel;
		}
	}
}
