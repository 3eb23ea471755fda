/*
 * Party SP regeneration status with two modes, chosen by which setup call is used. Setup makes the
 * party form (allFlag true) and, with partyFlag, hands the heal data, effect time and interval to
 * InGameManager and reserves the status for players. SimpleSetup makes a self-only form that heals
 * just the owner every interval. Each tick comes through MultiStatusUpdate into UpdatePartyRegen,
 * which runs the self-only countdown first. Then, only while the stage is in its playing state, it
 * advances the interval timer and calls OnAlwaysEffect and UpdateTimer.
 */
using UnityEngine;

/// <summary>
///  パーティSP再生. 一定間隔（hit.Num0 秒）ごとにSPを回復する（パーティHP再生と同じ作り）.
/// </summary>
public class CharacterStatusSpPartyRegen : CharacterStatusSpaceTimeEffectBase
{
	private const int EFFECT_ID = 463;

	private SpHealData spHeal = null;

	private float m_spaceTimer = 0;
	[SerializeField] private bool	allFlag		 = false;
	[SerializeField] private float	intervalTime = 0f;	// SP回復の間隔
	[SerializeField] private float	restTime	 = 0f;	// SP回復の残り時間

	public bool IsAll
	{
		get
		{
			return allFlag;
		}
	}

	public void Setup(Character owner, SpHealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		spHeal = healData;
		Setup(owner, hit);

		// With allFlag true, SimpleUpdate does nothing, and OnSlipAction is empty, so this form
		// heals nobody by itself.
		allFlag = true;
		if (partyFlag == true)
		{
			Singleton<InGameManager>.I.SetupPartySpRegenHeal(spHeal, GetEffectTime(), GetSpaceTime());

			SetReservePlayer();
		}
	}

	public void SimpleSetup(Character owner, SpHealData healData, AttackTable.HitData hit)
	{
		// The self-only form always targets the owner, whatever target the heal data arrived with.
		healData.TargetType = Refer.AttackTarget.Myself;
		spHeal = healData;
		Setup(owner, hit);

		allFlag = false;

		intervalTime = GetSpaceTime();
		// The countdown starts at one full interval, so the first heal comes one interval after
		// setup.
		restTime = intervalTime;
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, EFFECT_ID);
		statusId = (int)Refer.Status.PartySPRegen;
	}

	// 更新処理（InGameManager から UpdatePartyRegen で動かす）
	protected override void Update()
	{
	}

	public void UpdatePartyRegen()
	{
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
			m_spaceTimer = 0;
			OnSlipAction();
		}

		OnAlwaysEffect();
		UpdateTimer();
	}

	// 自分だけのSP再生：間隔ごとに自分を回復
	public void SimpleUpdate()
	{
		if (IsAll == true)
		{
			return;
		}

		restTime -= Singleton<TimeManager>.I.DeltaTime3D;
		// The loop catches up on long frames. With interval 2, rest 0.5 and a delta of 5, rest
		// goes -4.5, -2.5, -0.5, then 1.5, giving three heals. An interval of zero or less heals
		// once and stops the loop.
		while (restTime <= 0f)
		{
			owner.SpHeal(spHeal);
			if (intervalTime <= 0f)
			{
				restTime = 0f;
				break;
			}
			restTime += intervalTime;
		}
	}

	public override void MultiStatusUpdate()
	{
		UpdatePartyRegen();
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

	// パーティ分の回復は InGameManager（SetupPartySpRegenHeal）が行う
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

	protected override CharacterStatus SetupReserveStatus(Character character)
	{
		// Reserved copies are built with the party flag off, so they do not register with
		// InGameManager again.
		return character.SetupPartySpRegen(spHeal, hit, false);
	}

	public int CalculateSPHealValue()
	{
		if (owner == null)
		{
			// Without an owner, the heal value is 0.
			return 0;
		}
		return owner.CalculateSPHealValue(spHeal, hit);
	}
}
