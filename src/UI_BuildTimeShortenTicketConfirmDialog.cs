/*
 * Confirms using a construction time-shortening ticket on a building. It shows the current
 * remaining time, the time left after using the ticket, and a warning when the ticket would finish
 * construction at once. The first Open overload receives a fixed remaining time and shows static
 * labels. The second parses the building's own remaining time and starts a per-frame countdown.
 * Both run CommonInitialize first and close right away if the item or building data is missing.
 * OnClickAction sends a request, then CloseDialog(false) calls the use callback; the close button
 * cancels instead. Either way the GameObject is destroyed, so each instance serves one
 * confirmation.
 */
using UnityEngine;
using System.Collections;

public class UI_BuildTimeShortenTicketConfirmDialog : MonoBehaviour
{
    /// <summary>
    /// Ticket effectTime is treated as minutes: GetTicketShortenTime splits it into days, hours and
    /// minutes using these values.
    /// </summary>
    private const int MINITUE_DAY   = 1440;
    private const int MINITUE_HOUR  = 60;

    /// <summary>
    /// 時短チケットの使用確認ダイアログに必要な情報
    /// </summary>
    public struct ItemData
    {
        public ItemModel.Param              itemParam;
        public BuildingModel.Param          buildingParam;
        public TownModel.BuiltBuildingInfo  builtBuildingInfo;
    }

    [SerializeField]
    private UILabel     m_mainText;
    [SerializeField]
    private UILabel     m_currentRestTimeLabel;
    [SerializeField]
    private UILabel     m_currentRestTime;

    [SerializeField]
    private UILabel     m_bodyTextAfterUseTicket;
    [SerializeField]
    private UILabel     m_aftrUseTicketRestTimeLabel;
    [SerializeField]
    private UILabel     m_aftrUseTicketRestTime;

    [SerializeField]
    private UILabel     m_warningText;

    private ItemModel.Param     m_ticketParam;

    /// <summary>
    /// Only the second Open overload sets this; CloseDialog stops the coroutine so it cannot touch
    /// labels after destruction.
    /// </summary>
    private Coroutine                           m_coroutine;
    private TownModel.BuiltBuildingInfo         m_targetBuildingInfo;
    /// <summary>
    /// Each callback is cleared after it runs, so it fires at most once.
    /// </summary>
    private System.Action<TownModel.BuiltBuildingInfo>  m_onCancelCallback;
    private System.Action<TownModel.BuiltBuildingInfo>  m_onUseTicketCallback;

    /// <summary>
    /// Selects which TownManager request OnClickAction sends.
    /// </summary>
    private bool    m_isOpenedByAutoPopUp;

    /// <summary>
    /// 施設レベルアップ時の自動ポップUpから呼ばれた場合はこの関数が呼ばれる。
    /// </summary>
    public void Open(ItemData itemData, System.Action<TownModel.BuiltBuildingInfo> _onCancelCallback, System.Action<TownModel.BuiltBuildingInfo> _onUseTicketCallback, System.TimeSpan _remainingConstructionTime)
    {
        // Set before CommonInitialize, so the flag is already right even when initialisation fails
        // and the dialog closes.
        m_isOpenedByAutoPopUp = true;

        if (this.CommonInitialize(itemData, _onCancelCallback, _onUseTicketCallback) == false)
        {
            this.CloseDialog();
            return;
        }

        // isIdle is true when IsConstruct reports no construction; for idle buildings, time
        // elapsed since updatedTime is not subtracted in CalcRemainingConstructionTime.
        bool    isIdle      = BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)(itemData.builtBuildingInfo.status), Singleton<TownManager>.I.Data.GetRoomNo(itemData.builtBuildingInfo.status)) == false;
        int     shortenTime = this.m_ticketParam.effectTime;

        {
            // Integer division gives whole hours for the message, e.g. effectTime 90 shows as 1.
            SetText(this.m_mainText, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_CONFIRM_TEXT), shortenTime / MINITUE_HOUR));
        }

        {
            // Uses the caller's remaining time as-is and starts no countdown, so these labels do
            // not change while the dialog is open.
            SetText(this.m_currentRestTime,     TownManager.GetRemainingTimeString(_remainingConstructionTime));
            SetText(this.m_aftrUseTicketRestTime, this.GetTicketUseRestTimeString(shortenTime, _remainingConstructionTime, isIdle));
        }

        {
            // The warning is blank unless the remaining time after using the ticket is zero or
            // less.
            SetText(this.m_warningText,     IsCompleteConstructionImmediately(shortenTime, _remainingConstructionTime, isIdle) == false ? string.Empty : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_WARNING_TEXT));
        }
    }

    /// <summary>
    /// 施設一覧ポップUpなどから呼ばれた場合はこの関数が呼ばれる。
    /// </summary>
    public void Open(ItemData itemData, System.Action<TownModel.BuiltBuildingInfo> _onUseTicketCallback)
    {
        m_isOpenedByAutoPopUp = false;

        // No cancel callback here, so closing this variant only calls the use callback, and only
        // after a ticket is used.
        if (this.CommonInitialize(itemData, null, _onUseTicketCallback) == false)
        {
            this.CloseDialog();
            return;
        }

        bool    isIdle      = BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)(itemData.builtBuildingInfo.status), Singleton<TownManager>.I.Data.GetRoomNo(itemData.builtBuildingInfo.status)) == false;
        int     shortenTime = this.m_ticketParam.effectTime;

        {
            SetText(this.m_mainText, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_CONFIRM_TEXT), shortenTime / MINITUE_HOUR));
        }

        System.TimeSpan restConstructionTime;
        {
            // TimeSpan.Parse throws if buildRestTime is not in TimeSpan format. The parsed value
            // feeds only the after-ticket and warning calculations, while the current-time label
            // comes from TownManager.
            restConstructionTime = System.TimeSpan.Parse(this.m_targetBuildingInfo.buildRestTime);
            SetText(this.m_currentRestTime,     TownManager.GetBuildingRemainingTimeStr(this.m_targetBuildingInfo));
            SetText(this.m_aftrUseTicketRestTime, this.GetTicketUseRestTimeString(shortenTime, restConstructionTime, isIdle));
        }

        {
            SetText(this.m_warningText,     IsCompleteConstructionImmediately(shortenTime, restConstructionTime, isIdle) == false ? string.Empty : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_WARNING_TEXT));
        }

        // Keeps the labels refreshing every frame until CloseDialog stops the coroutine.
        this.m_coroutine = StartCoroutine(this.CountDownCoroutine(shortenTime, isIdle));
    }

    private bool CommonInitialize(ItemData itemData, System.Action<TownModel.BuiltBuildingInfo> _onCancelCallback, System.Action<TownModel.BuiltBuildingInfo> _onUseTicketCallback)
    {
        #region コールバック関数を保持
        // Callbacks are stored before validation, so a failed initialisation still reaches the
        // cancel callback through CloseDialog, with m_targetBuildingInfo not yet set by this call.
        this.m_onCancelCallback     = _onCancelCallback;
        this.m_onUseTicketCallback  = _onUseTicketCallback;
        #endregion

        #region タイトル文字列設定
        // Both time rows share the same heading text.
        string  title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEED_TIME);
        SetText(this.m_currentRestTimeLabel,        title);
        SetText(this.m_aftrUseTicketRestTimeLabel,  title);
        #endregion

        #region 本文設定
        SetText(this.m_bodyTextAfterUseTicket,  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_AFTER_CONSUME_TICKET_TEXT));
        #endregion

        #region 引数の保存
        // Only the ticket and the built-building info are required; buildingParam is never stored
        // or read.
        if (itemData.itemParam == null || itemData.builtBuildingInfo == null)
        {
            return false;
        }

        this.m_ticketParam          = itemData.itemParam;
        this.m_targetBuildingInfo   = itemData.builtBuildingInfo;
        #endregion

        #region 時短券のパラメーター確認
        string[]    paramText = m_ticketParam.name.Split('h');
        if (paramText.Length < 1)
        {
            return false;
        }
        #endregion

        return true;
    }

    /// <summary>
    /// Skips unassigned labels instead of failing, so the prefab may omit any of them.
    /// </summary>
    private void SetText(UILabel _label, string _text)
    {
        if (_label == null)
        {
            return;
        }

        _label.text = _text;
    }

    /// <summary>
    /// ダイアログの「×」ボタンが押された時の処理
    /// </summary>
    public void OnClickClose()
    {
        this.CloseDialog();
    }

    /// <summary>
    /// The default is a cancel. The flag picks which single callback runs: cancel calls only the
    /// cancel callback, and false calls only the use callback.
    /// </summary>
    private void CloseDialog(bool _isCloseByCancel = true)
    {
        if (this.m_coroutine != null)
        {
            StopCoroutine(this.m_coroutine);
            this.m_coroutine = null;
        }

        if (this.m_onCancelCallback != null)
        {
            if (_isCloseByCancel == true)
            {
                this.m_onCancelCallback(this.m_targetBuildingInfo);
                this.m_onCancelCallback = null;
            }
        }

        if (this.m_onUseTicketCallback != null && _isCloseByCancel == false)
        {
            this.m_onUseTicketCallback(this.m_targetBuildingInfo);
            this.m_onUseTicketCallback = null;
        }

        // Deactivating first hides the dialog at once, because Destroy only takes effect at the
        // end of the frame.
        gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// ダイアログの「時短券を使って時間を短縮する」ボタンが押された時の処理
    /// </summary>
    public void OnClickAction()
    {
        // Without a ticket, the click closes the dialog as a cancel and sends nothing.
        if (this.m_ticketParam == null)
        {
            this.CloseDialog();
            return;
        }

        if (this.m_isOpenedByAutoPopUp == true)
        {
            // 施設レベルアップ時の自動ポップUpの場合はチケットシリアルが判らないためMasterIDで使用
            Singleton<TownManager>.I.RequestServerLevelupBuilding(this.m_targetBuildingInfo, this.m_ticketParam);
        }
        else
        {
            Singleton<TownManager>.I.UseShortenTicket(this.m_targetBuildingInfo, this.m_ticketParam, null);
        }

        // false marks the close as a ticket use, so the use callback runs and the cancel callback
        // does not.
        this.CloseDialog(false);
    }

    private IEnumerator CountDownCoroutine(int shortenTimeValue, bool _isIdle)
    {
        // The rest time is parsed once; after that, the after-ticket value changes only through
        // DateTime.Now inside CalcRemainingConstructionTime.
        System.TimeSpan restConstructionTime = System.TimeSpan.Parse(this.m_targetBuildingInfo.buildRestTime);
        string      currentRestTime = TownManager.GetBuildingRemainingTimeStr(this.m_targetBuildingInfo);
        string      prevRestTime    = currentRestTime;

        string      currentShortenRestTime = this.GetTicketUseRestTimeString(shortenTimeValue, restConstructionTime, _isIdle);
        string      prevShortenRestTime    = currentShortenRestTime;

        // Open has already set the labels, so the first comparison happens two frames later.
        yield return null;

        while(true)
        {
            yield return null;

            // Both strings are rebuilt every frame, but labels are assigned only when the
            // displayed text actually changes.
            currentRestTime = TownManager.GetBuildingRemainingTimeStr(this.m_targetBuildingInfo);
            currentShortenRestTime = this.GetTicketUseRestTimeString(shortenTimeValue, restConstructionTime, _isIdle);

            // 時短券未使用の状態での残り時間
            if (prevRestTime != currentRestTime)
            {
                prevRestTime = currentRestTime;
                SetText(this.m_currentRestTime, currentRestTime);
            }
            if (prevShortenRestTime != currentShortenRestTime)
            {
                prevShortenRestTime = currentShortenRestTime;
                SetText(this.m_aftrUseTicketRestTime, currentShortenRestTime);
                // The warning is rechecked only when the after-ticket string changes, which is
                // also when its result can change.
                SetText(this.m_warningText, IsCompleteConstructionImmediately(shortenTimeValue, restConstructionTime, _isIdle) == false ? string.Empty : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_WARNING_TEXT));
            }
        }
    }
    
    private string GetTicketUseRestTimeString(int shortenTime, System.TimeSpan _restTime, bool _isIdle)
    {
        System.TimeSpan calcedTime = this.CalcRemainingConstructionTime(shortenTime, _restTime, _isIdle);
        // Negative results are clamped so the label shows zero instead of a negative time.
        if (calcedTime.TotalSeconds <= 0.0f)
        {
            return TownManager.GetRemainingTimeString(System.TimeSpan.Zero);
        }

        return TownManager.GetRemainingTimeString(calcedTime);
    }

    private bool IsCompleteConstructionImmediately(int shortenTime, System.TimeSpan _restTime, bool _isIdle)
    {
        System.TimeSpan calcedTime = this.CalcRemainingConstructionTime(shortenTime, _restTime, _isIdle);
        return (calcedTime.TotalSeconds <= 0.0f);
    }

    private System.TimeSpan GetTicketShortenTime(int shortenMinite)
    {
        // Example: 1500 minutes gives 1 day, (1500 % 1440) / 60 = 1 hour and 1500 % 60 = 0
        // minutes; 90 minutes gives 0 days, 1 hour and 30 minutes. Seconds are always zero.
        int shortenDay      = shortenMinite / UI_BuildTimeShortenTicketConfirmDialog.MINITUE_DAY;
        int shortenHour     = (shortenMinite % UI_BuildTimeShortenTicketConfirmDialog.MINITUE_DAY) / UI_BuildTimeShortenTicketConfirmDialog.MINITUE_HOUR;
        int shortenMinlHour = (shortenMinite % UI_BuildTimeShortenTicketConfirmDialog.MINITUE_HOUR);
        int shortenSecond   = 0;

        return new System.TimeSpan(shortenDay, shortenHour, shortenMinlHour, shortenSecond);
    }

    private System.TimeSpan CalcRemainingConstructionTime(int _shortenTime, System.TimeSpan _restTime, bool _isIdle)
    {
        System.TimeSpan shortenTicketTime       = this.GetTicketShortenTime(_shortenTime);
        System.TimeSpan shortenTicketLimitTime  = System.TimeSpan.Zero;
        // While the building is under construction and updatedTime is set, the time elapsed since
        // then is subtracted, treating restTime as measured at updatedTime. Example: rest 3h, 30
        // minutes elapsed and a 60-minute ticket give 1h30m. The result may be negative.
        if (_isIdle == false && this.m_targetBuildingInfo.updatedTime.Ticks > 0)
        {
            shortenTicketLimitTime  = new System.TimeSpan(System.DateTime.Now.Ticks - this.m_targetBuildingInfo.updatedTime.Ticks);
        }
        return _restTime - shortenTicketLimitTime - shortenTicketTime;
    }
}
