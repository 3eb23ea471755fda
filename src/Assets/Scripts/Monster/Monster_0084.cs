/*
 * Defines a fixed object that cannot be attracted, turned, pushed, knocked back or targeted, and
 * that has zero walk and run speed. Every damage step asks IsBlockDamage, which holds when the
 * weapon-attribute correction against this defence is below -0.99. Blocked hits have their normal,
 * element and HP-rate values zeroed, and their hit effect and critical flag cleared.
 * UpdatePlayerSp then skips zero damage, so blocked hits give the player no SP.
 */
using UnityEngine;


public class Monster_0084 : LowMonster 
{
	public override bool IsAttractEnabled
	{
		get { return false; }
	}

	protected override void Awake()
	{
		base.Awake();
		CreateTelepoCollision();
	}

	protected override void Start ()
	{
		base.Start();

		// A rotate speed of zero keeps the object from turning toward anything.
		this.RotateSpeed = 0.0f;
        this.IsTargetable = false;
	}

	/// <summary>
	/// SP以外のダメージ値を計算する
	/// </summary>
	protected override int CalculateDamage(DamageData damage)
	{
		int damageValue = base.CalculateDamage(damage);

		if (this.IsBlockDamage(damage))
		{
			// Both the DamageData field and the return value are zeroed, so later steps that read
			// either one see no damage.
			damage.DamageValue = 0;
			damageValue = 0;
		}
		
		return damageValue;
	}

	/// <summary>
	/// 属性ダメージ値を計算する
	/// </summary>
	protected override int CalculateElementDamage(DamageData damage)
	{
		int elementDamageValue = base.CalculateElementDamage(damage);

		if (this.IsBlockDamage(damage))
		{
			damage.ElementDamageValue = 0;
			elementDamageValue = 0;
		}
		
		return elementDamageValue;
	}

	/// <summary>
	/// 割合ダメージを評価する
	/// </summary>
	protected override void EvaluateHpRateDamage(DamageData damage)
	{
		if (this.IsBlockDamage(damage))
		{
			damage.HpRateDamageValue = 0;
		}
		
		base.EvaluateHpRateDamage(damage);
	}
	
	/// <summary>
	/// ダメージを受けた
	/// </summary>
	protected override void ReceiveDamage(DamageData damage, int damageValue, int elementDamageValue)
	{
		if (this.IsBlockDamage(damage))
		{
			damage.HitEffect = -1;
			damage.IsCritical = false;
			// ガード演出は出さない
		}
		else if (damage.Attacker != null && !damage.Attacker.IsPuppet)
		{
			// base.SetHitFlash bypasses this class's empty override, so a flash appears only on
			// unblocked hits from an attacker that is not a puppet.
			base.SetHitFlash();
		}
		base.ReceiveDamage(damage, damageValue, elementDamageValue);
	}
	
	/// <summary>
	/// プレイヤーのSPを更新する
	/// </summary>
	protected override void UpdatePlayerSp(DamageData damage, int damageValue)
	{
		// Blocked hits reach here as 0 from CalculateDamage, so they grant no SP.
		if (damageValue > 0) 
		{
			base.UpdatePlayerSp(damage, damageValue);
		}
	}
	
	/// <summary>
	/// ダメージを受けない条件か？
	/// </summary>
	private bool IsBlockDamage(DamageData damage)
	{
		float resistRate = damage.GetWeaponAttributeCorrection(this.defence, this.defence.WeaponAttributeBlock);
		// The -0.99 threshold treats a correction of about -1 as a full block. For example, -1.0
		// blocks, while -0.95 lets damage through.
		if (resistRate < -0.99f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// ヒットフラッシュ
	/// </summary>
	protected override void SetHitFlash()
	{
		// ヒットフラッシュはさせない
	}

	/// <summary>
	/// The empty body means incoming status data is not applied to this object.
	/// </summary>
	public override void Status(StatusData status){
	}
	public override bool IsEnablePush(){
		return false;
	}
	protected override bool IsKnockBackMove(){
		return false;
	}
	public override float GetWalkSpeed()
	{
		return 0;
	}
	public override float GetRunSpeed()
	{
		return 0;
	}
	public override void ShowExplamationMark()
	{
	}
}
