/*
 * Displays one coop player's name, a status text, a percentage and a fill gauge for that player's
 * loading progress. Open stores the player's access id and resets the display. Each frame, Update
 * looks the player up again by that id, asks the owning panel to remove this row once the status
 * is LEAVE, and otherwise maps the status to a message and a fraction. Owner must be set before a
 * LEAVE status can reach Update.
 */
using UnityEngine;


public class UI_CoopStatusItem : MonoBehaviour {

    [SerializeField]
    private UILabel m_LabelStatus = null;

    [SerializeField]
    private UILabel m_LabelProgress = null;

    [SerializeField]
    private UILabel m_LabelName  = null;

    [SerializeField]
    private UISprite m_SpriteProgressGauge = null;

    private CoopManager.ClientInfo m_ClientInfo = null;
    /// <summary>
    /// Key used to fetch fresh client info every frame, so status changes show without holding on
    /// to the object passed to Open.
    /// </summary>
    private string m_AccessId;

    #region Properties
    public UI_CoopStatus Owner { get; set; }
    #endregion


    public void Init()
    {
        this.gameObject.SetActive(false);
    }

    public bool IsEnable()
    {
        return this.gameObject.activeInHierarchy;
    }

    public void Open(CoopManager.ClientInfo info)
    {
        m_AccessId = info.accessId;

        m_LabelName.text            = info.userName;
        m_LabelStatus.text          = string.Empty;
        m_LabelProgress.text        = "0";
        m_SpriteProgressGauge.fillAmount    = 0f;

        this.gameObject.SetActive(true);
    }

    void Update()
    {
        var clientInfo = Singleton<CoopManager>.I.GetClientInfo(m_AccessId);

        // While the client cannot be found, the row keeps whatever it last displayed.
        if (null == clientInfo)
            return;

        if (clientInfo.status == CoopManager.ClientStatus.LEAVE)
        {
            Owner.RemoveItem(this);
            // Returning stops this frame from writing labels on a row that is already queued for
            // destruction.
            return;
        }

        var loadprgress = GetLoadProgress(clientInfo.status);

        m_LabelStatus.text      = loadprgress.status;
        // The cast truncates, so a progress of 0.6 shows as "60%" and 0.95 would show as "95%".
        m_LabelProgress.text    = string.Format("{0}%", (int)(loadprgress.progress * 100));
        m_SpriteProgressGauge.fillAmount = loadprgress.progress;
    }

    /// <summary>
    /// Maps the loading stages to fractions in steps of 0.2: SETTING_MONSTER 0, SETTING_MAP 0.2,
    /// SETTING_OBJECT 0.4, SETTING_FIELD 0.6, SETTING_PLAYER 0.8 and SYNC_COMPLETE 1.0 with the
    /// done message. Any other status shows the waiting message at 0. The three messages are looked
    /// up on every call.
    /// </summary>
    private LoadProgress GetLoadProgress(CoopManager.ClientStatus status)
    {
        string preparingMessage     = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PROGRESS_PREPARE);
        string waitingMessage       = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PROGRESS_WAIT);
        string doneMessage          = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PROGRESS_COMPLETE);

        LoadProgress ret = null;

        switch (status)
        {
            // progress is left unset here, so it takes the default 0.
            case CoopManager.ClientStatus.SETTING_MONSTER:
                ret = new LoadProgress {
                    status      = preparingMessage,
                };
                break;

            case CoopManager.ClientStatus.SETTING_MAP:
                ret = new LoadProgress {
                    status      = preparingMessage,
                    progress    = 0.2f,
                };
                break;

            case CoopManager.ClientStatus.SETTING_OBJECT:
                ret = new LoadProgress {
                    status      = preparingMessage,
                    progress    = 0.4f,
                };
                break;

            case CoopManager.ClientStatus.SETTING_FIELD:
                ret = new LoadProgress {
                    status      = preparingMessage,
                    progress    = 0.6f,
                };
                break;

            case CoopManager.ClientStatus.SETTING_PLAYER:
                ret = new LoadProgress {
                    status      = preparingMessage,
                    progress    = 0.8f,
                };
                break;

            case CoopManager.ClientStatus.SYNC_COMPLETE:
                ret = new LoadProgress {
                    status      = doneMessage,
                    progress    = 1.0f,
                };
                break;

            default:
                ret = new LoadProgress {
                    status      = waitingMessage,
                };
                break;
        }

        return ret;
    }


    //==========================================================
    //      インゲーム離脱時に確実に破棄するのでその時に呼ぶ
    //==========================================================
    public void Close()
    {
    }


    void onDestroy()
    {
        this.Close();
    }


    /// <summary>
    /// Plain holder for the text and fraction; a progress that is not set stays 0f.
    /// </summary>
    private class LoadProgress
    {
        public string status;
        public float  progress;
    }
}
