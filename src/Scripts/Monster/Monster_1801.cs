/*
 * A summoned healer that targets its owner: every Update forces OwnerHandling mode with
 * SummonsOwner as the target. Heal is its only weighted skill, and warp is excluded from random
 * choice. It takes no damage, because Damage returns 0 and DamageProcess is empty. The owner's
 * parts are hidden while the appear action runs and shown again once the returning action ends.
 */
using UnityEngine;

public class Monster_1801 : SummonsMonster
{
	/// <summary>
	/// 行動パターン.
	/// </summary>
	private enum eSkillNo
	{
		AppearAttack = 0,
		ReturningAttack,
		Heal,
		WarpMove,
		Max,
	}

	public override string AppearActionSkillAnimationName {	get { return "anm_11801500"; } }
	//------------------------------
	public override int AppearActionSkillNo { get { return ( int )eSkillNo.AppearAttack; } }
	public override int ReturningActionSkillNo { get { return ( int )eSkillNo.ReturningAttack; } }
	public override int WarpActionSkillNo { get { return ( int )eSkillNo.WarpMove; } }


	protected override void SetupShadow()
	{
		if( shadows.Count == 0 )
		{
			string[] searchNameList = new string[]
			{
				"spine02"
			};

			SearchShadows( searchNameList, myTransform, ref shadows );
		}

		base.SetupShadow( 0.3f, false, false );
	}

	// スタン待機時は入らないので、モーションのみ再生
	public override void PlayMotionIdleStun()
	{
		// Only the idle motion plays; no stun idle motion is used.
		PlayMotionIdle();
	}

	public override void PlayMotionDie()
	{
		PlayMotionIdle();
	}

	// SpawnActionSkillNoとWarp時のスキルは行動兄弟分からいれない
	protected override bool IgnoreSkillNo( int skillNo )
	{
		// Warp is excluded in addition to any numbers the base ignores.
		if( skillNo == WarpActionSkillNo )
		{
			return true;
		}

		return base.IgnoreSkillNo( skillNo );
	}

	// 個別重み設定
	protected override int SetSkillWeight( int skillNo )
	{
		switch( ( eSkillNo )skillNo )
		{
			case eSkillNo.Heal:
				// Heal is the only skill with weight; every other number gets 0.
				return 100;
		}

		return 0;
	}

	// この子はOwnerＨandlingなので影追従、ぬいぐるみパーツ退避する
	protected override void Update()
	{
		base.Update();

		// This is reassigned after base.Update each frame, so anything the base sets here is
		// overwritten.
		controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
		OwnerHandlingTargetObject = SummonsOwner;
	}

	protected void WarpPosition()
	{
		// ワープ終端で .
		base.OnWarpEnd();
	}

	protected override void OnWarpEnd()
	{
		// 前の挙動ワープ終了時に笛に優先的に追従するように設定しようかとおもったけど、さすがにうるかさいので
		// 最初から優先して追従するようにする
	}

	public override void AppearAction()
	{
		// 行動開始、見えないようにする
		SummonsOwnerPartsSetActive( false );
		// Parts are hidden before the base appear action starts.
		base.AppearAction();
	}

	protected override void OnReturningActionEnd()
	{
		// 戻り時間終わり、みえるようにする
		base.OnReturningActionEnd();
		// Parts are shown only after the base has finished its returning-end handling.
		SummonsOwnerPartsSetActive( true );
	}

	protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
	}

	// 物理攻撃は0にしないといけないよ
	public override int Damage( DamageData damage )
	{
		// Returns 0 without calling the base, so no hit reduces HP.
		return 0;
	}
}
