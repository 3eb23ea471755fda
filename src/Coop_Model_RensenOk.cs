/// <summary>
/// Carries no fields. The RENSEN_OK packet type alone is the message.
/// </summary>
public class Coop_Model_RensenOk : Coop_Model_Base
{
	public Coop_Model_RensenOk()
	{
		this.packet_type = PACKET_TYPE.RENSEN_OK;
	}


}
