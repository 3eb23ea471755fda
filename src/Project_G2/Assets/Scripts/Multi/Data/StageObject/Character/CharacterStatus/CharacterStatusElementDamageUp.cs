/*
 * A buff that raises element attack damage, decoding the same per-element digits and rate as the
 * element damage cut. For players it also registers a BuffParamData entry holding the rate for
 * each element. That entry is replaced on every re-setup and removed on destroy.
 */
using System;
using UnityEngine;

public class CharacterStatusElementDamageUp : CharacterStatus
{
	/// <summary>
	/// One entry per element type name, so its length follows the enum.
	/// </summary>
	private readonly int[] elementUpType = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];
	/// <summary>
	/// The entry this status registered with the player's buff params; kept so re-setup and
	/// OnDestroy can remove it.
	/// </summary>
	private BuffParamData.Param param = null;

	/// <summary>
	/// Non-players keep the digits but register no buff entry.
	/// </summary>
	public override void Setup( Character chara, AttackTable.HitData phit )
	{
        DestoryEffect();
        int useEffectID = 509;
        if (0 < phit.Num2)
        {
            useEffectID = phit.num2;
        }
        
		base.Setup(chara, phit, useEffectID);
		
		statusId = (int)Refer.Status.ElementDamageUp;

		// Digits are read from the lowest up, one per element; 12 gives element 0 digit 2 and
		// element 1 digit 1.
		var currentElementType = phit.num0;
		for(int i = 0; i < elementUpType.Length; i++)
		{
			elementUpType[i] = (currentElementType) % 10;
			currentElementType = currentElementType/10;
		}

		var p = chara as Player;
		if (null == p)
		{
			return;
		}

		// The old entry is removed first, so re-applying the buff does not stack entries.
		if (null != param)
		{
			p.BuffParams.RemoveParam(param);
		}

		// Rates are computed once here, so a later change in BuffBoostRate does not reach the
		// registered entry until the next setup.
		param = new BuffParamData.Param();
		for (var i = 0; i < param.elementAttackDamageUpRate.Length; i++)
		{
			param.elementAttackDamageUpRate[i] = GetElementUpRate(i);
		}
		p.BuffParams.RegisterParam(param);
	}

	/// OverRide ///
	protected override void OnDestroy()
	{
		// Removes the entry on destroy so the bonus ends with the status.
		var p = owner as Player;
		if (null != p && null != param)
		{
			p.BuffParams.RemoveParam(param);
		}
		
		base.OnDestroy();
	}

	private float GetElementUpRate(int elementType)
	{
		if(elementType < 0 || elementType >= elementUpType.Length)
		{
			return 0;
		}
		if( elementUpType[ elementType ] > 0 )
		{
			// Value 30 with a digit-1 element gives 0.3 plus the owner's buff boost; digit 2 also
			// adds elemAtk percent.
			return GetRate() + GetAddElementUpRate(elementType) + this.owner.BuffBoostRate;
		}
		return 0;
	}

	public override float GetRate()
	{
		return GetRawNum(this.hit)*0.01f;
	}

	public override bool IsBad()
    {
		return false;
	}

	private float GetRawNum(AttackTable.HitData inHitData)
	{
		int retNum = inHitData.value;
		// Without a positive statVal1, or for a non-player, the raw value is used.
		if (inHitData.statVal1 <= 0)
		{
			return retNum;
		}

		var player = this.owner as Player;
		if (null == player)
		{
			return retNum;
		}

		// statVal1 holds two tribe codes of two digits each: 305 gives 5 and 3.
		var tribeType1 = inHitData.statVal1 % 100;
		var tribeType2 = inHitData.statVal1 / 100;
		if((tribeType1 > 0 && player.unit.Card.IsTribe(tribeType1) ) || (tribeType2 > 0 && player.unit.Card.IsTribe(tribeType2) ))
		{
			retNum = retNum + inHitData.statVal2;
		}

		return retNum;
	}

	/// <summary>
	/// Only digit 2 or more adds elemAtk percent.
	/// </summary>
	private float GetAddElementUpRate(int elementType)
	{
		if(elementType < 0 || elementType >= elementUpType.Length)
		{
			return 0;
		}
		if(elementUpType[elementType] > 1)
		{
			return this.hit.elemAtk*0.01f;
		}
		return 0;
	}

	/// <summary>
	/// The owner's buff time setting scales the base duration.
	/// </summary>
	protected override float GetEffectTime()
	{
		var rate = base.GetEffectTime();
		return owner.GetBuffTime(rate);
	}

}
