/*
 * Shows the awakening gift dialog. The title and message depend on the gift type, the evolution
 * direction and whether any cost items exist. One fixed slot is filled per required item with its
 * image, required count and held count. Open stores the completion callback, which the OK and
 * Cancel handlers call with true or false after hiding the panel. Slots where the player holds too
 * few get a fade and blinking counts, and the shown slots are laid out left to right in name
 * order. For the second awakening, a help notice opens once, guarded by a saved read flag.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ギフトメニュー
/// </summary>
public class UI_GiftMenu : MonoBehaviour {

	public enum GiftType
	{
		FirstAwake  = 0x00, // 覚醒1
		SecondAwake = 0x01, // 覚醒2
	}

	[System.Serializable]
	public class ItemInfo
	{
		public GameObject		itemObject;		    // アイテムのオブジェクト
		public UISprite			invalidFade;		// アイテムが足りないか
		public UITexture		itemTexture;	    // アイテム画像
		public UILabel			needCount;	 	    // アイテムの必要数
		public UILabel			posessionLabel;		// アイテムの持ってる数ラベル		(○○個)
		public UILabel			posessionCount;		// アイテムの持ってる数					 (○○部分)
	}

	// オブジェクト
	[SerializeField]
	private GameObject				itemsBase               = null;     // ギフトオブジェクトの親
	[SerializeField]
	private UILabel					titleLabel              = null;     // タイトルラベル
	[SerializeField]
	private UILabel					commentLabel            = null;     // メッセージラベル
	[SerializeField]
	private List<ItemInfo>			itemInfos               = null;     // ギフト情報
	[SerializeField]
	private UIButton				buttonHelpEvolv         = null;     // ヘルプボタン

    [SerializeField]
    private GameObject              hasCostView             = null;     // コスト有り
    [SerializeField]
    private GameObject              noCostView              = null;     // コスト無し


	// 定数
	private static readonly float	itemWidth               = 125f;

    // コスト通知のパターンを表示しているかどうか
    public bool IsRequestEvolMenu
    {
        // When true, Open hides the help button for every gift type and never opens the one-time
        // help.
        get; set;
    }

	// コールバック
	private System.Action<bool>		callbackComplete        = null;

    // 表示のパターン
    private static string           READ_FLG_EVO2_FIRST     = "chara_soul_liberate_first";        // 共通既読・2回目以降解放ヘルプ初回では表示しない


	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="charaName">キャラ名</param>
	/// <param name="items">項目</param>
	/// <param name="friendEvolDirectionType">他キャラの進化後との差分情報</param>
	/// <param name="onComplete">完了イベント</param>
	/// <param name="giftType">ギフトタイプ</param>
	public void Open(string charaName, List<TownModel.EvoluCosts> items, CardModel.FriendEvolDirectionType friendEvolDirectionType, System.Action<bool> onComplete, GiftType giftType = GiftType.FirstAwake) {
		// Kept until OK or Cancel, which both hide the panel first and then call it with true or
		// false respectively.
		callbackComplete = onComplete;
		// Activated before the item loop, because LoadItemTexture starts coroutines on this
		// component and Unity refuses to start them on an inactive object.
		gameObject.SetActive(true);

        // 「覚醒のソウル」起動時のみ表示する
        if (IsRequestEvolMenu == false)
        {
            //---------------------------------------
            // 「覚醒のソウル」起動時のみ表示する
            if (giftType == GiftType.FirstAwake)
            {
                // 1回進化の時は表示しない
                if(buttonHelpEvolv != null)
                {
                    buttonHelpEvolv.gameObject.SetActive(false);
                }
            }
            else if(giftType == GiftType.SecondAwake)
            {
                // 2回進化の時は表示
                if (buttonHelpEvolv != null)
                {
                    // The second awakening shows the help button, then opens the help notice only
                    // if its read flag is not saved yet.
                    buttonHelpEvolv.gameObject.SetActive(true);
                }
                // その際に1回目表示のヘルプは表示済みか
                OpenTutHelpSecondEvolv();
            }
        }
        else
        {
            // 進化素材メニューの場合は進化ソウルヘルプを表示しない
            buttonHelpEvolv.gameObject.SetActive(false);
        }
        
		// アイテム情報が中に入っているか
		bool isEmptyItem = items.Any() == false;

		// メッセージとタイトル文章
		if (giftType == GiftType.FirstAwake) 
		{
            // Solo evolution always uses the named description, even with no items; other
            // directions switch to the no-cost text when the list is empty.
            if(friendEvolDirectionType == CardModel.FriendEvolDirectionType.SoloEvol)
            {
                titleLabel.text = MessageManager.I.GetMessage(Message.Common_msg.TOWN_GIFT_TITLE_SOLO);
                commentLabel.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_GIFT_DESCRIPTION), charaName);
            }
            else
            {
                titleLabel.text = MessageManager.I.GetMessage(Message.Common_msg.TOWN_GIFT_TITLE);
                commentLabel.text = !isEmptyItem
                                    ? string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_GIFT_DESCRIPTION), charaName)
                                    : MessageManager.I.GetMessage(Message.Common_msg.TOWN_GIFT_DESCRIPTION2);
            }
            
			
		}
		else if(giftType == GiftType.SecondAwake)
		{
			titleLabel.text = MessageManager.I.GetMessage(Message.Common_msg.TOWN_EVO2_TITLE);
			commentLabel.text = !isEmptyItem
									? string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_EVO2_DESCRIPTION), charaName)
									: MessageManager.I.GetMessage(Message.Common_msg.TOWN_EVO2_DESCRIPTION2);
		}
		else
		{
			// Only reached for a GiftType value outside the two declared members.
			titleLabel.text = string.Empty;
			commentLabel.text = string.Empty;
		}

        // 素材の有無
        hasCostView.SetActive(!isEmptyItem);
        // Exactly one of the two views is active: the cost view when items has entries, the
        // no-cost view otherwise.
        noCostView.SetActive(isEmptyItem);

		// ギフトの設定
		float itemBaseLength = 0;
		List<Transform> sortTrans = new List<Transform>();
		// Slots are paired with costs by index. With four slots and two costs, slots 0 and 1 are
		// filled and slots 2 and 3 are hidden. Costs past the last slot are not shown.
		for (int idx = 0; idx < itemInfos.Count; ++idx) 
		{
			// ギフトの数が足りない
			if (items.Count <= idx) 
			{
				// 使わないギフトは表示しない
				itemInfos[idx].itemObject.SetActive(false);
				continue;
			}

			// ストックアイテムから持ってるアイテムがあるか確認
			ItemModel.Param stockItem = GlobalDataManager.I.m_Player.stockItems.Find(o => o.iId == items[idx].iId);
			
			// ギフト作成
			itemInfos[idx].itemObject.SetActive(true);
			itemInfos[idx].posessionLabel.text = MessageManager.I.GetMessage(Message.Common_msg.CMN_POCESSION);

			// アイテムの点滅演出が設定してあったら削除する
			TweenColor tc = itemInfos[idx].posessionCount.GetComponent<TweenColor>();
			// Removes blink tweens left by an earlier Open, so a reopened menu neither keeps
			// blinking a count that is now sufficient nor stacks a second tween.
			if (tc != null) Destroy(tc);
			tc = itemInfos[idx].posessionLabel.GetComponent<TweenColor>();
			if (tc != null) Destroy(tc);

			// 持ってる数
			int haveNum = 0;
			if (stockItem != null) 
			{
				haveNum = stockItem.num;
			}
			// Thousands are grouped with no decimals: 12345 shows as 12,345 and 0 shows as 0.
			itemInfos[idx].posessionCount.text = string.Format("{0:#,0}", haveNum);

			// ギフトが設定した数持っている
			if (items[idx].num > 0 && items[idx].num <= haveNum) 
			{
				// The requirement is met only when the required count is positive and no more than
				// the held count. For example, needing 3 and having 5 hides the fade; needing 3
				// and having 2 takes the else branch.
				itemInfos[idx].invalidFade.gameObject.SetActive(false);
				itemInfos[idx].posessionCount.color = new Color(0.47f, 0.32f, 0.22f);
				itemInfos[idx].posessionLabel.color = new Color(0.47f, 0.32f, 0.22f);
			}
			else 
			{
				itemInfos[idx].invalidFade.gameObject.SetActive(true);

				// アイテム数にアニメーションをかける
				tc = itemInfos[idx].posessionCount.gameObject.AddComponent<TweenColor>();
				// Both labels ping-pong every second between this opaque color and red.
				tc.from = new Color((float)74 / 255f, (float)55 / 255f, (float)0 / 255f, 255f / 255f);
				tc.to = Color.red;
				tc.duration = 1.0f;
				tc.style = UITweener.Style.PingPong;

				// アイテムラベルにアニメーションをかける
				tc = itemInfos[idx].posessionLabel.gameObject.AddComponent<TweenColor>();
				tc.from = new Color((float)74 / 255f, (float)55 / 255f, (float)0 / 255f, 255f / 255f);
				tc.to = Color.red;
				tc.duration = 1.0f;
				tc.style = UITweener.Style.PingPong;
			}

			// ギフトに必要な数
			itemInfos[idx].needCount.text = "x " + items[idx].num.ToString();
			// アイテム画像
			LoadItemTexture(itemInfos[idx].itemTexture, items[idx].iId);

			// ソート用へ追加
			sortTrans.Add (itemInfos[idx].itemObject.transform);
			
			// アイテム毎の長さを加算
			itemBaseLength += UI_GiftMenu.itemWidth;
		}

		// 全体のアイテムが左から順に入るように位置を調整
		itemsBase.gameObject.transform.localPosition = new Vector3(-(itemBaseLength * 0.5f), 0);
		// アイテムの配置をソート
		sortTrans.Sort (SortByName);

		// アイテムの位置を調整
		for (int idx = 0; idx < sortTrans.Count; ++idx) 
		{
			// The base is shifted left by half the total width. Three items give 375, so the base
			// sits at -187.5 and the items at 0, 125 and 250 within it. Their order comes from
			// GameObject names, not cost order.
			sortTrans [idx].transform.localPosition = new Vector3 (idx * UI_GiftMenu.itemWidth, 0);
		}
	}

	// 名前比較
	private static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	#region アイテムを読み込み
	/// <summary>
	/// アイテムを読み込み
	/// </summary>
	private void LoadItemTexture(UITexture texture, int itemId)
	{
		// Kept hidden until the asynchronous load finishes, so a reused slot does not show its
		// previous image in the meantime.
		texture.enabled = false;

		StartCoroutine(ResourceManager.I.LoadAsync(ItemModel.GetImagePath(itemId), this,
				(AssetModel asset) => {
					// A null asset leaves the texture disabled. The texture check covers the case
					// where the texture was destroyed before the load returned.
					if (asset == null) { return; }
					if (texture != null) {
						texture.mainTexture = asset.asset as Texture2D;
						texture.enabled = true;
					}
				}));
	}
	#endregion

	/// <summary>
	/// キャンセルボタン
	/// </summary>
	private void OnButtonCancel()
	{
		gameObject.SetActive(false);
		if (callbackComplete != null) { callbackComplete(false); }
	}

	/// <summary>
	/// OKボタン
	/// </summary>
	private void OnButtonOK()
	{
		gameObject.SetActive(false);
		if (callbackComplete != null) { callbackComplete(true); }
	}

	/// <summary>
	/// 覚醒ヘルプ
	/// </summary>
	private void OnButtonEvolv()
	{
		OpenHelpSecondEvolv();
	}

	/// <summary>
	/// 覚醒ヘルプを開く
	/// </summary>
	private void OpenHelpSecondEvolv()
	{
		string url = GlobalDataManager.NotificationUrl_SecondEvolvHelp;
		NotificationManager.I.Open(url);
	}

	/// <summary>
	/// 覚醒ヘルプチュートリアル
	/// </summary>
	private void OpenTutHelpSecondEvolv()
	{
		// The flag is saved before the notice opens, so the help appears once per save data even
		// if this dialog is reopened.
		if (GlobalDataManager.I.m_CommonSaveData.read.IsTutorial(READ_FLG_EVO2_FIRST)) { return; }
		GlobalDataManager.I.m_CommonSaveData.read.SetTutorial(READ_FLG_EVO2_FIRST);

		OpenHelpSecondEvolv();
	}
}
