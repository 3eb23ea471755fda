/// <summary>
/// Request URL and post fields for deciding the dungeon event deck.
/// </summary>
public class DungeonDeckDecideModel : BaseModel
{
	public class PostParameter
	{
		public int qid;

		public int hard;
	}

	public static readonly string URL = "ajax/dungeon/decision-event-deck";
}
