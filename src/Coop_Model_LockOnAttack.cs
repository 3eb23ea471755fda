/// <summary>
/// Packet naming a lock-on target by object id, with an effect id and the effect's lifetime.
/// </summary>
public class Coop_Model_LockOnAttack : Coop_Model_Base
{
	public int		targetObjectId;
	public int 		effectId;
	public float 	effectLifeTime;

	public Coop_Model_LockOnAttack()
	{
		packet_type = PACKET_TYPE.DRAG_LOCK_ON_ATTACK;
	}
}
