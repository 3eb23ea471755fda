/*
 * Base for non-bad statuses. Duration defaults to 10 seconds, or to the hit's positive value, and
 * is passed through the owner's GetBuffTime; subclasses supply the status id and optional hide and
 * show. Warp, cannon warp, predation, character change and stage change events queue hide or show
 * requests. Update replays these in order only while the stage is in its Playing state, whereas
 * puppet packet events apply at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// プレイヤー専用の有利状態
/// </summary>
public abstract class CharacterStatusGoodStatus : CharacterStatus
{
	/// <summary>
	/// True queues a hide and false a show; entries stay until the stage is playing.
	/// </summary>
	private List<bool> hideRequests = new List<bool>();
	/// <summary>
	/// 状態ID
	/// </summary>
	protected abstract int GetStatusId();

	[SerializeField]
	protected float effectTime = 10;

	protected CharacterStatusGoodStatus() : base()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit, int effectId)
	{
		this.SetupEffectTime(hit);
		base.Setup(owner, hit, effectId);
        // Assigned after base.Setup, so it replaces any value set during that call.
        statusId = this.GetStatusId();
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.SetupEffectTime(hit);
		base.Setup(owner, hit);
		this.statusId = this.GetStatusId();
	}

	protected void SetupEffectTime(AttackTable.HitData hit)
	{
		// Non-positive values keep the current effectTime, which is 10 by default.
		if (0 < hit.value)
		{
			effectTime = hit.value;
		}
	}

	/// <summary>
	/// 有効の場合true
	/// </summary>
	protected virtual bool IsValid()
	{
		return true;
	}

	protected override void Update()
	{
		if (!IsValid())
		{
			// Skips base.Update once the subclass reports itself invalid.
			End();
			return;
		}

		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState.GetID() == (int)StageManager.StateID.Playing
			&& 0 < hideRequests.Count)
		{
			// Replayed in order, so a hide followed by a show leaves the visuals shown.
			foreach (var enable in hideRequests)
			{
				if (enable)
				{
					Hide();
				}
				else
				{
					Show();
				}
			}
			hideRequests.Clear();
		}

		base.Update();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override float GetDefaultTime()
	{
		return effectTime;
	}

	protected override float GetEffectTime()
	{
		// E.g. with hit.value 15, the time passed to GetBuffTime is 15.
		var effectTime = GetDefaultTime();
		return this.owner.GetBuffTime(effectTime);
	}

	public override bool IsBad()
	{
		return false;
	}

	protected virtual void Hide()
	{
	}

	protected virtual void Show()
	{
	}

	public override void OnStartWarpEffect()
	{
		base.OnStartWarpEffect();
		hideRequests.Add(true);
	}

	public override void OnCompleteWarpEffect()
	{
		base.OnCompleteWarpEffect();
		hideRequests.Add(false);
	}

	public override void OnStartCannonWarp()
	{
		base.OnStartCannonWarp();
		hideRequests.Add(true);
	}

	public override void OnCompleteCannonWarp()
	{
		base.OnCompleteCannonWarp();
		hideRequests.Add(false);
	}

	public override void OnStartPredation()
	{
		base.OnStartPredation();
		hideRequests.Add(true);
	}

	public override void OnEndPredation()
	{
		base.OnEndPredation();
		hideRequests.Add(false);
	}

	public override void OnCompleteCharaChangeDisapper()
	{
		base.OnCompleteCharaChangeDisapper();
		hideRequests.Add(true);
	}

	public override void OnCompleteCharaChangeApper()
	{
		base.OnCompleteCharaChangeApper();
		hideRequests.Add(false);
	}

	public override void OnStartStageChange()
	{
		base.OnStartStageChange();
		hideRequests.Add(true);
	}

	public override void OnEndStageChange()
	{
		base.OnEndStageChange();
		hideRequests.Add(false);
	}

	public override void OnPuppetCharaChangePacketAppear()
	{
		base.OnPuppetCharaChangePacketAppear();
		Show();
	}

	public override void OnPuppetCharaChangePacketDisppear()
	{
		base.OnPuppetCharaChangePacketDisppear();
		Hide();
	}
}
