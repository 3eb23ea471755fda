/// <summary>
/// Packet holding one SP value. The int constructor sets the packet type itself, then stores the
/// value through SP.
/// </summary>
public class Coop_Model_Sp : Coop_Model_Base
{
	public int sp;

	public
	Coop_Model_Sp()
	{
		packet_type = PACKET_TYPE.SP;
	}

	public
	Coop_Model_Sp( int value )
	{
		packet_type = PACKET_TYPE.SP;
		SP = value;
	}

	public
	int SP
	{
		set { sp = value; }
		get { return sp; }
	}
}
