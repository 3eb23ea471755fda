/*
 * Sliding line dialog asking a coop player whether to continue, with Yes and Retire buttons. Open
 * builds the message from the jewel cost, the user name and the continues left, and opens with an
 * effectively endless show time. Yes slides in after a delay, and Retire stays hidden until that
 * slide ends. Presses go to m_ButtonHandle, and Yes also closes the dialog. Update closes it once
 * the in-game manager is gone or the mission is finished or at its result.
 */
using UnityEngine;

public class UI_CoopContinueDialog : UI_LineDialog 
{
    public enum ButtonType
    {
        Unknow,
        Yes,
        Retire,
    }
    public System.Action<ButtonType> m_ButtonHandle;

    [SerializeField]
    private UISprite m_ButtonYes = null;
    /// <summary>
    /// Captured in Awake, before any tween moves the button, as the resting place to return to.
    /// </summary>
    private Vector3 m_DefaultButtonYesPosition;

    [SerializeField]
    private UISprite m_ButtonRetire = null;

    void Awake()
    {
        m_DefaultButtonYesPosition = m_ButtonYes.transform.localPosition;
    }

    public void Open(string userName, int jewelNum, int remainContinueCount, System.Action<ButtonType> onButton = null, System.Action onComplete = null)
    {
        // The dialog travels from y 1300 to -450, and MoveButtonYes reads these positions to time
        // the button.
        var animInfo = new LineDialogOpenInfo()
        {
            m_ShowTimeSec = float.MaxValue,
            m_BeginPosition = Vector3.up * 1300,
            m_TargetPosition = Vector3.down * 450,
            m_EndPosition = Vector3.down * 1300
        };

        var bodyString = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_QUESTION), jewelNum, userName);
        var remainCount = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_REMAIN_COUNT), remainContinueCount);
        var message = string.Format("{0}\n{1}", bodyString, remainCount);

        Open(message, animInfo, onComplete);
        m_ButtonHandle = onButton;

        MoveButtonYes(animInfo);
    }

    private void MoveButtonYes(LineDialogOpenInfo info)
    {
        // The time to reach the target is the travel distance over the scroll speed; with a speed
        // of 1000 that is 1750 / 1000 = 1.75 s, so Yes starts moving at 4.75 s.
        var startTime = (info.m_BeginPosition.y - info.m_TargetPosition.y) / info.m_ScrollSpeed;
        var delay = startTime + 3.0f;

        // MoveFrom starts the button at x 0 and brings it back to its default position.
        var to = new Vector3(0f, m_DefaultButtonYesPosition.y, m_DefaultButtonYesPosition.z);
        m_ButtonRetire.gameObject.SetActive(false);
        iTween.MoveFrom(m_ButtonYes.gameObject, iTween.Hash
            (
                "name",     "OpenCoopContinueDialog",
                "position", to,
                "delay",    delay,
                "speed",    100f,
                "islocal",  true,
                "oncomplete", new System.Action(() => {
                    // Snaps to the exact default and reveals Retire once the slide ends.
                    m_ButtonYes.transform.localPosition = m_DefaultButtonYesPosition;
                    m_ButtonRetire.gameObject.SetActive(true);
                })
            ));
    }

    public override void Close()
    {
        iTween.StopAndCompleteByName(m_ButtonYes.gameObject, "MoveCoopContinueDialog");
        // Completing an unfinished open tween runs its oncomplete, so Yes is restored and Retire
        // shown before the base close.
        iTween.StopAndCompleteByName(m_ButtonYes.gameObject, "OpenCoopContinueDialog");
        base.Close();
    }
    
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Retire":
                {
                    // Retire does not close the dialog; the handler decides what follows.
                    if (null != m_ButtonHandle)
                        m_ButtonHandle(ButtonType.Retire);
                    break;
                }

            case "Button Yes":
                {
                    if (null != m_ButtonHandle)
                        m_ButtonHandle(ButtonType.Yes);

                    Close();
                    break;
                }

            default: break;
        }
    }

    void Update()
    {
        // Closes on every frame in which either condition holds.
        if (! InGameManager.IsValid() 
            || InGameManager.I.IsMissionFinishedOrResult())
        {
            Close();
        }
    }
    
}
