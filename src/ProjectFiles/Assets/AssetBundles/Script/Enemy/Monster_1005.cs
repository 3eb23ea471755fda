/*
 * Runs an enemy that cycles between a visible mode and a stealth mode, and periodically opens
 * windows for its AI to spawn allied monsters. Start reads the stage data and binds the AI's
 * shared parameters, and Update then drives two timers every frame. The popping timer arms
 * isValidPop, and the stealth timer arms isValidStealth. Stealth(true/false) switches the mode
 * through a MonsterStateModeChange state, and OnPreModeChange/OnModeChange apply the shader,
 * targetability and AI flags. Damage and Status decide which hits and ailments reach the base
 * class depending on the mode and the attacker's weapon type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_1005 : MiddleMonster
{
	private const int DEFAULT_POP_NUM = 3;

	private const float WAIT_POP_MONSTER_TIME = 30f;

	private const float WAIT_APPEAR_TIME = 12f;

	private const float DEFAULT_APPEAR_DAMAGE_RATE = 0.1f;

	private const float APPEAR_GAUGE_TIME = 5f;

	private const float STEALTH_VALID_TIME = 20f;

	private static readonly int INVALID_EFFECT_ID = 461;

	/// <summary>
	/// Template entry taken from the current stage for the monsters this enemy spawns; it stays
	/// null when the stage has no matching entry, which disables both counting and popping.
	/// </summary>
	private InGameManager.Enemy m_PopMonsterData;

	private float m_PopMonsterTimer;

	private float m_StealthTimer;

	private Material m_StealthMat;

	private bool m_IsStealth;

	/// <summary>
	/// Seconds spent in stealth since the last return to visible mode; OnModeChange(0) clears it.
	/// </summary>
	private float m_AppearTimer;

	private ConditionalChecker m_qualifiedChecker;

	/// <summary>
	/// HP loss while in stealth beyond which a status hit is forced to full faint (see Status).
	/// </summary>
	private float m_AppearDamage;

	/// <summary>
	/// HP snapshot taken on entering stealth, compared against the current HP in Status.
	/// </summary>
	private float m_HpWhenStelth;

	/// <summary>
	/// Set by Status when the enemy was bound at that moment, letting the next Damage call pass
	/// straight to the base class once.
	/// </summary>
	private bool m_IsBadStatusBeforeDamage;

	private EffectController m_AppearGaugeEffect;

	private EffectController m_DangerEffect;

	private int m_PopNum = 3;

	private float m_StealthValidTime = 20f;

	/// <summary>
	/// Body alpha used while the stealth shader is active: it falls toward 0.05 in stealth and
	/// rises back to 1 outside it.
	/// </summary>
	private float m_StealthAlpha = 1f;

	private AIRuntimeController aiRuntimeController;

	private AISystem.BoolParameter isValidPopParameter;

	private AISystem.BoolParameter isValidStealthParameter;

	private AISystem.IntParameter popCountParameter;

	private AISystem.BoolParameter isStealthParameter;

	private AISystem.BoolParameter isValidAppearAttackParameter;

	protected override void Start()
	{
		base.Start();
		Transform transform = myTransform.FindChild("body");
		this.m_StealthMat = transform.renderer.material;
		// val2 overrides the spawn count only when positive; zero or negative keeps the field's
		// initial 3.
		if (0 < this.stageEnemyData.data.val2)
		{
			this.m_PopNum = this.stageEnemyData.data.val2;
		}
		// clusterId doubles as a percent of MaxHp, e.g. MaxHp 1000 with clusterId 15 gives 150;
		// without it, 10% gives 100.
		if (0 < this.stageEnemyData.data.clusterId)
		{
			this.m_AppearDamage = (float)this.MaxHp * (float)this.stageEnemyData.data.clusterId / 100f;
		}
		else
		{
			this.m_AppearDamage = (float)this.MaxHp * 0.1f;
		}
		if (Singleton<InGameManager> .I.stages.ContainsKey(Singleton<InGameManager> .I.currentStageId))
		{
			InGameManager.Stage stage = Singleton<InGameManager> .I.stages[Singleton<InGameManager> .I.currentStageId];
			if (stage != null)
			{
				// The spawn template is the stage enemy in the same group with appear 6 whose
				// clusterId is this enemy's clusterId plus one.
				this.m_PopMonsterData = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == this.stageEnemyData.data.group && o.data.appear == 6 && o.data.clusterId == this.stageEnemyData.data.clusterId + 1);
			}
		}
		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController)
		{
			this.aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != this.aiRuntimeController)
			{
				this.isValidPopParameter = (this.aiRuntimeController.controller.GetParameter("isValidPop") as AISystem.BoolParameter);
				if (null != this.isValidPopParameter)
				{
					this.isValidPopParameter.Value = false;
				}
				this.isValidStealthParameter = (this.aiRuntimeController.controller.GetParameter("isValidStealth") as AISystem.BoolParameter);
				if (null != this.isValidStealthParameter)
				{
					this.isValidStealthParameter.Value = false;
				}
				this.isValidAppearAttackParameter = (this.aiRuntimeController.controller.GetParameter("isValidAppearAttack") as AISystem.BoolParameter);
				if (null != this.isValidAppearAttackParameter)
				{
					this.isValidAppearAttackParameter.Value = false;
				}
				this.popCountParameter = (this.aiRuntimeController.controller.GetParameter("popCount") as AISystem.IntParameter);
				if (null != this.popCountParameter)
				{
					this.popCountParameter.Value = 0;
				}
				this.isStealthParameter = (this.aiRuntimeController.controller.GetParameter("isStealth") as AISystem.BoolParameter);
				if (null != this.isStealthParameter)
				{
					// The AI flags start cleared so neither popping nor stealth is allowed until
					// their timers arm them.
					this.isStealthParameter.Value = this.m_IsStealth;
				}
			}
		}
		this.m_qualifiedChecker = new ConditionalChecker(this.stageEnemyData.param);
		this.SetVisibleWeaponAttributeBlock(4, this.m_IsStealth);
	}

	protected override void Update()
	{
		base.Update();
		// The AI runtime may not exist yet when Start runs, so the parameters are bound and reset
		// here on the first frame it appears.
		if (null == this.aiRuntimeController)
		{
			EnemyAIController enemyAIController = this.controller as EnemyAIController;
			if (null != enemyAIController)
			{
				this.aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != this.aiRuntimeController)
				{
					this.popCountParameter = (this.aiRuntimeController.controller.GetParameter("popCount") as AISystem.IntParameter);
					if (null != this.popCountParameter)
					{
						this.popCountParameter.Value = 0;
					}
					this.isValidPopParameter = (this.aiRuntimeController.controller.GetParameter("isValidPop") as AISystem.BoolParameter);
					if (null != this.isValidPopParameter)
					{
						this.isValidPopParameter.Value = false;
					}
					this.isValidStealthParameter = (this.aiRuntimeController.controller.GetParameter("isValidStealth") as AISystem.BoolParameter);
					if (null != this.isValidStealthParameter)
					{
						this.isValidStealthParameter.Value = false;
					}
					this.isValidAppearAttackParameter = (this.aiRuntimeController.controller.GetParameter("isValidAppearAttack") as AISystem.BoolParameter);
					if (null != this.isValidAppearAttackParameter)
					{
						this.isValidAppearAttackParameter.Value = false;
					}
					this.isStealthParameter = (this.aiRuntimeController.controller.GetParameter("isStealth") as AISystem.BoolParameter);
					if (null != this.isStealthParameter)
					{
						this.isStealthParameter.Value = this.m_IsStealth;
					}
				}
			}
		}
		this.UpdatePopMonster();
		this.UpdateStealth();
	}

	private void UpdatePopMonster()
	{
		if (this.m_PopMonsterData != null && null != this.popCountParameter)
		{
			// The AI sees how many spawned monsters are currently present, matched on group, val1
			// and appear of the spawn template.
			List<Character> sameGroupEnemies = Singleton<CharacterManager> .I.GetEnemies(false).FindAll((Character o) => o.stageEnemyData.data.group == this.m_PopMonsterData.data.group && o.stageEnemyData.data.val1 == this.m_PopMonsterData.data.val1 && o.stageEnemyData.data.appear == this.m_PopMonsterData.data.appear);
			this.popCountParameter.Value = sameGroupEnemies.Count;
		}
		// The timer only runs while the flag is false, so once armed it stays true until something
		// else clears it; it re-arms 30 seconds after that.
		if (null != this.isValidPopParameter && !this.isValidPopParameter.Value)
		{
			this.m_PopMonsterTimer += Singleton<TimeManager> .I.DeltaTime3D;
			if (this.m_PopMonsterTimer > 30f)
			{
				this.isValidPopParameter.Value = true;
				this.m_PopMonsterTimer = 0f;
			}
		}
	}

	private void UpdateStealth()
	{
		if (this.m_IsStealth)
		{
			// At 0.5 per second the body fades from 1 to the 0.05 floor in about 1.9 seconds.
			if (0.05f < this.m_StealthAlpha)
			{
				this.m_StealthAlpha -= 0.5f * Singleton<TimeManager> .I.DeltaTime3D;
			}
			else
			{
				this.m_StealthAlpha = 0.05f;
			}
			// After 12 seconds in stealth the AI is allowed its appear attack.
			this.m_AppearTimer += Singleton<TimeManager> .I.DeltaTime3D;
			if (this.m_AppearTimer > 12f && this.isValidAppearAttackParameter != null)
			{
				this.isValidAppearAttackParameter.Value = true;
			}
			// The gauge effect starts once more than 7 seconds have passed (12 - t < 5), i.e.
			// during the last 5 seconds before the appear attack; the null check keeps it from
			// starting twice.
			if (12f - this.m_AppearTimer < 5f && this.m_AppearGaugeEffect == null)
			{
				this.m_AppearGaugeEffect = this.PlayEffect(Monster.Effect.ShinigamiAppearGauge, "ShadowRoot", Vector3.zero);
			}
		}
		else
		{
			// Outside stealth, the stealth timer arms isValidStealth after m_StealthValidTime (20
			// seconds) while the flag is still false.
			if (null != this.isValidStealthParameter && !this.isValidStealthParameter.Value)
			{
				this.m_StealthTimer += Singleton<TimeManager> .I.DeltaTime3D;
				if (this.m_StealthTimer > this.m_StealthValidTime)
				{
					this.isValidStealthParameter.Value = true;
					this.m_StealthTimer = 0f;
				}
			}
			// Fading back in at 3 per second takes about a third of a second from 0.05; on
			// reaching 1 the outline shader replaces the stealth shader, which ends the alpha
			// updates below.
			if (1f > this.m_StealthAlpha)
			{
				this.m_StealthAlpha += 3f * Singleton<TimeManager> .I.DeltaTime3D;
				if (1f <= this.m_StealthAlpha)
				{
					this.m_StealthMat.shader = Singleton<CharacterManager> .I.outlineShader;
					this.m_StealthAlpha = 1f;
				}
			}
		}
		// Alpha is only pushed into the material while the stealth shader is on; the outline keeps
		// at least 0.2 alpha so the silhouette stays faintly visible.
		if (this.m_StealthMat.shader == Singleton<CharacterManager>.I.stealthShader)
		{
			Color statusColor = base.StatusColor;
			statusColor.a = this.m_StealthAlpha;
			base.StatusColor = statusColor;
			statusColor = this.m_StealthMat.GetColor("_OutlineColor");
			statusColor.a = Math.Max(0.2f, this.m_StealthAlpha);
			this.m_StealthMat.SetColor("_OutlineColor", statusColor);
		}
		this.SetVisibleWeaponAttributeBlock(4, this.m_IsStealth);
	}

	private void PopEnemy()
	{
		if (this.m_PopMonsterData == null)
		{
			return;
		}
		int popNum = this.m_PopNum;
		bool isSynchronize = CoopManager.IsSynchronize;
		// In a synchronized room only the owner spawns, and positions are broadcast to the others;
		// outside sync this client spawns locally.
		bool isRoomOwner = isSynchronize && Singleton<CoopManager> .I.IsRoomOwner();
		if (isSynchronize && !isRoomOwner)
		{
			return;
		}
		InGameManager.Enemy enemy = this.baseData as InGameManager.Enemy;
		if (enemy == null)
		{
			return;
		}
		QuestGenerateModel.Stage.Enemy data = enemy.data;
		if (data == null)
		{
			return;
		}
		EnemySpawnPoint enemySpawnPoint = Singleton<StageManager> .I.GetEnemySpawnPoint(data.spawnId);
		if (null == enemySpawnPoint)
		{
			return;
		}
		Dictionary<int, List<InGameManager.Enemy>> enemiesBySpawnId = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!enemiesBySpawnId.ContainsKey(this.m_PopMonsterData.data.spawnId))
		{
			enemiesBySpawnId.Add(this.m_PopMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}
		// Each copy gets isItemDroped set, and all copies go under the template's spawnId key,
		// which is the only key in the dictionary.
		for (int i = 0; i < popNum; i++)
		{
			InGameManager.Enemy newEnemy = new InGameManager.Enemy(this.m_PopMonsterData.param, this.m_PopMonsterData.data);
			newEnemy.isItemDroped = true;
			enemiesBySpawnId[newEnemy.data.spawnId].Add(newEnemy);
		}
		foreach (KeyValuePair<int, List<InGameManager.Enemy>> spawnGroup in enemiesBySpawnId)
		{
			int[] spawnedIds = Singleton<StageManager> .I.SpawnEnemies(spawnGroup, false, false);
			if (spawnedIds != null)
			{
				foreach (ValueIndexPair<int, int> indexedId in spawnedIds.Select((int v, int i) => new ValueIndexPair<int, int>(v, i)))
				{
					Character spawnedCharacter = Singleton<StageManager> .I.GetStageObject(indexedId.v) as Character;
					if (!(null == spawnedCharacter))
					{
						if (!(null == this.characterController))
						{
							// The spawned monsters are spread evenly on a ring around this enemy's
							// facing, e.g. 3 spawned gives 120-degree steps at 0, 120 and 240
							// degrees, at a distance of twice the scaled controller radius.
							float angleStep = 360f / (float)spawnedIds.Count<int>();
							Vector3 spawnPosition = this.myTransform.position + this.myTransform.rotation * Quaternion.Euler(0f, angleStep * (float)indexedId.i, 0f) * Vector3.forward * (this.characterController.radius * this.stageEnemyData.param.scale * 2f);
							spawnPosition = CharacterUtility.CorrectPosition(spawnPosition, this.myTransform.position, spawnedCharacter);
							int layerMask = 0;
							layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
							layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
							// A position with no stage floor below, or with open space to any of
							// the four horizontal directions, falls back to this enemy's own
							// position.
							if (!Physics.Raycast(new Ray(spawnPosition, Vector3.down), float.PositiveInfinity, layerMask))
							{
								spawnPosition = this.myTransform.position;
							}
							else if (!Physics.Raycast(new Ray(spawnPosition, Vector3.forward), float.PositiveInfinity, layerMask) || !Physics.Raycast(new Ray(spawnPosition, Vector3.back), float.PositiveInfinity, layerMask) || !Physics.Raycast(new Ray(spawnPosition, Vector3.right), float.PositiveInfinity, layerMask) || !Physics.Raycast(new Ray(spawnPosition, Vector3.left), float.PositiveInfinity, layerMask))
							{
								spawnPosition = this.myTransform.position;
							}
							spawnedCharacter.myTransform.position = spawnPosition;
							spawnedCharacter.myTransform.rotation = this.myTransform.rotation;
							if (null != base.TargetObject)
							{
								spawnedCharacter.AddHate(base.TargetObject, 0f, 1f);
							}
							// Other clients receive each spawned monster's final position and
							// heading.
							if (isSynchronize)
							{
								Coop_Model_Position coop_Model_Position = new Coop_Model_Position();
								coop_Model_Position.position = spawnedCharacter.myTransform.position;
								coop_Model_Position.direction = spawnedCharacter.myTransform.rotation.eulerAngles.y;
								coop_Model_Position.dest_object_id = Singleton<StageManager> .I.GetStageObjectId(spawnedCharacter);
								Singleton<CoopManager> .I.SendInGameEventPacketBroadcast<Coop_Model_Position>(coop_Model_Position, true, null);
							}
						}
					}
				}
			}
		}
	}

	public override void SetupDefaultShader()
	{
		// While stealthed the stealth shader must not be replaced by the default one.
		if (!this.m_IsStealth)
		{
			base.SetupDefaultShader();
		}
	}

	public override CharacterStateAction Skill(int skillId)
	{
		// Using any skill ends stealth first and drops to idle before the base skill starts.
		if (this.m_IsStealth)
		{
			this.Stealth(false);
			this.Idle(false);
		}
		return base.Skill(skillId);
	}

	public override void SetupAttackFlash(Refer.ActionSkillCategory skillCategory, int skillId)
	{
		// Enemy skill 5 shows a danger warning; OnActionEnd stops it.
		if (skillId == this.GetEnemySkillId(5))
		{
			this.m_DangerEffect = this.PlayEffect(Monster.Effect.ShinigamiDanger, "Root", Vector3.zero);
		}
		base.SetupAttackFlash(skillCategory, skillId);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		this.StopEffect(this.m_DangerEffect);
		this.m_DangerEffect = null;
		base.OnActionEnd(skill);
	}

	/// <summary>
	/// Stealth(true/false) is ignored without a stealth material or when already in the requested
	/// mode; mode 1 enters stealth with the act_11005010 motion, and mode 0 leaves it.
	/// </summary>
	public void Stealth(bool on)
	{
		if (null == this.m_StealthMat)
		{
			return;
		}
		if (on)
		{
			if (this.m_IsStealth)
			{
				return;
			}
			this.m_IsStealth = true;
			MonsterStateModeChange monsterStateModeChange = new MonsterStateModeChange(this);
			monsterStateModeChange.Setup(1, "act_11005010", 0f);
			this.StateContext.SetState(monsterStateModeChange, true);
		}
		else
		{
			if (!this.m_IsStealth)
			{
				return;
			}
			this.m_IsStealth = false;
			MonsterStateModeChange monsterStateModeChange2 = new MonsterStateModeChange(this);
			monsterStateModeChange2.Setup(0, string.Empty, 0f);
			this.StateContext.SetState(monsterStateModeChange2, true);
		}
	}

	/// <summary>
	/// Entering mode 1 swaps to the stealth shader, makes the enemy untargetable, records HP for
	/// the appear-damage check and tells the AI.
	/// </summary>
	public override void OnPreModeChange(int id)
	{
		if (id == 1)
		{
			this.m_StealthMat.shader = Singleton<CharacterManager> .I.stealthShader;
			this.m_IsStealth = true;
			base.IsTargetable = false;
			this.m_HpWhenStelth = this.Hp;
			if (null != this.isStealthParameter)
			{
				this.isStealthParameter.Value = this.m_IsStealth;
			}
		}
	}

	/// <summary>
	/// Leaving to mode 0 restores targeting, informs the AI, and resets the appear timer and gauge
	/// effect so the next stealth starts fresh.
	/// </summary>
	public override void OnModeChange(int id)
	{
		if (id == 0)
		{
			this.m_IsStealth = false;
			base.IsTargetable = true;
			if (null != this.isStealthParameter)
			{
				this.isStealthParameter.Value = this.m_IsStealth;
			}
			this.m_AppearTimer = 0f;
			this.StopEffect(this.m_AppearGaugeEffect);
			this.m_AppearGaugeEffect = null;
		}
	}

	/// <summary>
	/// Death clears stealth visuals and effects immediately so the corpse renders with the normal
	/// outline shader at full alpha.
	/// </summary>
	public override void Death(int skillId, StageObject attacker)
	{
		this.m_IsStealth = false;
		this.StopEffect(this.m_AppearGaugeEffect);
		this.m_AppearGaugeEffect = null;
		this.StopEffect(this.m_DangerEffect);
		this.m_DangerEffect = null;
		this.m_StealthMat.shader = Singleton<CharacterManager> .I.outlineShader;
		this.m_StealthAlpha = 1f;
		base.Death(skillId, attacker);
	}

	public override int Damage(DamageData damage)
	{
		// A pending bound-at-status flag, a current bind, attacks without a Character attacker,
		// and attacks meeting the stage's qualifying condition all reach the base class unchanged.
		if (this.m_IsBadStatusBeforeDamage)
		{
			this.m_IsBadStatusBeforeDamage = false;
			return base.Damage(damage);
		}
		if (this.IsBadStatus())
		{
			return base.Damage(damage);
		}
		Character character = damage.Attacker as Character;
		if (null == character)
		{
			return base.Damage(damage);
		}
		if (this.m_qualifiedChecker.IsValidAttackableConditional(damage.SkillId, character))
		{
			return base.Damage(damage);
		}
		// flag marks magic-type weapons: Rod, RuneSaber, or Orb when not mid-change.
		bool flag = false;
		if (character.EquipWeapon != null)
		{
			flag = (character.EquipWeapon.type == Refer.WeaponType.Rod || (character.EquipWeapon.type == Refer.WeaponType.Orb && !character.IsChangingChanger()) || character.EquipWeapon.type == Refer.WeaponType.RuneSaber);
		}
		// In stealth only magic-type weapons land; other hits are zeroed and suppressed, with no
		// hit effect, no sound and no SP gain.
		if (this.m_IsStealth)
		{
			if (!flag)
			{
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
				damage.IsIgnoreDamage = true;
				damage.HitEffect = -1;
				damage.HitSE = SoundManager.SE.None;
				damage.IsForcedCutSpAdd = true;
				return base.Damage(damage);
			}
		}
		else if (flag)
		{
			// While visible, magic-type weapons are guarded instead: a guard sound and effect 461
			// play slightly below the root, and damage is zeroed.
			Singleton<SoundManager> .I.Play(SoundManager.SE.guard, false, 0f);
			base.StopEffect(Monster_1005.INVALID_EFFECT_ID);
			EffectController effectController = base.PlayEffect(Monster_1005.INVALID_EFFECT_ID, "Root", UnityEngine.Vector3.zero);
			if (effectController != null)
			{
				effectController.LocalPosition = Vector3.down;
			}
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
			return base.Damage(damage);
		}
		return base.Damage(damage);
	}

	public override void Status(StatusData status)
	{
		if (this.IsBadStatus())
		{
			this.m_IsBadStatusBeforeDamage = true;
		}
		else
		{
			this.m_IsBadStatusBeforeDamage = false;
		}
		if (this.m_IsStealth)
		{
			Character character = status.Attacker as Character;
			// In stealth, meeting the qualifying condition or losing more HP than m_AppearDamage
			// since entering stealth forces a full faint gain of 2000.
			if (this.m_qualifiedChecker.IsValidAttackableConditional(status.SkillId, status.Attacker) || this.m_HpWhenStelth - (float)this.Hp > this.m_AppearDamage)
			{
				status.FaintGain = 2000;
				base.Status(status);
				return;
			}
			if (null != character)
			{
				bool flag = false;
				if (character.EquipWeapon != null)
				{
					flag = (character.EquipWeapon.type == Refer.WeaponType.Rod || (character.EquipWeapon.type == Refer.WeaponType.Orb && !character.IsChangingChanger()) || character.EquipWeapon.type == Refer.WeaponType.RuneSaber);
				}
				// Otherwise, in stealth only magic-type weapon users apply status; all other
				// status hits are dropped.
				if (flag)
				{
					base.Status(status);
					return;
				}
			}
		}
		else
		{
			base.Status(status);
		}
	}

	protected override void EvaluateStatusData(StatusData status)
	{
		base.EvaluateStatusData(status);
		// Only the authoritative or standalone instance breaks stealth on an undesirable status,
		// so the mode change starts from one side.
		if (base.IsOriginal || base.IsStandalone)
		{
			if (this.m_IsStealth && this.HaveUndesirableStatusForCounter())
			{
				this.Stealth(false);
			}
		}
	}

	public override bool IsStealth()
	{
		return this.m_IsStealth || base.IsStealth();
	}

	/// <summary>
	/// This enemy has no separate run motion and walks instead.
	/// </summary>
	public override void PlayMotionRun()
	{
		this.PlayMotionWalk();
	}

	private bool IsBadStatus()
	{
		return this.IsBindStatus();
	}
}
