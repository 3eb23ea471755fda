/*
 * Sets the monster-book button's icons once, in Start, from monsterBookData: the clear icon
 * follows hasReward and the new icon follows hasNewInfo. Each animation starts only when its flag
 * is true. Later flag changes are not shown until a new instance runs Start.
 */
using UnityEngine;

public class UI_AreaMenuButtonMonsterBook : UI_AreaMenuButton
{
	[SerializeField]
	private GameObject newIconObject;
	[SerializeField]
	private UISpriteAnimation newShineIconObject;
	[SerializeField]
	private GameObject clearIconObject;

	void Start()
	{
		clearIconObject.gameObject.SetActive(Singleton<GlobalDataManager>.I.monsterBookData.hasReward);
		newIconObject.gameObject.SetActive(Singleton<GlobalDataManager>.I.monsterBookData.hasNewInfo);

		if (Singleton<GlobalDataManager>.I.monsterBookData.hasNewInfo)
		{
			// NEWアイコン表示中にシーンが切り替わった場合
			UI_NewIcon.NewAnimation(newIconObject, newShineIconObject);
		}

		if (Singleton<GlobalDataManager>.I.monsterBookData.hasReward)
		{
			// 報酬GETイベント表示
			Vector3 fromScale = new Vector3(0.85f, 0.85f, 1.0f);
			Vector3 disScale = new Vector3(0.7f, 0.7f, 1.0f);
			UI_NewIconButtonBase.NewAnimation(fromScale, disScale, clearIconObject, null);
		}
	}
}
