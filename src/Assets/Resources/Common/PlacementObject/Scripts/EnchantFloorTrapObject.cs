/*
 * Floor enchant variant that adds each hit on the local player to the quest result's
 * placement-object damage count.
 */
using UnityEngine;

/**
 * ダメージを食らうフロア状エンチャント
 */
public class EnchantFloorTrapObject : EnchantFloorObject
{
	protected override void OnHitPlayer(Player player)
	{
		if (player == Singleton<CharacterManager>.I.myChara) {
			Singleton<InGameManager>.I.result.TotalDamageNumFromPlacementObject++;
		}
	}
}
