/*
 * Rebuilds the purchase list as a coroutine while input is blocked. It waits for the item list
 * request, destroys the old entries and shows the news banner once per component. It then stacks
 * one prefab per shop entry downward and waits until no entry is still loading before unblocking
 * input.
 */
using UnityEngine;
using System.Collections;

public partial class UI_Purchase
{
	/// <summary>
	/// Set after the first ShowNews so that later refreshes don't show the news again.
	/// </summary>
	private bool m_IsNewsShown = false;

	/// <summary>
	/// 購入アイテムを取得して一覧を作り直す.
	/// </summary>
	private IEnumerator _RefreshItems()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		bool isLoaded = false;
		RequestUserPurchaseItemList(() => { isLoaded = true; });
		while (!isLoaded) yield return null;

		foreach (UI_PurchaseListItemBase old in itemList) {
			Destroy(old.gameObject);
		}
		itemList.Clear();

		// ニュース（枠は初回だけ作る）.
		bool hasNews = m_UserPurchaseItemList.newsBanner != null && !string.IsNullOrEmpty(m_UserPurchaseItemList.newsBanner.title);
		if (!hasNews) {
			m_SpriteNews.gameObject.SetActive(false);
		} else if (!m_IsNewsShown) {
			ShowNews();
			m_IsNewsShown = true;
		}

		// 上から順に並べる.
		Vector4 clip = m_PanelItemList.baseClipRegion;
		// y starts at the top edge of the clip region, its centre plus half its height. Each item
		// is centred half its own height below y, then y drops by the full height: with a top of
		// 300 and heights 100 and 80, the centres land at 250 and 160.
		float y = clip.y + clip.w / 2;
		foreach (UserPurchaseItemListModel.Param.Info info in m_UserPurchaseItemList.shopList) {
			GameObject obj = Instantiate(Resources.Load(GetListItemPrefabPath((UserPurchaseItemListModel.Type)info.type))) as GameObject;
			obj.transform.parent = m_PanelItemList.transform;
			obj.transform.localScale = Vector3.one;
			UI_PurchaseListItemBase item = obj.GetComponent<UI_PurchaseListItemBase>();
			item.m_OnButton = OnSelectItem;
			item.Open(info);
			int height = item.GetHeight();
			obj.transform.localPosition = new Vector3(clip.x, y - height / 2f, 0);
			y -= height;
			itemList.Add(item);
		}

		while (itemList.Exists(i => i.IsLoading())) yield return null;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	/// <summary>
	/// Any type other than Bonus or Premium uses the standard list item prefab.
	/// </summary>
	private static string GetListItemPrefabPath(UserPurchaseItemListModel.Type type)
	{
		switch (type) {
		case UserPurchaseItemListModel.Type.Bonus:		return "UI/Prefabs/UI_PurchaseBonusListItem";
		case UserPurchaseItemListModel.Type.Premium:	return "UI/Prefabs/UI_PurchasePremiumBoxListItem";
		default:										return "UI/Prefabs/UI_PurchaseListItem";
		}
	}
}
