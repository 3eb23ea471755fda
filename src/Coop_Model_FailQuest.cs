/// <summary>
/// Carries no data. The QUEST_FAIL packet type alone is the message.
/// </summary>
public class Coop_Model_FailQuest : Coop_Model_Base
{
	public Coop_Model_FailQuest()
	{
		this.packet_type = PACKET_TYPE.QUEST_FAIL;
	}
}
