/// <summary>
/// In-game stamp packet carrying a stamp id and a player id.
/// </summary>
public class Coop_Model_StampInGame : Coop_Model_Base {
	public Coop_Model_StampInGame()
	{
		packet_type = PACKET_TYPE.STAMP_INGAME;
	}

	public int stampId;
	public int playerId;
}
