/*
 * Puts a ConditionalChecker gate in front of an AttackOnOffSwitch. A hit that passes the checker
 * sets IsUnlock and reaches the base reaction. A failed hit plays a guard sound and effect and
 * broadcasts a guard packet; peers replay the packet locally without sending it on. On a logic
 * change after unlocking, the checker unlocks once and crystal children shrink away, and attack
 * and damage validity are decided by the checker.
 */
using System;

using UnityEngine;

public class ConditionalAttackOnOffSwitch : AttackOnOffSwitch
{
	public ConditionalAttackOnOffSwitch()
	{
	}
	/// <summary>
	/// At most one guard effect is alive; a new guard destroys the previous one first.
	/// </summary>
	EffectController m_GurdEffect;

	ConditionalChecker m_conditionalChecker;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;
		m_conditionalChecker = new ConditionalChecker(po);
	}

	protected override void HitReaction(Collider collider)
	{
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();

		HitReaction_Impl(ac);
	}

	protected override void HitReaction(AttackCollision ac)
	{
		HitReaction_Impl(ac);
	}

	/// <summary>
	/// ac may be null when the collider has no AttackCollision; the checker decides what that
	/// means.
	/// </summary>
	void HitReaction_Impl(AttackCollision ac)
	{
		if (m_conditionalChecker.IsValidAttackable(ac))
		{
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
		// IsLocking keeps UnLock and the crystal shrink to a single run.
		if (IsUnlock && m_conditionalChecker.IsLocking())
		{
			m_conditionalChecker.UnLock();
			DisappearCrystal();
		}
	}

	protected virtual void DisappearCrystal()
	{
		// Only direct children named crystal_disappear shrink, to zero over 0.5s after a 0.1s
		// delay.
		foreach (Transform child in transform)
		{
			if (child.name.Equals("crystal_disappear"))
			{
				iTween.ScaleTo(child.gameObject, iTween.Hash(
					"scale", Vector3.zero, "delay", 0.1f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInBack));
			}
		}
	}

	/// <summary>
	/// isSync is false for packets received from peers, so a replayed guard is not broadcast again.
	/// </summary>
	void PlayGurdReaction(bool isSync)
	{
		// 音再生
		SoundManager.I.Play(SoundManager.SE.guard);
		if (m_GurdEffect != null)
		{
			EffectManager.I.Destroy(m_GurdEffect, true);
			m_GurdEffect = null;
		}
		// エフェクト再生( 常駐生成なし )
		m_GurdEffect = EffectManager.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, transform);
		// The effect's local scale matches the switch's world scale before it is parented.
		m_GurdEffect.LocalScale = myTransform.lossyScale;
		m_GurdEffect.Parent = myTransform;

		// コネクション送信
		bool sendFlag = CoopManager.IsValid() && CoopManager.I.IsCoop;

		if (isSync)
		{
			if (sendFlag)
			{
				Coop_Model_ConditionalGuard model = new Coop_Model_ConditionalGuard();
				model.dest_object_id = StageManager.I.GetStageObjectId(this);
				CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_ConditionalGuard>(model);
			}
		}
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
		if (m_GurdEffect != null)
		{
			EffectManager.I.Destroy(m_GurdEffect, true);
		}
	}
	
	/// <summary>
	/// Guard packets are handled here; every other packet type goes to the base class.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
		case PACKET_TYPE.CONDITIONAL_GUARD:
			PlayGurdReaction(false);
			break;
		default:
			return base.HandleCoopEvent(model);
		}
		return true;
	}

	/// <summary>
	/// Relies on SetupQuestData having created the checker first.
	/// </summary>
	protected override bool IsValidAttackCollision(AttackCollision ac)
	{
		return m_conditionalChecker.IsValidAttackCollisionForPlacementObject(ac, IsAttackable, baseData);
	}

	protected override bool IsValidDamage(Collider collider)
	{
		return m_conditionalChecker.IsValidDamageForPlacementObject(collider, IsAttackable, baseData);
	}
}
