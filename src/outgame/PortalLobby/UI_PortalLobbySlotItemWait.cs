/*
 * Animates a waiting slot with two independent countdown timers in Update. One steps the spinner
 * icon by 10 degrees about z; the other rewrites the localized wait message with a cycling run of
 * dots.
 */
using UnityEngine;

public class UI_PortalLobbySlotItemWait : MonoBehaviour
{
    [SerializeField] private UISprite m_WaitIcon;
    [SerializeField] private UILabel m_WaitMessage;

    [SerializeField] private float m_WaitIconUpdateInterval = 0f;
    [SerializeField] private float m_StatusTextUpdateInterval = 0f;

    private float m_RemainWaitIconUpdateTime = 0f;
    private float m_RemainStatusTextUpdateTime = 0f;
    private int m_StatusTextDotsNum = 0;

    private string m_WaitText;

    private void Start()
    {
        m_RemainWaitIconUpdateTime = m_WaitIconUpdateInterval;
        m_RemainStatusTextUpdateTime = m_StatusTextUpdateInterval;
        m_WaitText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WAIT_OTHER);
    }

    private void Update()
    {
        m_RemainWaitIconUpdateTime -= Time.deltaTime;
        if (m_RemainWaitIconUpdateTime < 0f)
        {
            m_WaitIcon.transform.rotation *= Quaternion.Euler(0f, 0f, -10.0f);
            m_RemainWaitIconUpdateTime = m_WaitIconUpdateInterval;
        }

        m_RemainStatusTextUpdateTime -= Time.deltaTime;
        if (m_RemainStatusTextUpdateTime < 0f)
        {
            string dots = string.Empty;
            for (int i = 0; i < m_StatusTextDotsNum; i++)
            {
                dots += ".";
            }

            m_WaitMessage.text = m_WaitText + dots;
            // The dot count cycles 0, 1, 2, 3 and back to 0, so successive updates show the
            // message with no dots, then ".", ".." and "...". With a zero interval both timers
            // fire every frame.
            m_StatusTextDotsNum = (m_StatusTextDotsNum + 1) % 4;
            m_RemainStatusTextUpdateTime = m_StatusTextUpdateInterval;
        }
    }
}
