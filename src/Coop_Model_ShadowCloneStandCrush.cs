/*
 * Packet for a shadow clone stand action. It carries the body id, a combo number, special attack
 * and guard motion ids, and which of the four Type cases applies.
 */
using System;

public class Coop_Model_ShadowCloneStandCrush : Coop_Model_Base
{
	public enum Type
	{
		Crush,	// とどめ（同期待ち・シャドウクローンも消滅）
		Attack,	// 通常攻撃
		Guard,
		Destroy,	// シャドウクローンを消す
	}

	public int				bodyId;
	public int				comboNum;
	public int				specialAttackId;
	public int				guardMotionId;
	public Type				type;

	public
	Coop_Model_ShadowCloneStandCrush()
	{
		packet_type		= PACKET_TYPE.SHADOW_CLONE_STAND_CRUSH;
	}
}
