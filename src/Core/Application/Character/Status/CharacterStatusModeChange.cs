/*
 * Puts a character into a temporary mode described by hit data. num2 % 100 picks the change type
 * and Util.Ftoi of num2 * 0.01 gives the voice type; num0 is the main effect id, num0 + 1 the
 * finish id and, for double effects, num0 + 2 the second effect. Setup chooses where effects
 * attach, may toggle a child object, and swaps the player's voice. OnDestroy toggles the object
 * back, destroys both effects and restores the voice. A Setup while already playing only refreshes
 * the timer. The status expires once its timer is spent and the owner is in Idle, or earlier by
 * hit or knockdown cancel.
 */
using UnityEngine;

public class CharacterStatusModeChange : CharacterStatusTransform
{
	/// <summary>
	/// Cast straight from hit.type, so the declaration order defines the numeric codes.
	/// </summary>
	private enum ECancelType
	{
		eNotCancel,
		eNormalCancel,
		eHitCancel,
		eKnockDownCancel
	}

	/// <summary>
	/// Indexed by num2 % 100, running from 0 for eBodyChange to 11 for the last entry. For example,
	/// num2 305 selects 5, eLeftPosEffect.
	/// </summary>
	public enum EChangeType
	{
		eBodyChange,
		eDefaultPosEffect,
		eGroundPosEffect,
		eRotationPosEffect,
		eRightPosEffect,
		eLeftPosEffect,
		eDoubleEffect,
		eBothHandsEffect,
		eHeadEffectChange,
		eSubPartsChange,
		eSpineEffect,
		eBodyChageAndRotationPosEffect
	}

	private EffectController doubleEffectCon;

	private GameObject changeGameObj;

	/// <summary>
	/// Values of 0 or below mean no second effect; PlayEffect and DestoryEffect then skip it.
	/// </summary>
	private int doubleEffectId = -1;

	private ECancelType cancelFlag;

	private EChangeType changeType;

	private int changeVoiceType;

	/// <summary>
	/// Holds the player's voice type from before Setup, which OnDestroy writes back.
	/// </summary>
	protected int backupVoiceType;

	protected Transform effectAttachTrans;

	private Transform doubleAttachTrans;

	private bool isPlayEffectGround;

	private bool isDependEffect;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// While the mode is active, a repeat hit only restarts the timer; attach points and voice
		// stay as they are.
		if (playFlag)
		{
			timer = GetEffectTime();
			return;
		}
		IsSetData = false;
		buffEffectId = hit.num0;
		finishEffectId = hit.num0 + 1;
		changeType = (EChangeType)(hit.num2 % 100);
		changeVoiceType = Util.Ftoi((float)hit.num2 * 0.01f);
		backupVoiceType = 0;
		cancelFlag = (ECancelType)hit.type;
		// A non-positive elem falls back to model index 1.
		afterModelIndex = ((hit.elem > 0) ? hit.elem : 1);
		IsChangeBody = false;
		isDependEffect = true;
		isPlayEffectGround = false;
		effectAttachTrans = owner.statusTransform;
		// Null for non-player owners. The hand and sub-part cases then keep the default status
		// transform or toggle nothing.
		Player player = ((!(owner != null)) ? null : (owner as Player));
		switch (changeType)
		{
		case EChangeType.eBodyChange:
			IsChangeBody = true;
			break;
		case EChangeType.eDefaultPosEffect:
			break;
		case EChangeType.eGroundPosEffect:
			isPlayEffectGround = true;
			break;
		case EChangeType.eRotationPosEffect:
			isDependEffect = false;
			break;
		case EChangeType.eRightPosEffect:
			if (player != null)
			{
				effectAttachTrans = player.AttachHandR;
				isDependEffect = false;
			}
			break;
		case EChangeType.eLeftPosEffect:
			if (player != null)
			{
				effectAttachTrans = player.AttachHandL;
				isDependEffect = false;
			}
			break;
		case EChangeType.eDoubleEffect:
			isDependEffect = false;
			doubleEffectId = finishEffectId + 1;
			doubleAttachTrans = effectAttachTrans;
			break;
		case EChangeType.eBothHandsEffect:
			isDependEffect = false;
			doubleEffectId = buffEffectId;
			if (player != null)
			{
				effectAttachTrans = player.AttachHandR;
				doubleAttachTrans = player.AttachHandL;
			}
			else
			{
				doubleAttachTrans = effectAttachTrans;
			}
			break;
		case EChangeType.eHeadEffectChange:
			// Visibility is flipped relative to the current state, and OnDestroy flips it again,
			// so the object returns to where it started.
			changeGameObj = owner.transform.Find("Root/Spine/Head/effect").gameObject;
			changeGameObj.SetActive(!changeGameObj.activeSelf);
			break;
		case EChangeType.eSubPartsChange:
			isDependEffect = false;
			if (player != null)
			{
				changeGameObj = player.OptionNode.gameObject;
				changeGameObj.SetActive(!changeGameObj.activeSelf);
			}
			break;
		case EChangeType.eSpineEffect:
		{
			Transform spineBone = owner.SearchTransform("Spine");
			if (spineBone != null)
			{
				effectAttachTrans = spineBone;
				isDependEffect = false;
			}
			break;
		}
		case EChangeType.eBodyChageAndRotationPosEffect:
			IsChangeBody = true;
			isDependEffect = false;
			break;
		}
		// Attach targets and flags that PlayEffect reads are set before base.Setup runs.
		base.Setup(owner, hit);
		statusId = (int)Refer.Status.ModeChange;
		if (player != null)
		{
			// The current voice is saved before it is replaced, so OnDestroy can restore it.
			backupVoiceType = player.CurrentVoiceType;
			player.CurrentVoiceType = changeVoiceType;
		}
	}

	protected override void PlayEffect(int id)
	{
		// Inactive objects create no effects. OnCompleteWarpEffect calls PlayEffect again later.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (isPlayEffectGround)
		{
			PlayEffectGround(id);
			return;
		}
		// A live effect is reused, so repeat calls do not duplicate it.
		if (effect == null || effect.IsDestroyed)
		{
			effect = Singleton<EffectManager>.I.Create(id, effectAttachTrans);
			if (effect != null)
			{
				effect.Parent = effectAttachTrans;
				if (isDependEffect)
				{
					effect.LocalPosition = Vector3.zero;
					effect.LocalScale = Vector3.one;
					effect.isDependRotation = false;
				}
				else
				{
					effect.LocalScale = Vector3.one * owner.GetRadius();
					effect.LocalPosition = Vector3.zero;
					effect.LocalRotation = Quaternion.identity;
					effect.LocalScale = Vector3.one;
				}
			}
		}
		if (doubleEffectId <= 0)
		{
			return;
		}
		if (doubleEffectCon == null || doubleEffectCon.IsDestroyed)
		{
			doubleEffectCon = Singleton<EffectManager>.I.Create(doubleEffectId, doubleAttachTrans);
			if (doubleEffectCon != null)
			{
				doubleEffectCon.Parent = doubleAttachTrans;
				doubleEffectCon.LocalPosition = Vector3.zero;
				doubleEffectCon.LocalScale = Vector3.one;
				// Only the both-hands second effect follows the hand's rotation.
				if (changeType == EChangeType.eBothHandsEffect)
				{
					doubleEffectCon.isDependRotation = true;
				}
				else
				{
					doubleEffectCon.isDependRotation = false;
				}
			}
		}
	}

	protected override void DestoryEffect()
	{
		if (doubleEffectId > 0 && doubleEffectCon != null)
		{
			Singleton<EffectManager>.I.Destroy(doubleEffectCon);
			doubleEffectCon = null;
		}
		base.DestoryEffect();
	}

	public override bool IsCancel()
	{
		if (cancelFlag == ECancelType.eNormalCancel || cancelFlag == ECancelType.eHitCancel || cancelFlag == ECancelType.eKnockDownCancel)
		{
			return true;
		}
		return false;
	}

	protected override void UpdateTimer()
	{
		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		// The knockdown cancel is checked only on the original or standalone owner.
		if (cancelFlag == ECancelType.eKnockDownCancel && owner != null && (base.owner.IsOriginal || base.owner.IsStandalone) && base.owner.IsKnockDownState())
		{
			End();
		}
		Character.StateID iD = (Character.StateID)owner.StateContext.CurrentState.GetID();
		// The timer can pass zero while the character is busy; the status then lingers until the
		// state returns to Idle.
		if (timer <= 0f && iD == Character.StateID.Idle)
		{
			Object.Destroy(this);
		}
	}

	public override void OnCompleteWarpEffect()
	{
		PlayEffect(esn);
	}

	public override void OnStartWarpEffect()
	{
		DestoryEffect();
	}

	public override Refer.ActionSkillType GetCutInType()
	{
		return Refer.ActionSkillType.SpecialCutIn1;
	}

	public override int OnDamage(DamageData damageData)
	{
		// A hit-cancel mode ends before the damage is passed on to the base handling.
		if (cancelFlag == ECancelType.eHitCancel)
		{
			End();
		}
		return base.OnDamage(damageData);
	}

	protected override void OnDestroy()
	{
		if (changeGameObj != null)
		{
			// Undoes the visibility flip made in Setup.
			changeGameObj.SetActive(!changeGameObj.activeSelf);
		}
		DestoryEffect();
		base.OnDestroy();
		if (owner != null)
		{
			Player player = owner as Player;
			if (player != null)
			{
				player.CurrentVoiceType = backupVoiceType;
			}
		}
	}
}
