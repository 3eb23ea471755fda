/*
 * Plays the voice clip of the current album item and fills a gauge over the clip's length. Setup
 * points it at an item and stops any playing voice; a click starts playback and disables the
 * button, and Update widens m_Guage toward m_BackGuage's width until the elapsed time reaches the
 * clip length, then resets.
 */
using UnityEngine;

public class UI_ShareHouseAlbumDetailPlayVoice : MonoBehaviour
{
    [SerializeField]
    private UIWidget m_BackGuage;

    [SerializeField]
    private UIWidget m_Guage;

    [SerializeField]
    private UIButton m_Button;

    private UI_ShareHouseAlbumDetailListItem m_CurrentItem;

    /// <summary>
    /// -1 means idle; Update does nothing while this is not positive.
    /// </summary>
    private float m_VoiceTime = -1;

    private float m_Timer;

    public void Setup(UI_ShareHouseAlbumDetailListItem item)
    {
        m_CurrentItem = item;

        Reset();
        Singleton<SoundManager>.I.StopVoice();
    }

    private void Reset()
    {
        m_Guage.width = 0;
        m_VoiceTime = -1;
        m_Timer = 0;
        m_Button.isEnabled = true;
    }

    private void OnClick(GameObject button)
    {
        if(m_CurrentItem == null)
        {
            return;
        }

        if(m_CurrentItem.Voice == null)
        {
            return;
        }

        m_VoiceTime = m_CurrentItem.Voice.length;
        Singleton<SoundManager>.I.PlayVoice(m_CurrentItem.Voice, null);
        m_Button.isEnabled = false;
    }


    private void Update()
    {
        if(m_VoiceTime <= 0)
        {
            return;
        }

        // A 4-second clip at 2 seconds elapsed with a 300-wide back gauge gives a ratio of 0.5 and
        // a gauge width of 150.
        var ratio = m_Timer / m_VoiceTime;

        m_Guage.width = (int)Mathf.Lerp(0, m_BackGuage.width, ratio);
        if(ratio >= 1)
        {
            // Reset sets the time back to -1 and re-enables the button for another play.
            Reset();
            return;
        }

        m_Timer += Time.deltaTime;
    }
}
