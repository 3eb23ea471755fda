/// <summary>
/// Packet naming old and new player ids plus a dead flag, tagged CHARACTER_CHANGE.
/// </summary>
public class Coop_Model_CharacterChange : Coop_Model_Base 
{
	public int  oldPlayerId;
	public int  newPlayerId;
	public bool isDead;

	public Coop_Model_CharacterChange()
	{
		this.packet_type = PACKET_TYPE.CHARACTER_CHANGE;
	}
}
