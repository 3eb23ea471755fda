/*
 * Drives a summoned monster that only heals its summoner. Each Update locks its target onto the
 * summoner, and Heal is the only skill with weight. It takes no damage, plays idle in place of its
 * stun and death motions, and never picks its warp skill. It hides the summoner's parts while it
 * is out and shows them again after its return action ends.
 */
using UnityEngine;

/// <summary>
/// MonsterID. 1043
/// 召喚モンスター（召喚者を回復する）
/// </summary>
public class Monster_1043 : SummonsMonster
{
	private enum eSkillNo
	{
		AppearAttack = 0,		// 出現時攻撃
		ReturningAttack,		// 帰還時攻撃
		Heal,					// 回復
		WarpMove,				// ワープ移動(スキル使用時)
		Max,
	}

	public override string AppearActionSkillAnimationName { get { return "anm_110343500"; } }
	public override int AppearActionSkillNo { get { return (int)eSkillNo.AppearAttack; } }
	public override int ReturningActionSkillNo { get { return (int)eSkillNo.ReturningAttack; } }
	public override int WarpActionSkillNo { get { return (int)eSkillNo.WarpMove; } }

	protected override void SetupShadow()
	{
		if (shadows.Count == 0)
		{
			string[] shadow_name =
			{
				"spine02"
			};

			this.SearchShadows(shadow_name, myTransform, ref shadows);
		}

		this.SetupShadow(0.3f);
	}

	/// <summary>
	/// 気絶時
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}

	/// <summary>
	/// 死亡時
	/// </summary>
	public override void PlayMotionDie()
	{
		PlayMotionIdle();
	}

	/// <summary>
	/// 指定したスキルを使用しないようにする
	/// </summary>
	protected override bool IgnoreSkillNo(int skillNo)
	{
		// ワープ移動スキルは使用しない
		if(skillNo == WarpActionSkillNo)
		{
			return true;
		}

		return base.IgnoreSkillNo(skillNo);
	}

	/// <summary>
	/// スキルの重み
	/// </summary>
	protected override int SetSkillWeight(int skillNo)
	{
		eSkillNo eventNo = (eSkillNo)skillNo;
		switch (eventNo)
		{
			case eSkillNo.Heal:
				return 100;

			default:
				return 0;
		}
	}

	protected override void Update()
	{
		base.Update();
		// ターゲットは常に召喚者
		var sc = controller;
		sc.targetMode = ControllerBase.TargetMode.OwnerHandling;
		// Forced every frame after the base update, so any target change made by the base or the
		// AI lasts at most one frame.
		OwnerHandlingTargetObject = SummonsOwner;
	}

	/// <summary>
	/// ワープ終了処理を呼ぶ
	/// </summary>
	protected void WarpPosition()
	{
		// The OnWarpEnd override below is empty, so warp-end handling happens only when this
		// method is called.
		base.OnWarpEnd();
	}

	/// <summary>
	/// ワープ終了時（何もしない）
	/// </summary>
	protected override void OnWarpEnd()
	{
	}

	/// <summary>
	/// 出現Action(召喚者と位置を合わせる)
	/// </summary>
	public override void AppearAction()
	{
		// Hides the summoner's parts before the base appear action runs.
		SummonsOwnerPartsSetActive(false);
		base.AppearAction();
	}

	//----------------------------------------------------------------------
	#region // 式神関連
	protected override void OnReturningActionEnd()
	{
		base.OnReturningActionEnd();
		SummonsOwnerPartsSetActive(true);
	}

	// ダメージを受けない
	protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage) { }
	/// <summary>
	/// Together with the empty DamageProcess, every hit does nothing and reports 0 damage.
	/// </summary>
	public override int Damage(DamageData damage) { return 0; }

	#endregion
}
