/*
 * Parameterless view event identified by CreateCharacterModel; it carries no data.
 */
namespace CoopPortal
{
	/// <summary>
	/// キャラがへ知るをどうする？
	/// とりあえず作るかと
	/// </summary>
	public class CreateCharacterModelViewEvent : ViewEventBase
	{
		public CreateCharacterModelViewEvent()
		{
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.CreateCharacterModel;
		}
	}

}
