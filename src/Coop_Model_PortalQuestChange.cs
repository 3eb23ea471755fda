/// <summary>
/// ポータルの部屋でのクエスト変更の要求と応答
/// </summary>
public class Coop_Model_PortalQuestChange : Coop_Model_Base
{
	/// <summary>
	/// Request-and-acknowledge packet for changing the quest in the portal room. The Type value
	/// travels as the int st (Request 0, Ack 1), next to the location id, difficulty and quest id.
	/// Each field has a plain property, and the four-argument constructor chains to the default
	/// one.
	/// </summary>
	public enum Type
	{
		Request,
		Ack,
	}

	public int st;
	public int lid;
	public int dif;
	public int qid;

	public Coop_Model_PortalQuestChange()
	{
		packet_type = PACKET_TYPE.PORTAL_QUEST_CHANGE;
	}

	public Coop_Model_PortalQuestChange(Type syncType, int locationId, int difficulty, int questId) : this()
	{
		st = (int)syncType;
		lid = locationId;
		dif = difficulty;
		qid = questId;
	}

	public Type SyncType
	{
		set { st = (int)value; }
		get { return (Type)st; }
	}

	public int LocationId
	{
		set { lid = value; }
		get { return lid; }
	}

	public int Difficulty
	{
		set { dif = value; }
		get { return dif; }
	}

	public int QuestId
	{
		set { qid = value; }
		get { return qid; }
	}
}
