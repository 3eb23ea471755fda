/*
 * Drives a flag editor with three separate pagers (color, design and accessory), each with a
 * 1-based selection, a row of list items and prev/next buttons. Open stores the starting
 * selections and builds the preview flag once. It then fills the option lists, creates each row
 * snapped to its selection, and refreshes the buttons, labels and preview. Each prev/next handler
 * changes one selection, slides its row with a tween, refreshes that pager and redraws the
 * preview. The OK handler passes the three selections to m_OnSelect and destroys the editor, and
 * OnDestroy then removes every list item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_EditGuildFlag : MonoBehaviour
{
	//---------------------------------
	// 色のヘッダー
	//---------------------------------
	[SerializeField]
	private UILabel m_ColorLabel;
	
	[SerializeField]
	private UIButton m_ColorPrevButton;
	
	[SerializeField]
	private UIButton m_ColorNextButton;

	[SerializeField]
	private GameObject m_ColorListBg;
	
	[SerializeField]
	private UIPanel m_ColorPanelItemList;
	
	//---------------------------------
	// デザインのヘッダー
	//---------------------------------
	[SerializeField]
	private UILabel m_DesignLabel;
	
	[SerializeField]
	private UIButton m_DesignPrevButton;
	
	[SerializeField]
	private UIButton m_DesignNextButton;

	[SerializeField]
	private GameObject m_DesignListBg;
	
	[SerializeField]
	private UIPanel m_DesignPanelItemList;

	//---------------------------------
	// アドオンのヘッダー
	//---------------------------------
	[SerializeField]
	private UILabel m_AccessoryLabel;

	[SerializeField]
	private UIButton m_AccessoryPrevButton;

	[SerializeField]
	private UIButton m_AccessoryNextButton;

	[SerializeField]
	private GameObject m_AccessoryListBg;
	
	[SerializeField]
	private UIPanel m_AccessoryPanelItemList;
	
	[SerializeField]
	private GameObject m_PreviewObj;
	
	/// <summary>
	/// Preview flag placed under m_PreviewObj; created on the first Open and reused after that.
	/// </summary>
	private UI_GuildFlag  m_GuildFlag;
	
	/// <summary>
	/// Tint for each color option; list order gives the 1-based color number, so entry 0 is color
	/// 1.
	/// </summary>
	private List<Color>  m_ColorInfoList = new List<Color>();
	
	private List<UI_EditGuildFlagListItem>  m_FlagColorListItems = new List<UI_EditGuildFlagListItem>();

	/// <summary>
	/// 1-based selection: 1 is the first list item, and valid values run from 1 to the row's item
	/// count.
	/// </summary>
	private int  m_FlagColor;
	
	private List<string>  m_DesignInfoList = new List<string>();
	
	private List<UI_EditGuildFlagListItem>  m_FlagDesignListItems = new List<UI_EditGuildFlagListItem>();
	
	private int  m_FlagDesign;
	
	private List<string>  m_AccessoryInfoList = new List<string>();
	
	private List<UI_EditGuildFlagListItem>  m_FlagAccessoryListItems = new List<UI_EditGuildFlagListItem>();

	private int  m_FlagAccessory;

	/// <summary>
	/// Receives color, design and accessory, in that order, when OK is pressed.
	/// </summary>
	public System.Action<int, int, int> m_OnSelect;
	
	/// <summary>
	/// Runs when the editor is destroyed, including through Close, and removes the item objects of
	/// all three rows.
	/// </summary>
	private void OnDestroy()
	{
		DestroyColorListItem();
		DestroyDesignListItem();
		DestroyAccessoryListItem();
	}
	
	public void Open(int flagColor, int flagDesign, int flagAccessory)
	{
		m_FlagColor	= flagColor;
		m_FlagDesign	= flagDesign;
		m_FlagAccessory = flagAccessory;

		// プレビューの作成
		if (m_GuildFlag == null) {
			// Only the first Open builds the preview; later calls keep the existing flag.
			GameObject	flagObj = (GameObject)Instantiate( Resources.Load("UI/Prefabs/UI_GuildFlag") );
			flagObj.transform.parent = m_PreviewObj.transform;
			flagObj.transform.localScale	= new Vector3(1.5f, 1.5f, 1f);
			flagObj.transform.localPosition	= Vector3.zero;
			m_GuildFlag	= flagObj.GetComponent<UI_GuildFlag>();
		}


		// 色のセット
		for (int  i = 1; i <= 9; i++) {
			// Colors 1 to 9 come from GuildInfoHelper, so the color row gets nine items.
			Color	flagColorInfo = GuildInfoHelper.GetFlagColor(i);
			m_ColorInfoList.Add(flagColorInfo);
		}

		// デザインのセット
		for (int  i = 1; i <= 17; i++) {
			// Sprite names run from flag_edit_design_1 to flag_edit_design_17, so the design row
			// gets 17 items.
			m_DesignInfoList.Add("flag_edit_design_" + i);
		}

		// アドオンのセット
		for (int  i = 1; i <= 7; i++) {
			// Seven accessory sprites, giving seven accessory items.
			m_AccessoryInfoList.Add("flag_edit_accessory_" + i);
		}

		// Rows must exist before the update calls below, because those read each row's item count
		// for the label and the Next button.
		CreateFlagColorList();
		CreateFlagDesignList();
		CreateFlagAccessoryList();
		updateDesignObjects();
		updateColorObjects();
		updateAccessoryObjects();

		updatePreview();
	}
	
	public void Close()
	{
		Destroy(gameObject);
	}

	//==============================
	// コンストラクタ群
	//==============================
	// リストアイテム
	private GameObject CreateEdigGuildFlagListItem(int index, GameObject parent)
	{
		GameObject	itemObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_EditGuildFlagListItem"));
		itemObj.transform.parent	= parent.transform;
		itemObj.transform.localScale= Vector3.one;
		// Items sit at x = 90 × index inside their parent, so index 0 is at 0 and index 3 is at
		// 270.
		float	offsetX			= 90 * index;
		itemObj.transform.localPosition = new Vector3( offsetX, 0f, 0f );
		return itemObj;
	}

	// リストの座標補正
	private void adjustListPosition(int currentValue, GameObject targetObj, bool isTween = true)
	{
		// Moving the parent by -90 × (value - 1) brings the selected item to x = 0. For example,
		// value 3 gives -180, which cancels item index 2 at +180.
		float	offset = -90*(currentValue-1);
		
		Vector3	targetPos = new Vector3(offset, 0f, 0f);

		// The button handlers animate over 0.3 s in local space; the create methods pass false so
		// the row snaps into place on open.
		if (isTween) {
			iTween.MoveTo(targetObj, iTween.Hash("position", targetPos, "time", 0.3, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", (System.Action<Vector3>)((Vector3 v) => {})));
		} else {
			targetObj.transform.localPosition = targetPos;
		}
	}
	
	//==============================
	// プレビューのアップデート
	//==============================
	private void updatePreview()
	{
		// SetData takes accessory first and color last, the reverse of m_OnSelect's order.
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);
	}


	//##############################################
	//----------------------------------------------
	// 色
	//----------------------------------------------
	// リストをDestroyする
	public void DestroyColorListItem()
	{
		// Entries whose objects are already gone are skipped; the list is then emptied so the row
		// can be rebuilt.
		m_FlagColorListItems.ForEach(x =>
		{
			if (x != null) {
				GameObject.Destroy(x.gameObject);
			}
		});
		
		m_FlagColorListItems.Clear();
	}

	// リストを生成する
	private void CreateFlagColorList()
	{
		DestroyColorListItem();
		int	counter = 0;
		// Every color item uses the flag_base sprite tinted with its color; counter is the 0-based
		// index that sets the item's x offset.
		foreach (Color resultItem in m_ColorInfoList) {
			// リストアイテムの生成
			GameObject				resultObj = CreateEdigGuildFlagListItem(counter, m_ColorListBg);
			UI_EditGuildFlagListItem	flagObj = resultObj.GetComponent<UI_EditGuildFlagListItem>();
			flagObj.Open(counter, "flag_base", resultItem);
			m_FlagColorListItems.Add(flagObj);

			counter++;
		}

		// リストの初期位置を調整
		adjustListPosition(m_FlagColor, m_ColorListBg, false);
	}

	// ページャーの更新
	private void updateColorObjects()
	{
		// Both buttons start enabled and are switched off at the ends: Prev at 1, and Next once
		// the selection reaches the item count.
		m_ColorPrevButton.isEnabled	= true;
		m_ColorNextButton.isEnabled	= true;

		if (m_FlagColor <= 1) {
			m_ColorPrevButton.isEnabled	= false;
		}

		if (m_FlagColorListItems.Count <= m_FlagColor) {
			m_ColorNextButton.isEnabled	= false;
		}

		// Shows position over total, for example 3/9.
		m_ColorLabel.text	= m_FlagColor + "/" + m_FlagColorListItems.Count;
	}

	private void OnColorPrevButton(GameObject buttonObj)
	{
		// Repeats the button rule, so a press at the first item changes nothing.
		if (m_FlagColor <= 1) {
			return;
		}

		m_FlagColor	-= 1;
		adjustListPosition(m_FlagColor, m_ColorListBg);
		updateColorObjects();
		updatePreview();
	}
	
	private void OnColorNextButton(GameObject buttonObj)
	{
		// Stops at the last item: with 9 colors, a press at 9 returns early.
		if (m_FlagColorListItems.Count <= m_FlagColor) {
			return;
		}

		m_FlagColor	+= 1;
		adjustListPosition(m_FlagColor, m_ColorListBg);
		updateColorObjects();
		updatePreview();
	}


	//##############################################
	//----------------------------------------------
	// デザイン
	//----------------------------------------------
	// リストをDestroyする
	public void DestroyDesignListItem()
	{
		m_FlagDesignListItems.ForEach(x =>
		{
			if (x != null) {
				GameObject.Destroy(x.gameObject);
			}
		});
		
		m_FlagDesignListItems.Clear();
	}
	
	// リストを生成する
	private void CreateFlagDesignList()
	{
		DestroyDesignListItem();
		int	counter = 0;
		foreach (string resultItem in m_DesignInfoList) {
			// リストアイテムの生成
			GameObject				resultObj = CreateEdigGuildFlagListItem(counter, m_DesignListBg);
			UI_EditGuildFlagListItem	flagObj = resultObj.GetComponent<UI_EditGuildFlagListItem>();
			// Design items use the two-argument Open, so they show their sprite untinted.
			flagObj.Open(counter, resultItem);
			m_FlagDesignListItems.Add(flagObj);
			
			counter++;
		}
		
		// リストの初期位置を調整
		adjustListPosition(m_FlagDesign, m_DesignListBg, false);
	}
	
	// ページャーの更新
	private void updateDesignObjects()
	{
		m_DesignPrevButton.isEnabled	= true;
		m_DesignNextButton.isEnabled	= true;

		if (m_FlagDesign <= 1) {
			m_DesignPrevButton.isEnabled	= false;
		}
		
		if (m_FlagDesignListItems.Count <= m_FlagDesign) {
			m_DesignNextButton.isEnabled	= false;
		}
		
		m_DesignLabel.text	= m_FlagDesign + "/" + m_FlagDesignListItems.Count;
	}
	
	private void OnDesignPrevButton(GameObject buttonObj)
	{
		if (m_FlagDesign <= 1) {
			return;
		}
		
		m_FlagDesign	-= 1;
		adjustListPosition(m_FlagDesign, m_DesignListBg);
		updateDesignObjects();
		updatePreview();
	}
	
	private void OnDesignNextButton(GameObject buttonObj)
	{
		if (m_FlagDesignListItems.Count <= m_FlagDesign) {
			return;
		}
		
		m_FlagDesign	+= 1;
		adjustListPosition(m_FlagDesign, m_DesignListBg);
		updateDesignObjects();
		updatePreview();
	}

	
	//##############################################
	//----------------------------------------------
	// アドオン
	//----------------------------------------------
	// リストをDestroyする
	public void DestroyAccessoryListItem()
	{
		m_FlagAccessoryListItems.ForEach(x =>
		{
			if (x != null) {
				GameObject.Destroy(x.gameObject);
			}
		});
		
		m_FlagAccessoryListItems.Clear();
	}
	
	// リストを生成する
	private void CreateFlagAccessoryList()
	{
		DestroyAccessoryListItem();
		int	counter = 0;
		foreach (string resultItem in m_AccessoryInfoList) {
			// リストアイテムの生成
			GameObject				resultObj = CreateEdigGuildFlagListItem(counter, m_AccessoryListBg);
			UI_EditGuildFlagListItem	flagObj = resultObj.GetComponent<UI_EditGuildFlagListItem>();
			// Accessory items are built the same way as design items: one untinted sprite each.
			flagObj.Open(counter, resultItem);
			m_FlagAccessoryListItems.Add(flagObj);
			
			counter++;
		}
		
		// リストの初期位置を調整
		adjustListPosition(m_FlagAccessory, m_AccessoryListBg, false);
	}
	
	// ページャーの更新
	private void updateAccessoryObjects()
	{
		m_AccessoryPrevButton.isEnabled = true;
		m_AccessoryNextButton.isEnabled = true;

		if (m_FlagAccessory <= 1) {
			m_AccessoryPrevButton.isEnabled	= false;
		}
		
		if (m_FlagAccessoryListItems.Count <= m_FlagAccessory) {
			m_AccessoryNextButton.isEnabled	= false;
		}
		
		m_AccessoryLabel.text	= m_FlagAccessory + "/" + m_FlagAccessoryListItems.Count;
	}
	
	private void OnAccessoryPrevButton(GameObject buttonObj)
	{
		if (m_FlagAccessory <= 1) {
			return;
		}
		
		m_FlagAccessory	-= 1;
		adjustListPosition(m_FlagAccessory, m_AccessoryListBg);
		updateAccessoryObjects();
		updatePreview();
	}
	
	private void OnAccessoryNextButton(GameObject buttonObj)
	{
		if (m_FlagAccessoryListItems.Count <= m_FlagAccessory) {
			return;
		}
		
		m_FlagAccessory	+= 1;
		adjustListPosition(m_FlagAccessory, m_AccessoryListBg);
		updateAccessoryObjects();
		updatePreview();
	}


	//##############################################
	//----------------------------------------------
	// 共通のボタン
	//----------------------------------------------
	private void OnOkButton(GameObject buttonObj)
	{
		// Selections are reported before Close destroys the editor, which in turn triggers the
		// OnDestroy cleanup.
		m_OnSelect(m_FlagColor, m_FlagDesign, m_FlagAccessory);
		Close();
	}
	
	private void OnCloseButton()
	{
		Close();
	}
}
