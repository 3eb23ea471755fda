/*
 * Uses the plain item texture for a drop item's image.
 */
using UnityEngine;

public class UI_EventBoardQuestDropItem : UI_ExploreDropItem
{
	protected override void SetTexture(int itemId)
	{
		ShowItemTexture(itemId);
	}
}
