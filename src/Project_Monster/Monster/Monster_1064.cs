/*
 * Extends Monster_1004 with skill 6 as the egg summon and a 3.5 tackle time, and uses the walk
 * motion for running. ShouldPopMonster returns true, but both pop hooks are empty. The exec action
 * names come from this class's own list.
 */
using UnityEngine;

public class Monster_1064 : Monster_1004 
{
	/// <summary>
	/// 卵を生み出すスキルの番号
	/// </summary>
	private const int SummonMonsterSkillNo = 6;

	/// <summary>
	/// モンスターアクション実行オブジェクト
	/// </summary>
	string[] execActionObjectName =
	{
		"SetupRotateSpeed",
		"StopForceMoveWithPlayer",
		"SetHitMode",
		"SetTargetable",
	};

	protected override int GetSummonSkillNo()
	{
		return SummonMonsterSkillNo;
	}

    protected override void Start()
    {
        base.Start();
		// Set after base.Start so that value is not overwritten.
		TackleTime = 3.5f;
	}

	/// <summary>
	/// 歩く時はWalkでもラン再生を行う
	/// </summary>
	public override void PlayMotionRun()
	{
		base.PlayMotionWalk();
	}

	/// <summary>
	/// ポップモンスターの設定
	/// </summary>
	protected override bool ShouldPopMonster()
	{
		return true;
	}

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}
	
    /// <summary>
    /// ポップさせる対象の特殊パラメータ(使用していない)
    /// </summary>
    protected override void SetupPopMonsterData()
    {

    }

    /// <summary>
    /// 敵を生成する
    /// </summary>
    protected override void PopEnemy()
    {

    }
}
