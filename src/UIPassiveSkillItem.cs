/*
 * Provides two passive-item option panels: one only hides its root, the other drives a BGM preview
 * toggle. The BGM panel keeps its on/off flag in PlayerPrefs. Opening it pushes the current BGM,
 * so selected items can play their own track, and deselecting or closing pops back to the saved
 * one. OnOpen has to precede the other calls, since they rely on the pushed entry.
 */
using UnityEngine;

/// <summary>
/// パッシブアイテムオプション無し
/// </summary>
public class UIPassiveSkillItemNoOption : IUIPassiveSkillItemOption
{
    GameObject root;

    public UIPassiveSkillItemNoOption()
    {
    }

    public void Setup(GameObject root, UI_Toggle toggle, UILabel label, string passiveItemName)
    {
        // Only the root is kept; the toggle and label are not used by this panel.
        this.root = root;
    }

    public void OnOpen()
    {
        this.root.SetActive(false);
    }

    public void OnSelectItem(UI_PassiveItemListItem item)
    {
    }

    public void OnDeselectItem()
    {
    }

    public void OnToggleOption()
    {
    }

    public void OnClose()
    {
    }
}


/// <summary>
/// パッシブアイテムのBGMオプション
/// </summary>
public class UIPassiveSkillItemBgmOption : IUIPassiveSkillItemOption
{
    const string PREFS_KEY = "PassiveItemBgm";

    GameObject root;
    UI_Toggle toggle;
    UILabel label;
    string passiveItemName;

    public UIPassiveSkillItemBgmOption()
    {
    }

    /// <summary>
    /// Defaults to true when the key was never written; the flag is stored as 1 or 0.
    /// </summary>
    public static bool IsPlayBgm()
    {
        bool flg = true;

        if (PlayerPrefs.HasKey(PREFS_KEY))
        {
            flg = (PlayerPrefs.GetInt(PREFS_KEY) == 1);
        }

        return flg;
    }

    public static void SetPlayBgmFlag(bool flg)
    {
        PlayerPrefs.SetInt(PREFS_KEY, (flg == true) ? 1 : 0);
    }

    public void Setup(GameObject root, UI_Toggle toggle, UILabel label, string passiveItemName)
    {
        this.root = root;
        this.toggle = toggle;
        this.label = label;
        this.passiveItemName = passiveItemName;
    }

    public void OnOpen()
    {
        this.root.SetActive(true);

        // Saves the BGM playing before any preview so it can be restored later.
        Singleton<SoundManager>.I.PushBgm();

        bool isPlay = IsPlayBgm();
        this.toggle.SetValid(isPlay);

        string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PASSIVE_ITEM_BGM_OPTION);
        this.label.text = string.Format(msg, passiveItemName);
    }

    public void OnSelectItem(UI_PassiveItemListItem item)
    {
        // パッシブアイテムのBGMを再生
        Singleton<SoundManager>.I.Play(item.GetBGM());
    }

    /// <summary>
    /// Popping restores the saved BGM, and pushing again keeps one saved entry, so another deselect
    /// or OnClose still has one to pop.
    /// </summary>
    public void OnDeselectItem()
    {
        // 直前のBGMに戻す
        Singleton<SoundManager>.I.PopBgm();
        // 戻したBGMをもう一度プッシュしておく
        Singleton<SoundManager>.I.PushBgm();
    }

    /// <summary>
    /// Flips the stored flag and mirrors it on the toggle; playback is not changed here.
    /// </summary>
    public void OnToggleOption()
    {
        bool isPlay = IsPlayBgm();
        isPlay = !isPlay;
        SetPlayBgmFlag(isPlay);
        this.toggle.SetValid(isPlay);
    }

    /// <summary>
    /// Removes the entry pushed in OnOpen and returns to the BGM that played before.
    /// </summary>
    public void OnClose()
    {
        // 直前のBGMに戻す
        Singleton<SoundManager>.I.PopBgm();
    }
}
