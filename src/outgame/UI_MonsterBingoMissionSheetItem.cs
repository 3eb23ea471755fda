/*
 * Displays one square of a monster bingo sheet: the monster icon and name or a hidden placeholder,
 * a stamp, a difficulty frame and a cover frame. Apply fills the square from its square data and
 * mission, and clicks are forwarded to the callback set by SetClickEvent. The two coroutine
 * methods play the clear stamp and the line highlight, and each calls back when it has finished.
 */
using UnityEngine;
using System;
using System.Collections;

public class UI_MonsterBingoMissionSheetItem : MonoBehaviour
{
    public static readonly int BINGO_EFFECT_ID = 13138;
    public static string BINGO_CLEAR_SE = "dl_campaign_logbo_20171215_00"; 

    [SerializeField] private UIButton m_Button;
    [SerializeField] private BoxCollider m_ButtonCollider;
    [SerializeField] private UILabel m_MonsterName;
    [SerializeField] private UILabel m_HideName;
    [SerializeField] private UI_MonsterIcon m_MonsterIcon;
    [SerializeField] private GameObject m_StampObj;
    [SerializeField] private UISprite m_StampImg;
    [SerializeField] private TweenScale m_TweenScale;
    [SerializeField] private UISprite m_FrameDifficulty;
    [SerializeField] private UISprite m_FrameCover;
    [SerializeField] private TweenAlpha m_TweenAlpha;
    /// <summary>
    /// Seconds that the cover stays fully faded in during the line effect.
    /// </summary>
    [SerializeField] public float m_LineEffectTime;

    private BingoInfoModel.SquareInfo m_SquareInfo;
    private Action<UI_MonsterBingoMissionSheetItem> m_OnClickItem;
    private bool m_IsBingo = false;

    public BingoInfoModel.SquareInfo SquareInfo
    {
        get { return m_SquareInfo; }
    }

    public void SetClickEvent(Action<UI_MonsterBingoMissionSheetItem> onClick)
    {
        m_OnClickItem = onClick;
    }

    /// <summary>
    /// Turns off both the button script and its collider, so the square neither reacts to presses
    /// nor receives touches.
    /// </summary>
    public void SetButtonEnabled(bool enabled)
    {
        m_Button.enabled = enabled;
        m_ButtonCollider.enabled = enabled;
    }

    public void Apply(TownMissionModel.Param mission, BingoInfoModel.SquareInfo squareInfo)
    {
        // Returns early when the same square is applied again, so the icon is not set up a second
        // time.
        if (m_SquareInfo == squareInfo)
        {
            return;
        }
        // Assigned before IsHide is called, because IsHide reads this field.
        m_SquareInfo = squareInfo;
        bool isHide = IsHide();
        m_MonsterIcon.gameObject.TrySetActive(true);
        SetDifficultySprite(squareInfo.squareImg);
        var monsterInfo = new QuestModel.Param.MonsterInfo();
        monsterInfo.id = squareInfo.addInfo.monsterData.id;
        m_StampObj.TrySetActive(mission.IsAchieved);
        // Hidden squares get no name text or monster data; the hide label and the question-mark
        // icon are shown instead.
        if (!isHide)
        {
            m_MonsterName.text = squareInfo.addInfo.monsterData.name;
            m_MonsterIcon.SetMonsterInfo(monsterInfo);
            m_MonsterIcon.SetRequestEnable(true);
        }
        m_MonsterName.gameObject.TrySetActive(isHide == false);
        m_HideName.gameObject.TrySetActive(isHide == true);
        m_MonsterIcon.SetTapEnable(false);
        m_MonsterIcon.SetIconSize(90);
        m_MonsterIcon.SetHatena(isHide);
        m_MonsterIcon.Setup();
    }

    private void OnButtonItem()
    {
        Util.SafeInvoke(m_OnClickItem, this);
    }

    /// <summary>
    /// Dispatches on the pressed object's name, and only ButtonItem does anything.
    /// </summary>
    public void OnButton(GameObject button)
    {
        switch (button.gameObject.name)
        {
        case "ButtonItem":
            OnButtonItem();
            break;
        }
    }

    public void PlayClearMission(float delay, Action onComplete)
    {
        StartCoroutine(PlayClearMissionImpl(delay, onComplete));
    }

    private IEnumerator PlayClearMissionImpl(float delay, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        m_StampObj.TrySetActive(true);

        m_TweenScale.PlayForward();

        // Waits until the stamp sprite has a draw call, meaning it is being rendered, so the sound
        // plays together with the visible stamp.
        while (m_StampImg.drawCall == null)
        {
            yield return null;
        }

        Singleton<SoundManager>.I.PlaySplitSE(BINGO_CLEAR_SE);

        // Loops while the scale tween component stays enabled, and onComplete runs once it turns
        // off.
        while (m_TweenScale.enabled == true)
        {
            yield return null;
        }

        Util.SafeInvoke(onComplete);
    }

    public void PlayLineEffect(Action onComplete)
    {
        StartCoroutine(PlayLineEffect_Impl(onComplete));
    }

    /// <summary>
    /// Fades the cover in, holds it for m_LineEffectTime, fades it out, waits 0.15 seconds, then
    /// hides it and calls back.
    /// </summary>
    private IEnumerator PlayLineEffect_Impl(Action onComplete)
    {
        m_FrameCover.gameObject.TrySetActive(true);
        m_TweenAlpha.PlayForward();
        while (m_TweenAlpha.enabled == true)
        {
            yield return null;
        }
        yield return new WaitForSeconds(m_LineEffectTime);
        m_TweenAlpha.PlayReverse();
        while (m_TweenAlpha.enabled == true)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.15f);
        m_FrameCover.gameObject.TrySetActive(false);
        Util.SafeInvoke(onComplete);
    }

    public bool IsHide()
    {
        // False when no square has been applied; otherwise any positive isHide value counts as
        // hidden.
        return m_SquareInfo != null && m_SquareInfo.addInfo.isHide > 0;
    }

    public void SetDifficultySprite(string spriteName)
    {
        // An empty name hides the frame instead of clearing its sprite; SetStampSprite follows the
        // same rule for the stamp.
        if (string.IsNullOrEmpty(spriteName))
        {
            m_FrameDifficulty.gameObject.TrySetActive(false);
        }
        else
        {
            m_FrameDifficulty.SetSprite(spriteName);
            m_FrameDifficulty.gameObject.TrySetActive(true);
        }
    }

    public void SetStampSprite(string spriteName)
    {
        if (string.IsNullOrEmpty(spriteName))
        {
            m_StampImg.gameObject.TrySetActive(false);
        }
        else
        {
            m_StampImg.SetSprite(spriteName);
            m_StampImg.gameObject.TrySetActive(true);
        }
    }

    public void SetCoverSprite(string spriteName)
    {
        // An empty name leaves the current cover sprite in place.
        if (string.IsNullOrEmpty(spriteName))
        {
            return;
        }
        m_FrameCover.SetSprite(spriteName);
    }

    public void SetBingo(bool isBingo)
    {
        m_IsBingo = isBingo;
        m_FrameCover.gameObject.TrySetActive(isBingo);
    }
}
