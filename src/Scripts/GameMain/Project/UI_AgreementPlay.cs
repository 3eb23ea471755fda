/*
 * Shows a play-agreement panel with an embedded web page, a consent toggle and an OK button. Open
 * parents the panel under the system GUI, writes the dated description, builds the web view and
 * sets the toggle art; an unparsable date closes the panel at once. OK shows a warning until the
 * toggle is on, then hides the web view and hands Close to an update request. Close runs the
 * caller's callback once and destroys the panel, and OnDestroy then removes the web view.
 */
using System;
using UnityEngine;

public class UI_AgreementPlay : MonoBehaviour {

    [SerializeField] UILabel m_descLabel;
    [SerializeField] UIWidget m_webViewLeftTop;
    [SerializeField] UIWidget m_webViewRightBottom;
    [SerializeField] UISprite m_CheckOffSprite;
    [SerializeField] UISprite m_CheckOnSprite;
    [SerializeField] UIButton m_Button;
    [SerializeField] UISprite m_ButtonBaseSprite;
    [SerializeField] UISprite m_ButtonLabelSprite;

    bool m_isTerms = false;
    System.Action m_OnClose;
    WebViewObject m_webViewObject;

    private void OnDestroy()
    {
        if (m_webViewObject != null) {
            Destroy(m_webViewObject);
            m_webViewObject = null;
        }
    }

    public void Open(System.Action onClose)
    {
        gameObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.position = Vector3.zero;

        m_OnClose = onClose;

        DateTime date;
        // If the stored date text can't be parsed, the panel closes before any web view exists,
        // and the callback still runs.
        if(!DateTime.TryParse(Singleton<GlobalDataManager>.I.GetAgreementPlayDataTime(), out date)) {
            Close();
            return;
        }

        // The date is formatted with a pattern from the message table, then inserted as argument
        // {0} of the description text.
        var tos_date = date.ToString(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGREEMENT_PLAY_DATE));
        m_descLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGREEMENT_PLAY_DESC), tos_date);

        OpenWebView();
        UpdateTerms();

        gameObject.SetActive(true);
    }

    public void Close()
    {
        if (m_OnClose != null) {
            m_OnClose();
            m_OnClose = null;
        }
        Destroy(gameObject);
    }

    void UpdateTerms()
    {
        // Exactly one check sprite is visible, and only the OK button's art changes here, so
        // OnButton checks m_isTerms itself.
        m_CheckOffSprite.gameObject.SetActive(!m_isTerms);
        m_CheckOnSprite.gameObject.SetActive(m_isTerms);
        m_ButtonBaseSprite.spriteName = m_isTerms ? "btn_common_yes" : "btn_common2_disable";
        m_ButtonLabelSprite.spriteName = m_isTerms ? "txt_ok" : "txt_ok_disable";
    }



    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            // OKボタンをタップ
            case "Button OK":
                if(!m_isTerms) {
                    // The web view is hidden while the warning dialog is open and shown again from
                    // the dialog's result callback.
                    if(null != m_webViewObject) m_webViewObject.SetVisibility(false);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_WARNING_TERMS), (Dialog.Result result) => {
                        if(null != m_webViewObject) m_webViewObject.SetVisibility(true);
                    }, false);
                }
                else {
                    if(null != m_webViewObject) m_webViewObject.SetVisibility(false);
                    // Close is handed to the request, which decides when the panel closes.
                    UpdateTosVersionModel.Request(Close);
                }
                break;

            // トグル　規約に同意する
            case "Toggle Agreement":
                m_isTerms = !m_isTerms;
                UpdateTerms();
                break;
        }
    }


    void OpenWebView()
    {
        try {
            m_webViewObject = gameObject.AddComponent<WebViewObject>();
            m_webViewObject.Init(
                (string msg) => OnWebViewEvent(msg),
                string.Empty,   // ua
                string.Empty,   // js file url
                string.Empty    // header
            );

            Cookie.SetDefaultCookies(m_webViewObject);
            m_webViewObject.LoadURL(GlobalDataManager.NotificationUrl_Agreement_Play);
            m_webViewObject.SetVisibility(true);

            Vector3 pos1 = Singleton<UIManager>.I.SystemGUICamera.camera.WorldToScreenPoint(m_webViewLeftTop.transform.position);
            Vector3 pos2 = Singleton<UIManager>.I.SystemGUICamera.camera.WorldToScreenPoint(m_webViewRightBottom.transform.position);
            // Margins turn the two marker widgets into the web view's rectangle, and screen y
            // grows upward, so top is height minus the left-top y. For example, on a 1080x1920
            // screen, pos1 (100, 1500) and pos2 (980, 300) give left 100, top 420, right 100 and
            // bottom 300, and negative values clamp to 0.
            m_webViewObject.SetMargins((int)Mathf.Max(0.0f, pos1.x), (int)Mathf.Max(0.0f, Screen.height - pos1.y), (int)Mathf.Max(0.0f, Screen.width - pos2.x), (int)Mathf.Max(0.0f, pos2.y));
        }
        catch(Exception) {
        }
    }

    void OnWebViewEvent(string msg)
    {
        if(string.IsNullOrEmpty(msg)) { return; }
        // Only messages prefixed "browser:" are handled: the prefix is stripped and the rest is
        // opened outside the app.
        if(msg.StartsWith("browser:")) {
            string url = msg.Replace("browser:", string.Empty);
            Application.OpenURL(url);
        }
    }
}
