/// <summary>
/// Packet naming a sound effect by its string name, sent as PLAY_SE.
/// </summary>
public class Coop_Model_PlaySe : Coop_Model_Base
{
	public string seName;

	public
	Coop_Model_PlaySe()
	{
		this.packet_type = PACKET_TYPE.PLAY_SE;
	}
}
