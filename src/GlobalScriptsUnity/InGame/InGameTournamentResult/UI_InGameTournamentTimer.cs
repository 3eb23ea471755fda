/*
 * Shows the tournament's running total time with digit sprites, reading it from InGameManager
 * every frame. UpdateTimer splits the time into minutes, seconds and a third part.
 * GetTimeSpriteName turns each part into a pair of sprite names, and an empty name hides that
 * digit.
 */
using UnityEngine;

public class UI_InGameTournamentTimer : MonoBehaviour
{
    [SerializeField]
    private exSprite[] m_TimerMin = new exSprite[0];
    [SerializeField]
    private exSprite[] m_TimerSec = new exSprite[0];
    [SerializeField]
    private exSprite[] m_TimerMillSec = new exSprite[0];

    /// <summary>
    /// Setup
    /// </summary>
    public void Setup()
    {
        // Shows zero until the first Update replaces it.
        UpdateTimer(0f);
    }

    private void Update()
    {
        var time = Singleton<InGameManager>.I.tornamentInfo.totalTime;
        UpdateTimer(time);
    }

    /// <summary>
    /// タイマー更新
    /// </summary>
    public void UpdateTimer(float time)
    {
        int min, sec, msec;
        UI_Util.BreakDownTime(time, out min, out sec ,out msec);

        // Minutes are not padded, so the tens digit is hidden below ten minutes; seconds and the
        // third part always show two digits.
        string[] minSpriteNames = this.GetTimeSpriteName(min, false);
        // Each sprite array is indexed into a two-entry name array, so it must hold at most two
        // sprites.
        for (int i = 0; i < this.m_TimerMin.Length; ++i)
        {
            if (string.IsNullOrEmpty(minSpriteNames[i]) == false)
            {
                this.m_TimerMin[i].gameObject.TrySetActive(true);
                UI_Util.ChangeExSprite(this.m_TimerMin[i], minSpriteNames[i]);
            }
            else
            {
                this.m_TimerMin[i].gameObject.TrySetActive(false);
            }
        }

        string[] secSpriteNames = this.GetTimeSpriteName(sec, true);
        for (int i = 0; i < this.m_TimerSec.Length; ++i)
        {
            if (string.IsNullOrEmpty(secSpriteNames[i]) == false)
            {
                this.m_TimerSec[i].gameObject.TrySetActive(true);
                UI_Util.ChangeExSprite(this.m_TimerSec[i], secSpriteNames[i]);
            }
            else
            {
                this.m_TimerSec[i].gameObject.TrySetActive(false);
            }
        }

        string[] msecSpriteNames = this.GetTimeSpriteName(msec, true);
        for (int i = 0; i < this.m_TimerMillSec.Length; ++i)
        {
            if (string.IsNullOrEmpty(msecSpriteNames[i]) == false)
            {
                this.m_TimerMillSec[i].gameObject.TrySetActive(true);
                UI_Util.ChangeExSprite(this.m_TimerMillSec[i], msecSpriteNames[i]);
            }
            else
            {
                this.m_TimerMillSec[i].gameObject.TrySetActive(false);
            }
        }

    }

    public string[] GetTimeSpriteName(int num, bool isPadding)
    {
        string[] spriteNames = new string[2];
        for (int i = 0; i < spriteNames.Length; ++i) {
            spriteNames[i] = string.Empty;
        }
        // The tens digit is num/10 rounded down and remainder the units. For 47, decimals is 4,
        // integer 40 and remainder 7, giving battle_font_4 and battle_font_7. For 5 without
        // padding, the first name stays empty.
        int decimals = Mathf.FloorToInt(num * 0.1f);
        int integer = decimals * 10;
        int remainder = num - integer;
        if (integer != 0)
        {
            spriteNames[0] = string.Format("battle_font_{0}", decimals);
        }
        else if (isPadding)
        {
            spriteNames[0] = "battle_font_0";
        }
        spriteNames[1] = string.Format("battle_font_{0}", (remainder));
        return spriteNames;
    }
}
