public partial class Coop_Model_Integer : Coop_Model_Base
{
	public int		itv;

	public
	Coop_Model_Integer()
	{
		packet_type = PACKET_TYPE.INTEGER;
	}


	/// <summary>
	/// Reads and writes itv directly, with no conversion.
	/// </summary>
	public int IntegerValue
	{
		set { itv = value; }
		get { return itv; }
	}
}
