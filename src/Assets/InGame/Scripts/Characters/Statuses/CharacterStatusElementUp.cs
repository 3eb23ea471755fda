/*
 * Grants a non-bad element boost. Setup reads the element and elemental attack from the hit and
 * picks a per-element effect. While the status lasts, callers read the element and a boost-scaled
 * attack value. Its duration passes through the owner's GetBuffTime.
 */
using UnityEngine;

public class CharacterStatusElementUp : CharacterStatus
{
	[SerializeField]
	private Refer.ElementType element;
	[SerializeField]
	private int elementAttack;
	[SerializeField]
	private int effectId;

	#region method
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Any effect left from an earlier Setup is cleared before the new one is chosen.
		this.DestoryEffect();
		this.element = (Refer.ElementType)hit.elem;
		this.elementAttack = hit.elemAtk;
		this.effectId = CharacterStatusElementUp.GetEffectId(this.element);
		base.Setup(owner, hit, this.effectId);
		this.statusId = 37;
	}

	public override bool IsBad()
	{
		return false;
	}

	#endregion method

	public Refer.ElementType GetElement()
	{
		return this.element;
	}

	public int GetElementAttack()
	{
		// E.g. elemAtk 100 with BuffBoostRate 0.2 gives 100 × 1.2 = 120 after Util.Ftoi.
		return Util.Ftoi((float)this.elementAttack * (1f + this.owner.BuffBoostRate));
	}

	private static int GetEffectId(Refer.ElementType element)
	{
		switch (element)
		{
			case Refer.ElementType.Fire: return 815;
			case Refer.ElementType.Water: return 814;
			case Refer.ElementType.Thunder: return 816;
			case Refer.ElementType.Dark: return 1128;
			case Refer.ElementType.Light: return 1127;
		}
		// Elements not listed fall through to 0.
		return 0;
	}

	protected override float GetEffectTime()
	{
		float effectTime = base.GetEffectTime();
		return this.owner.GetBuffTime(effectTime);
	}
}
