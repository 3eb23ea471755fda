/*
 * Line dialog with a single retire choice for a coop player who cannot continue; it slides in from
 * above and stays until closed elsewhere. Any button routed to OnButton calls the stored handler
 * whatever its name, and the dialog does not close itself.
 */
using UnityEngine;

public class UI_CoopRetireDialog : UI_LineDialog 
{
    public System.Action m_ButtonHandle;

    [SerializeField]
    private UISprite m_ButtonRetire = null;
    

    public void Open(System.Action onButton = null, System.Action onComplete = null)
    {
        var animInfo = new LineDialogOpenInfo()
        {
            m_ShowTimeSec = float.MaxValue,
            m_BeginPosition = Vector3.up * 1300,
            m_TargetPosition = Vector3.down * 450,
            m_EndPosition = Vector3.down * 1300
        };
        string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_NO_CONTINUE_DIALOG_MSG);
        
        Open(message, animInfo, onComplete);
        // Stored after the base Open, so the handler belongs to this opening.
        m_ButtonHandle = onButton;
    }


    public void OnButton(GameObject buttonObj)
    {
        if (null != m_ButtonHandle)
            m_ButtonHandle();
    }

}
