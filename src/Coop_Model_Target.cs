using Message;

/// <summary>
/// Packet naming a target by its stage object id.
/// </summary>
public class Coop_Model_Target : Coop_Model_Base {
	public Coop_Model_Target()
	{
		packet_type = PACKET_TYPE.TARGET;
	}

	public int ti;
	public int TargetObjectId { get {return ti;} set{ti = value;} }
}
