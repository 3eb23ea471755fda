/*
 * A treasure box that only opens for hits passing a ConditionalChecker built from its treasure-box
 * data in Start. A blocked hit plays a guard sound and effect and, in co-op, broadcasts a guard
 * packet that other clients replay locally. A null collider skips the check and goes straight to
 * the base reaction. The TREASUREBOX_CRUSH packet handler relies on this to apply a remote crush
 * with syncing turned off.
 */
using UnityEngine;

public class ConditionalTreasureBox : TreasureBox
{
	private EffectController guardEffect;
	private ConditionalChecker m_qualifiedChecker;

	protected override void Start()
	{
		base.Start();
		// The checker is created only here, so every hit path relies on Start having already run.
		m_qualifiedChecker = new ConditionalChecker(inGameTreasureBox);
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

	protected override void HitReaction(Collider collider, bool isRequiredSync = true)
	{
		HitReaction_Impl(collider, isRequiredSync);
	}

	private void HitReaction_Impl(AttackCollision ac)
	{
		if (m_qualifiedChecker.IsValidAttackable(ac))
		{
			base.HitReaction(ac);
		}
		else
		{
			PlayGurdReaction(true);
		}
	}

	private void HitReaction_Impl(Collider collider, bool isRequiredSync = true)
	{
		// A null collider has no attacker to check, so it is passed through without a check; the
		// crush packet handler depends on this.
		if (collider == null)
		{
			base.HitReaction(collider, isRequiredSync);
			return;
		}

		var ac = collider.gameObject.GetComponent<AttackCollision>();

		if (m_qualifiedChecker.IsValidAttackable(ac))
		{
			base.HitReaction(collider, isRequiredSync);
		}
		else
		{
			PlayGurdReaction(true);
		}
	}
	
		private void PlayGurdReaction(bool isSync)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);

		if (guardEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(guardEffect, true);
			guardEffect = null;
		}

		guardEffect = Singleton<EffectManager>.I.Create(
			EffectManager.Effect.PuzzleSwitchSkillAtk,
			transform);
		// Here the effect keeps unit scale, unlike the conveyor's guard effect, which copies the
		// object's world scale.
		guardEffect.LocalScale = Vector3.one;
		guardEffect.Parent = myTransform;

		bool is_valid_coop_and_coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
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
	
		public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
			case PACKET_TYPE.TREASUREBOX_CRUSH:
			{
				// Syncing is off so that a crush received from another client is applied locally
				// without being sent out again.
				HitReaction((Collider)null, false);
			}
			break;

			case PACKET_TYPE.CONDITIONAL_GUARD:
			{
				PlayGurdReaction(false);
			}
			break;

			default:
				return (base.HandleCoopEvent(model));
		}
		return true;
	}
}
