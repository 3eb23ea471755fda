/*
 * Runs a part enemy that attaches to the Tail3_pos bone of a parent whose stage entry has the same
 * group, a val1 three lower and appear 0. If that parent is missing, has no such bone, or dies,
 * the part calls Death. It has no character controller, and its position, status and motion
 * handlers are empty, so the parent's transform alone moves it. Each damage evaluation plays a hit
 * effect at Root, and the effect id comes from val2 when val2 is positive.
 */
using UnityEngine;

public class Monster_2028 : BossMonster
{
	public override bool IsMainBody
	{
		get
		{
			return false;
		}
	}

	private InGameManager.Enemy parentEnemy;

	private Monster parentMonster;

	/// <summary>
	/// Default effect id, replaced in Start by GetDamageEffectId.
	/// </summary>
	private int m_damageEffectId = 2138;

	protected override void Awake()
	{
		base.Awake();
		// This part uses a damage capsule on Root instead of the sphere used by the hand parts.
		AddDamageCapsule(SearchTransform("Root"), 0.7f, Vector3.zero, 4f);
	}

	public override void SetHitMode(bool bHit)
	{
		base.SetHitMode(bHit);
		Transform rootBone = SearchTransform("Root");
		// Hit mode switches Root's layer between Monster and CharacterIgnore, so the capsule
		// follows it.
		if (bHit)
		{
			rootBone.gameObject.layer = LayerMask.NameToLayer("Monster");
		}
		else
		{
			rootBone.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
		}
	}

	protected override void Start()
	{
		base.Start();
		InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
		if (stage != null)
		{
			parentEnemy = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 - 3 && o.data.appear == 0);
		}
		m_damageEffectId = GetDamageEffectId(stageEnemyData.data.val2);
		// Running UpdateMonster at once lets the part attach to its parent, or die, before its
		// first Update.
		UpdateMonster();
	}

	protected override CharacterController SetupCharacterController()
	{
		return null;
	}

	protected override void Update()
	{
		base.Update();
		UpdateMonster();
	}

	public override void UpdatePosition()
	{
	}

	public override void Status(StatusData status)
	{
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		PlayEffect(m_damageEffectId, "Root", Vector3.zero);
		return base.EvaluateDamageData(damage);
	}

	protected void UpdateMonster()
	{
		if (null == parentMonster)
		{
			parentMonster = (Singleton<CharacterManager>.I.GetEnemiesFromGroup(base.GroupID).Find((Character o) => o.stageEnemyData == parentEnemy) as Monster);
			if (null != parentMonster)
			{
				Transform tailTransform = parentMonster.SearchTransform("Tail3_pos");
				if (null != tailTransform)
				{
					// Zero local position and rotation fix the part onto the parent's tail bone
					// from then on.
					base.myTransform.parent = tailTransform;
					base.myTransform.localPosition = Vector3.zero;
					base.myTransform.localRotation = Quaternion.identity;
				}
				else
				{
					// Dropping the parent when the tail bone is missing lets the death check below
					// handle it.
					parentMonster = null;
				}
			}
			// Only original or standalone instances call Death, and others keep looking each
			// frame. For example, if no parent entry exists at Start, an original part dies right
			// away.
			if (null == parentMonster && !IsDead() && (IsOriginal || IsStandalone))
			{
				Death();
			}
		}
		else if (parentMonster.IsDead() && !IsDead() && (IsOriginal || IsStandalone))
		{
			Death();
		}
	}

	public override void PlayMotionIdle()
	{
	}

	public override void PlayMotionIdleStun()
	{
	}

	public override void PlayMotionWalk()
	{
	}

	public override void PlayMotionRun()
	{
	}

	public override void PlayMotionDamage()
	{
	}

	public override void PlayMotionGuard()
	{
	}

	public override void ShowExplamationMark()
	{
	}

	private static int GetDamageEffectId(int effectId)
	{
		// Example: a val2 of 0 or less uses 2138, and a val2 of 7 uses 7.
		return (effectId > 0) ? effectId : 2138;
	}
}
