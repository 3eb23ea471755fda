/*
 * Turns a bomb-type projectile into a decoy that soaks part of its shooter's damage and fires sub
 * bullets. Setup hooks the shooter character's action-start event and adds a ScapeGoatObject whose
 * HP and damage share come from the hit data. That object's death calls Burst, and so does the
 * shooter's knockdown when the special flag is set. Each frame the decoy re-picks a target when
 * needed and yaws toward it. Each valid action skill the shooter starts runs a coroutine that
 * plays the action animation, fires the sub bullets one by one, then returns to idle. Collisions
 * never count as hits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScapeGoatBulletController : PumpkinBomb
{
	private enum AnimationType		// アニメーションの種類
	{
		IDLE,
		ACTION,
		MAX,
	}

	private enum SpecialType		// 特殊効果の種類
	{
		VANISH_FALL_DOWN,
		MAX,
	}

	private StageObject					m_target;			// ターゲット対象
	private List<SubBulletInfo>			m_shootBullets;		// 発射するサブ弾情報
	private float						m_intervalShotTime;	// サブ弾発射待ち時間
	protected	Character				m_shootCharacter	= null;

	private AttackTable.HitData			m_hitData;			// アタックテーブルのヒットデータ
	private ScapeGoatObject				m_scapeGoatObject;	// ScapeGoatObjext
	private Animation					m_animation;		// アニメーション

	/// <summary>
	/// One decimal digit per SpecialType, taken from num1 in SetupScapeGoatObject. Any nonzero
	/// digit switches that effect on.
	/// </summary>
	private readonly int[]	m_specialTypeFlag	= new int[(int)SpecialType.MAX];	// 特殊効果フラグ
	/// <summary>
	/// Indexed by AnimationType and filled in the order the child Animation enumerates its states.
	/// </summary>
	private readonly string[]	m_animationName	= new string[(int)AnimationType.MAX];	// アニメーション名

	public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0f, float choiceRadius = 10f)
	{
		base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);
		// SetupScapeGoatObject reads this during Setup. If SetupBulletController has not run
		// first, m_hitData is null and no decoy HP object is created.
		m_hitData = hitData;
	}

	public override void	Setup( GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform )
	{
		base.Setup( weaponData, startTransform );

		eto = weaponData.hitCount;

		// Only sub-bullet entries whose bullet Count is negative are fired when the shooter uses a
		// skill.
		m_shootBullets = subBulletInfos.FindAll((b)=>(b.bullet.Count<0));

		m_shootCharacter = shooter as Character;
		// A shooter that is not a Character gets no skill hook, no initial target and no
		// ScapeGoatObject, because SetupScapeGoatObject also returns on a null character.
		if(m_shootCharacter != null)
		{
			// onDestroyCallBack is assigned here and SetupScapeGoatObject later appends to it with
			// +=. Reversing the two calls would let this assignment drop the ScapeGoats removal.
			m_shootCharacter.OnActionStartDelegate += OnPlayActionSkill;
			// 破棄時のコールバック
			onDestroyCallBack = () =>
			{
				m_shootCharacter.OnActionStartDelegate -= OnPlayActionSkill;

				StopCoroutine(ShootSubBullets());
			};

			// The first target is whatever the shooter is aiming at. UpdateTarget replaces it once
			// it dies, goes inactive or can no longer be chased.
			m_target = m_shootCharacter.TargetObject;
		}

		SetupScapeGoatObject();
		SetupAnimation();
		PlayAnimation(AnimationType.IDLE, WrapMode.Loop);
	}

	// 更新
	protected override void Update()
	{
		base.Update();

		UpdateTarget();
		RotateToTarget();

		// While this countdown is positive, IsValidActionSkill rejects every skill, so no new
		// volley starts.
		if(m_intervalShotTime > 0f)
		{
			m_intervalShotTime -= Singleton<TimeManager>.I.DeltaTime3D;
		}

		// 特定条件で破裂
		if(m_specialTypeFlag[(int)SpecialType.VANISH_FALL_DOWN] != 0)
		{
			// This check runs only when the VANISH_FALL_DOWN digit of num1 is nonzero.
			if(m_shootCharacter != null && m_shootCharacter.IsKnockDownState())
			{
				Burst();
			}
		}
	}

	protected override bool IsValidCollision(Collider collider)
	{
		// ヒットではなく破裂にする
		return false;
	}

	// 破裂した
	protected override void OnBursted()
	{
		// Only the original instance broadcasts, so peers receive one crush event per burst
		// instead of one from every copy.
		if(CoopManager.IsSynchronize && shooter.IsOriginal == true)
		{
			Coop_Model_PumpkinBomCrush model = new Coop_Model_PumpkinBomCrush();
			model.bodyId = etp;
			model.dest_object_id = 1001;//StageをもってないBreakableObject
			model.shooterId = Singleton<StageManager>.I.GetStageObjectId(shooter);

			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush>( model, true, null) ;
		}
	}

	// スポーン開始するとき
	protected override StageObject ChoiceTarget()
	{
		// Filters the valid characters down to living, active, targetable enemies that are not
		// mimics or stealthed, within reach. It then returns the nearest one, or null when none
		// qualify.
		if(!Singleton<CharacterManager>.IsValid())
			return null;

		if(m_shootCharacter == null)
			return null;

		List<StageObject>	choices = new List<StageObject>();

		foreach(Character character in Singleton<CharacterManager>.I.GetValidCharas())
		{
			// nullやスキップ
			if(character == null)	{ continue; }
			if(m_shootCharacter.gameObject == character.gameObject)	{ continue; }
			// チームIDの判定
			if(m_shootCharacter.TeamID == character.TeamID)	{ continue; }
			// 非アクティブなら除外
			if(!character.gameObject.activeInHierarchy)	{ continue; }
			// 死亡判定
			if(character.IsDead())	{ continue; }
			// デモフリーやホログラムの除外
			if(character.IsMimicry(m_shootCharacter))	{ continue; }

			// ターゲットにできるか
			if(!character.IsTargetable)	{ continue; }

			// ステルス状態の除外
			if(CheckStealthTarget(character))	{ continue; }

			// 距離判定
			Transform posTrans = character.GetWeakPointTransform(null);
			// Horizontal squared distance to the weak point, measured against (choiceRadius +
			// weak-point radius) squared. For example, radius 10 plus 2 gives a limit of 144, so a
			// character 11 units away (121) stays and one 12 units away (144) is dropped.
			float dist2 = Util.SqrMagnitudeIgnoreHeight(posTrans.position, transform.position);
			float choiceRad = choiceRadius + character.GetWeakPointRadius();

			if(dist2 >= choiceRad * choiceRad)	{ continue; }

			choices.Add(character);
		}

		// 対象がいない場合
		if(choices.Count == 0)
			return (null);

		// 対象が１つしか存在しない場合
		if(choices.Count == 1)
			return (choices[0]);

		// 複数対象がいた場合は距離判定を行う
		choices.Sort((a, b)=>
		{
			// Ordering uses the characters' transform positions, not their weak points, and still
			// ignores height.
			float distA2 = Util.SqrMagnitudeIgnoreHeight(a.myTransform.position, myTransform.position);
			float distB2 = Util.SqrMagnitudeIgnoreHeight(b.myTransform.position, myTransform.position);

			if(distA2 < distB2)	{ return (-1); }
			if(distA2 > distB2)	{ return (1); }
			return (0);
		});

		// near player
		return (choices[0]);
	}

	private void UpdateTarget()
	{
		if(m_target != null)
		{
			// A lost target is cleared and a new one is chosen in the same frame. It can stay
			// null, and RotateToTarget then leaves the facing unchanged.
			if(m_target.IsDead() || !m_target.gameObject.activeInHierarchy || CheckStealthTarget(m_target))		// 非アクティブになっているか死亡しているなら
			{
				// ターゲットを見失う
				m_target = null;
			}
		}

		// ターゲット捜索との切り替え
		if(m_target == null)
		{
			// ターゲットを選択
			m_target = ChoiceTarget();
		}
	}

	private void RotateToTarget()
	{
		if(m_target == null)	{ return; }

		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

		// keep height
		Vector3 targetPos = m_target.GetWeakPointTransform(null).position;
		// The target height is copied from the decoy, so the decoy only yaws and never pitches.
		targetPos.y = myTransform.position.y;

		Vector3 vecTarget = targetPos - myTransform.position;
		vecTarget.y = 0f;
		myTransform.rotation = Util.LookRotation(vecTarget);
	}

	/// <summary>
	/// Non-Characters never count as stealthed. A Character counts when it cannot be chased, or
	/// when a non-user-team shooter faces a user-team target that has the Stealth status.
	/// </summary>
	private bool CheckStealthTarget(StageObject target)
	{
		Character targetChara = target as Character;
		if(targetChara == null)	{ return (false); }

		// ステルスできない or 無敵状態
		if(targetChara.IsInvalidChaseBullet() == true)
		{
			return (true);
		}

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

	// ヘルスの設定
	private void SetupScapeGoatObject()
	{
		if(m_hitData == null || m_shootCharacter == null)	{ return; }

		m_scapeGoatObject = gameObject.AddComponent<ScapeGoatObject>();

		// 体力の算出
		int hp = m_hitData.value;
		// Type 1 makes value a percentage of the shooter's MaxHp, so MaxHp 5000 and value 20 give
		// 1000 HP. Any other type uses value as flat HP.
		if(m_hitData.type == 1)
		{
			hp	=	Util.Ftoi( m_shootCharacter.MaxHp * (m_hitData.value * 0.01f ) );
		}
		m_scapeGoatObject.MaxHp = hp;
		m_scapeGoatObject.Hp	= hp;
		m_scapeGoatObject.TeamID = Shooter.TeamID;
		m_scapeGoatObject.SetupHpBar();

		// スケープゴート
		m_scapeGoatObject.DisplaceDamageRate	= m_hitData.num0 * 0.01f;
		// num0 is a percentage, so 30 means 0.3 of each hit is taken by the decoy.
		m_scapeGoatObject.IsIgnoreOwnerDamage	= (m_hitData.num0 == 100);	// 100%スケープゴートなら肩代わりダメージも無効にする

		m_scapeGoatObject.OnDeath	= Burst;

		// 生成時のコールバック
		if(m_scapeGoatObject.DisplaceDamageRate > 0f)
		{
			// The decoy joins the shooter's ScapeGoats list only when it takes some damage. Its
			// removal is chained onto the destroy callback.
			m_shootCharacter.ScapeGoats.Add(m_scapeGoatObject);
		
			// 破棄時のコールバック
			onDestroyCallBack += () =>
			{
				// リストから取り除く
				m_shootCharacter.ScapeGoats.Remove(m_scapeGoatObject);
			};
		}

		// 特殊効果フラグ
		if(m_hitData.num1 > 0)
		{
			int i, temp;
			// temp steps through 1, 10, 100 and so on, with one digit per SpecialType. With a
			// single type only the units digit is read, so num1 = 21 sets flag 0 to 1.
			for(i=0, temp=1; i<(int)SpecialType.MAX; ++i, temp*=10)
			{
				m_specialTypeFlag[i] = (m_hitData.num1 / temp) % 10;
			}
		}
	}

	// アニメーションの設定
	private void SetupAnimation()
	{
		// アニメーションの取得
		m_animation = gameObject.GetComponentInChildren<Animation>();
		if(m_animation == null)	{ return; }

		// アニメーションの取得
		int cnt = 0;
		// The first state becomes IDLE and the second ACTION, so the clip order on the Animation
		// decides which one each call plays.
		foreach(AnimationState state in m_animation)
		{
			m_animationName[cnt] = state.name;

			++cnt;
		}
	}

	// アニメーション再生
	private void PlayAnimation(AnimationType type, WrapMode wrapMode)
	{
		// アニメーション情報が存在しないなら
		if(m_animation == null)	{ return; }

		m_animation.wrapMode = wrapMode;
		Motion.CrossFade(m_animation, m_animationName[(int)type], -1f);
	}

	// スキルを使用した
	private void	OnPlayActionSkill( ActionSkillTable.Data skill )
	{
		// サブ弾を発射する条件になっていないか
		if(!IsValidActionSkill(skill) == true)	{ return; }

		// コルーチンで弾を発射する
		StopCoroutine(ShootSubBullets());
		StartCoroutine(ShootSubBullets());
	}

	protected bool	IsValidActionSkill(ActionSkillTable.Data skill)
	{
		if(skill == null)	{ return (false); }	// idleなしのキャラクター用
		if(InGameUtility.IsAdventureSkill(skill.skillId))	{ return false; }	//冒険モードのスキルは無効扱い
		if(skill.subType == (int)ActionSkillTable.SkillSubType.CHANGE_STATUS)	{ return false; }
		// This is the wait set by the last fired sub bullet.
		if(m_intervalShotTime > 0f)	{ return false; }	// 連射可能時間前なら

		// それ以降は有効とする
		return (true);
	}

	// サブ弾を発射する
	private IEnumerator ShootSubBullets()
	{
		PlayAnimation(AnimationType.ACTION, WrapMode.Once);

		foreach(SubBulletInfo bulletInfo in m_shootBullets)
		{
			// Each bullet overwrites m_intervalShotTime, so the WaitTime of the last one fired is
			// the cooldown that counts.
			ShootSubBullet(bulletInfo);

			// 再発射可能まの待ち時間
			m_intervalShotTime = bulletInfo.bullet.WaitTime;

			yield return new WaitForSeconds(bulletInfo.bullet.Interval);
		}

		// アニメーションの再生終了を待つ
		if(m_animation != null)
		{
			string actionAnimName = m_animationName[(int)AnimationType.ACTION];
			// Polls at end of frame until the action clip stops, so idle does not cut the action
			// off.
			while(m_animation.IsPlaying(actionAnimName) == true)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		PlayAnimation(AnimationType.IDLE, WrapMode.Loop);
	}
}
