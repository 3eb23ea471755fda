/*
 * Models a head body region that can be downed once, ignoring damage and targeting until HpRefresh
 * restores it to full health.
 */
using UnityEngine;

/// <summary>
/// 部位：頭
/// </summary>
public class Monster_2041 : Monster_Behigon.BodyRegion
{
	public bool IsDown { get; protected set; }
	

    protected override void Awake()
    {
        base.Awake();
        myType = Monster_Behigon.eClusterIdType.D_Head;
    }

    public override int Damage(DamageData damage)
    {
        // While down, every hit deals 0 and skips the base damage handling.
        if (IsDown) return 0;
        return base.Damage(damage);
    }

	/// <summary>
	/// Targeting is turned off on every call, but the callback and hit-mode change happen only on
	/// the first call until HpRefresh clears IsDown.
	/// </summary>
	public override void Death() 
	{
		IsTargetable = false;
		
        if (IsDown)
        {
            return;
        }

        IsDown = true;

        if (CallbackDeath != null)
        {
            CallbackDeath(this);
        }

		SetHitMode( false );
	}

	/// <summary>
	/// 頭を回復する
	/// </summary>
	public void HpRefresh()
	{
		// Undoes every effect of Death, then refills HP and shows the HP bar for three seconds.
		IsDown = false;
		IsTargetable = true;
		SetHitMode( true );
		Hp = MaxHp;
		SetHpSlider();
		ShowHpBar( 3f );
	}
}
