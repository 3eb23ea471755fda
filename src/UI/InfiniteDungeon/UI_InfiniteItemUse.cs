/*
 * Shows a healing-item panel for one unit inside the infinite dungeon. Open keeps the player's
 * stock items whose ids are in the dungeon's item list, sets the info text, starts the icon load
 * and refreshes the count and the Use button. Pressing Use asks for confirmation and posts a use
 * request. On success it copies the returned counts into the held items, passes the unit to the
 * callback and destroys the panel. The count, the request and the confirm text use only the first
 * matching item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_InfiniteItemUse : MonoBehaviour
{
	[SerializeField]
	private UITexture m_SmallIconTexture;

	[SerializeField]
	private UITexture m_LargeIconTexture;

	[SerializeField]
	private UISprite m_UseButtonSprite;

	[SerializeField]
	private UISprite m_UseButtonTextSprite;

	[SerializeField]
	private UIButton m_UseButton;

	[SerializeField]
	private UILabel m_ItemNum;

	[SerializeField]
	private TweenColor m_NotEnableTween;

	[SerializeField]
	private UILabel m_ItemInfomation;

	/// <summary>
	/// Unit that receives the item; its ucId goes into the request and it is passed back to
	/// OnUseItem.
	/// </summary>
	private UnitModel.Param m_Unit;

	/// <summary>
	/// Stock items the player holds that match the dungeon's item ids; index 0 is the only one
	/// shown and used.
	/// </summary>
	private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();

	private List<int> m_HealItemIdList = new List<int>();

	private Action<UnitModel.Param> OnUseItem;

	public void Open(UnitModel.Param unit, Action<UnitModel.Param> onUseItem, InfiniteTopModel.Param dungeonParam)
	{
		m_Unit = unit;
		OnUseItem = onUseItem;
		// The list is kept by reference and also supplies the id that RequestItemTexture uses for
		// the icons.
		m_HealItemIdList = dungeonParam.dungeonItemIds;
		m_Items.Clear();
		List<ItemModel.Param> stockItems = Singleton<GlobalDataManager>.I.m_Player.stockItems;
		foreach (ItemModel.Param item in stockItems)
		{
			if (m_HealItemIdList.Contains(item.iId))
			{
				m_Items.Add(item);
				// Runs once per match, so with several matches the label ends up naming the last
				// one.
				m_ItemInfomation.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_ITEM_USE_MESSAGE), item.name);
			}
		}
		// If nothing matched and the label started empty, the not-enough-item message is shown
		// instead.
		if (m_ItemInfomation.text == string.Empty)
		{
			m_ItemInfomation.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_SKILL_NOT_ENOUGH_ITEM);
		}
		StartCoroutine(RequestItemTexture());
		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		bool canUse = true;
		// With no matching item the count reads 0 and the button is disabled. Otherwise a held
		// item with num 0 also disables it.
		if (m_Items.Count <= 0)
		{
			canUse = false;
			m_ItemNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_RUNE), 0);
		}
		else
		{
			int itemNum = m_Items[0].num;
			m_ItemNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HOLDER_NUM_RUNE), itemNum);
			canUse = itemNum > 0;
		}
		// The "not enabled" tween plays only while the item can't be used.
		m_NotEnableTween.enabled = !canUse;
		UpdateUseButtonEnable(canUse);
	}

	private void UpdateUseButtonEnable(bool enable)
	{
		// Turning off the collider stops clicks, and the gray tint marks the button as inactive.
		m_UseButton.@collider.enabled = enable;
		if (enable)
		{
			Color color = Color.white;
			m_UseButtonTextSprite.color = color;
			m_UseButtonSprite.color = color;
		}
		else
		{
			Color color = new Color(0.5f, 0.5f, 0.5f);
			m_UseButtonTextSprite.color = color;
			m_UseButtonSprite.color = color;
		}
	}

	private IEnumerator RequestItemTexture()
	{
		List<string> paths = new List<string>();
		// Icons come from the first configured id, so they show even when the player holds none of
		// that item.
		string image = ItemModel.GetImagePath(m_HealItemIdList[0]);
		string image_l = ItemModel.GetLargeImagePath(m_HealItemIdList[0]);
		paths.Add(image);
		paths.Add(image_l);
		if (paths.Count > 0)
		{
			// The load is registered under this component, which OnDestroy later unloads. Results
			// are looked up by the same path strings.
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel asset)
			{
				if (asset.results != null && asset.results.Count > 0)
				{
					AssetModel smallIconAsset = asset.results[image];
					m_SmallIconTexture.mainTexture = (smallIconAsset.asset as Texture2D);
					AssetModel largeIconAsset = asset.results[image_l];
					m_LargeIconTexture.mainTexture = (largeIconAsset.asset as Texture2D);
				}
			}, true, false, true, false));
		}
	}

	private IEnumerator RequestUseItem(Action onComplete)
	{
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<InfiniteItemUseModel.PostParameter, InfiniteItemUseModel>(InfiniteItemUseModel.URL, new InfiniteItemUseModel.PostParameter
		{
			qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId,
			hard = 0,
			itemId = m_Items[0].iId,
			ucId = m_Unit.ucId
		}, delegate(InfiniteItemUseModel r)
		{
			// Counts and the completion callback change only when the call succeeds. On an error
			// the panel stays open unchanged.
			if (r.error == 0)
			{
				foreach (ItemModel.Param retItem in r.result.retItems)
				{
					foreach (ItemModel.Param item in m_Items)
					{
						// Copies the server's count into the held item with the same iId, ignoring
						// returned items that aren't held.
						if (retItem.iId == item.iId)
						{
							item.num = retItem.num;
							break;
						}
					}
				}
				onComplete();
			}
		}, string.Empty));
	}

	public void Close()
	{
		// Destroying the object also triggers OnDestroy, which releases the loaded icons.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnDestroy()
	{
		// Frees every asset loaded with this component as owner.
		Singleton<ResourceManager>.I.Unload(this);
	}

	public void OnPressed(GameObject buttonObj)
	{
		string buttonName = buttonObj.name;
		string confirmMessage;
		if (buttonName != null)
		{
			// Actions are chosen by the pressed button's GameObject name.
			switch (buttonName)
			{
			case "Button Back":
				Close();
				break;
			case "Button Use":
				confirmMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM), m_Items[0].name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmMessage, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						// Runs only after a successful request: it reports the unit, then closes
						// the panel.
						Action onComplete = delegate
						{
							if (OnUseItem != null)
							{
								OnUseItem(m_Unit);
							}
							Close();
						};
						StartCoroutine(RequestUseItem(onComplete));
					}
				}, false);
				break;
			}
		}
	}
}
