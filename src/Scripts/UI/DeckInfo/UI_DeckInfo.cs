/*
 * Drives the deck-select screen for the current quest. It fills in the quest title, clear
 * condition, restriction text and sub-mission crowns. It enables or disables the OK button
 * depending on whether the chosen deck breaks the quest restriction, and runs the screen's enter
 * and exit animations. SetupDefaultPos must run before either animation, because both move parts
 * relative to the stored rest positions. Enter is a chain built from iTween oncomplete callbacks:
 * title slides in, then the deck window grows, then the buttons rise. All tween times are scaled
 * by timescale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_DeckInfo : MonoBehaviour
{
    public List<UI_DeckListItem> m_DeckListItems = new List<UI_DeckListItem>();

    public UIPanel m_DeckList;
    public UIScrollView m_UIScrollView;
    public UICenterOnChild m_UICenterOfChild;
    /// <summary>
    /// Not read or written by the methods of this class.
    /// </summary>
    public int m_CurrentDeckNo;

    public UISprite m_SpriteArrowL;
    public UISprite m_SpriteArrowR;
    public List<UISprite> m_SpritePageIcons;

    public UIPanel m_QuestInfo;
    public GameObject m_QuestInfoWindow;
    public GameObject m_QuestInfoDetailWindow;
    UI_QuestListItem m_QuestListItem;
    public UILabel m_QuestLabel;
    public UILabel m_QuestTitle;
    public UILabel m_QuestClearCondition;
    public UILabel m_QuestClearConditionTitle;
    public UILabel m_QuestRestrict;
    /// <summary>
    /// Crown, shine, detail and label lists are matched by index to the quest's SubMissions. None
    /// of them may be longer than the mission list, or SetQuestInfo indexes past its end.
    /// </summary>
    public List<UISprite> m_Crown;
    public List<UISprite> m_CrownShine;
    public List<UISprite> m_CrownDetail;
    public List<UISprite> m_CrownDetailShaines;
    public List<UILabel> m_LabelSubMissions;
    public UITexture m_LocationTextureImage;
    public UILabel m_LocationNameLabel;
    public UIButton m_ButtonOK;
    public UISprite m_SpriteButtonOK;
    public UISprite m_SpriteButtonOKText;
    public UISprite m_SpriteButtonOKSweep;

    public int CommonBGHeight;

    public GameObject m_LocationName;
    public GameObject m_QuestList;
    public GameObject m_DeckWindow;
    public GameObject m_DeckParts;
    public GameObject m_BtnBack;
    public GameObject m_BtnEdit;
    public GameObject m_BtnOk;

    public Color m_RestrictedLabelColor;
    public Color m_DefaultLabelColor;

    /// <summary>
    /// Rest positions the animations return to. They are filled by SetupDefaultPos; until then they
    /// are zero vectors.
    /// </summary>
    private Vector3 m_LocationNamePos;
    private Vector3 m_DeckPartsPos;
    private Vector3 m_BtnBackPos;
    private Vector3 m_BtnEditPos;
    private Vector3 m_BtnOkPos;

    public iTween.EaseType m_EaseTypeListItemOut;
    public iTween.EaseType m_EaseTypeTitleOut;
    public iTween.EaseType m_EaseTypeButtonOut;
    public iTween.EaseType m_EaseTypeListItemIn;
    public iTween.EaseType m_EaseTypeTitleIn;
    public iTween.EaseType m_EaseTypeButtonIn;
    public iTween.EaseType m_EaseTypeDeckIn;
    public iTween.EaseType m_EaseTypeDeckOut;
    public float m_EaseTimeListItemOut;
    public float m_EaseTimeTitleOut;
    public float m_EaseTimeButtonOut;
    public float m_EaseTimeDeckOut;
    public float m_EaseTimeListItemIn;
    public float m_EaseTimeTitleIn;
    public float m_EaseTimeButtonIn;
    public float m_EaseTimeDeckIn;
    public float m_DelayTimeListItem;
    public float m_EaseTitleLeft;
    public float m_EaseDeckRight;
    public float m_EaseDeckLeft;
    public float m_EaseListItemRight;
    public float m_EaseListItemLeft;
    public float m_EaseButtonDown;
    public float m_EaseBGDown;

    /// <summary>
    /// Starts true and no method here changes it, so AnimateToBackward calls onComplete at once
    /// without animating.
    /// </summary>
    private bool m_isShorcutAnimationBackward = true;

    /// <summary>
    /// Multiplies every ease time; example: m_EaseTimeDeckIn of 0.5 gives a 0.2 s deck tween.
    /// </summary>
    private float timescale = 0.4f;

    public void AnimateFromBackWard(System.Action onComplete)
    {
        // Buttons are moved below their rest spots before the chain starts, so they stay out of
        // place until the deck window has grown.
        m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
        m_BtnEdit.transform.localPosition = m_BtnEditPos + Vector3.down * m_EaseButtonDown;
        m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

        System.Action onCompleteDeck = () =>
        {
            iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn));
            iTween.MoveTo(m_BtnEdit.gameObject, iTween.Hash("position", m_BtnEditPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn));
            iTween.MoveTo(m_BtnOk.gameObject, iTween.Hash("position", m_BtnOkPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete));
        };

        // 一瞬非アクティブにして各子供のrectをリフレッシュさせる
        m_DeckWindow.SetActive(false);
        
        // Second link: reactivates the deck window, flattens it to y 0.001, and grows it to full
        // height. When done, it starts the button tweens.
        System.Action onCompleteTitle = () =>
        {
            m_DeckWindow.SetActive(true);
            // デッキの出現スケール調整
            m_DeckWindow.transform.localScale = new Vector3(1.0f, 0.001f, 1.0f);
            iTween.ScaleTo(m_DeckWindow.gameObject, iTween.Hash("y", 1, "islocal", true, "time", m_EaseTimeDeckIn * timescale, "easetype", m_EaseTypeDeckIn, "oncomplete", onCompleteDeck));
        };
        
        // First link: the title starts m_EaseTitleLeft to the left of rest and slides back; its
        // oncomplete starts the deck link.
        m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
        iTween.MoveTo(m_LocationName.gameObject, iTween.Hash("position", m_LocationNamePos, "islocal", true, "time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn, "oncomplete", onCompleteTitle));
    }

    public void AnimateToBackward(System.Action onComplete)
    {
        if (m_isShorcutAnimationBackward)
        {
            onComplete();
            return;
        }

        Vector3 locationNameTargetPos = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
        Vector3 btnBackTargetPos = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
        Vector3 btnEditTargetPos = m_BtnEditPos + Vector3.down * m_EaseButtonDown;
        Vector3 btnOkTargetPos = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

        // Only the title tween carries onComplete, after a delay of twice m_DelayTimeListItem. So
        // the callback timing depends on the title alone, not on the button or deck tweens
        // finishing.
        iTween.MoveTo(m_LocationName.gameObject, iTween.Hash("delay", m_DelayTimeListItem * 2, "position", locationNameTargetPos, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut, "oncomplete", onComplete));
        iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", btnBackTargetPos, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
        iTween.MoveTo(m_BtnEdit.gameObject, iTween.Hash("position", btnEditTargetPos, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
        iTween.MoveTo(m_BtnOk.gameObject, iTween.Hash("position", btnOkTargetPos, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));

        // デッキに関する挙動
        System.Action onCompleteDeck = () =>
        {
            // The window is deactivated only after it has shrunk.
            m_DeckWindow.SetActive(false);
        };
        iTween.ScaleTo(m_DeckWindow.gameObject, iTween.Hash("y", 0.001f, "islocal", true, "time", m_EaseTimeDeckOut * timescale, "easetype", m_EaseTypeDeckOut, "oncomplete", onCompleteDeck));
    }

    public void SetupDefaultPos()
    {
        // The title's rest position is a fixed constant. The buttons' rest positions are read from
        // their current transforms, so this must be called while the buttons sit at rest.
        m_LocationNamePos = new Vector3(-10.0f, 520.0f);
        m_BtnBackPos = m_BtnBack.transform.localPosition;
        m_BtnEditPos = m_BtnEdit.transform.localPosition;
        m_BtnOkPos = m_BtnOk.transform.localPosition;
    }

    public void ShowQuestDetail()
    {
        m_QuestInfoWindow.gameObject.SetActive(false);
        m_QuestInfoDetailWindow.gameObject.SetActive(true);
    }

    public void ShowQuestInfo()
    {
        m_QuestInfoWindow.gameObject.SetActive(true);
        m_QuestInfoDetailWindow.gameObject.SetActive(false);
    }

    public void SetQuestInfo(string questCode)
    {
        // Quest data comes from GlobalDataManager's current quest; questCode is only used for the
        // label text.
        QuestModel.Param questData = Singleton<GlobalDataManager>.I.m_CurrentQuest;
        List<QuestModel.Param.SubMission> missions = questData.SubMissions;
        
        m_QuestLabel.text = "Quest " + questCode;
        m_QuestTitle.text = questData.name;
        m_QuestClearCondition.text = questData.clearRequirement;

        // The restriction line is shown only when the quest has a restriction with non-empty text.
        // Its format string comes from MessageManager.
        if (questData.restrict != null && !string.IsNullOrEmpty(questData.restrict.text))
        {
            m_QuestRestrict.gameObject.SetActive(true);
            m_QuestRestrict.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), questData.restrict.text);
        }
        else
        {
            m_QuestRestrict.gameObject.SetActive(false);
        }

        // Select pairs each sprite with its index, so crown i shows the state of sub-mission i.
        foreach (var v in m_Crown.Select((v, i) => { return new { v, i }; }))
        {
            // A cleared mission uses "icn_bonus_s_on"; an uncleared one uses the quest's own
            // sub-mission icon.
            v.v.spriteName = missions[v.i].IsCleared ? "icn_bonus_s_on" : questData.SubMissionIconName;
        }

        foreach (var v in m_CrownShine.Select((v, i) => { return new { v, i }; }))
        {
            v.v.gameObject.SetActive(missions[v.i].IsCleared);
        }

        foreach (var v in m_CrownDetail.Select((v, i) => { return new { v, i }; }))
        {
            v.v.spriteName = missions[v.i].IsCleared ? "icn_bonus_s_on" : questData.SubMissionIconName;
        }

        foreach (var v in m_CrownDetailShaines.Select((v, i) => { return new { v, i }; }))
        {
            v.v.gameObject.SetActive(missions[v.i].IsCleared);
        }

        foreach (var v in m_LabelSubMissions.Select((v, i) => { return new { v, i }; }))
        {
            // Line breaks in mission names are removed so each label shows one line.
            v.v.text = missions[v.i].name.Replace("\n", string.Empty);
        }
    }

    public void SetQuestRestricted(int deckNo)
    {
        var restricted = false;

        // A deck number past the player's deck list counts as unrestricted, which leaves OK
        // enabled.
        if (deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
        {
            var deck = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];
            var quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;

            if (quest.restrict != null && quest.restrict.IsDeckRestricted(deck))
                restricted = true;
        }

        UpdateRestrict(restricted);
    }

    public void UpdateRestrict(bool restricted)
    {
        if (restricted)
        {
            if (m_QuestRestrict != null)
            {
                m_QuestRestrict.color = m_RestrictedLabelColor;
                // The blinking TweenAlpha runs only while restricted; the label must carry that
                // component.
                m_QuestRestrict.GetComponent<TweenAlpha>().enabled = true;
            }
            // Disabling the UIButton blocks presses. The sprites are grayed and the sweep effect
            // hidden to show it.
            m_ButtonOK.enabled = false;
            m_SpriteButtonOK.color = Color.gray;
            m_SpriteButtonOKText.color = Color.gray;
            m_SpriteButtonOKSweep.gameObject.SetActive(false);
        }
        else
        {
            if (m_QuestRestrict != null)
            {
                m_QuestRestrict.color = m_DefaultLabelColor;
                m_QuestRestrict.GetComponent<TweenAlpha>().enabled = false;
            }
            m_ButtonOK.enabled = true;
            m_SpriteButtonOK.color = Color.white;
            m_SpriteButtonOKText.color = Color.white;
            m_SpriteButtonOKSweep.gameObject.SetActive(true);
        }
    }
}
