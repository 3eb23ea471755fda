/*
 * Lets the player pick a sort key, a sort order and which rarity and ex-skill filter types to
 * switch off for the ex board list, and returns the choice through the callback given to Open.
 * Open copies the incoming filter list and draws the cursors and filter buttons from it. Clicks
 * then edit m_SortType, m_SortOrder and m_FilterTypes, and OK passes all three to the callback.
 * Buttons are recognised by GameObject name, with name suffixes parsed as enum names.
 * m_FilterTypes holds the types switched off, and Back will not leave a sub-window whose whole
 * group is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 強化&バトル(オーバードライブ/スキル)ソート選択時のソート/フィルター/ボタン処理を管理します
/// </summary>
public class UI_ExBoardSortList : MonoBehaviour
{
    [Serializable]
    class SubWindowInfo
    {
        /// <summary>
        /// Per-group Inspector data: the sub-window, its filter buttons, and two open buttons, of
        /// which UpdateFilterButtons shows the plain one when nothing in the group is off and the
        /// bright one otherwise.
        /// </summary>
        public GameObject window;
        public GameObject[] buttons;
		public GameObject openButton;
		public GameObject openButtonBright;
	}

    /// <summary>
    /// SubWindow の対応表
    /// </summary>
    private enum SubWindowMode
    {
        /// <summary>
        /// None (-1) means no sub-window is open; the other values double as indexes into
        /// m_SubWindowInfos and into the table in GetFilterTypes, so both must list Rarity first
        /// and ExSkill second.
        /// </summary>
        None = -1,
        Rarity,
        ExSkill,

        Max,
    }

    private SubWindowMode m_SubWindowMode = SubWindowMode.None;

    [SerializeField]
    private UISprite m_SpriteCursorType;
    [SerializeField]
    private UISprite m_SpriteCursorOrder;
    [SerializeField]
    private UIButton m_ButtonOrderAsc;
    [SerializeField]
    private UIButton m_ButtonOrderDesc;
    [SerializeField]
    private SubWindowInfo[] m_SubWindowInfos;

    private ConfigModel.Param.SortTypeExBoard m_SortType;
    private ConfigModel.Param.SortOrder m_SortOrder;
    private List<ConfigModel.Param.FilterTypeExBoard> m_FilterTypes;
    private Action<ConfigModel.Param.SortTypeExBoard, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeExBoard>> m_OnClose;

    //---------------------------------------------
    //パブリックメソッド群
    public void Open(ConfigModel.Param.SortTypeExBoard defaultSortType,
                    ConfigModel.Param.SortOrder defaultSortOrder,
                    List<ConfigModel.Param.FilterTypeExBoard> defaultFilterTypes,
                    Action<ConfigModel.Param.SortTypeExBoard, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeExBoard>> onClose)
    {
        this.m_SortType = defaultSortType;
        this.m_SortOrder = defaultSortOrder;
        // A copy, so toggles made here never touch the caller's list; the caller sees them only
        // through the OK callback.
        this.m_FilterTypes = new List<ConfigModel.Param.FilterTypeExBoard>(defaultFilterTypes);
        this.m_OnClose = onClose;

        //オーダー
        var buttonMsgs = new List<UIButtonMessage>(this.gameObject.GetComponentsInChildren<UIButtonMessage>());
        foreach (var msg in buttonMsgs)
        {
            // Sort buttons are named "Button Sort " plus the enum name; if no button matches, the
            // cursor stays where it was.
            if (msg.name == "Button Sort " + this.m_SortType)
            {
                m_SpriteCursorType.transform.localPosition = msg.transform.localPosition;
            }
        }

        //フィルター
        foreach (var window in m_SubWindowInfos)
        {
            foreach (var obj in window.buttons)
            {
                if(obj.name.Contains("Button Filter "))
                {
                    var str = obj.name.Replace("Button Filter ", string.Empty);
                    // Enum.Parse throws when a suffix is not a FilterTypeExBoard name, so every
                    // "Button Filter " object must be named exactly after its type.
                    var filter = (ConfigModel.Param.FilterTypeExBoard)Enum.Parse(typeof(ConfigModel.Param.FilterTypeExBoard), str);

                    SetFilterButton(obj.gameObject, !this.m_FilterTypes.Contains(filter));
                }
            }
        }
        UpdateFilterButtons();

        //昇順降順
        switch (this.m_SortOrder)
        {
            // Any order other than Desc puts the cursor on the Asc button.
            case ConfigModel.Param.SortOrder.Desc:
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
                break;
            case ConfigModel.Param.SortOrder.Asc:
            default:
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
                break;
        }
    }
    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    //---------------------------------------------
    //inspectorから呼ばれるメソッド群
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button OK":
                {
                    // OK reports the current choices but does not close this window itself.
                    if (m_OnClose != null)
                        m_OnClose(m_SortType, m_SortOrder, m_FilterTypes);
                }
                break;
            case "Button Back":
                {
                    // At the top level Back closes the window; inside a sub-window it only returns
                    // to the top level.
                    if (m_SubWindowMode == SubWindowMode.None)
                    {
                        Close();
                    }
                    else
                    {
                        int count = 0;
                        var filterTypes = GetFilterTypes(m_SubWindowMode);
                        foreach (var type in filterTypes)
                        {
                            if (m_FilterTypes.Contains(type))
                                ++count;
                        }

                        // When every type in the open group is switched off, e.g. all four
                        // rarities, an OK dialog appears and the sub-window stays open, so at
                        // least one type per group must stay on.
                        if (count == Util.Size(filterTypes))
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOMTAG_MIN_SELECT), (ret) => { });
                        }
                        else
                        {
                            CloseSubWindow();
                            m_SubWindowMode = SubWindowMode.None;
                        }
                    }
                }
                break;
            case "Button Order Asc":
                {
                    m_SortOrder = ConfigModel.Param.SortOrder.Asc;
                    m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
                }
                break;
            case "Button Order Desc":
                {
                    m_SortOrder = ConfigModel.Param.SortOrder.Desc;
                    m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
                }
                break;
            case "All On":
                {
                    // All On and All Off act on the group of the sub-window currently open.
                    SetFilterButtonAll(m_SubWindowMode, true);
                    UpdateFilterButtons();
                }
                break;
            case "All Off":
                {
                    SetFilterButtonAll(m_SubWindowMode, false);
                    UpdateFilterButtons();
                }
                break;
            default:
                {
                    if(buttonObj.name.Contains("Button Sort "))
                    {
                        var str = buttonObj.name.Replace("Button Sort ", string.Empty);
                        m_SortType = (ConfigModel.Param.SortTypeExBoard)Enum.Parse(typeof(ConfigModel.Param.SortTypeExBoard), str);
                        m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
                    }

                    if(buttonObj.name.Contains("Button Filter "))
                    {
                        var str = buttonObj.name.Replace("Button Filter ", string.Empty);
                        var filter = (ConfigModel.Param.FilterTypeExBoard)Enum.Parse(typeof(ConfigModel.Param.FilterTypeExBoard), str);
                        // A click flips the filter: a switched-off type is removed and its button
                        // drawn on, otherwise it is added and drawn off; the open-button highlight
                        // is then refreshed.
                        if (m_FilterTypes.Contains(filter))
                        {
                            m_FilterTypes.Remove(filter);
                            SetFilterButton(buttonObj, true);
                        }
                        else
                        {
                            m_FilterTypes.Add(filter);
                            SetFilterButton(buttonObj, false);
                        }

                        UpdateFilterButtons();
                    }

                    if(buttonObj.name.Contains("Button Open Window Filter "))
                    {
                        var str = buttonObj.name.Replace("Button Open Window Filter ", string.Empty);
                        // The suffix must be a SubWindowMode name such as Rarity or ExSkill.
                        var mode = (SubWindowMode)Enum.Parse(typeof(SubWindowMode), str);

                        OpenSubWindow(mode);
                    }
                }
                break;
        }
    }

    private void OpenSubWindow(SubWindowMode mode)
    {
        // All windows are hidden before the chosen one is shown, so only one sub-window is open at
        // a time.
        m_SubWindowMode = mode;
        CloseSubWindow();

        var info = GetSubWindowInfo(mode);
        if(info != null)
        {
            info.window.SetActive(true);
        }
    }
    private void CloseSubWindow()
    {
        foreach(var info in m_SubWindowInfos)
        {
            info.window.SetActive(false);
        }
    }

    private SubWindowInfo GetSubWindowInfo(SubWindowMode mode)
    {
        var index = (int)mode;

        SubWindowInfo info = null;
        // Returns null when Util.Within rejects the index.
        if(Util.Within(m_SubWindowInfos, index))
            info = m_SubWindowInfos[index];

        return info;
    }

    /// <summary>
    /// Gives the first and last FilterTypeExBoard of a group: Rarity1 to Rarity4 for rarity,
    /// NonExSkill alone for ex skill, and -1 for both otherwise.
    /// </summary>
    private void GetFilterTypeMinMax(SubWindowMode mode, out ConfigModel.Param.FilterTypeExBoard min, out ConfigModel.Param.FilterTypeExBoard max)
    {
        switch((SubWindowMode)mode)
        {
            case SubWindowMode.ExSkill:
                min = ConfigModel.Param.FilterTypeExBoard.NonExSkill;
                max = ConfigModel.Param.FilterTypeExBoard.NonExSkill;
                break;
            case SubWindowMode.Rarity:
                {
                    min = ConfigModel.Param.FilterTypeExBoard.Rarity1;
                    max = ConfigModel.Param.FilterTypeExBoard.Rarity4;
                }
                break;
            default:
                min = (ConfigModel.Param.FilterTypeExBoard)(-1);
                max = min;
                break;
        }
    }

    private void SetFilterButton(GameObject buttonObj, bool flag)
    {
        // flag true draws the button on, white with "Label OFF" hidden; false draws it gray with
        // that label shown.
        var col = flag ? UnityEngine.Color.white : UnityEngine.Color.gray;

        // 背景色をグレーに
        var sprite = buttonObj.GetComponent<UISprite>();
        // The button must carry a UISprite; among its direct children, only those with a UISprite
        // are recolored.
        sprite.color = col;

        foreach(Transform child in buttonObj.transform)
        {
            // 子スプライトの色も変える
            var uiSprite = child.GetComponent<UISprite>();
            if (uiSprite != null) 
            {
                uiSprite.color = col;
            }

            // "Label OFF" の表示切り替えです
            if (child.name == "Label OFF")
            {
                child.gameObject.SetActive(!flag);
            }
        }
    }

    private void SetFilterButtonAll(SubWindowMode mode, bool flag)
    {
        var info = GetSubWindowInfo(mode);
        if(info != null)
        {
            foreach(var obj in info.buttons)
            {
                SetFilterButton(obj, flag);
            }
        }
        
        // After the buttons are redrawn, the list is brought in line: on removes each of the
        // group's types, off adds each through Util.TryAdd.
        var types = GetFilterTypes(mode);
        foreach(var type in types)
        {
            if(flag)
                m_FilterTypes.Remove(type);
            else
                Util.TryAdd(m_FilterTypes, type);
        }
    }

    // フィルタ中のWindowのボタンを光らせる
    private void UpdateFilterButtons()
    {
        // Every group is checked, not only the open one; e.g. with just Rarity2 off, the rarity
        // open button is bright and the ex skill one plain.
        for(int i=0; i<(int)SubWindowMode.Max; ++i)
        {
            var mode = (SubWindowMode)i;
            var info = GetSubWindowInfo(mode);
            if (info != null)
            {
                var count = 0;
                foreach (var type in GetFilterTypes(mode))
                {
                    if (m_FilterTypes.Contains(type))
                        count++;
                }

                info.openButton.SetActive(count == 0);
                info.openButtonBright.SetActive(count > 0);
            }
        }
    }

    private List<ConfigModel.Param.FilterTypeExBoard> GetFilterTypes(SubWindowMode mode)
    {
        // Rows follow SubWindowMode order; the table is rebuilt on each call and a new list
        // returned, so callers may change the result.
        ConfigModel.Param.FilterTypeExBoard[][] table = new ConfigModel.Param.FilterTypeExBoard[][]
        {
            new ConfigModel.Param.FilterTypeExBoard[]
            {
                ConfigModel.Param.FilterTypeExBoard.Rarity1,
                ConfigModel.Param.FilterTypeExBoard.Rarity2,
                ConfigModel.Param.FilterTypeExBoard.Rarity3,
                ConfigModel.Param.FilterTypeExBoard.Rarity4,
            },
            new ConfigModel.Param.FilterTypeExBoard[]
            {
                ConfigModel.Param.FilterTypeExBoard.ExSkill,
                ConfigModel.Param.FilterTypeExBoard.NonExSkill,
            }
        };

        var list = new List<ConfigModel.Param.FilterTypeExBoard>(8);
        foreach (var i in table[(int)mode])
        {
            list.Add(i);
        }
        return list;
    }
}
