using UnityEngine;

/// <summary>
/// Monster_2092
/// </summary>
public class Monster_2092 : BossMonster
{
	/// <summary>
	/// ActionオブジェクトのOBJECT名格納用配列.
	/// </summary>
	private string[] execActionObjectName = {	"SetHitMode"
		,"SetTargetable"
		,"SetTimeScale"
		,"Visible"
	};

	/// <summary>
	/// Returns false because this enemy does not use move speed. Run falls back to the walk motion.
	/// </summary>
	public override bool CanRunning()
	{	//移動速度を使用しない敵用
		return false;
	}

	// モーション再生.
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	/// <summary>
	/// ActionオブジェクトのOBJECT名取得用関数.
	/// </summary>
	/// <returns>ActionオブジェクトのOBJECT名格納用配列.</returns>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

}
