/*
 * Boss whose look target is the Head transform, falling back to the base target when no such
 * transform is found.
 */
using UnityEngine;

//-------------------------------------------
// 大鎌ボスの長距離専用パーツ
// 注視点に頭のボーンを使う
//-------------------------------------------
public class Monster_2109 : BossMonster
{
	//---

	public override Transform GetLookTargetTransform()
	{
		Transform tra = SearchTransform("Head");
		if (tra != null)
		{
			return tra;
		}
		return base.GetLookTargetTransform();
	}

	//---
}
