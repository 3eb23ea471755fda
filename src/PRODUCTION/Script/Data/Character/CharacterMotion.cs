/// \~japanese
/// \brief 中型モンスターのモーション番号（基本モーションは Monster.DefaultMotionId と同じ番号、v10～W は魔術師モード）.
public enum CharacterMotion
{
	Idle	= (int)Monster.DefaultMotionId.Idle,
	Knock	= (int)Monster.DefaultMotionId.Damage,
	Stun	= (int)Monster.DefaultMotionId.IdleStan,
	Die		= (int)Monster.DefaultMotionId.Die,
	Attack4	= 14,
	/// <summary>
	/// The W motions from 20 upward pair with Idle, Knock, Stun and Die; no member takes 21.
	/// </summary>
	v10IdleW	= 20,
	v10KnockW	= 22,
	v10StunW	= 23,
	v10DieW		= 24,
}
