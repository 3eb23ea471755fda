/*
 * A switch that, on becoming valid, swings its lever right, stops being targetable and starts
 * every linked JetCannon that is waiting. The linked cannons are those whose objectId is listed in
 * the placement variable. Running cannons are counted through their onSwingEnd callbacks. When the
 * last one finishes, the lever swings left, and Invalidate runs once the off animation has come
 * round again. Skill attacks only trigger a guard sound and effect, and the first OnLogicChange is
 * ignored.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 噴射砲と連携するスイッチ
/// </summary>
public class JetCannonSwitch : AttackSwitchBase
{
	private const string ANIMATOR_PARAM_RIGHT = "Right";
	private const string ANIMATOR_PARAM_LEFT = "Left";

	private const string ANIMATOR_NAME_OFF = "IDLE_LEFT";

	/// <summary>
	/// Counts every OnLogicChange call and is never reset, so only the first call is ignored.
	/// </summary>
	private int m_LogicChangeCount = 0;

	/// <summary>
	/// Object IDs of the linked cannons, parsed from the variable field.
	/// </summary>
	private List<int> m_TargetIdList = new List<int>();

	/// <summary>
	/// Cannons started by the last press that have not yet reported onSwingEnd; when this reaches
	/// 0, the lever goes back.
	/// </summary>
	private int m_ActiveCannonCount = 0;

	private EffectController m_GuardEffect;

	private List<JetCannon> m_CachedCannonList;

	protected override void Awake()
	{
		base.Awake();
		if (Singleton<InGameManager>.IsValid() == false || Singleton<StageManager>.IsValid() == false)
        {
            // not FwkAnimationTest.
            this.fwk.enabled = false;
        }
    }

	protected override void Start()
	{
		// The switch starts invalid before base.Start. Afterwards the lever is set from whatever
		// IsValid holds: right for valid, left for not.
		IsValid = false;
		base.Start();
        if (IsValid)
        {
            this.fwk.SetBool(ANIMATOR_PARAM_LEFT, false);
            this.fwk.SetBool(ANIMATOR_PARAM_RIGHT, true);
        }
        else
        {
            this.fwk.SetBool(ANIMATOR_PARAM_LEFT, true);
            this.fwk.SetBool(ANIMATOR_PARAM_RIGHT, false);
        }
        m_ActiveCannonCount = 0;
	}

	protected override void HitReaction(Collider collider)
	{
		var atkCol = collider.GetComponent<AttackCollision>();
		// Action-skill hits only produce the guard reaction; every other hit goes to the base
		// handler.
		if (atkCol != null && InGameUtility.IsActionSkill(atkCol.skillId))
		{
			PlaySkillReaction();
		}
		else
		{
			base.HitReaction(collider);
		}
	}

	protected override void HitReaction(AttackCollision ac)
	{
		if (InGameUtility.IsActionSkill(ac.skillId))
		{
			PlaySkillReaction();
		}
		else
		{
			base.HitReaction(ac);
		}
	}

	private void PlaySkillReaction()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0.0f);

		if (m_GuardEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_GuardEffect, true);
			m_GuardEffect = null;
		}
		m_GuardEffect = Singleton<EffectManager>.I.Create(
			EffectManager.Effect.PuzzleSwitchSkillAtk,
			transform);
		m_GuardEffect.LocalScale = Vector3.one;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		var placementData = baseData as InGameManager.PlacementObject;
		if (placementData.generateData == null)
		{
			return;
		}

		var variable = placementData.generateData.variable;
		if (string.IsNullOrEmpty(variable))
		{
			return;
		}

		// Parts that do not parse are skipped, so 12:x:30 targets objects 12 and 30.
		var valStrList = variable.Split(':');
		m_TargetIdList.Clear();
		for (int ii = 0, max = valStrList.Length; ii < max; ii++)
		{
			var valStr = valStrList[ii];
			var valNum = 0;
			if (int.TryParse(valStr, out valNum) == true)
			{
				m_TargetIdList.Add(valNum);
			}
		}
	}

	protected override void OnLogicChange()
	{
		m_LogicChangeCount++;

        // ドラゴンやドラゴンハートを使ったりすると、このタイミングでイベントが余分に発生する場合がある。
        // その対策として、
        // スイッチが起動状態で始まる時（FwkAnimationTestのケース）と
        // スイッチが押されたタイミングのみの処理を行う。

        if (m_LogicChangeCount <= 1)
        {
            // ロジックが起動状態からスタートしているので反応なし。
            return;
        }

		if (IsValid)
		{
			// スイッチ起動
            this.fwk.SetBool(ANIMATOR_PARAM_LEFT, false);
            this.fwk.SetBool(ANIMATOR_PARAM_RIGHT, true);
            IsTargetable = false;
            IsAttackable = false;
            StartJetCannon();
		}
		else
		{
            IsTargetable = true;
            IsAttackable = true;
        }
	}

	private void StartJetCannon()
	{
		// The target list is gathered only on the first press, so cannons added to stageObjects
		// later are not linked.
		if (m_CachedCannonList == null)
		{
			m_CachedCannonList = CollectCannon();
		}

		var missStart = false;
		for (int ii = 0, max = m_CachedCannonList.Count; ii < max; ii++)
		{
			var cannon = m_CachedCannonList[ii];
			// Only cannons in Wait are started; a cannon that is already shooting sets missStart.
			if (cannon == null || cannon.actionStatus != CannonWarp.CannonStatus.Wait)
			{
				if (cannon.actionStatus == CannonWarp.CannonStatus.Shoot)
				{
					missStart = true;
				}
				continue;
			}
			m_ActiveCannonCount++;
			// Assignment replaces any earlier callback on the cannon. Each started cannon
			// decrements the count once its swing ends, and the last one sends the lever back.
			cannon.onSwingEnd = () =>
			{
				m_ActiveCannonCount--;
				if (m_ActiveCannonCount <= 0)
				{
					DelayInvalidate();
				}
			};
			cannon.OnSwitchOn();
		}

		// すでに起動済みだった場合の救済事案
		if (missStart == true && m_ActiveCannonCount == 0)
		{
			DelayInvalidate();
		}
	}

	private List<JetCannon> CollectCannon()
	{
		var result = new List<JetCannon>();
		var roomObjectList = Singleton<StageManager>.I.stageObjects;
		for (int ii = 0, max = roomObjectList.Count; ii < max; ii++)
		{
			var obj = roomObjectList[ii] as JetCannon;
			if (obj == null)
			{
				continue;
			}
			if (m_TargetIdList.Contains(obj.objectId) == false)
			{
				continue;
			}
			result.Add(obj);
		}
		return result;
	}

	protected override void OnDestroy()
	{
		// Removes a guard effect that is still alive when the switch is destroyed.
		base.OnDestroy();
		if (m_GuardEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_GuardEffect, true);
		}
	}

	private void DelayInvalidate()
	{
        this.fwk.SetBool(ANIMATOR_PARAM_LEFT, true);
        this.fwk.SetBool(ANIMATOR_PARAM_RIGHT, false);
		StartCoroutine(DelayInvalidate_Impl());
	}

	private IEnumerator DelayInvalidate_Impl()
	{
		// 一周待つ
		while (true)
		{
            // First waits for the animator to leave IDLE_LEFT, then for it to return, so
            // Invalidate happens only after the lever has swung back. If the clip is already
            // something other than IDLE_LEFT, the first loop ends at once. Only the first clip of
            // layer 0 is read.
            AnimationInfo[] clipState = this.fwk.GetCurrentAnimationClipState(0);
            if (clipState[0].clip.name != ANIMATOR_NAME_OFF)
			{
				break;
			}
			yield return null;
		}

		while (true)
		{
            AnimationInfo[] clipState = this.fwk.GetCurrentAnimationClipState(0);
            if (clipState[0].clip.name == ANIMATOR_NAME_OFF)
			{
				break;
			}
			yield return null;
		}

		Invalidate();
	}
}
