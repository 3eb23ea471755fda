/*
 * Base tab that lays item buttons out in a grid and refreshes them when the item list changes.
 * Subclasses choose which items appear by overriding getDisplayItems, which here returns an empty
 * list, and may change the column count, origin and spacing. Open clears old buttons and shows the
 * not-found label when nothing is to be displayed. Otherwise it loads every image in one batch
 * before creating buttons. RefreshItems only updates existing buttons and never adds or removes
 * any.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class UI_ItemTab : MonoBehaviour
{
	protected List<ItemModel.Param> m_Items = new List<ItemModel.Param>();

	protected List<UI_ItemListItemButton> m_ListItems = new List<UI_ItemListItemButton>();

	private readonly Vector3 ITEM_POS_OFFSET = new Vector3(-225f, 230f, 0f);

	/// <summary>
	/// Step per column on x and per row on y; the negative y places each row below the previous
	/// one.
	/// </summary>
	private readonly Vector3 ITEM_POS_MARGIN = new Vector3(150f, -180f, 0f);

	private const int ITEM_COL_NUM = 4;

	[SerializeField]
	private UIPanel m_PanelItemList;

	[SerializeField]
	private UILabel m_LabelItemNotFound;

	public Action<ItemModel.Param> OnPushItem;

	public void SetItemNotFoundLabelText(string _text)
	{
		this.m_LabelItemNotFound.text = _text;
	}

	public virtual void Open(List<ItemModel.Param> items)
	{
		this.m_Items = items;
		foreach (UI_ItemListItemButton listItem in this.m_ListItems)
		{
			UnityEngine.Object.Destroy(listItem.gameObject);
		}
		this.m_ListItems.Clear();
		if (this.getDisplayItems().Count == 0)
		{
			this.m_LabelItemNotFound.gameObject.SetActive(true);
			return;
		}
		this.m_LabelItemNotFound.gameObject.SetActive(false);
		this.LoadResouces(delegate(Dictionary<string, Texture2D> textures)
		{
			// The panel can be gone by the time loading finishes, in which case no buttons are
			// made.
			if (this.m_PanelItemList == null)
			{
				return;
			}
			List<ItemModel.Param> displayItems = this.getDisplayItems();
			int index = 0;
			foreach (ItemModel.Param item in displayItems)
			{
				// With 4 columns, index 5 gives row 1 and column 1, placed at (-225+150, 230-180)
				// = (-75, 50).
				int row = index / this.GetColNum();
				int col = index % this.GetColNum();
				UI_ItemListItemButton itemButton = UI_ItemListItemButton.Create(this.m_PanelItemList.transform);
				itemButton.transform.localPosition = this.GetItemPosOffset() + new Vector3(this.GetItemMargin().x * (float)col, this.GetItemMargin().y * (float)row, 0f);
				itemButton.SetItem(item, textures);
				itemButton.OnPushItem = delegate(ItemModel.Param _item)
				{
					if (this.OnPushItem != null)
					{
						this.OnPushItem(_item);
					}
				};
				this.m_ListItems.Add(itemButton);
				index++;
			}
		});
	}

	public void RefreshItems(List<ItemModel.Param> items)
	{
		this.m_Items = items;
		foreach (UI_ItemListItemButton listItem in this.m_ListItems)
		{
			ItemModel.Param itemData = listItem.GetItem();
			if (itemData != null)
			{
				// Buttons are matched to the new list by iId. When a button's item is missing, it
				// is refreshed only if the item has an expiry date, by reusing the old item with
				// its first date entry's num set to 0; otherwise the button is left as it was.
				ItemModel.Param refreshed = items.Find((ItemModel.Param o) => o.iId == itemData.iId);
				if (refreshed == null)
				{
					if (!itemData.HasExpireDate())
					{
						continue;
					}
					refreshed = itemData;
					refreshed.dateInfoList[0].num = 0;
				}
				listItem.RefreshItem(refreshed);
			}
		}
	}

	public void Close()
	{
	}

	private void LoadResouces(Action<Dictionary<string, Texture2D>> onComplete)
	{
		List<ItemModel.Param> displayItems = this.getDisplayItems();
		List<string> paths = displayItems.Select((ItemModel.Param w) => w.GetImagePath()).ToList<string>();
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate(AssetsModel assets)
		{
			// On a load error, Yes retries the whole batch with the same callback and No moves to
			// the fatal scene, so onComplete runs only after a successful load.
			if (assets.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.LoadResouces(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
			foreach (string path in paths)
			{
				textures[path] = (assets.results[path].asset as Texture2D);
			}
			onComplete(textures);
		});
	}

	protected virtual List<ItemModel.Param> getDisplayItems()
	{
		return new List<ItemModel.Param>();
	}

	public virtual int GetColNum()
	{
		return 4;
	}

	public virtual Vector3 GetItemPosOffset()
	{
		return this.ITEM_POS_OFFSET;
	}

	public virtual Vector3 GetItemMargin()
	{
		return this.ITEM_POS_MARGIN;
	}
}
