/*
 * Shows one entry in the trade list. Open fills the title, description and remaining count, loads
 * the entry image asynchronously, and creates one icon per normal and per event requirement. Each
 * requirement is checked against the player's stock, gold, soul or the passed eventMoney to choose
 * the enabled or disabled button. With more than one requirement, a second icon prefab is used and
 * the backgrounds grow by one grid cell height per extra line. Taps either report this item
 * through m_OnButton or open the detail page.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// UI trade shop list item.
/// </summary>
public class UI_TradeShopListItem : MonoBehaviour
{
	[SerializeField]
    private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelDetail;

	[SerializeField]
	private UITexture m_TextureImage;

	[SerializeField]
	private GameObject m_enableButton;

	[SerializeField]
	private GameObject m_disableButton;

	[SerializeField]
	private UILabel m_LabelRestCount;

	[SerializeField]
	private UIButton m_WebViewButton;

	[SerializeField]
	private GameObject m_WebViewIcon;

	[SerializeField]
	private UIWidget m_bg;

	[SerializeField]
	private UIWidget m_needItemBg;

	[SerializeField]
	private GameObject m_needItemRoot;

	// コールバック一時保持
	public System.Action<UI_TradeShopListItem> m_OnButton;
	// フレーム情報
	public TradeShopListItemModel.Param m_Info;
	/// <summary>
	/// Filled by Open and used to count icon lines when resizing the backgrounds.
	/// </summary>
	private List<UI_TradeShopListIconItem> m_needItems = new List<UI_TradeShopListIconItem>();


	/// <summary>
	/// Set in Awake, so it is null until the object has been awakened.
	/// </summary>
	public Transform CashedTransform { get; private set; }
	/// <summary>
	/// Reads the background widget, so it includes any extra rows Open added for multi-line
	/// requirements.
	/// </summary>
	public int Height
	{
		get
		{
			return m_bg.height;
		}
	}
	public string GetConfirmMessage()
	{
		return m_Info.confirmMsg;
	}
	private void Awake()
	{
		CashedTransform = transform;
	}

	public void Open(TradeShopListItemModel.Param info, int eventMoney = 0){
		m_Info = info;

		// 情報を反映
		m_LabelName.text = info.itemTitle;
		m_LabelDetail.text = info.itemDescription;

		// 残り購入可能回数
		if(m_LabelRestCount != null)
		{
			// A rest count of 0 hides the label; any other value is formatted into the
			// TRADE_REST_COUNT message.
			if(info.restCount == 0)
			{
				m_LabelRestCount.gameObject.SetActive(false);
			}else{
				m_LabelRestCount.gameObject.SetActive(true);
				m_LabelRestCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADE_REST_COUNT), info.restCount.ToString());
			}
		}

		// 画像の反映
		m_TextureImage.mainTexture = null;
		m_TextureImage.gameObject.SetActive(false);
		// The widget is checked in the callback because the item may be destroyed before the load
		// finishes.
		Singleton<ResourceManager>.I.LoadAsyncRequest(TradeShopListItemModel.GetImagePath(info.itemImage), this, delegate(AssetModel asset){
			if(m_TextureImage)
			{
				m_TextureImage.mainTexture = asset.asset as Texture2D;
				m_TextureImage.gameObject.SetActive(true);
			}
		});

		// アイテム欄生成
		int number = m_Info.requirement.Count + m_Info.eventRequirement.Count;
		UnityEngine.Object load = null;
		// number counts both lists, e.g. one normal and one event requirement gives 2 and selects
		// the _v2 prefab.
		if(number > 1){
			load = Resources.Load("UI/Prefabs/UI_TradeShopListIconItem_v2");
		}else{
			load = Resources.Load("UI/Prefabs/UI_TradeShopListIconItem");
		}
		bool isPossibleTrade = true;

		for(var i = 0; i < m_Info.requirement.Count; i++) {
			// 通常アイテム
			TradeShopListModel.TradeItemInfo requirementItem = m_Info.requirement[i];

			// アイテムの購入条件判定
			switch(requirementItem.iconType){
			case TradeShopListModel.TradeItemInfo.IconType.Item:
				ItemModel.Param item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == requirementItem.iId);
				// The item check fails when the player has no stock entry with a matching iId or
				// holds fewer than required.
				if (item == null || (item != null && item.num < requirementItem.num)) {
					isPossibleTrade = false;
				}
				break;
			case TradeShopListModel.TradeItemInfo.IconType.Gold:
				if (Singleton<GlobalDataManager>.I.m_Player.status.gold < requirementItem.num) {
					isPossibleTrade = false;
				}
				break;
			case TradeShopListModel.TradeItemInfo.IconType.Soul:
				if (Singleton<GlobalDataManager>.I.m_Player.status.soul < requirementItem.num) {
					isPossibleTrade = false;
				}
				break;
			}

			// アイテムのアイコン生成
			GameObject o = (GameObject)Instantiate (load);
			UI_TradeShopListIconItem iconItem = o.GetComponent<UI_TradeShopListIconItem>();
			Transform t = iconItem.transform;
			t.parent = m_needItemRoot.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
			// The flag is true only when there is exactly one event requirement and this is the
			// first icon of this loop.
			iconItem.AddString = requirementItem.GetExtString( (m_Info.eventRequirement.Count == 1 && i == 0) );
			iconItem.IconInit (requirementItem);
			m_needItems.Add (iconItem);
		}

		// 限定アイテムのパターン
		for(var i = 0; i < m_Info.eventRequirement.Count; i++) {
			// 限定アイテム
			TradeShopListModel.TradeItemInfo requirementItem = m_Info.eventRequirement[i];
			// Event requirements are compared only with eventMoney, which defaults to 0, so any
			// positive amount disables the button unless the caller passes a balance.
			if (requirementItem.num > eventMoney) {
				isPossibleTrade = false;
			}

			// アイテムのアイコン生成
			GameObject o = (GameObject)Instantiate (load);
			UI_TradeShopListIconItem iconItem = o.GetComponent<UI_TradeShopListIconItem>();
			Transform t = iconItem.transform;
			t.parent = m_needItemRoot.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
			iconItem.AddString = requirementItem.GetExtString( (m_Info.eventRequirement.Count == 1 && i == 0) );
			iconItem.IconInit (requirementItem);
			m_needItems.Add (iconItem);
		}


		// 2段の場合対応
		if(number > 1){
			// かなりワケわからなくなりそうだったので自動生成したグリッドを参照してサイズ変更するコードに置き換え
			var grid = m_needItemRoot.GetComponent<UIGrid> ();
			if (grid != null) {
				grid.Reposition ();
				int maxPerLine = grid.maxPerLine;
				// With maxPerLine 3 and 7 icons, lineNum is 6 / 3 = 2, so both backgrounds grow by
				// 2 cell heights; 3 icons give 0 and no change.
				int lineNum = (m_needItems.Count - 1) / maxPerLine;
				int topp = (int)grid.cellHeight * lineNum;
				if (lineNum > 0) {
					m_needItemBg.height += topp;
					m_bg.height += topp;
				}
			}
		}

		// ボタンが有効化どうか
		SetButtonEnable(isPossibleTrade);

		// The web view button and its icon are enabled only when detailUrl is non-empty.
		bool isEnableWebView = !string.IsNullOrEmpty(m_Info.detailUrl);
		SetWebViewButtonEnable(isEnableWebView);
	}

	/// <summary>
	/// ボタンの有効化切り替え
	/// </summary>
	/// <param name="enable"></param>
	private void SetButtonEnable(bool enable){
		// 画像の適用
		m_enableButton.gameObject.SetActive (enable);
		m_disableButton.gameObject.SetActive (!enable);
	}

	/// <summary>
	/// WebViewボタンの有効化切り替え
	/// </summary>
	/// <param name="enable"></param>
	private void SetWebViewButtonEnable(bool enable){
		m_WebViewButton.isEnabled = enable;
		m_WebViewIcon.SetActive (enable);
	}

	#region button_callback

	/// <summary>
	/// アイテムボタン押した時
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name){
		// Any button name other than "Button Item" reaches this branch and reports the item
		// through m_OnButton.
		case "Button BG":
		default:

			if(m_OnButton != null){
				m_OnButton(this);
			}
			break;
		case "Button Item":
			// 詳細記事一覧があれば開く
			string url = m_Info.detailUrl;
			if( m_Info != null && !string.IsNullOrEmpty(url) ) {
				Singleton<NotificationManager>.I.Open(GlobalDataManager.GetNotificationUrl(url), null);	// お知らせurlと同じ仕様
			}
			break;
		}
	}
	#endregion

	#region Clean_up
	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	public void OnDestroy()
	{
		CleanAsset();
	}
	
	/// <summary>
	/// テクスチャ情報のクリーンアップ
	/// </summary>
	private void CleanAsset()
	{
		// Unloads using the same path and owner as the image load in Open.
		if(!string.IsNullOrEmpty(TradeShopListItemModel.GetImagePath(m_Info.itemImage)))
			Singleton<ResourceManager>.I.Unload(TradeShopListItemModel.GetImagePath(m_Info.itemImage), this);
	}
	#endregion
}
