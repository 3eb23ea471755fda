/*
 * A buff that cuts damage from chosen elements. The applying hit's num0 holds one decimal digit
 * per element. A non-zero digit enables the cut, and a digit above 1 also adds elemAtk percent.
 * The rate is the hit's value percent, plus statVal2 when a player's card has one of the tribes in
 * statVal1, plus the owner's buff boost.
 */
using System;
using UnityEngine;

public class CharacterStatusElementDamageCut : CharacterStatus
{
	/// <summary>
	/// One entry per element type name, so its length follows the enum.
	/// </summary>
	private int[] elementUpType = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];
	
	//関数----------------------------------------------------

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
        // Stops any earlier effect before the base Setup starts a new one.
        this.DestoryEffect();
        int useEffectID = 507;
        // The effect defaults to 507 unless num2 gives another.
        if (0 < hit.Num2)
        {
            useEffectID = hit.num2;
        }
        
		base.Setup( owner, hit, useEffectID );
		this.statusId = (int)Refer.Status.ElementDamageCut;

		// Digits are read from the lowest up: 21 gives element 0 digit 1 and element 1 digit 2.
		int tmpType = hit.num0;
		for(int i = 0; i < this.elementUpType.Length; i++)
		{	
			this.elementUpType[i] = (tmpType) % 10; 
			tmpType /= 10;
		}		
	}

	/// <summary>
	/// Returns 0 for elements out of range or not enabled. Value 20 and elemAtk 10 on a digit-2
	/// element give 0.2 + 0.1 plus the owner's buff boost.
	/// </summary>
	public float GetElementCutRate( Refer.ElementType elementType )
	{
		int index = (int)elementType;
		if(index < 0 || index >= this.elementUpType.Length)
		{
			return 0;
		}
		if(this.elementUpType[index] > 0)
		{
			return this.GetRate()+this.GetAddElementCutRate(index) + owner.BuffBoostRate;
		}
		return 0;
	}

	public override float GetRate()
	{
		return this.GetRawNum(this.hit)*0.01f;
	}

	public override bool IsBad()
    {
		return false;
	}

	private float GetRawNum(AttackTable.HitData inHitData)
	{
		float retNum = inHitData.value;
		// Only players get the tribe bonus; statVal1 305 tests tribes 5 and 3 and adds statVal2 if
		// the card has either.
		if(inHitData.statVal1 > 0)
		{
			Player player = this.owner as Player;
			if(null != player)
			{
				int tribeType1 = inHitData.statVal1%100;
				int tribeType2 = inHitData.statVal1/100;
				if((tribeType1 > 0 && player.unit.Card.IsTribe(tribeType1) ) || (tribeType2 > 0 && player.unit.Card.IsTribe(tribeType2) ))
				{
					retNum = retNum + inHitData.statVal2;
				}
			}
		}
		return retNum;
	}

	private float GetAddElementCutRate(int elementType)
	{
		if(elementType < 0 || elementType >= this.elementUpType.Length)
		{
			return 0;
		}
		// Only digit 2 or more adds elemAtk percent.
		if(this.elementUpType[elementType] > 1)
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
		float rate = base.GetEffectTime();
		return this.owner.GetBuffTime(rate);
	}
}
