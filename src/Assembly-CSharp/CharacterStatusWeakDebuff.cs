/*
 * Weakening debuff that lowers a value by statVal1 percent and exposes a think delay. It can add a
 * second effect attached to the owner, and when it times out it may block the status from being
 * applied again.
 */
using UnityEngine;

public class CharacterStatusWeakDebuff : CharacterStatus
{
	public float ThinkDelayTime{ get; private set; }
	private float			m_downVal;								//!< 低下値
	private EffectController m_effect2;
	
	public CharacterStatusWeakDebuff() : base() {}
	
	public override void Setup( Character pOwner, AttackTable.HitData pHit )
	{
		base.Setup( pOwner, pHit, pHit.num2 );
		statusId = (int)Refer.Status.WeakDebuff;
		m_downVal = pHit.statVal1;
		// statVal2 is in hundredths of a second, e.g. 150 gives 1.5.
		ThinkDelayTime = pHit.statVal2 / 100f;

		if( pHit.num2 > 0 )
		{
			// Destroys any earlier second effect so a repeated Setup doesn't leave a duplicate.
			if( m_effect2 != null )
			{
				Singleton<EffectManager>.I.Destroy( m_effect2, true );
			}

			// The second effect uses the ID after the base one, e.g. num2 = 40 gives 41.
			int effectId = pHit.num2 + 1;

			Transform t = owner.statusTransform;

			m_effect2 = Singleton<EffectManager>.I.Create( effectId, t );
			m_effect2.Parent = t;
			m_effect2.LocalPosition = Vector3.zero;
			m_effect2.LocalScale = Vector3.one;
			m_effect2.isDependRotation = false;
		}

	}
	
	protected override void DestoryEffect()
	{
		base.DestoryEffect();
		
		if( m_effect2 != null )
		{
			Singleton<EffectManager>.I.Destroy( m_effect2, true );
		}
	}
	
	/// <summary>
	/// Negative rate, e.g. m_downVal = 30 gives -0.3.
	/// </summary>
	public override float GetRate(){ return -(m_downVal *0.01f); }
	
	public  int GetValue(){ return -Util.Ftoi(m_downVal); }
	
	public override bool OnTimeupStatus()
	{
		// The (bool) check uses Unity's object test. With num0 > 0, the status is blocked for num0
		// before the base timeout runs.
		if( (bool)owner
		&&  hit.num0 > 0 )
		{
			SetStatusBlock(statusId, hit.num0);
		}

		return base.OnTimeupStatus();
	}
	
	public override bool IsBad(){ return true; }
};
