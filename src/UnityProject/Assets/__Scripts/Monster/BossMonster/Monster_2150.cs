/*
 * Marks a grab monster as large size and lets it copy its parent's rotation;
 * SetParentMonsterDirection does nothing without a parent.
 */
using UnityEngine;

public class Monster_2150 : CatchMonster
{
	public override string[] ForceExecActionObjectName()
	{
		return new string[]
		{
			"掴み設定",
			"掴み開始",
			"掴み終了",
			"等速運動"
		};
	}

	protected override void Awake()
	{
		base.Awake();
		sizeType = SizeType.Large;
	}
	
	public void SetParentMonsterDirection()
	{
		if( parent )
		{
			myTransform.rotation = parent.myTransform.rotation;
		}
	}
}
