/// <summary>
/// Carries no fields. The RESUME packet type alone is the message.
/// </summary>
public class Coop_Model_Resume : Coop_Model_Base
{
	public Coop_Model_Resume()
	{
		this.packet_type = PACKET_TYPE.RESUME;
	}


}
