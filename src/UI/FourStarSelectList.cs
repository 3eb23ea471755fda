/*
 * Shows a grid of selectable helper units for the current quest and returns the chosen helper
 * through a close callback. Awake builds a fixed pool of list items in advance. Open turns each
 * HelperInfo into a UnitModel.Param key, fills the pool from those keys with staggered slide-in
 * tweens, and slides the panel up. Tapping an enabled item opens a UI_FourStarUnitMenu child, and
 * only one menu is kept in m_UnitMenu. The menu's quest button hands the matching HelperInfo to
 * m_OnClose, while Cancel passes null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_FourStarSelectList : MonoBehaviour
{
	[SerializeField]
	protected GameObject m_OverAll;

	[SerializeField]
	protected GameObject m_StockUnitParent;
	[SerializeField]
	protected GameObject m_UnitsStock;

	[SerializeField]
	protected UITexture m_TextureLogo;

	[SerializeField]
	protected UILabel m_TitleLabel;

	protected List<UI_UnitListItem> m_StockUnitListItems = new List<UI_UnitListItem>();
	/// <summary>
	/// Maps each displayed unit parameter back to the helper it came from, so a choice made in the
	/// menu can be returned as the original HelperInfo.
	/// </summary>
	protected Dictionary<UnitModel.Param, HelperInfo> m_StockUnits = new Dictionary<UnitModel.Param, HelperInfo>();

	protected int m_UnitNumParLine = 5;
	protected int m_UnitNumParColumn = 5;
	/// <summary>
	/// Sets the pool size: Awake creates this many items and UpdateStockItems fills at most this
	/// many, so any further units are not shown.
	/// </summary>
	protected int m_UnitNumParPage = 25;

	public string CannotUseErrorMessage = string.Empty;

	public System.Action m_OpenAction;

	private UI_FourStarUnitMenu m_UnitMenu;

	protected bool m_DisableSoulAndWeapon = false;

	protected System.Action<HelperInfo> m_OnClose;

	private QuestModel.Param.TrialNpcIconType m_trialNpcIconType;

	/***********************************************************************
*          Unity functions.
***********************************************************************/
#region Unity function.

	protected virtual void Awake()
	{
		for(int i = 0; i < m_UnitNumParPage; i++)
		{
			var unit_list_item = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItemFourStar")) as GameObject;
			unit_list_item.transform.parent = m_StockUnitParent.transform;
			// Integer division centres the grid. With 5 per line the offset is 2, so i=0 lands at
			// x=-270, y=280 and i=7 at x=0, y=140.
			var x = ((float)(i % m_UnitNumParLine) - (float)(m_UnitNumParLine / 2)) * 135f;
			var y = ((float)(i / m_UnitNumParLine) - (float)(m_UnitNumParColumn / 2)) * (-140f);
			unit_list_item.transform.localPosition = new Vector3(x, y, -1f);
			unit_list_item.transform.localScale = Vector3.one;

			var unit_data = unit_list_item.GetComponent<UI_UnitListItem>();
			unit_data.gameObject.SetActive(false);
			m_StockUnitListItems.Add(unit_data);
		}
	}

	public void SetUnitNumParLine(int n)
	{
		// Lays out the existing pool again with 180 spacing and a 100 downward shift, leaving
		// m_UnitNumParColumn unchanged. With n=4, item 5 goes to x=-180, y=80.
		m_UnitNumParLine = n;

		int i = 0;
		foreach(var unit_data in m_StockUnitListItems)
		{
			var x = ((float)(i % m_UnitNumParLine) - (float)(m_UnitNumParLine / 2)) * 180f;
			var y = ((float)(i / m_UnitNumParLine) - (float)(m_UnitNumParColumn / 2)) * (-180f) - 100f;
			unit_data.gameObject.transform.localPosition = new Vector3(x, y, -1f);
			unit_data.gameObject.transform.localScale = Vector3.one;
			i++;
		}
	}

	private void OnDestroy()
	{
		for(int i = 0; i < m_StockUnitListItems.Count; i++)
		{
			var item = m_StockUnitListItems[i];
			GameObject.Destroy(item.gameObject);
		}
		m_StockUnitListItems.Clear();

		if(m_UnitMenu != null)
		{
			GameObject.Destroy(m_UnitMenu.gameObject);
			m_UnitMenu = null;
		}
	}

#endregion

	/***********************************************************************
*           public method
***********************************************************************/
#region Public method

	public virtual void Open(List<HelperInfo> units, bool disableSoulAndWeapon, QuestModel.Param.TrialNpcIconType trialNpcIconType, System.Action<HelperInfo> onClose)
	{
		Clear();

		EnableOverAll(true);

		m_OnClose = onClose;
		// The key selector fills the helper's equipment param with its card, weapon, accessories
		// and flags, and the helper itself becomes the value. Two helpers that produce equal keys
		// make ToDictionary throw.
		m_StockUnits = units.ToDictionary(npc =>
		{
			UnitModel.Param param = npc.equipment;
			param.isNpc = true;
			param.isFourStar = true;
			param.Card = npc.card;
			param.Weapon = npc.weapon;
			param.Accessories = npc.CreateAccessoryList();
			param.ExBoard = npc.exboard;
			param.isNew = npc.isNew;
			param.isDisable = npc.userInfo.isDisable;
			return param;
		});

		foreach(var key in m_StockUnits.Keys)
		{
			key.SetupPassiveSkill(false); //パッシブ確認のため
		}

		//ヘルパーリストアイテムのセットアップ

		var current_quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;

		if(m_TitleLabel != null)
		{
			m_TitleLabel.text = current_quest.FourStarSelectUnitComment;
		}

		//フレンド枠のLogo画像のセット。全4クエストの画像が異なるので毎回ダウンロードかかる
		if(m_TextureLogo != null)
		{
			m_TextureLogo.gameObject.SetActive(false);
			// The logo stays hidden until its async load completes, and it stays hidden when there
			// is no quest or no banner image.
			if(current_quest != null && current_quest.bannerImg != string.Empty)
			{
				var logo_image = current_quest.bannerImg;
				Singleton<ResourceManager>.I.LoadAsyncRequest(QuestModel.Param.GetLogoImagePath(logo_image), this, delegate(AssetModel asset)
				{
					m_TextureLogo.mainTexture = asset.asset as Texture2D;
					m_TextureLogo.gameObject.SetActive(true);
				}, true, false, true);
			}
		}

		//前回の選択情報を保持したまま戻ってきた時にとりあえず非表示に
		foreach(var unitListItem in m_StockUnitListItems)
		{
			unitListItem.gameObject.SetActive(false);
		}

		//選択アイテムのセット
		m_trialNpcIconType = trialNpcIconType;
		// The 0.3 s base delay matches the panel slide in OpenImp, so the items start moving as
		// the panel arrives.
		UpdateStockItems(true, 0.3f, false, m_trialNpcIconType);
		m_DisableSoulAndWeapon = disableSoulAndWeapon;

		StartCoroutine(OpenImp());
	}

	public void EnableOverAll(bool bEnable)
	{
		m_OverAll.SetActive(bEnable);
	}

#endregion

	/***********************************************************************
*           private method
***********************************************************************/
#region Private method

	private IEnumerator OpenImp()
	{
		// Starts the stock panel 1280 units below and tweens it to y=0 over 0.3 s. After that
		// wait, it hides the overall object that Open enabled and fires m_OpenAction.
		var move_y = 1280f;
		m_UnitsStock.transform.localPosition = new Vector3(0f, -move_y);
		iTween.MoveTo(m_UnitsStock, iTween.Hash("y", 0f, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuart));
		yield return new WaitForSeconds(0.3f);

		EnableOverAll(false);

		if(m_OpenAction != null)
		{
			m_OpenAction();
		}
	}

	public virtual void Clear()
	{
		if(m_UnitMenu != null)
		{
			GameObject.Destroy(m_UnitMenu.gameObject);
			m_UnitMenu = null;
		}
	}

	protected virtual void UpdateStockItems(bool bChange, float delay = 0f, bool isShowMainDeckIcn = false, QuestModel.Param.TrialNpcIconType trialNpcIconType = QuestModel.Param.TrialNpcIconType.NORMAL)
	{
		var unitList = m_StockUnits.Keys.ToList();

		for(var i = 0; i < m_StockUnitListItems.Count; i++)
		{
			var unitListItem = m_StockUnitListItems[i];
			// Slots past the unit count stay inactive.
			if(unitListItem == null || i >= m_StockUnits.Count)
				continue;

			var unit = unitList[i];
			unitListItem.gameObject.SetActive(true);
			unitListItem.Open(unit, UI_UnitListItem.ParamShowType.None, true, false, false, false, false, false, null, trialNpcIconType);
			unitListItem.m_OnClick = OnClickItem;
			unitListItem.SetColorEnable(true);
			unitListItem.SetNewIconVisible(unit.isNew);
			if(unit.isDisable)
			{
				unitListItem.Lock();
			}

			// When bChange is false, as when the unit menu closes, the items get new contents
			// without replaying the slide.
			if(bChange == false)
				continue;

			iTween.StopByName(unitListItem.m_Root, "UnitItem");

			// Each item restarts from x=960 and slides to 0, with 0.1 s more delay per column. For
			// example, column 3 on open waits 0.01+0.3+0.3 = 0.61 s. Stopping the named tween
			// first keeps an earlier slide from competing with the new one.
			var line = i % m_UnitNumParLine;
			unitListItem.m_Root.transform.localPosition = new Vector3(960f, 0f);
			iTween.MoveTo(unitListItem.m_Root, iTween.Hash("name", "UnitItem", "x", 0f, "islocal", true, "time", 0.3f, "delay", 0.01f + delay + (float)line * 0.1f));
		}
	}

	public void OnButton(GameObject obj)
	{
		switch(obj.name)
		{
		case "Button Cancel":
			if(m_OnClose!=null)
			{
				// Null tells the caller the selection was cancelled without a helper chosen.
				m_OnClose(null);
			}
			break;
		}
	}

	protected virtual void OnClickItem(UI_UnitListItem item)
	{
		// Locked units only show CannotUseErrorMessage and open no menu.
		if(item.m_Unit.isDisable)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, CannotUseErrorMessage, (Dialog.Result sel) => {}, false);
			return;
		}

		var onClose = new System.Action(() =>
		{
			UpdateStockItems(false, 0f, false, m_trialNpcIconType);
			if(m_UnitMenu != null)
			{
				GameObject.Destroy(m_UnitMenu.gameObject);
				m_UnitMenu = null;
			}
		});

		var onQuest = new System.Action<UI_FourStarUnitMenu>((UI_FourStarUnitMenu menu) =>
		{
			if(m_OnClose != null)
			{
				// Looks up the helper by the menu's unit, which has to be a key of m_StockUnits.
				m_OnClose(m_StockUnits[menu.m_Unit]);
			}
		});

		if(m_UnitMenu != null)
		{
			GameObject.Destroy(m_UnitMenu.gameObject);
			m_UnitMenu = null;
		}

		var scene = Resources.Load("UI/Prefabs/UI_FourStarUnitMenu") as GameObject;
		var sceneInstance = (GameObject)Instantiate(scene);
		sceneInstance.transform.parent = transform;
		sceneInstance.transform.localScale = Vector3.one;
		sceneInstance.transform.localPosition = Vector3.zero;
		m_UnitMenu = sceneInstance.GetComponent<UI_FourStarUnitMenu>();
		m_UnitMenu.Open(item.m_Unit);
		m_UnitMenu.m_OnClickQuest = onQuest;
		m_UnitMenu.m_OnClose = onClose;

		// The comment comes from the current quest's NPC list, matched by card UcId, and not from
		// m_StockUnits.
		var helperParam = Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc.Where(p => p.card.UcId == item.m_Unit.Card.UcId);
		var helperInfo = helperParam.FirstOrDefault();
		m_UnitMenu.SetComment(helperInfo.userInfo.comment);
		StartCoroutine(ActivateUnitMane());
	}

	private IEnumerator ActivateUnitMane()
	{
		yield return new WaitForEndOfFrame();
	}

#endregion
}
