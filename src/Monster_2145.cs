/*
 * Runs a multi-mode boss that reads its mode entries from the current stage and summons two part
 * monsters, attached at the j_jaw and j_tail_03 transforms. Only one of body or parts can take
 * damage at a time. Setup on Start builds m_modeDataList, binds the AI "mode" parameter, applies
 * mode index 0 and summons the parts, which register back through AddDamageableParts. Each Update
 * retries the AI binding, ends a summon phase once no extra popped enemies remain, and makes
 * damageable the target nearest the local player. ModeChange, OnPreModeChange and OnModeChange
 * share m_modeIndex with the setup methods.
 */
using AISystem;
using System.Collections.Generic;
using UnityEngine;

public class Monster_2145 : BossMonster
{
	private const string PARAM_KEY_HAS_TAIL = "isTailActive";

	private const string PARAM_KEY_HAS_HORN = "isHornActive";

	/// <summary>
	/// One stage enemy entry accepted by IsModeData, paired with the mode number that
	/// CreateModeDataList assigns to it.
	/// </summary>
	public class ModeData
	{
		public InGameManager.Enemy EnemyData;

		public int Mode;
	}

	/// <summary>
	/// Supplies the suffix for the "OnDeadPartial_" message: a part's cluster offset minus one
	/// selects the member, so offset 1 gives PARTS_HORN and offset 2 gives PARTS_TAIL.
	/// </summary>
	private enum PartsKey
	{
		PARTS_HORN,
		PARTS_TAIL,
		PARTS_MAX
	}

	private Animator m_animator;

	private int m_modeIndex;

	private List<ModeData> m_modeDataList = new List<ModeData>();

	/// <summary>
	/// Whether the body itself takes damage. SetBodyDamageable acts only when the requested value
	/// differs, and IsStealth and IsEnableCreateAreaAttack read this flag.
	/// </summary>
	private bool m_isDamageable;

	/// <summary>
	/// When false, UpdateDamageablePart makes the body and every part undamageable. When true, only
	/// the one nearest the local player is damageable.
	/// </summary>
	private bool m_isDamageableAll;

	private bool m_isDuringSummon;

	/// <summary>
	/// Filled by AddDamageableParts and shrunk by OnDestroyPartialMonster. A part's list position
	/// plus one is its index in GetCurrentDamageablePartIndex.
	/// </summary>
	private List<Monster_2152> m_damageablePartsList = new List<Monster_2152>();

	/// <summary>
	/// Bound by SetupAIController and stays null until the AI runtime controller exists, so every
	/// write to it is guarded.
	/// </summary>
	private IntParameter modeIndexParameter;

	/// <summary>
	/// Scratch values reused every frame by UpdateDamageablePart and GetCurrentDamageablePartIndex.
	/// </summary>
	private int m_tmpIndex;

	private Vector3 m_tmpPartPos;

	private float m_tmpDis;

	private float m_tmpMinDis;

	private const int CLUSTER_ID_MODE_DATA_MIN = 3;

	private const int CLUSTER_ID_MODE_DATA_MAX = 5;

	private const int SKILL_NO_MODE_CHANGE_START = 10;

	/// <summary>
	/// Indexed by the cluster id passed to SummonPartsMonster. Entry 0 is never used because
	/// summoning starts at 1.
	/// </summary>
	public static readonly string[] ATTACH_TRANS_NAMES = new string[3]
	{
		string.Empty,
		"j_jaw",
		"j_tail_03"
	};

	public static readonly string[] PARTS_TRANS_NAMES = new string[3]
	{
		string.Empty,
		"break01",
		"break02"
	};

	/// <summary>
	/// Returned by ForceExecActionObjectName. Several entries match method names in this class,
	/// such as SetHitMode, ModeChange and SetIsDuringSummon.
	/// </summary>
	private string[] execActionObjectName = new string[8]
	{
		"\u30e2\u30f3\u30b9\u30bf\u30fc\u30d1\u30e9\u30e1\u30fc\u30bfBool\u8a2d\u5b9a",
		"SetTargetable",
		"SetHitMode",
		"SetNodeActive",
		"SummonPartsMonsters",
		"SetHitAndTargetAllParts",
		"ModeChange",
		"SetIsDuringSummon"
	};

	protected override void SetupShadow()
	{
		// Searches for the "Root" shadow only when no shadows were assigned beforehand.
		if (shadows.Count == 0)
		{
			string[] names = new string[1]
			{
				"Root"
			};
			SearchShadows(names, myTransform, ref shadows);
		}
		base.SetupShadow(2f);
	}

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	public override bool IsShowBossAppearLogo()
	{
		return false;
	}

	public override void OnIdleStart()
	{
		base.OnIdleStart();
		// Keeps the legacy Animation running even while off-screen, here and when an action
		// starts.
		base.animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	public override void OnActionStart(ActionSkillTable.Data skill)
	{
		base.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		base.OnActionStart(skill);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Toggles the collider of each part still in the list off and back on when an action ends.
		foreach (Monster_2152 damageablePartsList in m_damageablePartsList)
		{
			damageablePartsList.collider.enabled = false;
			damageablePartsList.collider.enabled = true;
		}
	}

	protected override void Start()
	{
		base.Start();
		Setup();
	}

	/// <summary>
	/// The order matters: the mode list must exist before SetupAIController and
	/// SetupModeChangeOnStart index it with m_modeIndex. At least one matching stage enemy is
	/// needed, because index 0 is read directly. The avoid-instant-death HP target of 1 keeps the
	/// boss alive until the last mode removes that behaviour.
	/// </summary>
	private void Setup()
	{
		m_animator = GetComponentInChildren<Animator>();
		m_isDamageable = true;
		CreateModeDataList();
		SetupAIController();
		SetupModeChangeOnStart(0);
		SetupModeChangeOnComplete();
		SetAvoidInstantDeathTargetHp(1);
		SetHitAndTargetAllParts(true);
		SummonPartsMonsters();
	}

	private void CreateModeDataList()
	{
		InGameManager.Stage currentStageData = Singleton<InGameManager>.I.GetCurrentStageData();
		for (int i = 0; i < currentStageData.enemies.Count; i++)
		{
			InGameManager.Enemy enemy = currentStageData.enemies[i];
			if (IsModeData(enemy))
			{
				ModeData modeData = new ModeData();
				modeData.EnemyData = enemy;
				m_modeDataList.Add(modeData);
			}
		}
		// Modes are numbered down from the last entry, starting at 5 - 3 + 1 = 3. Three entries
		// get 1, 2 and 3; two entries get 2 and 3.
		int mode = CLUSTER_ID_MODE_DATA_MAX - CLUSTER_ID_MODE_DATA_MIN + 1;
		for (int index = m_modeDataList.Count - 1; index >= 0; index--)
		{
			m_modeDataList[index].Mode = mode;
			mode--;
		}
	}

	private bool IsModeData(InGameManager.Enemy enemyData)
	{
		if (enemyData.data.group != GroupID)
		{
			return false;
		}
		// Accepts same-group enemies whose cluster id lies between this boss's own cluster id plus
		// 3 and plus 5, inclusive. For example, own cluster 10 accepts 13, 14 and 15.
		int minClusterId = stageEnemyData.data.clusterId + 3;
		int maxClusterId = stageEnemyData.data.clusterId + 5;
		if (enemyData.data.clusterId < minClusterId || enemyData.data.clusterId > maxClusterId)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Applies a mode in one step. It sets the animator and AI mode number, sets defence data keyed
	/// by the mode index, sets max HP from that mode's enemy entry with a full heal, and fully
	/// heals every part. Unlike SetupModeChangeOnStart, it sets the animator and heals parts on
	/// every instance.
	/// </summary>
	private void SetupMode(int modeIndex)
	{
		m_modeIndex = modeIndex;
		int mode = m_modeDataList[m_modeIndex].Mode;
		m_animator.SetInteger("mode", mode);
		if (modeIndexParameter != null)
		{
			modeIndexParameter.Value = mode;
		}
		// The key is the mode index, and the second argument is 3 plus the index, matching the
		// offset range IsModeData accepts.
		SetupDefenceDataParam(m_modeIndex, 3 + m_modeIndex);
		SetDefenceDataParamCurrentKey(m_modeIndex);
		MaxHp = (int)m_modeDataList[m_modeIndex].EnemyData.param.hp;
		HealData param = new HealData(MaxHp);
		Heal(param);
		foreach (Monster_2152 damageablePartsList in m_damageablePartsList)
		{
			param = new HealData(damageablePartsList.MaxHp);
			damageablePartsList.Heal(param);
		}
		SetParameterBool("isTailActive", true);
		SetParameterBool("isHornActive", true);
		// Reaching the last mode removes avoid-instant-death, so HP loss in this mode can kill the
		// boss.
		if (m_modeIndex + 1 == m_modeDataList.Count && behaviourAvoidInstantDeath != null)
		{
			RemoveBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath);
			behaviourAvoidInstantDeath = null;
		}
	}

	/// <summary>
	/// Handles the first half of a mode change: stats, HP and part heals. It leaves the animator
	/// alone, and SetupModeChangeOnComplete sets it later. Part heals run only when not
	/// synchronized, or on the original or standalone instance.
	/// </summary>
	private void SetupModeChangeOnStart(int modeIndex)
	{
		m_modeIndex = modeIndex;
		int mode = m_modeDataList[m_modeIndex].Mode;
		if (modeIndexParameter != null)
		{
			modeIndexParameter.Value = mode;
		}
		SetupDefenceDataParam(m_modeIndex, 3 + m_modeIndex);
		SetDefenceDataParamCurrentKey(m_modeIndex);
		MaxHp = (int)m_modeDataList[m_modeIndex].EnemyData.param.hp;
		HealData param = new HealData(MaxHp);
		Heal(param);
		if (!CoopManager.IsSynchronize || IsOriginal || IsStandalone)
		{
			foreach (Monster_2152 damageablePartsList in m_damageablePartsList)
			{
				param = new HealData(damageablePartsList.MaxHp);
				damageablePartsList.Heal(param);
			}
		}
		SetParameterBool("isTailActive", true);
		SetParameterBool("isHornActive", true);
		if (m_modeIndex + 1 == m_modeDataList.Count && behaviourAvoidInstantDeath != null)
		{
			RemoveBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath);
			behaviourAvoidInstantDeath = null;
		}
	}

	private void SetupModeChangeOnComplete()
	{
		int mode = m_modeDataList[m_modeIndex].Mode;
		m_animator.SetInteger("mode", mode);
	}

	private void SetupAIController()
	{
		// Called from Setup and from every Update, so binding succeeds as soon as the AI runtime
		// controller is available. After that it returns at once.
		if (!(modeIndexParameter != null))
		{
			EnemyAIController enemyAIController = controller as EnemyAIController;
			if (enemyAIController != null && enemyAIController.aiRuntimeController != null)
			{
				modeIndexParameter = (enemyAIController.aiRuntimeController.controller.GetParameter("mode") as IntParameter);
				modeIndexParameter.Value = m_modeDataList[m_modeIndex].Mode;
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		SetupAIController();
		// A summon phase ends, returning the boss to idle, only on the logic-owning instance and
		// only once GetPopEnemyCount reaches zero.
		if (m_isDuringSummon && (!CoopManager.IsSynchronize || IsOriginal || IsStandalone) && !IsDead() && GetPopEnemyCount() == 0)
		{
			Idle(false);
			SetIsDuringSummon(false);
		}
		UpdateDamageablePart();
	}

	private int GetPopEnemyCount()
	{
		// Subtracts one for each of the horn and tail parameters still true, so the summoned parts
		// are not counted. For example, 3 popped with both active leaves 1.
		int count = GetPopEnemyParamPopedCountAll();
		if (GetParameter<bool>("isHornActive"))
		{
			count--;
		}
		if (GetParameter<bool>("isTailActive"))
		{
			count--;
		}
		return count;
	}

	private void UpdateDamageablePart()
	{
		if (!m_isDamageableAll)
		{
			SetBodyDamageable(false);
			// i - 1 walks list indices 0 through Count - 1, while i stays aligned with the part
			// index from GetCurrentDamageablePartIndex.
			for (int i = 1; i - 1 < m_damageablePartsList.Count; i++)
			{
				SetPartsDamageable(i - 1, false);
			}
		}
		else if (Singleton<CharacterManager>.IsValid())
		{
			Character myChara = Singleton<CharacterManager>.I.myChara;
			if (!(myChara != null))
			{
				return;
			}
			// Index 0 means the body, and index i means m_damageablePartsList[i - 1]. Exactly one
			// of them ends up damageable.
			m_tmpIndex = GetCurrentDamageablePartIndex(myChara.myTransform.position);
			SetBodyDamageable(m_tmpIndex == 0);
			for (int i = 1; i - 1 < m_damageablePartsList.Count; i++)
			{
				SetPartsDamageable(i - 1, i == m_tmpIndex);
			}
		}
	}

	/// <summary>
	/// Returns 0 for the body, or list position plus one for the nearest part, by squared
	/// horizontal distance. Null entries are skipped, and ties keep the earlier candidate (the body
	/// first) because the comparison is strict. Example: body 16, horn 9, tail 25 returns 1.
	/// </summary>
	private int GetCurrentDamageablePartIndex(Vector3 playerPos)
	{
		int result = 0;
		m_tmpPartPos = myTransform.position;
		m_tmpMinDis = Util.SqrMagnitudeIgnoreHeight(playerPos, m_tmpPartPos);
		for (int i = 1; i - 1 < m_damageablePartsList.Count; i++)
		{
			Monster_2152 part = m_damageablePartsList[i - 1];
			if (!(part == null))
			{
				m_tmpPartPos = part.myTransform.position;
				m_tmpDis = Util.SqrMagnitudeIgnoreHeight(playerPos, m_tmpPartPos);
				if (m_tmpMinDis > m_tmpDis)
				{
					result = i;
					m_tmpMinDis = m_tmpDis;
				}
			}
		}
		return result;
	}

	private void SetBodyDamageable(bool isDamageable)
	{
		if (m_isDamageable != isDamageable)
		{
			// Changes damage, targeting and hit layer together, so the body's state stays
			// consistent.
			IsNoDamage = !isDamageable;
			SetTargetable(isDamageable);
			m_isDamageable = isDamageable;
			SetHitMode(isDamageable);
		}
	}

	public override void SetHitMode(bool bHit)
	{
		if (bHit)
		{
			// A hittable body uses the "Monster" layer and enables HitForOtherChara. Otherwise it
			// uses "CharacterIgnore" and that child is disabled.
			base.gameObject.layer = LayerMask.NameToLayer("Monster");
			SearchTransform("HitForOtherChara").gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
			SearchTransform("HitForOtherChara").gameObject.SetActive(false);
		}
	}

	private void SetPartsDamageable(int index, bool isDamageable)
	{
		m_damageablePartsList[index].SetDamageable(isDamageable);
	}

	public void AddDamageableParts(Monster_2152 part)
	{
		m_damageablePartsList.Add(part);
	}

	public override string GetPartsTransformName(int index)
	{
		return PARTS_TRANS_NAMES[index];
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		behaviourAvoidInstantDeath = (CreateBehaviour(MonsterBehaviour.BehaviourType.AvoidInstantDeath) as MonsterBehaviourAvoidInstantDeath);
	}

	/// <summary>
	/// After a lethal hit is avoided, body and parts become undamageable, statuses are cleared and
	/// "OnDown" fires. OnModeChange later sets the all-parts flag again.
	/// </summary>
	public override void OnAvoidInstantDeath()
	{
		SetHitAndTargetAllParts(false);
		RemoveStatusAll();
		OnMessageTrriger("OnDown");
	}

	public void ModeChange(int currentMode)
	{
		// Skill number 10 starts a mode change. Nothing happens if the boss is dead or the skill
		// id is not positive.
		int enemySkillId = GetEnemySkillId(10);
		if (!IsDead() && enemySkillId > 0)
		{
			for (int i = 0; i < m_modeDataList.Count; i++)
			{
				ModeData modeData = m_modeDataList[i];
				// Picks the entry whose mode is one above currentMode and passes its list index to
				// the state. When currentMode is already the highest, nothing matches.
				if (modeData.Mode == currentMode + 1)
				{
					MonsterStateModeChange monsterStateModeChange = new MonsterStateModeChange(this);
					monsterStateModeChange.Setup(i, enemySkillId);
					StateContext.SetState(monsterStateModeChange);
				}
			}
		}
	}

	public override void OnPreModeChange(int id)
	{
		SetupModeChangeOnStart(id);
	}

	public override void OnModeChange(int id)
	{
		if (!IsDead())
		{
			SetupModeChangeOnComplete();
			SetHitAndTargetAllParts(true);
		}
	}

	protected override QuestGenerateModel.Monster GetMonsterDataForSkillList()
	{
		int currentMonsterId = (int)m_modeDataList[m_modeIndex].EnemyData.param.monsterId;
		// Uses the generated quest monster whose id matches the current mode's monster id. Find
		// yields null when none matches.
		return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.monsters.Find((QuestGenerateModel.Monster o) => o.id == currentMonsterId);
	}

	public override MonsterTable.Data GetMonsterData()
	{
		// Prefers the active defence key's monster data, so stats follow the current mode.
		DefenceDataParam defenceDataParam = GetDefenceDataParam(defenceDataParamCurrentKey);
		if (defenceDataParam != null)
		{
			return defenceDataParam.MonsterData;
		}
		return base.GetMonsterData();
	}

	private void SummonPartsMonsters()
	{
		// Summons cluster ids 1 and 2, skipping the empty first attachment name.
		for (int i = 0; i < ATTACH_TRANS_NAMES.Length - 1; i++)
		{
			SummonPartsMonster(i + 1);
		}
	}

	private void SummonPartsMonster(int clusterId)
	{
		// The cluster id doubles as the pop parameter key.
		int key = clusterId;
		SetupPopEnemyParam(key, clusterId);
		SetPopEnemyParamTransform(key, ATTACH_TRANS_NAMES[clusterId]);
		PopEnemyWithPopEnemyParam(key);
	}

	public override void OnDestroyPartialMonster(Monster monster)
	{
		Monster_2152 part = monster as Monster_2152;
		if (!(part == null))
		{
			// For example, an offset of 2 sends "OnDeadPartial_PARTS_TAIL". The part is removed
			// from the list before the message, so damage selection stops considering it.
			int clusterOffset = monster.stageEnemyData.data.clusterId - stageEnemyData.data.clusterId;
			m_damageablePartsList.Remove(part);
			OnMessageTrriger("OnDeadPartial_" + (PartsKey)(clusterOffset - 1));
		}
	}

	public void SetAnimatorInteger(object[] args)
	{
		// args must hold a string name and a boxed int value. The animator is fetched here if
		// Setup has not yet run.
		string stateName = (string)args[0];
		int value = (int)args[1];
		if (m_animator == null)
		{
			m_animator = GetComponentInChildren<Animator>();
		}
		if (m_animator != null)
		{
			m_animator.SetInteger(stateName, value);
		}
	}

	public override bool IsStealth()
	{
		return !m_isDamageable;
	}

	protected override bool IsEnableCreateAreaAttack()
	{
		return m_isDamageable;
	}

	public void SetHitAndTargetAllParts(bool enable)
	{
		m_isDamageableAll = enable;
	}

	public void SetIsDuringSummon(bool enable)
	{
		m_isDuringSummon = enable;
	}
}
