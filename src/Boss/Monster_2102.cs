using UnityEngine;

/// <summary>
/// Monster_2102 ビットバランサー モンスターの動きを定義.
/// </summary>
public class Monster_2102 : ObjectMonster
{
	protected override void Awake()
	{
		base.Awake();
		// Set after base.Awake so this size is the one that stays.
		sizeType = SizeType.Large;
	}

}
