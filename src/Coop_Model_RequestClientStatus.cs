/// <summary>
/// Carries no fields. The REQUEST_CLIENT_STATE packet type alone makes the request.
/// </summary>
public class Coop_Model_RequestClientStatus : Coop_Model_Base
{
	public Coop_Model_RequestClientStatus()
	{
		this.packet_type = PACKET_TYPE.REQUEST_CLIENT_STATE;
	}


}
