/*
 * Drives the renovation screen, where the player picks one item for each of three types. Open
 * moves the camera and starts a coroutine that requests the visitor list and builds a grid of
 * three rows by five columns. Selecting an owned item hides the area's current object for that
 * type and loads a preview into m_tempObjects. OnButtonSet moves changed previews into the area's
 * model dictionary and sends the selection to the server. OnDestroy shows the hidden objects again
 * and destroys previews that were never set. m_loading blocks input while a request or model load
 * is pending.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShareHouse2Renovation : MonoBehaviour 
{
	/// <summary>
	/// The grid has one row per item type and one column per choice, with cells 125 units apart.
	/// </summary>
	private const int ItemWidth = 125;
	private const int ItemHeight = 125;
	private const int ItemRow = 3;
	private const int ItemColumn = 5;

	[SerializeField]
	protected UI_ShareHouse2RenovationItem m_item;
	[SerializeField]
	protected Transform m_itemBase;

	[SerializeField]
	protected UILabel m_eventMoney;

	private UI_Area m_area;
	private ShareHouseInviteInfoModel.Param m_param;

	private bool m_loading;

	private readonly List<UI_ShareHouse2RenovationItem> m_items = new List<UI_ShareHouse2RenovationItem>();
	/// <summary>
	/// These three arrays are indexed by type 0..2: the object currently in the area, the unsaved
	/// preview, and whether that type changed since the last set.
	/// </summary>
	private readonly UI_AreaObject[] m_modelObjects = new UI_AreaObject[3];
	private readonly UI_AreaObject[] m_tempObjects = new UI_AreaObject[3];
	private readonly bool[] m_changeType = new bool[3];

	public void Open()
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1.0f);

		m_area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;

		// 家の見た目にカメラ移動
		var root = m_area.m_modelObjects.Select(mo => mo.Value.GetRenovationCameraTransform()).FirstOrDefault(m => m != null);
		if(root != null)
		{
			m_area.m_MapInfo.MoveTo(root, 1.0f);
		}

		StartCoroutine(_OpenImpl());
	}


	private IEnumerator _OpenImpl()
	{
		// 予算
		var model = Singleton<GlobalDataManager>.I.ShareHouseStatus;
		if(model != null)
		{
			m_eventMoney.text = string.Format("{0:#,0}", model.eventMoney);
		}

		// A re-run after a purchase rebuilds the grid, so the old cells are destroyed first.
		foreach(var item in m_items)
		{
			Destroy(item.gameObject);
		}

		m_items.Clear();

		// 通信
		bool complete = false;
		ShareHouseInviteInfoModel.SendParam post = new ShareHouseInviteInfoModel.SendParam()
		{
			areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId,
		};

		ShareHouseInviteInfoModel.Param ret = null;
		UI_ShareHouse2.RequestVisitorList(post, r =>
		{
			ret = r;
			complete = true;
		});

		while (!complete)
		{
			yield return null;
		}

		// A null reply leaves the grid empty and m_param unchanged, so help does nothing.
		if (ret == null)
			yield break;

		m_param = ret;

		for(int typeIdx = 0; typeIdx < ItemRow; ++typeIdx)
		{
			// FirstOrDefault on a KeyValuePair sequence yields a default pair when nothing
			// matches, so a type with no placed object stores null.
			m_modelObjects[typeIdx] = m_area.m_modelObjects.Where(m => ret.renovation.items.Where(i => (int)i.Type == typeIdx).Any(i => i.modelId == m.Key)).FirstOrDefault().Value;
		}

		int idx = 0;
		// idx walks the items row by row, so at least 15 items are needed. For example, type 2 and
		// column 3 read items[13], placed at (375, -125), because y is 125 * (1 - typeIdx).
		for(int typeIdx = 0; typeIdx < ItemRow; ++typeIdx)
		{
			for(int valIdx = 0; valIdx < ItemColumn; ++valIdx, ++idx)
			{
				GameObject item = (GameObject)Instantiate(m_item.gameObject);
				item.transform.SetParent(m_itemBase, false);
				item.transform.localPosition = new Vector3(ItemWidth * valIdx, ItemHeight * (-typeIdx + 1), 0);

				var ii = item.GetComponent<UI_ShareHouse2RenovationItem>();
				ii.Setup(ret.renovation.items[idx], OnSelect);
	
				m_items.Add(ii);
			}
		}
	}

	private void BuyRenovationItem(RenobationItemModel model)
	{
		UI_ShareHouseMessageBox a = UI_ShareHouseMessageBox.Open(UI_ShareHouseMessageBox.Type.RenovationBuy, () =>
		{
			ShareHouseStatusModel.Param status = Singleton<GlobalDataManager>.I.ShareHouseStatus; 

			// Money is checked against the local status first, and it is only deducted after the
			// server confirms the purchase.
			if (status.eventMoney < model.money)
			{
				// お金が足りない
				var ab = UI_ShareHouseMessageBox.Open(UI_ShareHouseMessageBox.Type.MessageBox, null, null);
				ab.SetMessage(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_NOT_ENOUGH_MONEY));
				ab.SetTitle(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_CHANGE_LAYOUT));
				return;
			}

			// リノベーション
			ShareHouseBuyRenovationItemModel.SendParam post = new ShareHouseBuyRenovationItemModel.SendParam()
			{
				itemId = model.id,
				areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId,
			};

			m_loading = true;
			UI_ShareHouse2.RequestBuyRenobationItem(post, () =>
			{
				m_loading = false;
				var ab = UI_ShareHouseMessageBox.Open(UI_ShareHouseMessageBox.Type.MessageBox, null, null);
				ab.SetMessage(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_BOUGHT), model.name ));
				ab.SetTitle(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_CHANGE_LAYOUT));
				status.eventMoney -= model.money;
				Singleton<GlobalDataManager>.I.SetSharehouseStatus(status);
				model.have = true;
				// Rebuilding the grid shows the bought item as owned and resets selections to the
				// current show flags.
				StartCoroutine(_OpenImpl());
			});


		}, 
		null
		);
		a.SetMessage(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_DO_YOU_WANT_TO_BUY), model.name));
		a.SetTitle(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_CHANGE_LAYOUT));
		a.SetCost(model.money);
	}

	/// <summary>
	/// Checks run in this order: already selected, busy, locked (show lockDesc), not owned (offer a
	/// purchase), and only then preview.
	/// </summary>
	public void OnSelect(UI_ShareHouse2RenovationItem item)
	{
		if(item.IsSelected)
		{
			return;
		}

		if(m_loading)
		{
			return;
		}

		if(item.Model.isLock)
		{
			var a = UI_ShareHouseMessageBox.Open(UI_ShareHouseMessageBox.Type.MessageBox, null, null);
			a.SetMessage(item.Model.lockDesc);
			a.SetTitle(item.Model.name);
			return;
		}

		if(!item.Model.have)
		{
			// 購入
			BuyRenovationItem(item.Model);
			return;
		}

		// 同じ系統は解除
		var type = item.Model.type;
		// The change is marked so that OnButtonSet commits this type; the index uses Model.Type,
		// while the deselect filter below uses Model.type.
		m_changeType[(int)item.Model.Type] = true;
		foreach(var i in m_items.Where(i => i.Model.type == type))
		{
			i.SetSelect(false);
		}

		// 選んだやつにする
		item.SetSelect(true);

		// 新しく
		{
			// 古いのを隠す
			var old = m_modelObjects[(int)item.Model.Type];
			// The placed object is only hidden, so a cancel or OnDestroy can show it again.
			if(old != null)
			{
				old.gameObject.SetActive(false);
			}

			// 古い奴を破棄
			var deleteCandidate = m_tempObjects[(int)item.Model.Type];
			if(deleteCandidate != null)
			{
				Destroy(deleteCandidate.gameObject);
			}

			// An item with no model leaves its type showing nothing.
			if(string.IsNullOrEmpty(item.Model.model))
			{
				return;
			}

			m_loading = true;
			// m_loading stays set until the preview model is created, which ignores other
			// selections meanwhile.
			Singleton<ResourceManager>.I.LoadAsyncRequest(item.Model.model, this, asset => 
			{
				m_loading = false;
				var model = new QuestListModel.ModelPosition()
				{
					posZ = -1f,
					scale = 1.0f,
					emotionTime = 1,
					modelName = item.Model.model,
					modelId = item.Model.modelId,
				};

				UI_AreaObject uiobj = UI_AreaModel.CreateModel(model, m_area.m_MapInfo);
				m_tempObjects[(int)item.Model.Type] =uiobj;
			});
		}
	}

	public void OnClickHelp()
	{
		if (m_param == null)
		{
			return;
		}

		Singleton<NotificationManager>.I.Open(m_param.renovation.helpUrl);
	}

	public void OnButtonCancel()
	{
		if(m_loading)
		{
			return;
		}
		Singleton<OutGameManager>.I.Menu.CloseUI();
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1.0f);

		UI_ShareHouse2Invite ui = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouse2Invite>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseInvite");
		ui.Open();
	}

	public void OnButtonSet() 
	{
		if (m_loading)
		{
			return;
		}

		var selectItems = m_items.Where(i => i.IsSelected).ToList();
		var useItems = m_items.Where(i => i.Model.show).ToList();

		// 全部同じなら保存しない
		if (selectItems.SequenceEqual(useItems))
		{
			return;
		}

		// For each changed type, the previewed object replaces the placed one in the area
		// dictionary; without a preview the slot becomes null.
		for (int i = 0; i < ItemRow; ++i)
		{
			if (!m_changeType[i])
			{
				continue;
			}

			var old = m_modelObjects[i];
			if (old != null)
			{
				m_area.m_modelObjects.Remove(old.Model.modelId);
				Destroy(old.gameObject);	// 古いのを破棄
			}

			var candidate = m_tempObjects[i];
			if (candidate != null)
			{
				m_area.m_modelObjects.Add(candidate.Model.modelId, candidate);	// 表示用のリストに移動
			}

			m_tempObjects[i] = null;
			m_modelObjects[i] = candidate;

			m_changeType[i] = false;
		}

		// 一旦選択解除
		foreach (var item in useItems)
		{
			item.Model.show = false;
			item.UpdateModel();
		}

		// 選択したやつを表示
		foreach (var item in selectItems)
		{
			item.Model.show = true;
			item.UpdateModel();
		}

		// 通信
		ShareHouseRenovationModel.SendParam post = new ShareHouseRenovationModel.SendParam()
		{
			items = selectItems.Select(m => m.Model.id).ToArray(),
			areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId,
		};

		m_loading = true;
		UI_ShareHouse2.RequestSetRenobationItem(post, () =>
		{
			m_loading = false;
			var ab = UI_ShareHouseMessageBox.Open(UI_ShareHouseMessageBox.Type.MessageBox, null, null);
			// The message takes the names of the first three selected items, so at least three
			// must be selected.
			ab.SetMessage(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_CHANGED_LAYOUT), selectItems[0].Model.name, selectItems[1].Model.name, selectItems[2].Model.name));
			ab.SetTitle(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_CHANGE_LAYOUT));
		});
	}

	public void OnButtonVisitor() 
	{
		if (m_loading)
		{
			return;
		}
		Singleton<OutGameManager>.I.Menu.CloseUI();
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1.0f);

		// Restores the area balloon, buttons and web list before the SNS screen opens on its
		// visitor list tab.
		m_area.m_MapInfo.m_AreaBalloon.gameObject.SetActive(true);
		m_area.m_MapInfo.m_Buttons.SetActive(true);
		if(m_area.m_MapInfo.m_LinkToWebList != null)
		{
			m_area.m_MapInfo.m_LinkToWebList.Show();
		}

		UI_ShareHouseSns ui = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseSns>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseSns");
		ui.Open(()=>
		{
			Singleton<OutGameManager>.I.Menu.CloseUI();
		},
		UI_ShareHouseSnsFooterButton.Type.VisitorList
		);

	}

	public void OnDestroy()
	{
		// After a set, the slots of committed types hold the new objects and their temp slots are
		// null, so only unsaved previews are destroyed here.
		foreach (var item in m_modelObjects)
		{
			if (item != null)
			{
				item.gameObject.SetActive(true);	// 古いのを見せる
			}
		}

		foreach(var temp in m_tempObjects)
		{
			if(temp != null)
			{
				Destroy(temp.gameObject);
			}
		}

		Singleton<ResourceManager>.I.Unload(this);
	}
}
