/*
 * A switch belt conveyor that only reacts to hits that pass a ConditionalChecker built from its
 * placement data. A failing hit plays a guard sound and effect instead. In a co-op session that
 * guard is broadcast, and other clients replay it through HandleCoopEvent without sending it
 * again. A passing hit sets IsUnlock and then runs the base switch reaction; a later logic change
 * unlocks the checker and shrinks the crystal child away. SetupQuestData must run before any hit,
 * because every check goes through the checker it creates.
 */
using UnityEngine;

public class ConditionalSwitchBeltConveyor : SwitchBeltConveyor
{
	private EffectController m_GurdEffect;
	private ConditionalChecker m_conditionalChecker;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		// baseData is filled by the base SetupQuestData call above, so the cast must come after
		// it; if baseData is not a PlacementObject, the checker is constructed with null.
		var generatedData = baseData as InGameManager.PlacementObject;

		m_conditionalChecker = new ConditionalChecker(generatedData);
	}

	protected override void HitReaction(Collider collider)
	{
		var ac = collider.gameObject.GetComponent<AttackCollision>();

		HitReaction_Impl(ac);
	}

	protected override void HitReaction(AttackCollision ac)
	{
		HitReaction_Impl(ac);
	}

	private void HitReaction_Impl(AttackCollision ac)
	{
		if (m_conditionalChecker.IsValidAttackable(ac))
		{
			// Set before the base reaction runs; OnLogicChange needs this flag together with a
			// still-locking checker before it unlocks and removes the crystal.
			IsUnlock = true;
			base.HitReaction(ac);
		}
		else
		{
			PlayGurdReaction(true);
		}
	}

	protected override void OnLogicChange()
	{
		base.OnLogicChange();

		// IsLocking gates the unlock, so the crystal animation runs only while the checker still
		// reports itself locked.
		if (IsUnlock && m_conditionalChecker.IsLocking())
		{
			m_conditionalChecker.UnLock();
			DisappearCrystal();
		}
	}
	
	protected virtual void DisappearCrystal()
	{
		foreach (Transform child in transform)
		{
			if (child.name.Equals("crystal_disappear"))
			{
				iTween.ScaleTo(child.gameObject, iTween.Hash("scale", Vector3.zero, "delay", 0.1f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInBack));
			}
		}
	}

	private void PlayGurdReaction(bool isSync)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);

		if (m_GurdEffect != null)
		{
			// Any guard effect still showing is destroyed first, so rapid blocked hits leave at
			// most one guard effect on this object.
			Singleton<EffectManager>.I.Destroy(m_GurdEffect, true);
			m_GurdEffect = null;
		}

		m_GurdEffect = Singleton<EffectManager>.I.Create(
			EffectManager.Effect.PuzzleSwitchSkillAtk,
			transform);
		m_GurdEffect.LocalScale = myTransform.lossyScale;
		m_GurdEffect.Parent = myTransform;

		bool is_valid_coop_and_coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// isSync is false when replaying a received CONDITIONAL_GUARD packet, which stops clients
		// from broadcasting the guard back.
		if (isSync)
		{
			if (is_valid_coop_and_coop)
			{
				Coop_Model_ConditionalGuard model = new Coop_Model_ConditionalGuard();

				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ConditionalGuard>(model);
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_GurdEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_GurdEffect, true);
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		PACKET_TYPE packet_type = model.packet_type;
		if (packet_type != PACKET_TYPE.CONDITIONAL_GUARD)
		{
			return base.HandleCoopEvent(model);
		}

		PlayGurdReaction(false);
		return true;
	}

	protected override bool IsValidAttackCollision(AttackCollision ac)
	{
		// Both the collision check and the damage check go to the checker, together with
		// IsAttackable and the placement data.
		return m_conditionalChecker.IsValidAttackCollisionForPlacementObject(ac,IsAttackable,baseData);
	}

	protected override bool IsValidDamage(Collider collider)
	{
		return m_conditionalChecker.IsValidDamageForPlacementObject(collider,IsAttackable,baseData);
	}
}
