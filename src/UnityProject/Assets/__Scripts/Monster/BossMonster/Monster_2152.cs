/*
 * A part of a parent monster whose damageability changes as one unit. SetDamageable flips
 * no-damage, targeting, the hit layer and a hit child together. While that flag is off, the part
 * also counts as stealthy and creates no area attacks. It registers with a Monster_2145 parent and
 * hides its renderers on death.
 */
using UnityEngine;

public class Monster_2152 : PartsMonster
{
	private bool m_isDamageable = false;
	
	public void SetDamageable( bool isDamageable )
	{
		// A call with the current state returns early, so the layer and child are touched only on
		// a real change.
		if ( m_isDamageable == isDamageable ) {
			return;
		}
		
		IsNoDamage = !isDamageable;
		SetTargetable( isDamageable );
		m_isDamageable = isDamageable;
		SetHitMode( isDamageable );
	}
	
	protected override void Start()
	{
		base.Start();
		SetVisiblePartsRenderer( true );
		IsNonTarget = true;
		m_isDamageable = true;
	}

	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		base.SetParentMonster( parent, parentTransform );
		SetVisiblePartsRenderer( true );

		Monster_2145 self = parent as Monster_2145;
		if ( self != null )
		{
			self.AddDamageableParts( this );
		}

		return true;
	}

	public override void Death()
	{
		SetVisiblePartsRenderer( false );
		base.Death();
	}
	
	public override bool IsStealth()
	{
		return m_isDamageable == false;
	}

	protected override bool IsEnableCreateAreaAttack()
	{
		return m_isDamageable;
	}

	public override bool IsDisplayMinimap()
	{
		return false;
	}
	
	protected override void OnFallDown()
	{
		// 足場として使用されないのでダメージを受けない
	}

	public override void SetHitMode( bool bHit )
	{
		if( bHit )
		{
			gameObject.layer = LayerMask.NameToLayer("Monster");
			SearchTransform("HitForOtherChara",false).gameObject.SetActive(true);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
			SearchTransform("HitForOtherChara",false).gameObject.SetActive(false);
		}
	}


	protected override bool IsAbleDrawHealText()
	{
		return false;
	}
}
