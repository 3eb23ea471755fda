/*
 * Marks a grab monster as large size; Attracted(true) starts forced movement with the player using
 * -5 and 0, and Attracted(false) stops it.
 */
using UnityEngine;

public class Monster_2160 : CatchMonster
{
	private readonly string[] ForceExecActionObjectNames =
	{
		"掴み設定",
		"掴み開始"
	};

	public override string[] ForceExecActionObjectName()
	{
		return ForceExecActionObjectNames;
	}

	protected override void Awake()
	{
		base.Awake();
		sizeType = SizeType.Large;
	}
	
	private void Attracted( bool isValid )
	{
		if( isValid )
		{
			StartForceMoveWithPlayer( -5.0f, 0.0f, null );
		}
		else
		{
			StopForceMoveWithPlayer();
		}
	}
}
