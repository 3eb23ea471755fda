/// <summary>
/// Packet carrying per-player damage totals as longs, tagged with a Playing or Clear sync state.
/// </summary>
public class Coop_Model_TotalDamage : Coop_Model_Base {
	public Coop_Model_TotalDamage ()
	{
		packet_type = PACKET_TYPE.TOTAL_DAMAGE;
	}

	public enum State
	{
		Playing,
		Clear
	}

    public State syncState;
    public long[] totalDamageByPlayer;
}
