/// <summary>
/// 接触通知.
/// </summary>
public class Coop_Model_Collide : Coop_Model_Base
{
	/// <summary>
	/// 接触対象ID.
	/// </summary>
	public int anotherObjectId;

	/// <summary>
	/// Stamps COLLIDE. The other party travels as an id in anotherObjectId, not as a reference.
	/// </summary>
	public Coop_Model_Collide()
	{
		packet_type = PACKET_TYPE.COLLIDE;
	}
}
