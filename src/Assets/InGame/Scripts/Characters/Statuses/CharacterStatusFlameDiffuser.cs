/*
 * Runs a skill-ball status that starts only when the next hit in the same attack entry is a
 * flame-veil hit, which it keeps for later. Each just guard adds a skill ball and applies that
 * flame-veil hit to every valid character. In coop, the original or standalone owner adds balls
 * and broadcasts the count, while remote copies skip local adds and catch up from the packet.
 * Starting or finishing the giving action skill records the ball count as the tap-action index and
 * removes the balls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterStatusFlameDiffuser : CharacterStatusSkillBallBase
{
	private static readonly int FlameVeil = 253;
	private int skillId;
	private AttackTable.HitData flameVeilHitData;
	private int tapActionIndex;

	public void SetSkillId(int Id)
	{
		this.skillId = Id;
	}

	#region method
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Hits whose effect is not this status id are ignored, and the component stays without
		// setup.
		if (hit.effect != this.GetStatusId())
		{
			return;
		}
		var hitDataCash = AttackTable.Datas[hit.attackId].hitDatas;
		// E.g. orderId 2 looks at hitDatas[3]; a list of 3 entries has no next hit, so Setup
		// stops.
		var nextFrame = hit.orderId + 1;
		if (hitDataCash.Count <= nextFrame)
		{
			return;
		}
		if (hitDataCash[nextFrame].effect != FlameVeil)
		{
			return;
		}
		this.flameVeilHitData = hitDataCash[nextFrame];
		base.Setup(owner, hit);
		if (0 < hit.statVal2)
		{
			this.esn = hit.statVal2;
			this.PlayEffect(this.esn);
		}
	}

	protected override void PlayEffect(int id)
	{
		base.PlayEffectGroundNonScale(id);
		if (this.effect != null)
		{
			this.effect.isDependRotation = true;
		}
	}

	protected override void OnEnable()
	{
		if (0 < this.esn)
		{
			this.PlayEffect(this.esn);
		}
	}

	protected override int GetStatusId()
	{
		return 254;
	}

	public override void OnSuccessJustGurd()
	{
		this.AddSkillBall();
		this.AddFrameVeil();
	}

	protected override bool AddSkillBall()
	{
		// Remote copies in coop never add balls here; they follow the owner through OnCoopEvent.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner != null && !this.owner.IsOriginal && !this.owner.IsStandalone)
		{
			return false;
		}
		if (!base.AddSkillBall())
		{
			return false;
		}
		if (CoopManager.IsSynchronize)
		{
			if (this.owner.IsOriginal || this.owner.IsStandalone)
			{
				var model = new Coop_Model_LevelupBullet(this.owner, this.GetStatusId());
				model.currentLevel = this.currentSkillBallNum;
				model.bulletIndex = 0;
				model.bulletId = 0;
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_LevelupBullet>(model);
			}
		}
		return true;
	}

	public override bool OnCoopEvent(Coop_Model_CharacterStatusEvent model)
	{
		if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop)
		{
			return false;
		}

		var levelupBulletModel = model as Coop_Model_LevelupBullet;
		if (levelupBulletModel == null)
		{
			return false;
		}

		if (this.owner.IsOriginal || this.owner.IsStandalone)
		{
			return false;
		}

		// Adds balls until the local count reaches the broadcast level. E.g. 1 local ball and
		// level 3 give two calls, and a lower level adds none.
		for (var i = this.currentSkillBallNum; i < levelupBulletModel.currentLevel; i++)
		{
			base.AddSkillBall();
		}

		return true;
	}

	private void AddFrameVeil()
	{
		var collision = AttackCollision.CreateAttackBoxCollision(this.owner, this.owner.gameObject, this.flameVeilHitData, Vector3.zero, Vector3.zero, string.Empty);
		collision.skillId = this.skillId;
		foreach (var chara in Singleton<CharacterManager>.I.GetValidCharas())
		{
			chara.BeHurt(chara.GetWeakPointTransform().gameObject, collision);
		}
	}

	public override bool ChangeTapActionObject()
	{
		var playerStateAction = this.owner.StateContext.CurrentState as PlayerStateAction;
		if (playerStateAction == null)
		{
			return false;
		}

		// A remote copy runs the skill-start step itself, so tapActionIndex is set and the balls
		// are cleared before the tap action changes.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner != null && !this.owner.IsOriginal && !this.owner.IsStandalone)
		{
			this.OnActionSkillStart(this.giveEffectSkillId);
		}

		if (!playerStateAction.ChangeTapActionObject(tapActionIndex))
		{
			return false;
		}
		return true;
	}

	public override void OnActionSkillStart(int actionSkillId)
	{
		base.OnActionSkillStart(actionSkillId);
		if (actionSkillId != this.giveEffectSkillId)
		{
			return;
		}
		// Taken before RemoveSkillBalls, so the index holds the number of balls that were held.
		this.tapActionIndex = this.currentSkillBallNum;
		this.PlayRemoveSkillBallEffects();
		this.RemoveSkillBalls();
	}

	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		base.OnActionSkillFinish(skill);
		if (skill.skillId != this.giveEffectSkillId)
		{
			return false;
		}
		this.PlayRemoveSkillBallEffects();
		this.RemoveSkillBalls();
		return true;
	}
	#endregion method

	public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
	{
		// Lists effect ids to preload. With num1 500 and num2 3 this adds 500, 501 and 502, then
		// 503 and 504 for the loop and disappear effects, plus statVal2 when it is positive. A
		// num2 of 0 counts as 1.
		var count = 1;
		if (0 < hitInfo.num2)
		{
			count = hitInfo.num2;
		}
		if (0 < hitInfo.num1)
		{
			for (var i = 0; i < count; i++)
			{
				ids.Add(hitInfo.num1 + i);
			}
			ids.Add(hitInfo.num1 + count); // esnLoop
			ids.Add(hitInfo.num1 + count + 1); // esnLoopDisappear
		}
		if (0 < hitInfo.statVal2)
		{
			ids.Add(hitInfo.statVal2);
		}
	}

	public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
	{
	}
}
