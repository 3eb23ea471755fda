/*
 * Heal-over-time status with two modes. Setup makes a party-wide status that can register its heal
 * and timings with InGameManager and reserve itself for players. SimpleSetup makes a self-only
 * status that heals its owner every interval. Unity's Update is empty, so ticking comes from
 * MultiStatusUpdate calling UpdatePartyRegen: the self-only heal runs first, and the space timer,
 * always-effect and duration timer run only while the stage is in its playing state.
 */
using UnityEngine;

/// <summary>
///  パーティHP再生
/// </summary>
public class CharacterStatusPartyRegen : CharacterStatusSpaceTimeEffectBase
{
	/// <summary>
	/// Heal data used by both modes; SimpleUpdate overwrites its Healer before each heal.
	/// </summary>
	private HealData heal = null;
	
	/// <summary>
	/// Seconds gathered toward the next space-time tick; OnOverSpaceTime resets it to zero.
	/// </summary>
	private float m_spaceTimer = 0;
	[SerializeField] private bool	allFlag		 = false;
	[SerializeField] private float	intervalTime = 0f;	// HP回復の間隔
	[SerializeField] private float	restTime	 = 0f;	// HP回復の残り時間

	public bool IsAll
	{
		get
		{
			return allFlag;
		}
	}

	public void Setup(Character owner, HealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		DefaultSetup(owner, healData, hit);

		// This is set before partyFlag is checked, so SimpleUpdate does nothing for any status
		// made here, with or without partyFlag.
		allFlag = true;
		if (partyFlag == true)
		{
			float effectTime = GetEffectTime();
			float spaceTime = GetSpaceTime();
			Singleton<InGameManager>.I.SetupPartyRegenHeal(heal, effectTime, spaceTime);

			SetReservePlayer();
		}
	}
	
	public void SimpleSetup(Character owner, HealData healData, AttackTable.HitData hit)
	{
		// Forcing Myself before DefaultSetup keeps this heal on the owner only.
		healData.TargetType = Refer.AttackTarget.Myself;
		DefaultSetup(owner, healData, hit);

		allFlag = false;

		intervalTime = GetSpaceTime();
		// Starting at a full interval makes the first heal come one interval after setup, not at
		// once.
		restTime = intervalTime;
	}

	private void DefaultSetup(Character owner, HealData healData, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 463);
		statusId = (int)Refer.Status.PartyRegen;

		heal = healData;
		heal.Healer = healData.Healer;
	}

	// 更新処理
	protected override void Update()
	{
		// なにもしない
	}

	public void UpdatePartyRegen()
	{
		// This runs before the playing-state check, so self-only heals keep ticking outside play.
		SimpleUpdate();

		// プレイ中以外動かさない
		if (Singleton<StageManager>.IsValid() == true
		&&  (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying == false))
		{
			return;
		}

		m_spaceTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if (m_spaceTimer >= GetSpaceTime())
		{
			OnOverSpaceTime();
		}

		// プレイ中以外動かさない
		if (Singleton<StageManager>.IsValid() == true
		&&  (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying == false))
		{
			return;
		}

		OnAlwaysEffect();
		UpdateTimer();
	}

	public void SimpleUpdate()
	{
		if (IsAll == true)
		{
			return;
		}

		// The loop below catches up on missed heals. With intervalTime 2, restTime 0.5 and a
		// 3-second frame, restTime drops to -2.5, then heals twice (to -0.5, then 1.5) and stops.
		restTime -= Singleton<TimeManager>.I.DeltaTime3D;

		// 時間がたまっているなら処理を行う
        while (restTime <= 0f)
        {
			heal.Healer = StatusAdder;
			owner.Heal(heal);

            restTime += intervalTime;
        }
	}

	public override void MultiStatusUpdate()
	{
		UpdatePartyRegen();
	}

	private void OnOverSpaceTime()
	{
		m_spaceTimer = 0;

		// In coop, standalone characters are skipped unless this client owns the room, and puppet
		// or mirror characters are always skipped.
		if (Singleton<CoopManager>.IsValid() == true && Singleton<CoopManager>.I.IsCoop == true)
		{
			// 独自プレイのCharacterは無視
			if (owner.IsStandalone == true && Singleton<CoopManager>.I.IsRoomOwner() == false)
			{
				return;
			}

			if (owner.IsPuppet == true || owner.IsMirror == true)
			{
				return;
			}
		}

		OnSlipAction();
	}

	protected override float GetSpaceTime()
	{
		if (hit != null)
		{
			return hit.Num0;
		}
		return base.GetSpaceTime();
	}

	protected override void PlayEffect(int id)
	{
		PlayEffectGround(id);
	}

	protected override void OnSlipAction()
	{
	}

	protected override bool IsDamagedState()
	{
		return true;
	}

	public override bool IsBad()
	{
		return false;
	}

	//////////////////////////////////////////////////
	/// 予約

	protected override CharacterStatus SetupReserveStatus(Character character)
	{
		// Builds the reserved copy through the character, passing the same heal and hit data with
		// a false flag.
		return character.SetupPartyRegen(heal, hit, false);
	}

	public HealData GetHealData()
	{
		return heal;
	}

	public int CalculateHealValue()
	{
		if (owner == null)
		{
			return 0;
		}

		// Returns 0 without an owner; otherwise the owner computes the amount from the heal and
		// hit data.
		return owner.CalculateHealValue(heal, hit);
	}
}
