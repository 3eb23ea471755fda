/// <summary>
/// Keeps up to six ShadowCloneRound mines, each a component on an unmanaged effect created under
/// the owner, spaced evenly by start angle. Setup clears any earlier mines without sending, then
/// creates mineNum new ones. Warps, cannon warps and predation pass their start and end on to each
/// live mine. The buffed duration comes from Num1, and OnDestroy clears every slot with sending
/// enabled.
/// </summary>
public class CharacterStatusShadowCloneRound : CharacterStatus
{
	protected const int MAX_CLONE = 6;

	protected int mineEffectId;
	protected int burstEffectId;
	protected float mineEffectTime;
	protected int mineNum;

	protected ShadowCloneRound[] shadowCloneMine = new ShadowCloneRound[MAX_CLONE];

	public CharacterStatusShadowCloneRound()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// A non-positive Num0 becomes effect id 0, and the burst effect id is the next one.
		mineEffectId = (int)hit.Num0 <= 0 ? 0 : (int)hit.Num0;
		burstEffectId = mineEffectId + 1;
		mineEffectTime = (int)hit.Num1;
		mineNum = hit.num2;
		// num2 above 6 is capped at 6, and zero or less creates no mines.
		if (MAX_CLONE < mineNum) { mineNum = MAX_CLONE; }
		base.Setup(owner, hit, 0);
		statusId = (int)Refer.Status.ShadowCloneRound;

		AllDestroyMine(false);
		float startRotateDeg = 0.0f;
		// Start angles step by 360/mineNum: 4 mines start at 0, 90, 180 and 270 degrees.
		float rotationDeg = 360.0f / mineNum;
		for (int mineLoop = 0; mineLoop < mineNum; mineLoop++)
		{
			if (shadowCloneMine[mineLoop] != null)
				continue;

			EffectController mineEffectController = CreateEffect(mineEffectId);
			ShadowCloneRound shadowCloneMineScript = mineEffectController.gameObject.AddComponent<ShadowCloneRound>();
			shadowCloneMineScript.Setup(mineLoop, owner, mineEffectController, burstEffectId, hit, startRotateDeg);
			startRotateDeg += rotationDeg;
			shadowCloneMine[mineLoop] = shadowCloneMineScript;
		}
	}

	public override void OnStartWarpEffect()
	{
		base.OnStartWarpEffect();
		// The forwarding loops cover only the first mineNum slots, the only ones Setup fills.
		for (int mineLoop = 0; mineLoop < mineNum; mineLoop++)
		{
			if (shadowCloneMine[mineLoop] != null)
			{
				shadowCloneMine[mineLoop].OnStartWarp();
			}
		}
	}

	public override void OnCompleteWarpEffect()
	{
		base.OnCompleteWarpEffect();
		for (int mineLoop = 0; mineLoop < mineNum; mineLoop++)
		{
			if (shadowCloneMine[mineLoop] != null)
			{
				shadowCloneMine[mineLoop].OnCompleteWarp();
			}
		}
	}

	public override void OnStartCannonWarp()
	{
		base.OnStartCannonWarp();
		for (int mineLoop = 0; mineLoop < mineNum; mineLoop++)
		{
			if (shadowCloneMine[mineLoop] != null)
			{
				shadowCloneMine[mineLoop].OnStartWarp();
			}
		}
	}

	public override void OnCompleteCannonWarp()
	{
		base.OnCompleteCannonWarp();
		for (int mineLoop = 0; mineLoop < mineNum; mineLoop++)
		{
			if (shadowCloneMine[mineLoop] != null)
			{
				shadowCloneMine[mineLoop].OnCompleteWarp();
			}
		}
	}

	public override void OnStartPredation()
	{
		base.OnStartPredation();
		for (int mineLoop = 0; mineLoop < mineNum; mineLoop++)
		{
			if (shadowCloneMine[mineLoop] != null)
			{
				shadowCloneMine[mineLoop].OnStartWarp();
			}
		}
	}

	public override void OnEndPredation()
	{
		base.OnEndPredation();

		for (int mineLoop = 0; mineLoop < mineNum; mineLoop++)
		{
			if (shadowCloneMine[mineLoop] != null)
			{
				shadowCloneMine[mineLoop].OnCompleteWarp();
			}
		}
	}

	protected override float GetDefaultTime()
	{
		return mineEffectTime;
	}

	protected override float GetEffectTime()
	{
		float effectTime = GetDefaultTime();
		return owner.GetBuffTime(effectTime);
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		AllDestroyMine();
	}

	/// <summary>
	/// Out-of-range ids and empty slots are ignored. isSend is stored on the mine before it is
	/// removed. A burst goes through OnBurstDestory; otherwise the component is destroyed. The slot
	/// is cleared either way.
	/// </summary>
	public virtual void DestroyMine(int id, bool isBurst = false, bool isChase = false, bool isSend = true)
	{
		if (id < 0 || MAX_CLONE <= id || shadowCloneMine[id] == null) { return; }

		shadowCloneMine[id].IsSendPacket = isSend;
		if (isBurst) { shadowCloneMine[id].OnBurstDestory(); }
		else { Destroy(shadowCloneMine[id]); }
		shadowCloneMine[id] = null;
	}

	protected EffectController CreateEffect(int effectId)
	{
		EffectController controller = Singleton<EffectManager>.I.Create(effectId, owner.transform);
		controller.isManaged = false;
		return controller;
	}

	protected void AllDestroyMine(bool isSend = true)
	{
		// Walks all six slots, not only mineNum, so mines left from a larger earlier setup are
		// removed too.
		for(int mineLoop = 0; mineLoop < MAX_CLONE; mineLoop++)
		{
			DestroyMine(mineLoop, isSend: isSend);
		}
	}
} // class CharacterStatusShadowCloneRound
