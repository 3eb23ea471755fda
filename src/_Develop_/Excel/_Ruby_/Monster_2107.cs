/*
 * Part monster that shows its part renderers on start and when attached to a parent, and hides
 * them on death before the base death runs.
 */
using UnityEngine;

// 2107:ArmMonster_2105の親コントロールモンスター専用パーツ
public class Monster_2107 : PartsMonster
{
	protected override void Start()
	{
		base.Start();
		SetVisiblePartsRenderer(true);
	}

	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		base.SetParentMonster(parent, parentTransform);
		
		SetVisiblePartsRenderer(true);
		
		return true;
	}
	
	public override void Death()
	{
		SetVisiblePartsRenderer(false);
		base.Death();
	}
}
