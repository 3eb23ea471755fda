/*
 * Makes a one-way switch that turns on when hit by an attack that passes the ConditionalChecker.
 * Start caches the Animator and child renderers, then applies the current validity. A failed hit
 * may open a line dialog and plays a guard effect at the effect_pos child, or at the root,
 * broadcasting the guard to coop peers. When the logic becomes valid, the checker unlocks, the
 * materials fade toward white through an iTween value tween and the Animator's Attack flag is set.
 * Invalidate does nothing, so the switch never turns back off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ConditionalAttackOnSwitch : AttackSwitchBase
{
	const string ANIM_PARAM_ATTACK = "Attack";

	/// <summary>
	/// Child renderers gathered once at Start; renderers added later are not whitened.
	/// </summary>
	List<Renderer> m_RendererList = new List<Renderer>();

	EffectController m_GurdEffect;
	Transform m_EffectPos = null;



	protected ConditionalChecker m_conditionalChecker;
	protected Animator m_Animator;
	/// <summary>
	/// Empty means no dialog on a failed hit; subclasses can set it.
	/// </summary>
	protected string m_FailedSwitchMessage = string.Empty;

	public ConditionalAttackOnSwitch()
	{
	}

	override protected void Start()
	{
		// The Animator must be cached before SetupValid, which calls SetBool on it without a null
		// check.
		m_Animator = GetComponent<Animator>();

		m_RendererList.AddRange(GetComponentsInChildren<Renderer>());

		base.Start();

		SetupValid(IsValid);

		m_EffectPos = transform.Find("effect_pos");
	}

	/// <summary>
	/// A valid switch stops being targetable or attackable, so it can't be hit again.
	/// </summary>
	protected virtual void SetupValid(bool isValid)
	{
		IsTargetable = !isValid;
		IsAttackable = !isValid;
		m_Animator.SetBool(ANIM_PARAM_ATTACK, isValid);
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;
		m_conditionalChecker = new ConditionalChecker(po);
	}

	override protected void Validate()
	{
		base.Validate();

		IsTargetable = false;
		IsAttackable = false;
	}

	/// <summary>
	/// Left empty so the switch stays on after Validate.
	/// </summary>
	override protected void Invalidate()
	{
	}

	override protected void HitReaction(Collider collider)
	{
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();

		HitReaction_Impl(ac);
	}

	protected override void HitReaction(AttackCollision ac)
	{
		HitReaction_Impl(ac);
	}

	protected virtual void HitReaction_Impl(AttackCollision ac)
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

	void PlayGurdReaction(bool isSync)
	{
		// The message opens only when it is set and no line dialog is already showing.
		if (!string.IsNullOrEmpty(m_FailedSwitchMessage)
			&& !UIManager.I.CommonUI.IsLineDialogOpening())
		{
			UIManager.I.CommonUI.OpenLineDialog(m_FailedSwitchMessage, null);
		}

		// 音再生
		SoundManager.I.Play(SoundManager.SE.guard);
		if (m_GurdEffect != null)
		{
			EffectManager.I.Destroy(m_GurdEffect, true);
			m_GurdEffect = null;
		}
		// エフェクト再生( 常駐生成なし )
		if (m_EffectPos != null)
		{
			// The guard effect goes at the effect_pos child when it exists, otherwise at the
			// switch root.
			m_GurdEffect = EffectManager.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, m_EffectPos);
		}
		else
		{
			m_GurdEffect = EffectManager.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, transform);
		}
		m_GurdEffect.LocalScale = myTransform.lossyScale;
		m_GurdEffect.Parent = myTransform;

		// コネクション送信
		bool sendFlag = CoopManager.IsValid() && CoopManager.I.IsCoop;

		// isSync is false for packets received from peers, so a replayed guard is not broadcast
		// again.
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

	override protected void OnLogicChange()
	{
		// Nothing happens when the logic turns invalid.
		if (IsValid)
		{
			if (IsUnlock && m_conditionalChecker.IsLocking())
			{
				m_conditionalChecker.UnLock();
				DisappearCrystal();
			}
			// iTween sends each value from 0 to 1 to OnUpdateColor by name on this GameObject.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0f, "to", 1f, "onupdate", "OnUpdateColor"));
			SetupValid(true);
		}
	}

	/// <summary>
	/// Only materials that have a _WhiteRate property change. Reading Renderer.materials gives each
	/// renderer its own material instances, so other objects sharing those materials are
	/// unaffected.
	/// </summary>
	void OnUpdateColor(float value)
	{
		foreach (Renderer r in m_RendererList)
		{
			foreach (Material m in r.materials)
			{
				if (!m.HasProperty("_WhiteRate"))
				{
					continue;
				}
				m.SetFloat("_WhiteRate", value);
			}
		}
	}

	protected virtual void DisappearCrystal()
	{
		foreach (Transform child in transform)
		{
			// Only direct children named crystal_disappear shrink, to zero over 0.5s after a 0.1s
			// delay.
			if (child.name.Equals("crystal_disappear"))
			{
				iTween.ScaleTo(child.gameObject, iTween.Hash(
					"scale", Vector3.zero, "delay", 0.1f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInBack));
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

	protected override bool IsValidAttackCollision(AttackCollision ac)
	{
		// Relies on SetupQuestData having created the checker first.
		return m_conditionalChecker.IsValidAttackCollisionForPlacementObject(ac, IsAttackable, baseData);
	}

	protected override bool IsValidDamage(Collider collider)
	{
		return m_conditionalChecker.IsValidDamageForPlacementObject(collider, IsAttackable, baseData);
	}
}
