/*
 * Aims a magic bullet at a chosen character. SetupBulletController stores the hit data. Setup then
 * reads the scatter radius and offset, picks a target, and computes a normalized direction to the
 * target's weak point shifted along world forward, all before the base Setup. SetUpdateVelocity
 * moves a non-kinematic rigidbody along that direction at speed. Targeting prefers the shooter's
 * own Player target; otherwise it takes the eligible enemy with the lowest TargetPriority and
 * raises that priority to 3.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetMagicBulletController : MagicBulletController {
	protected const int NUM_CUT_RATE = 100;
	private	  const float TARGET_POS_Y_RATE					= 5.5f;
	protected StageObject m_Target;
	private Vector3 m_NormalizedDisVec = Vector3.forward;	// 飛ばす方向
	protected AttackTable.HitData m_HitData;
	private float m_InvalidRadius;
	protected float m_TargetPosRate;

	protected virtual void InitBulletSetting() {
		m_Target = ChoiceTarget();
	}

	protected override void OnDestroy()
	{
		m_HitData = null;
		base.OnDestroy();
	}

	public override void	SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = 10)
	{
		base.SetupBulletController(shooter,speed,nowAttackValue,hitData,distanceDamageRate,choiceRadius);
		m_HitData = hitData;
	}

	public override void	Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		SetHitDataParam();
		InitBulletSetting();
		SetBulletTargetPoint();
		base.Setup( weaponData, startTransform );	
	}

	// いろいろパラメーターを設定。
	protected virtual void SetHitDataParam() {
		if (m_HitData != null) {
			if (0 < m_HitData.num0) {
				// num0 is in hundredths, so 50 gives a 0.5 scatter radius.
				m_InvalidRadius =  ((float)m_HitData.num0) / NUM_CUT_RATE;
			}
			if (0 < m_HitData.rate) {
				// A rate of 250 gives 2.5. SetTargetOffsetForward uses it only above 0.1, and
				// otherwise falls back to 5.5.
				m_TargetPosRate = ((float)m_HitData.rate) / 100f;
			}
		}
	}

	// ターゲットポイントを設定
	protected virtual void SetBulletTargetPoint() {
		if (m_Target == null)
			return;
		// The offset runs along world forward (+z), not the bullet's own forward.
		Vector3 targetPos =  m_Target.GetWeakPointTransform(null).position + SetTargetOffsetForward() ;
		//少しズラす
		if (m_InvalidRadius > 0.2f) {
			// Scatter applies only when the radius exceeds 0.2, so num0 of 20 or less gives none.
			targetPos.x += Random.Range(-m_InvalidRadius,m_InvalidRadius);
			targetPos.z += Random.Range(-m_InvalidRadius,m_InvalidRadius);
		}
		m_NormalizedDisVec = ( targetPos - myTransform.position ).normalized ;
	}

	protected virtual Vector3 SetTargetOffsetForward() {
		if (m_TargetPosRate > 0.1f) {
			return Vector3.forward * m_TargetPosRate;
		}
		return Vector3.forward * TARGET_POS_Y_RATE;
	}

	// スポーン開始するとき
	protected override StageObject ChoiceTarget()
	{
		if(!Singleton<CharacterManager>.IsValid() || shooter == null)
			return null;

		// 選択対象リスト
		List<Character>	choices = new List<Character>();

		// 切ってある場合はプレイヤーのみを選択
		List<Character> characters = Singleton<CharacterManager>.I.GetValidCharas();
		// GetFriends is the fallback only when the valid-character list is null.
		if (characters == null) {
			characters = Singleton<CharacterManager>.I.GetFriends(null);
		}
		// 発射者が指定してからターゲット指定。(ロックオンスキルとか参照）
		StageObject target = shooter.TargetObject;
		// The shooter's own Player target is returned before any team, death or stealth filtering.
		if (target != null && target.stageObjectType == StageObject.StageObjectType.Player) {
			return target;
		}

		for(int i = 0; i < characters.Count; i++)
		{
			// nullやスキップ
			if(characters[i] == null)	{ continue; }
			if(shooter.gameObject == characters[i].gameObject || shooter.TeamID == characters[i].TeamID)	{ continue; }

			// 非アクティブなら除外
			if(!characters[i].gameObject.activeInHierarchy)	{ continue; }
			// 死亡判定
			if(characters[i].IsDead())	{ continue; }
			// 捕食中は除外
			if(characters[i].IsPredation())	{ continue; }
			// ターゲットにできるか
			if(IsStealthTarget(characters[i]))	{ continue; }
			if(!characters[i].IsTargetable)	{ continue; }

			choices.Add(characters[i]);
		}

		// 対象がいない場合
		if(choices.Count == 0)
			return (null);

		// 対象が１つしか存在しない場合
		if(choices.Count == 1)
			return (choices[0]);

		// 複数対象がいた場合はターゲット重複を考慮して判定する
		choices.Sort((a, b)=>
		{
			// The priority difference is scaled by 100 and truncated, so priorities less than 0.01
			// apart compare as equal; 1.005 against 1.0 gives 0.
			return (int)((a.TargetPriority - b.TargetPriority) * 100);
		});
		// The chosen character's priority becomes 3, so later choices sort it after characters
		// with lower priority.
		choices[0].TargetPriority = 3f;

		// near player
		return (choices[0]);

	}

	// ステルス状態に自動でならない用に。
	protected bool IsStealthTarget(StageObject target)
	{
		Character targetChara = target as Character;
		if(targetChara == null)
			return (false);
		
		// ステルスできない.
		if(targetChara.IsInvalidChaseBullet() == true)
			return (true);

		// プレイヤー
		if(!InGameDefines.IsUserTeam(shooter.TeamID) && InGameDefines.IsUserTeam(targetChara.TeamID))
		{
			if(targetChara.GetStatus(Refer.Status.Stealth) != null)
			{
				return (true);
			}
		}
		return (false);
	}

	protected override void SetUpdateVelocity() {
		// The direction comes from the last SetBulletTargetPoint call. Without a re-aim it stays
		// as set during Setup.
		if( this.rigidbody.isKinematic == false ) {
			if( 0.0f < speed ) {
				this.rigidbody.velocity = this.m_NormalizedDisVec * speed;
			}
		}
	}

	protected override bool IsHitLayerStageObjectBullet(int layerId)
	{
		return (layerId == LayerMask.NameToLayer("StageObject")
				|| layerId == LayerMask.NameToLayer("BreakableStageObject"));
	}

	protected override bool IsHitLayerMonsterBullet(int layerId)
	{
		return (layerId == LayerMask.NameToLayer("StageObject"));
	}

	protected override void	SetBurstEffect(EffectController ef)
	{
		Vector3	pos = ef.LocalPosition;
		// The burst effect is dropped to local height 0.
		pos.y = 0f;
		ef.LocalPosition = pos;
	}
}
