using UnityEngine;

public class Monster_0008 : LowMonster
{
	public enum StateID : int
	{
		/// <summary>
		/// Jump and Max follow Working, so they are 46 and 47.
		/// </summary>
		Working = 45,
		Jump,
		Max,
	}

	public Monster_0008()
	{
	}

	/// <summary>
	/// mstMobAIの指示通りに動く
	/// </summary>
	public virtual CarpenterStateWorking Working()
	{
		// Working turns the monster to face forward, then starts the state that carries out the
		// building collapse. Both methods return the new state so the caller can configure it.
		TargetRotate = Util.LookRotation (Vector3.forward);
		//建物崩壊処理を行う.
		CarpenterStateWorking state = new CarpenterStateWorking(this);
		StateContext.SetState(state);
		return state;
	}

	/// <summary>
	/// 建物ジャンプを行う
	/// </summary>
	public CarpenterStateJumpBuilding JumpBuilding()
	{
		//建物ジャンプ処理を行う.
		CarpenterStateJumpBuilding state = new CarpenterStateJumpBuilding(this);
		StateContext.SetState(state);
		return state;
	}
}
