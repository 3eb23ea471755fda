/*
 * Shows special box rewards page by page. Init picks the animation component by type and hides the
 * dialog. The AddListItemData and AddListTextureData methods feed pages into spBoxAnimation. Open
 * sets up the current page and plays its animation, then shows the dialog with Next and Skip, or
 * OK on the last page. Button presses run the page's close action, then either advance currentPage
 * and Open again, or invoke m_OnClose and destroy this object. Init must run before any data is
 * added or Open is called.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// スペシャルボックス
/// </summary>
public class UI_ResultGetSpBox : MonoBehaviour {

    /// <summary>
    /// GetSpBoxPath appends the id zero-padded to six digits; for example, id 42 gives
    /// "...logo_spbox_000042.prefab".
    /// </summary>
    public const string PATH_SPBOX_HEADER = "Logo/Prefabs/Quest/ResultTreasure/logo_spbox_";

    #region タイプ用enum
    public enum SP_BOX_TYPE
    {
        NORMAL = 0,
        TRADING_CARD,
    }
    #endregion

    #region フィールド
    /// <summary>
    /// Zero-based page index; it starts at 0 and only grows, in Close.
    /// </summary>
    private int currentPage; //現在のページ番号

    /// <summary>
    /// ダイアログ開閉時のアニメーション
    /// </summary>
    [SerializeField]
    private UITweener m_DialogAnimation;
    /// <summary>
    /// 入手したアイテム情報が入ったメッセージ
    /// </summary>
    [SerializeField]
    private UILabel m_ItemMessage;
    /// <summary>
    /// ボタン位置をリポジションするやつ
    /// </summary>
    [SerializeField]
    private UIGridCustom m_ButtonGrid;
    /// <summary>
    /// 最後のページ用の情報を閉じるボタン
    /// </summary>
    [SerializeField]
    private GameObject m_OKButton;
    /// <summary>
    /// ページが続く場合の「次へ」ボタン
    /// </summary>
    [SerializeField]
    private GameObject m_NextButton;
    /// <summary>
    /// 全ページスキップボタン
    /// </summary>
    [SerializeField]
    private GameObject m_SkipButton;
    /// <summary>
    /// ダイアログを短縮で表示させるかどうか(ブラウザ表示に対応するため)
    /// </summary>
    private bool isShortAnim = false;
    #endregion

    #region プロパティ
    /// <summary>
    /// スペシャルボックスアニメーションの管理クラス
    /// </summary>
    private ISpBoxAnimation spBoxAnimation;

    /// <summary>
    /// 終了時に呼ばれるイベント
    /// </summary>
    private Action m_nowPageOnClose;
    /// <summary>
    /// 終了時に呼ばれるイベント
    /// </summary>
    private Action m_OnClose;
	#endregion
	
    #region メソッド
    /// <summary>
    /// リストデータ追加
    /// </summary>
    /// <param name="boxAsset"></param>
    /// <param name="rewardInfo"></param>
    public IEnumerator AddListItemData(UnityEngine.Object boxAsset, QuestCompleteModel.RewardInfo rewardInfo)
    {
        // Waits until the animation class has added the page. Advanced job items then replace the
        // message label text.
        yield return StartCoroutine(spBoxAnimation.AddListItemData(boxAsset, rewardInfo));

        if (rewardInfo.getAdvancedJobItems.Count > 0)
        {
            SetAdvancedJobItemMessage();
        }
    }
    /// <summary>
    /// Non-coroutine overload for a single present; it checks that present's icon type for the
    /// advanced job item message.
    /// </summary>
    public void AddListItemData(UnityEngine.Object boxAsset, SpecialTreasurePresentInfo info)
    {
        spBoxAnimation.AddListItemData(boxAsset, info);

        var iconInfo = UI_PresentIcon.ToIconInfo(info.present);
        if (iconInfo.type == UI_PresentIcon.IconInfo.Type.AdvancedJobItem)
        {
            SetAdvancedJobItemMessage();
        }
    }

    /// <summary>
    /// Sets a fixed text; a later SetMessage call overwrites it.
    /// </summary>
    private void SetAdvancedJobItemMessage()
    {
        if (m_ItemMessage == null) return;
        UILabel label = m_ItemMessage.GetComponent<UILabel>();
        if (label == null) return;
        label.text = "獲得了轉職珠。";
    }

    /// <summary>
    /// メッセージをセットする
    /// </summary>
    /// <param name="msg"></param>
    public void SetMessage(string msg)
    {
        if (m_ItemMessage == null) return;
        UILabel label = m_ItemMessage.GetComponent<UILabel>();
        if (label == null) return;
        label.text = msg;
    }

    /// <summary>
    /// 広告をList情報に追加する
    /// </summary>
    public void AddListTextureData(UnityEngine.Object _boxAsset, Texture2D _texture, QuestCompleteModel.OtherRewardInfo _reward)
    {
        // Adds an advertisement page. Its jumpMessage becomes the label text, and the page's close
        // action opens browseJumpUrl when the page is dismissed by any button. Only one action is
        // held, so a later call replaces an earlier one.
        spBoxAnimation.AddListTextureData(_boxAsset, _texture, _reward);

        //メッセージのセット
        SetMessage(_reward.jumpMessage);

        //終了処理の追加
        m_nowPageOnClose = () => {
			isShortAnim = false;

			// URL移動
            if (!string.IsNullOrEmpty(_reward.browseJumpUrl))
            {
                Application.OpenURL(_reward.browseJumpUrl);
            }
		};
	}

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(SP_BOX_TYPE type)
    {
        //タイプによってクラス変更
        switch (type)
        {
            // The animation component is taken from this same GameObject.
            case SP_BOX_TYPE.NORMAL:
                spBoxAnimation = this.gameObject.GetComponent<UI_SpBoxNormalAnimation>();
                break;
            case SP_BOX_TYPE.TRADING_CARD:
                spBoxAnimation = this.gameObject.GetComponent<UI_SpBoxTradingCardAnimation>();
                break;
        }
        //Listの初期化
        spBoxAnimation.Init();

		// The tween is rewound and its object hidden so OpenDialog_Impl can play it forward from
		// the start.
		m_DialogAnimation.ResetToBeginning();
        m_DialogAnimation.gameObject.SetActive(false);
	}

    /// <summary>
    /// 動画と画像とアイテムボタンの設定をする
    /// </summary>
    /// <param name="onComplete"></param>
    public void Open(Action onComplete = null)
    {
        // A null argument keeps the earlier callback, so Close can reopen the next page without
        // losing it.
        if (onComplete != null)
        {
            m_OnClose = onComplete;
		}

        //表示するページのデータをセットする
        spBoxAnimation.Setup(currentPage);

        //演出終了時にOpenDialogを呼ぶ
        spBoxAnimation.Open(() =>
        {
            OpenDialog();
        });
    }

    /// <summary>
    /// ダイアログを開く
    /// </summary>
    void OpenDialog()
    {
        StartCoroutine(OpenDialog_Impl());
    }
    IEnumerator OpenDialog_Impl()
    {
        // Pages that have a successor show Skip and Next; the last page shows only OK.
        if (HasNext())
        {
            m_SkipButton.SetActive(true);
            m_NextButton.SetActive(true);
            m_OKButton.SetActive(false);
        }
        else
        {
            m_SkipButton.SetActive(false);
            m_NextButton.SetActive(false);
            m_OKButton.SetActive(true);
        }
        m_DialogAnimation.gameObject.SetActive(true);
        m_DialogAnimation.PlayForward();
        // Waits one frame so the buttons' new active states are in place before the grid
        // repositions them.
        yield return null;
        m_ButtonGrid.Reposition();
    }

    /// <summary>
    /// クローズして、次のページがあったら次を出す
    /// </summary>
    private void Close()
    {
        // Effects are cleared before moving to the next page or finishing.
        Clear();

        //次のページがあるかどうか
        if (HasNext())
        {
            currentPage++;
            Open();
        }
        else
        {
            if (m_OnClose != null)
            {
                m_OnClose();
            }

            Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// 全ページスキップ
    /// </summary>
    private void CloseWithSkip()
    {
        Clear();
        //スキップ確認
        string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SPBOX_SKIP);
        // The callback is invoked and this object destroyed only after the confirmation dialog is
        // dismissed.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, s =>
        {
            //終了イベント
            if (m_OnClose != null)
            {
                m_OnClose();
            }
            Destroy(this.gameObject);
        });
    }
    /// <summary>
    /// 次のスペシャルボックスがあるかどうか判定
    /// </summary>
    /// <returns></returns>
    private bool HasNext()
    {
        return spBoxAnimation.HasNext(currentPage);
    }
    #endregion

    #region UIObjEvent
    public void OnButton(GameObject button)
    {
        switch (button.name)
        {
            case "Button OK": //終了ボタンを押した
                // The page's close action runs and is cleared before moving on, so it runs once
                // and does not carry over to the next page.
                Util.SafeInvoke(m_nowPageOnClose);
                m_nowPageOnClose = null;
                Close();
                break;
            case "Button Next": //次へボタン押した
                Util.SafeInvoke(m_nowPageOnClose);
                m_nowPageOnClose = null;
                Close();
                break;
            case "Button Skip": //ページスキップ押した
                Util.SafeInvoke(m_nowPageOnClose);
                m_nowPageOnClose = null;
                CloseWithSkip();
                break;
        }
    }
    #endregion

    /// <summary>
    /// スパボのEffectなどを閉じる
    /// </summary>
    void Clear()
    {
        spBoxAnimation.Clear();
    }
    
    public static string GetSpBoxPath(int spDropId)
    {
        return string.Format("{0}{1:D6}.prefab", PATH_SPBOX_HEADER, spDropId);
    }
}
