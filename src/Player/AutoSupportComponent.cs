/*
 * Manages one auto-support skill that a support Player uses on behalf of the currently operated
 * player on the same side, buddy or not. Callers poll IsEnablePlaySkill, then call StartSkill, and
 * drive the cooldown with ResetRecastTime and a per-frame UpdateRecastTime. RecastTimeRate exposes
 * the fraction of cooldown left. SetupSupportPlayerAppearPos places the support player around the
 * owner. In non-single two-player coop, StartSkill also broadcasts a packet naming the support
 * player.
 */
using UnityEngine;

public class AutoSupportComponent
{
	/// <summary>
	/// Offsets in the owner's local space, indexed by the support player's slot number modulo 4.
	/// </summary>
	private static readonly Vector3[] SUPPORT_PLAYER_APPEAR_POS = new Vector3[]
	{
		new Vector3(2.5f, 0f, 0f),
		new Vector3(1.5f, 0f, -1.5f),
		new Vector3(-1.5f, 0f, -1.5f),
		new Vector3(-2.5f, 0f, 0f)
	};

	private Player m_supportPlayer;

	/// <summary>
	/// Remaining cooldown in seconds. Values at or below zero mean no cooldown, and the constructor
	/// starts it at -1.
	/// </summary>
	private float m_recastTimer;

	public ActionSkillTable.Data SkillData;

	public bool IsSkillActive;

	public bool IsInRecastTime
	{
		get
		{
			return this.m_recastTimer > 0f;
		}
	}

	public float RecastTimeRate
	{
		get
		{
			if (!this.IsInRecastTime)
			{
				return 0f;
			}
			// Fraction of cooldown left: a skillRecastTime of 10 with 2.5 seconds remaining gives
			// 0.25.
			return this.m_recastTimer / this.SkillData.skillRecastTime;
		}
	}

	private Player OwnerPlayer
	{
		get
		{
			if (!Singleton<InGameManager>.IsValid())
			{
				return null;
			}
			return Singleton<InGameManager>.I.GetCurrentOperatedPlayer(this.m_supportPlayer.isBuddyMember);
		}
	}

	public AutoSupportComponent(Player operatedPlayer, ActionSkillTable.Data skillData)
	{
		this.m_supportPlayer = operatedPlayer;
		this.SkillData = skillData;
		this.m_recastTimer = -1f;
	}

	public void ResetRecastTime()
	{
		this.m_recastTimer = this.SkillData.skillRecastTime;
	}

	public void StartSkill()
	{
		this.SetupPlayerUISkillEffect();
		// Copies the operated player's current target so the support player starts on the same
		// enemy.
		this.m_supportPlayer.TargetObject = this.OwnerPlayer.TargetObject;
		this.m_supportPlayer.StartAutoSupport();
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p && !Singleton<CoopManager>.I.IsSinglePlayer())
		{
			this.SendPacket();
		}
	}

	public bool IsEnablePlaySkill()
	{
		// The support player must currently be inactive; an active and enabled one blocks the
		// skill.
		if (this.m_supportPlayer.isActiveAndEnabled)
		{
			return false;
		}
		if (this.m_supportPlayer.IsDead() || this.m_supportPlayer.HaveBadStatus() || this.m_supportPlayer.IsPredation() || this.m_supportPlayer.IsBindOnlyCatch || this.IsSkillActive)
		{
			return false;
		}
		if (this.OwnerPlayer.StateContext == null || this.OwnerPlayer.StateContext.CurrentState == null)
		{
			return false;
		}
		CharacterState characterState = this.OwnerPlayer.StateContext.CurrentState as CharacterState;
		if (characterState != null && !characterState.IsEnablePlaySkill())
		{
			return false;
		}
		Character.StateID id = (Character.StateID)this.OwnerPlayer.StateContext.CurrentState.GetID();
		if (id == Character.StateID.OnMountableCar || id == Character.StateID.Warp || id == Character.StateID.MoveOutside)
		{
			return false;
		}
		if (this.OwnerPlayer.IsReturning || this.OwnerPlayer.IsAppearing)
		{
			return false;
		}
		if (this.IsInRecastTime)
		{
			return false;
		}
		if (!this.m_supportPlayer.HasSkillSp(this.SkillData.skillId))
		{
			return false;
		}
		// In non-single two-player coop, a buddy support player never passes this check.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p && !Singleton<CoopManager>.I.IsSinglePlayer() && this.m_supportPlayer.isBuddyMember)
		{
			return false;
		}
		if (Singleton<InGameManager>.I.IsStartQuickTimeEvent())
		{
			return false;
		}
		if (!this.IsValidConditionType())
		{
			return false;
		}
		if (!this.OwnerPlayer.IsStandOnGround())
		{
			return false;
		}
		return true;
	}

	private bool IsValidConditionType()
	{
		ActionSkillTable.Data.AutoSupportInfo autoSupportInfo = this.SkillData.autoSupportInfo;
		autoSupportInfo.condition.UpdatePlayers(this.OwnerPlayer, this.m_supportPlayer);
		return autoSupportInfo.condition.IsValid();
	}

	public void SetupSupportPlayerAppearPos()
	{
		// Example: slot 5 gives 5 % 4 = 1, which selects the offset (1.5, 0, -1.5) relative to the
		// owner.
		int num = this.m_supportPlayer.PlayerSlotNo % 4;
		Player ownerPlayer = this.OwnerPlayer;
		if (ownerPlayer != null)
		{
			this.m_supportPlayer.myTransform.position = ownerPlayer.myTransform.TransformPoint(AutoSupportComponent.SUPPORT_PLAYER_APPEAR_POS[num]);
			// The transformed point is then replaced by the result of GetSafetyAppearPosition from
			// the owner's position. The support player also takes on the owner's facing.
			this.m_supportPlayer.myTransform.position = InGameUtility.GetSafetyAppearPosition(ownerPlayer.myTransform.position, this.m_supportPlayer, this.OwnerPlayer);
			this.m_supportPlayer.myTransform.rotation = ownerPlayer.myTransform.rotation;
		}
	}

	private void SetupPlayerUISkillEffect()
	{
		if (this.m_supportPlayer.isBuddyMember)
		{
			return;
		}
		int num = this.m_supportPlayer.PlayerSlotNo;
		if (Singleton<CoopManager>.IsValid())
		{
			// With a CoopManager present, the player slot is mapped to its UI slot before
			// playerInfos is indexed.
			num = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(num);
		}
		UI_InGamePlayer ui_InGamePlayer = Singleton<InGameManager>.I.InGameUI.playerInfos[num];
		if (ui_InGamePlayer != null)
		{
			ui_InGamePlayer.ActivatePlayerIconSpecialSkillEffect(false);
		}
	}

	public void UpdateRecastTime()
	{
		if (this.m_recastTimer > 0f)
		{
			// Counts down by the 3D delta time only while positive, so it can end slightly below
			// zero.
			this.m_recastTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	private void SendPacket()
	{
		Coop_Model_AutoSupport coop_Model_AutoSupport = new Coop_Model_AutoSupport();
		coop_Model_AutoSupport.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.m_supportPlayer);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_AutoSupport>(coop_Model_AutoSupport, true, null);
	}
}
