/*
 * Applies a superior sleep bad status that idles the owner, clears player charge and shows a
 * ground effect scaled to the owner's radius. statVal1 picks the effect id: the status uses id+1
 * and waking shows id+2. statVal2 sets the duration. From the second evaluated hit onward, for an
 * original or standalone owner, each hit rolls against a rising wake chance and ends the status on
 * success.
 */
using UnityEngine;

public class CharacterStatusSuperiorSleep : CharacterStatus
{

    /// <summary>
    /// Wake chance per counted hit. The first hit is skipped, and hitCount stops at the last index,
    /// so the sixth roll uses 1.0 and always wakes.
    /// </summary>
    float[] wakeRate = new float[]{0.10f,0.2f,0.3f,0.45f,0.7f,1.0f};
    int hitCount =0;

    //一発目と二発目が被弾優先度に引っかからない処理
    bool isFirstAttack;

    private int m_effectId = -1;
	public CharacterStatusSuperiorSleep(){}

    public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
    {
        owner.superiorSleepCount++;

        SetBadStatusTimeUpRate(owner,attacker);
        Setup(owner,hit);
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        if (hit.statVal1 > 0)
        {
            m_effectId = hit.statVal1;
        }
        if (hit.statVal2 > 0)
        {
            this.timer = hit.statVal2;
        }

        // When statVal1 is not positive, m_effectId stays -1, so the base receives effect 0 and
        // WakeUp creates nothing.
        base.Setup(owner, hit, m_effectId + 1);

        this.statusId = (int)Refer.Status.SuperiorSleep;
        this.timer *= 1.0f + this.badStatusTimeUpRate;
		owner.Idle();
		this.ResetCharge ();
		this.CreateGroundEffect ();
	}

	private void CreateGroundEffect()
	{
		var trans = owner.transform;
		var con = Singleton<EffectManager>.I.Create (m_effectId, trans);
		if (null != con) {
			con.Parent = owner.GetTargetCursorTransform();
			con.LocalScale = Vector3.one * owner.GetRadius ();
			con.isDependScale = false;
			con.isDependRotation = false;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (null == owner || null == owner.StateContext) { return; }
		IState state = owner.StateContext.CurrentState;
		if (state != null && state.GetID() == (int)Character.StateID.Idle)
		{
			owner.Idle();
		}
	}

    protected override float GetEffectTime()
    {
        if (this.hit == null)
        {
            return this.GetDefaultTime();
        }

        return this.hit.statVal2;
    }

	void ResetCharge()
	{
		UserController userController = owner.controller as UserController;
		if (userController != null) {
			userController.ResetCharge ();
			userController.NormalAttackIndex = 0;
		}
	}


    public override void OnEvaluateDamagedata()
    {
        if (!isFirstAttack)
        {
            isFirstAttack = true;
            return;
        }

        // Only the original or standalone copy of the owner rolls, so a copy that is neither never
        // triggers a wake.
        if (!owner.IsOriginal && !owner.IsStandalone)
        {
            return;
        }

        float rate = UnityEngine.Random.Range(0f, 1f);

        if (rate <= wakeRate[hitCount])
        {
            WakeUp();

            this.End();
        }

        // hitCount stops at the last index so later hits keep using the highest chance.
        if (hitCount < wakeRate.Length-1)
        {
            ++hitCount;
        }
    }

    public override bool OnTimeupStatus()
    {
        WakeUp();

        return base.OnTimeupStatus();
    }

    private void WakeUp()
    {
        if (m_effectId > 0)
        {
            Singleton<EffectManager>.I.Create(m_effectId + 2, owner.statusTransform);
        }

    }
}
