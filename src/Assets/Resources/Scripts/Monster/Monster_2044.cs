/*
 * A two-form boss: in Normal mode it fights as a golem, and when it is killed it switches to Core
 * mode instead of dying, sending its linked core monsters outward in a circle. Start finds the
 * stage that holds this enemy and picks as cores the enemies in the same group whose clusterId is
 * one higher. UpdateMonster then matches them to live Monster_2045 instances. Once every core is
 * matched, the loss or death of the main core kills the golem and all cores. Each Update re-pushes
 * the mode, attack slot, repeat count, range flag and non-charge count to the behaviour tree.
 * Anger is raised when the main core's HP rate falls to a threshold taken from the stage data.
 */
using System.Collections.Generic;
using UnityEngine;
using AISystem;

/// <summary>
/// COREゴーレム
/// </summary>
public class Monster_2044 : BossMonster
{
	// エネミーの行動タイプ
	public enum ActionSlot
	{
		/// <summary>
		/// These values are the attack slot numbers passed to GetEnemySkillId and received by
		/// OnUpdateAttackCount, so reordering them changes which skill each slot maps to.
		/// </summary>
		SmallAttack,		// 小攻撃
		BigAttack,			// 大攻撃
		RollingAttack,		// ローリング攻撃
		ChergeAttack,		// 突進攻撃
		FireBulletAttack,	// 弾攻撃
		Dead,				// 死亡
		Rivivalact,			// 起き上がり
		BackStepAttack,		// バックステップ攻撃
		Angry,				// 怒り
		AngryChergeAttack,	// 怒り後の突進攻撃
		Max,
	}

	/// <summary>
	/// Stored as an int in the behaviour tree's ModeType parameter and passed as an int to
	/// ModeChange and OnModeChange.
	/// </summary>
	public enum Mode
	{
		Normal,		// ゴーレム
		Core,		// コア
	}

	// 自爆コア情報
	private List<InGameManager.Enemy> m_coreMonsterDataList;
	/// <summary>
	/// Filled step by step by UpdateMonster and only ever added to.
	/// </summary>
	private List<Monster_2045> m_coreMonsterList = new List<Monster_2045>();

	// メインの自爆コア
	private Monster_2045 m_mainCoreMonster;

	// ビヘイビアーツリーパラメーター
	private IntParameter actionTypeParameter;	// 行動タイプ
	private Mode modeType;
	/// <summary>
	/// -1 means no attack reported yet, so the first reported slot always starts a new count of 1.
	/// </summary>
	private int m_attackNo = -1;					// 攻撃スロット
	private IntParameter m_attackNoAccessor;
	/// <summary>
	/// For example, slot 0 reported three times in a row gives 3, and switching to slot 1 resets it
	/// to 1.
	/// </summary>
	private int m_attackCount = 0;					// 攻撃スロットでカウントした回数
	private IntParameter m_attackCountAccessor;
	private BoolParameter m_isLongRangeAccessor;	// 遠距離フラグ
	private bool m_isLongRange = false;				// 遠距離フラグ
	private BoolParameter m_isPlayAngryAccessor;	// 怒り演出フラグ
	/// <summary>
	/// Set when the anger skill is used and cleared on returning to Normal mode; while set,
	/// CheckAngry will not raise the anger flag again.
	/// </summary>
	private bool m_isPlayAngryEnd = false;
	private int m_angrySkillId = 0;
	private IntParameter m_notChergeAttackAccessor;
	private int m_notChergeAttackCount = 0;			// 突進攻撃以外を使った回数

	protected EffectController m_angryLoopEffect = null;
	/// <summary>
	/// Overwritten in Start from val2 read as a percent: val2 of 50 becomes 0.5.
	/// </summary>
	private float m_angryHpRate = 0.5f;	// 怒りに入るHP割合 0.0 ~ 1.0

	public Monster_2045 MainCoreMonster
	{
		get { return m_mainCoreMonster; }
	}

	public Transform RootObject { get; private set; }

	int GetAngryEffectId
	{
		get
		{
			int modelId = ModelId;
			if(modelId == 20000441)return 10743; //ストーリー殻付き
			return 6444;
		}
	}

	/// <summary>
	/// AIで使用するパラメーターをキャッシュする
	/// </summary>
	void SetupAIAccessor()
	{
		// Behaviour変数をキャッシュ
		EnemyAIController enemyAIController = controller as EnemyAIController;
		// Without an AI runtime the accessors stay null; every later write checks for null first.
		if (null == enemyAIController) return;
		if (null == enemyAIController.aiRuntimeController) return;

		AIRuntimeController aiController = enemyAIController.aiRuntimeController;

		// 動作タイプ
		if (null == actionTypeParameter)
		{
			// Only missing accessors are looked up, so a failed lookup is retried on the next
			// call.
			actionTypeParameter = aiController.controller.GetParameter("ModeType") as IntParameter;
		}

		// 攻撃番号
		if (null == m_attackNoAccessor)
		{
			m_attackNoAccessor = aiController.controller.GetParameter("AttackNo") as IntParameter;
		}

		// 攻撃回数
		if (null == m_attackCountAccessor)
		{
			m_attackCountAccessor = aiController.controller.GetParameter("AttackCount") as IntParameter;
		}

		// 遠距離フラグ
		if (null == m_isLongRangeAccessor)
		{
			m_isLongRangeAccessor = aiController.controller.GetParameter("IsLongRange") as BoolParameter;
		}

		// 怒りフラグ
		if (null == m_isPlayAngryAccessor)
		{
			m_isPlayAngryAccessor = aiController.controller.GetParameter("IsPlayAngry") as BoolParameter;
		}

		// 突進攻撃以外を使った回数
		if (null == m_notChergeAttackAccessor)
		{
			m_notChergeAttackAccessor = aiController.controller.GetParameter("NotChergeAttack") as IntParameter;
		}

		// 値の設定
		if (null != actionTypeParameter)
		{
			// Runs on every Update, so the tree always sees the current field values. IsPlayAngry
			// is not pushed here and is only ever set to true by CheckAngry.
			actionTypeParameter.Value = (int)modeType;
		}

		if (null != m_attackNoAccessor)
		{
			m_attackNoAccessor.Value = m_attackNo;
		}

		if (null != m_attackCountAccessor)
		{
			m_attackCountAccessor.Value = m_attackCount;
		}

		if (null != m_isLongRangeAccessor)
		{
			m_isLongRangeAccessor.Value = m_isLongRange;
		}

		if (null != m_notChergeAttackAccessor)
		{
			m_notChergeAttackAccessor.Value = m_notChergeAttackCount;
		}
	}

	public override Transform AngryEffectParent
	{
		get
		{
			Transform ret = SearchTransform ("Head");
			if(ret != null)return ret;
			return base.AngryEffectParent;
		}
	}

	protected override void Start()
	{
		base.Start();

		RootObject = SearchTransform("Root");

		InGameManager.Stage findStage = null;
		// Finds the stage whose enemy list contains this monster's data; only that stage is
		// searched for cores.
		foreach(KeyValuePair<int,InGameManager.Stage> v in Singleton<InGameManager>.I.stages)
		{
			if (v.Value.enemies.Contains (stageEnemyData) == true) {
				findStage = v.Value;
				break;
			}
		}
		m_angryHpRate = stageEnemyData.data.val2 * 0.01f;
		m_angrySkillId = GetEnemySkillId((int)ActionSlot.Angry);

		if(findStage != null)
		{
			m_coreMonsterDataList = findStage.enemies.FindAll((o) =>
			{
				// Cores are the enemies in the same group with clusterId exactly one higher, for
				// example golem cluster 3 and cores in cluster 4.
				return (o.data.group == stageEnemyData.data.group && o.data.clusterId == stageEnemyData.data.clusterId + 1);
			});
		}

		// Accessors must be cached before OnModeChange so that the initial mode reaches the tree.
		SetupAIAccessor();

		UpdateMonster();
		// modeType starts as Normal, so this turns on hits and targeting and restarts thinking.
		OnModeChange((int)modeType);
		Idle();
	}

	protected override void Update()
	{
		SetupAIAccessor();

		CheckAngry();

		base.Update();

		UpdateMonster();
	}

	override protected void OnDestroy()
	{
		if(IsDead() == false)
		{
			Hp = MaxHp;
		}

		base.OnDestroy();
	}

	/// <summary>
	/// モンスターの状態を更新する
	/// </summary>
	protected void UpdateMonster()
	{
		// While fewer cores are matched than there are data entries, this group's characters are
		// searched for each entry; cores that have not spawned yet are retried on the next call.
		if(m_coreMonsterList.Count != m_coreMonsterDataList.Count)
		{
			List<Character> enemys = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID);

			for(int i = 0; i < m_coreMonsterDataList.Count; ++i)
			{
				Monster_2045 o = enemys.Find((o2) => ( o2.stageEnemyData == m_coreMonsterDataList[i])) as Monster_2045;
				if(o == null) continue;
				if(m_coreMonsterList.Contains(o) == true) continue;
				m_coreMonsterList.Add(o);
			}

			if(m_mainCoreMonster == null)
			{
				// The main core is the first matched core with IsMainBody set.
				m_mainCoreMonster = m_coreMonsterList.Find((o) => (o.IsMainBody));
			}
		}
		else
		{
			if(m_mainCoreMonster == null)
			{
				m_mainCoreMonster = m_coreMonsterList.Find((o) => (o.IsMainBody));
			}

			//メインがいなくなったら自分は死ぬ
			if(IsDead() == false)
			{
				// base.Death is called directly because this class's Death would switch to Core
				// mode instead of dying.
				if(m_mainCoreMonster == null || m_mainCoreMonster.IsDead() == true)
				{
					// Only the original or standalone instance applies the kill, the same guard
					// used by ModeChange and CheckAngry.
					if(IsOriginal || IsStandalone)
					{
						Hp = 0;
						base.Death();

						for(int i = 0; i < m_coreMonsterList.Count; ++i)
						{
							Monster_2045 item = m_coreMonsterList[i];
							if(item == null)continue;
							item.Hp = 0;
							item.Death();
						}
					}
				}
			}
		}
	}

	protected override void SetupShadow()
	{
		if(shadows.Count == 0)
		{
			string[] shadowNames = new string[]{
				"body",
			};

			SearchShadows(shadowNames, myTransform, ref shadows);
		}
		SetupShadow(0.75f);
	}

	/// <summary>
	/// スキル使用
	/// </summary>
	public override CharacterStateAction Skill(int skillId)
	{
		if (skillId == m_angrySkillId)
		{
			m_isPlayAngryEnd = true;
		}

		return base.Skill(skillId);
	}

	/// <summary>
	/// 状態異常
	/// </summary>
	public override void Status(StatusData status)
	{
		// Status effects are ignored during a mode change and in Core mode; only Normal passes
		// them on.
		if (StateContext.CurrentState is MonsterStateModeChange) return;

		switch(modeType)
		{
			case Mode.Normal:base.Status(status);break;
		}
	}

	/// <summary>
	/// ダメージを与える
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if (IsDead()) return 0;
		// In Core mode and during a transition no damage is applied and 0 is returned.
		if (StateContext.CurrentState is MonsterStateModeChange) return 0;

		int ret = 0;
		switch(modeType)
		{
			case Mode.Normal:ret = base.Damage(damage);break;
		}

		return ret;
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public override void Death()
	{
		// Lethal damage lands here: HP is set to 0 and the body turns into the Core form, and real
		// death comes only from UpdateMonster.
		if (StateContext.CurrentState is MonsterStateModeChange) return;

		Hp = 0;
		Idle();
		ModeChange ((int)Mode.Core);
	}

	void OnUpdateAttackCount(int attackSlotNo)
	{
		ActionSlot slot = (ActionSlot)attackSlotNo;
		switch(slot)
		{
		case ActionSlot.BackStepAttack:
			// A back-step attack right after a charge leaves the attack number and count
			// unchanged, so the charge stays the current attack.
			if(m_attackNo == (int)ActionSlot.ChergeAttack)break;
			if(m_attackNo == (int)ActionSlot.AngryChergeAttack)break;
			goto default;
		default:
			if(m_attackNo == attackSlotNo)
			{
				m_attackCount++;
			}
			else
			{
				m_attackNo = attackSlotNo;
				m_attackCount = 1;
			}

			if(null != m_attackNoAccessor)
			{
				m_attackNoAccessor.Value = m_attackNo;
			}

			if(null != m_attackCountAccessor)
			{
				m_attackCountAccessor.Value = m_attackCount;
			}
			break;
		}


		// The count resets on charge attacks and goes up otherwise. For example, small, big,
		// charge gives 1, 2, 0. A back step after a charge does not count.
		switch(slot)
		{
		//平行移動系攻撃
		case ActionSlot.AngryChergeAttack:
		case ActionSlot.ChergeAttack:
			m_notChergeAttackCount = 0;
			break;
		case ActionSlot.BackStepAttack:
			//バックステップ攻撃後の回り込み防止
			if(m_attackNo == (int)ActionSlot.ChergeAttack ) break;
			if(m_attackNo == (int)ActionSlot.AngryChergeAttack ) break;
			m_notChergeAttackCount++;
			break;
		default:
			m_notChergeAttackCount++;
			break;
		}

		if(null != m_notChergeAttackAccessor)
		{
			m_notChergeAttackAccessor.Value = m_notChergeAttackCount;
		}
	}

	/// <summary>
	/// A missing target counts as long range. Otherwise the range is scaled by the initial y scale
	/// and squared distances are compared: range 10 with scale 1.5 gives 15, so any distance of 15
	/// or more is long range.
	/// </summary>
	void OnCheckRange(float range)
	{
		// 直線距離チェック
		if(null == targetObject)
		{
			m_isLongRange = true;
		}
		else
		{
			Vector3 distance = targetObject.myTransform.position - myTransform.position;//自分の位置にはアタッチトランスフォーム使わないんだ

			//抜けるのはy軸だけだし
			float scale = InitialTransformScale.y;

			float checkRange = range * scale;

			m_isLongRange = (distance.sqrMagnitude >= (checkRange * checkRange));
		}

		if(null != m_isLongRangeAccessor)
		{
			m_isLongRangeAccessor.Value = m_isLongRange;
		}
	}

	protected void CheckAngry()
	{
		if (!IsOriginal && !IsStandalone) return;
		if (null == m_isPlayAngryAccessor) return;
		if (null == m_mainCoreMonster) return;

		// HPが怒り割合より大きいときは怒らない
		if (m_mainCoreMonster.HpRate <= m_angryHpRate && !m_isPlayAngryEnd)
		{
			m_isPlayAngryAccessor.Value = true;
		}
	}

	protected override void OnStartAngry()
	{
		base.OnStartAngry();

		EffectController effect = behaviourAngry.AngryEffect;
		if (null != effect)
		{
			effect.SetLifeTime(behaviourAngry.AngryTime);
		}

		PlayAngryLoopEffect();

        // Attack speed is raised for the duration of anger and reset in OnCoolDownAngry.
        SetupAttackSpeedRate(1.5f);
	}

	public override void OnCoolDownAngry()
	{
		base.OnCoolDownAngry();
        ResetAttackSpeedRate();

		StopAngryLoopEffect();
	}

	protected void PlayAngryLoopEffect()
	{
		// Only one loop effect exists at a time; StopAngryLoopEffect nulls the field so the next
		// anger can play it again.
		if (null == m_angryLoopEffect)
		{
			m_angryLoopEffect = PlayEffect(GetAngryEffectId, "Spine1", Vector3.zero);
			if (null != m_angryLoopEffect)
			{
				m_angryLoopEffect.LocalScale = myTransform.localScale;
				m_angryLoopEffect.PlayDefault();
			}
		}
	}

	protected void StopAngryLoopEffect()
	{
		if (null != m_angryLoopEffect)
		{
			StopEffect(m_angryLoopEffect);
			m_angryLoopEffect = null;
		}
	}

	public override UnityEngine.Transform GetWeakPointTransform(StageObject attacker)
	{
		if(modeType == Mode.Core)
		{
			// In Core mode the weak point moves to the chest bone when one exists.
			Transform chest = SearchTransform("chest");
			if(chest != null)
			{
				return chest;
			}
		}
		return base.GetWeakPointTransform(attacker);
	}

	public override void PlayMotionIdle()
	{
		switch(modeType)
		{
		default:
		case Mode.Normal:
			base.PlayMotionIdle();
			break;

		case Mode.Core:
			// In Core mode, idle and stun idle play the death motion so the body stays collapsed.
			PlayMotionDie();
			break;
		}
	}

	public override void PlayMotionIdleStun()
	{
		switch(modeType)
		{
		default:
		case Mode.Normal:
			base.PlayMotionIdleStun();
			break;

		case Mode.Core:
			PlayMotionDie();
			break;
		}
	}

	public override void PlayMotionRun()
	{
		switch (modeType)
		{
		// In Normal mode running plays the walk motion; in Core mode nothing is played.
		case Mode.Normal:PlayMotionWalk();break;
		}
	}

	/// <summary>
	/// 形態変化
	/// </summary>
	public void ModeChange(int mode)
	{
		// Only the original or standalone instance changes mode, and a request for the current
		// mode is ignored.
		if(!IsOriginal && !IsStandalone)return;

		// 自分の変化なら
		if((int)modeType == mode) return;

		int skillId = -1;

		switch((Mode)mode)
		{
		case Mode.Normal:
			{
				skillId = GetEnemySkillId((int)ActionSlot.Rivivalact);

				for(int i = 0; i < m_coreMonsterList.Count; ++i)
				{
					if(m_coreMonsterList[i] == null)continue;
					// The main core is not told to revive; every other core is.
					if(m_coreMonsterList[i].IsMainBody)continue;

					m_coreMonsterList[i].ModeChange(mode);
				}
			}
			break;
		case Mode.Core:
			{
				skillId = GetEnemySkillId((int)ActionSlot.Dead);

				// 順番をシャッフルする
				Util.Shuffle(m_coreMonsterList);

				// 円状に自爆コアが飛ぶ
				float baseAngleY = 360.0f / m_coreMonsterList.Count;
				for(int i = 0; i < m_coreMonsterList.Count; ++i)
				{
					Monster_2045 item = m_coreMonsterList[i];
					if(item == null)continue;
					// コアが飛ぶ方向を向かせる
					item.TargetRotate = Quaternion.Euler(0, baseAngleY * i, 0);
					item.myTransform.rotation = item.TargetRotate;

					item.ModeChange(mode);
				}
			}
			break;
		}

		// どのモードでも共通
		{
			MonsterStateModeChange state = new MonsterStateModeChange(this);
			state.Setup(mode, skillId);
			// Until this state ends, Damage, Status and Death return early because they test for
			// MonsterStateModeChange.
			StateContext.SetState(state, true);
		}
	}

	public override void OnPreModeChange(int id)
	{
		switch((Mode)id)
		{
		case Mode.Normal:
			// Reviving restores full HP.
			Hp = MaxHp;
			break;

		case Mode.Core:
			// 判定を無効化
			SetHitMode(false);
			IsTargetable = false;
			HideHpBar();

			// クールダウン時パーティクリを削除
			OnCoolDownAngry();
			break;
		}
	}

	public override void OnModeChange(int id)
	{
		modeType = (Mode)id;

		// 動作タイプ
		if (null != actionTypeParameter)
		{
			actionTypeParameter.Value = (int)modeType;
		}

		switch(modeType)
		{
		case Mode.Normal:
			// 判定を有効化
			SetHitMode(true);

			IsTargetable = true;

			// Lets the revived golem become angry again.
			m_isPlayAngryEnd = false;
			controller.isStopThinking = false;
			controller.OnForceCharacterToIdle();
			controller.Thinking();
			break;

		case Mode.Core:
			// 思考を止める
			controller.isStopThinking = true;

			// 同じ方向を向かせる
			TargetRotate = myTransform.rotation;
			break;
		}
	}
}
