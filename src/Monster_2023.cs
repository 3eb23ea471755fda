/*
 * Boss that catches nearby friends and, on its first death, performs a final skill before really
 * dying. Death switches it into last-skill mode, where only enemy skill 9 runs and damage and
 * status effects are ignored; OnActionEnd then calls the base death. StartCatch sets a catch point
 * and radius that UpdateCatch checks each frame. CatchDamage hurts held and nearby friends, and
 * EndCatch or an action's release turns catching off. The IsLastSkill AI parameter mirrors the
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_2023 : BossMonster
{
	private float catcherRadius;

	private bool isLastSkill;

	private AIRuntimeController aiRuntimeController;

	private AISystem.BoolParameter isLastSkillParameter;

	protected override void Awake()
	{
		base.Awake();
		RotateSpeed = 0.85f;
	}

	protected override void Start()
	{
		base.Start();

		EnemyAIController m = controller as EnemyAIController;
		if (null != m)
		{
			aiRuntimeController = m.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				isLastSkillParameter = aiRuntimeController.GetParameter("IsLastSkill") as AISystem.BoolParameter;
				if (null != isLastSkillParameter)
				{
					isLastSkillParameter.Value = isLastSkill;
				}
			}
		}
	}

	protected override void SetupShadow()
	{
		Transform spots = SearchTransform("Root");
		if (null == spots)
		{
			return;
		}

		shadows.Add(spots.gameObject);
		base.SetupShadow(2.0f);
	}

	protected override void Update()
	{
		base.Update();

		// Runs only until the controller is found. The first success syncs IsLastSkill and resets
		// the boss to a visible, hittable idle state with nothing caught.
		if (aiRuntimeController == null)
		{
			EnemyAIController m = controller as EnemyAIController;
			if (null != m)
			{
				aiRuntimeController = m.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					isLastSkillParameter = aiRuntimeController.GetParameter("IsLastSkill") as AISystem.BoolParameter;
					if (null != isLastSkillParameter)
					{
						isLastSkillParameter.Value = isLastSkill;
					}

					ReleaseAllCatchCharacter(false);
					SetHitMode(true);
					SetShowRender(true);
					Idle(false);
				}
			}
		}

		UpdateCatch();
	}

	/// <summary>
	/// Active only between StartCatch and EndCatch. It takes at most one friend, and only while the
	/// held list exists and is empty; the first locally controlled, non-predation friend within
	/// catcherRadius is caught.
	/// </summary>
	protected void UpdateCatch()
	{
		if (0f >= catcherRadius || null == CatchTransform)
		{
			return;
		}

		Character[] charaGetCharacters = GetCatchCharacters();
		if (charaGetCharacters == null) return;
		if (0 < charaGetCharacters.Length) return;

		var charas = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (var chara in charas)
		{
			if (!chara.IsOriginal && !chara.IsStandalone) continue;
			if (chara.IsPredation()) continue;

			if ((chara.GetCenterPosition() - CatchTransform.position).sqrMagnitude < (catcherRadius * catcherRadius)
				&& CatchCharacter(chara))
			{
				break;
			}
		}
	}

	/// <summary>
	/// args holds the name of the holding transform and a radius, which is scaled by the entry's
	/// scale: radius 2 at scale 1.5 gives 3.
	/// </summary>
	void StartCatch(object[] args)
	{
		string name = (string)args[0];
		float radius = (float)args[1];

		ReleaseAllCatchCharacter(false);

		Transform catchTrans = SearchTransform(name);
		if (null == catchTrans)
			return;

		SetCatchTransform(catchTrans);
		float scale = 1;
		if (stageEnemyData != null)
		{
			scale = stageEnemyData.param.scale;
		}
		catcherRadius = scale * radius;
	}

	/// <summary>
	/// Damages held characters plus any locally controlled friend within dmgRadius times scale of
	/// the catch point, each only once.
	/// </summary>
	public void CatchDamage(object[] args)
	{
		if (currentAttack == null)
			return;
		if (null == CatchTransform)
			return;

		int attackId = (int)args[0];
		float dmgRadius = (float)args[1];

		Vector3 pos = CatchTransform.position;
		float scale = stageEnemyData.param.scale;
		float range = scale * dmgRadius;

		var originCharas = new List<Character>(GetCatchCharacters());
		var charas = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (var chara in charas)
		{
			if (!chara.IsOriginal && !chara.IsStandalone) continue;
			if (originCharas.Contains(chara)) continue;

			if ((chara.GetCenterPosition() - pos).sqrMagnitude < range * range)
			{
				originCharas.Add(chara);
			}
		}

		AttackCollision collision = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one);
		foreach (var t in originCharas)
		{
			t.BeHurt(t.GetWeakPointTransform(this).gameObject, collision);
		}
	}

	void EndCatch()
	{
		catcherRadius = 0f;
	}

	void ReleaseCatch()
	{
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}

	public override CharacterStateAction Skill(int skillId)
	{
		if (isLastSkill && GetEnemySkillId(9) != skillId)
		{
			return null;
		}
		return base.Skill(skillId);
	}

	/// <summary>
	/// Items drop on every call. For the original or standalone copy, the first call starts enemy
	/// skill 9 instead of dying, and later calls return early.
	/// </summary>
	public override void Death()
	{
		DropItems(items.ToArray());

		if (!IsOriginal && !IsStandalone) return;

		if (isLastSkill)
		{
			return;
		}

		Idle(false);
		isLastSkill = true;
		if (null != isLastSkillParameter)
		{
			isLastSkillParameter.Value = isLastSkill;
		}
		Skill(GetEnemySkillId(9));
	}

	/// <summary>
	/// No knockback below 30% HP: with MaxHp 1000, Hp 299 is under 300 and blocks it.
	/// </summary>
	protected override bool CanKnockBack()
	{
		if (Hp < (int)(this.MaxHp * 0.3f))
		{
			return false;
		}
		return base.CanKnockBack();
	}

	public override void Status(StatusData status)
	{
		if (isLastSkill)
		{
			return;
		}
		base.Status(status);
	}

	public override int Damage(DamageData damage)
	{
		if (isLastSkill)
		{
			return 0;
		}
		return base.Damage(damage);
	}

	/// <summary>
	/// When the final skill ends, the original or standalone copy dies for real.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		SetHitMode(true);
		base.OnActionEnd(skill);

		if (IsOriginal || IsStandalone)
		{
			if (isLastSkill)
			{
				base.Death();
			}
		}
	}

	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		EndCatch();
		base.OnActionEndRelease(skill);
	}

	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
}
