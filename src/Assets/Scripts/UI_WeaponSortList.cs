/*
 * Runs a weapon sort-and-filter dialog and returns the player's choices through a callback. Open
 * loads a Param, finds every UIButtonMessage child by name and moves the cursors and button looks
 * to match. OnButton then handles all clicks by the button's GameObject name: exact names first,
 * then the prefixes "Button Sort ", "Button Filter " and "Button FilterWindow ". Filter clicks
 * edit the shared m_FilterTypes list, whose entries are the types switched off. OK builds a new
 * Param from the current state, while Close reports null.
 */
using UnityEngine;
using System;
using System.Linq;

public class UI_WeaponSortList : MonoBehaviour {
    private const string SPRITE_FILTER_DEFAULT = "btn_normal";  // 未選択の状態
    private const string SPRITE_FILTER_SELECTED = "btn_normal3";// 選択されている状態

    // ツマミの移動先
    [SerializeField] UISprite m_SpriteCursorType;
    [SerializeField] UISprite m_SpriteCursorOrder;
    [SerializeField] Transform m_ButtonOrderAsc;
    [SerializeField] Transform m_ButtonOrderDesc;
    [SerializeField] GameObject m_ObjButtonSortExp;

    // 種族・属性・状態フィルターボタンを配置するためのルート
    [SerializeField] GameObject m_RootFilterWindowButton;
    [SerializeField] GameObject m_RootSubWindow;
    [SerializeField] GameObject[] m_RootFilterButtons;

    [SerializeField] UI_Toggle m_OptionToggleTrade;
    [SerializeField] UI_Toggle m_OptionToggleMaterial;

    private ConfigModel.Param.FilterMainTypeWeapon m_SubWindowMode = ConfigModel.Param.FilterMainTypeWeapon.None;
    private GameObject m_LastSelectedFilterWindowButton = null;

    /// <summary>
    /// Indexed by (int)m_SubWindowMode in CloseSubWindow, so the order must follow the integer
    /// values of FilterMainTypeWeapon.
    /// </summary>
    private Message.Common_msg[] ErrorMessageKeys = new Message.Common_msg[]
        {
            Message.Common_msg.SORT_FILTER_SELECTED_ALL,
            Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY,
            Message.Common_msg.SORT_FILTER_SELECTED_ALL_ELEMENT,
            Message.Common_msg.SORT_FILTER_SELECTED_ALL_STATUS
        };

    ConfigModel.Param.SortTypeWeapon m_SortType; //	表示中ソートタイプ
    ConfigModel.Param.SortOrder m_SortOrder; //	ソート順
    /// <summary>
    /// Holds the filter types switched off: a listed type's button is grey with "Label OFF" shown.
    /// Open stores the caller's list itself, not a copy, so every toggle here also changes
    /// defaultParam.FilterType.
    /// </summary>
    System.Collections.Generic.List<ConfigModel.Param.FilterTypeWeapon> m_FilterTypes; // フィルター種別(複数フィルターを同時に使用できるようにしました)

    //New
    [SerializeField] GameObject m_NewButton;

    // ダイアログを閉じるときに実行する
    private System.Action<Param> m_OnClose = null;

    // Param引数付きで開く
    public void Open( Param defaultParam, System.Action<Param> onClose, bool enableWeaponTypeFilter = true )
    {
        //ソート変更、フィルター変更時に使う値の初期化
        m_SortType = defaultParam.SortType;
        m_SortOrder = defaultParam.SortOrder;
        // Only the reference is kept; the Param built on OK copies this list in its constructor.
        m_FilterTypes = defaultParam.FilterType;

        // アクションを保存
        m_OnClose = onClose;

        // The New button is shown only while GlobalDataManager.I.dummyOpen is set.
        m_NewButton.gameObject.SetActive( GlobalDataManager.I.dummyOpen );

        // 現在の状態を画面に反映させる
        var buttons = new System.Collections.Generic.List<UIButtonMessage>( this.gameObject.GetComponentsInChildren<UIButtonMessage>(true) );
        // Buttons are found with inactive children included, so buttons inside closed sub-windows
        // are set up too.
        for( int i = 0; i < buttons.Count; i++ )
        {
            UIButtonMessage button = buttons[ i ];
            
            // ソートタイプ
            if( button.name == "Button Sort " + m_SortType )
            {
                m_SpriteCursorType.transform.localPosition = button.transform.localPosition;
            }
            // フィルター
            else if( button.name.Contains( "Button Filter " ) )
            {
                // The type comes from the rest of the name. For example, "Button Filter Fire"
                // gives "Fire", and Enum.Parse throws if the rest is not a FilterTypeWeapon member
                // name.
                string typeName = button.name.Replace( "Button Filter ", string.Empty );
                ConfigModel.Param.FilterTypeWeapon type = (ConfigModel.Param.FilterTypeWeapon)System.Enum.Parse( typeof( ConfigModel.Param.FilterTypeWeapon ), typeName);
                // A type in the list is drawn as off (flag false), and any other type as on.
                SetFilterButton( button.gameObject, !m_FilterTypes.Contains( type ) );
            }
            // フィルター種類ウィンドウへ移動するボタン
            else if( button.name.Contains( "Button FilterWindow " ) )
            {
                button.gameObject.SetActive( true );
                string typeName = button.name.Replace( "Button FilterWindow ", string.Empty );
                ConfigModel.Param.FilterMainTypeWeapon type = (ConfigModel.Param.FilterMainTypeWeapon)System.Enum.Parse( typeof( ConfigModel.Param.FilterMainTypeWeapon ), typeName);
                if (!enableWeaponTypeFilter && type == ConfigModel.Param.FilterMainTypeWeapon.Weapon)
                {
                    button.gameObject.SetActive(false);
                    // With the weapon-type window button hidden, the row's root moves to x = 0 and
                    // keeps its current y.
                    m_RootFilterWindowButton.transform.localPosition = new Vector2(0f, m_RootFilterWindowButton.transform.localPosition.y);
                } 
                
                // The window button gets the "selected" sprite when at least one type in its
                // category is switched off.
                SetFilterWindowButton( CountSelectedFilters( type ), button.gameObject );
            }
        }

        if (m_OptionToggleTrade != null)
        {
            // Both option toggles are optional, and a missing one is left untouched here.
            m_OptionToggleTrade.IsValid = defaultParam.ShowTradeWeaponOnly;
        }

        if (m_OptionToggleMaterial != null)
        {
            m_OptionToggleMaterial.IsValid = defaultParam.ShowMaterialWeaponOnly;
        }

        // Any order value other than Desc puts the cursor on the ascending button.
        switch( m_SortOrder )
        {
        case ConfigModel.Param.SortOrder.Desc:
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
            break;

        case ConfigModel.Param.SortOrder.Asc:
        default:
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
            break;
        }

        if (m_ObjButtonSortExp != null)
        {
            bool isWeaponCombineOpen = GlobalDataManager.I.isWeaponCombineOpen;
            m_ObjButtonSortExp.gameObject.SetActive(isWeaponCombineOpen);
        }

        // Resets the sub-window state so that no earlier session's window or button carries over.
        m_LastSelectedFilterWindowButton = null;
        m_SubWindowMode = ConfigModel.Param.FilterMainTypeWeapon.None;

    }

    // ×ボタンを押した、などで閉じる予定の場合はParamにnullを渡す
    public void Close()
    {
        // 何も変更なしだったので、コールバックにnullを渡す
        Util.SafeInvoke<Param>( m_OnClose, null );
        gameObject.SetActive( false );
    }
    // ボタンが押された
    public void OnButton( GameObject buttonObj )
    {
        // Exact-name buttons return early, so the prefix checks below only see sort, filter and
        // filter-window buttons.
        switch( buttonObj.name )
        {
        case "Button OK":
            // OK only calls the callback and does not deactivate the dialog, unlike Close. A
            // missing toggle counts as false in the result.
            if( m_OnClose != null )
            {
                Param param;
                param = new Param( m_SortType, m_SortOrder, m_FilterTypes, m_OptionToggleTrade != null && m_OptionToggleTrade.IsValid, m_OptionToggleMaterial != null && m_OptionToggleMaterial.IsValid );
                m_OnClose( param );
            }
            return;
            
        case "Button Back": //戻るボタンクリック
            Close();
            return;

        case "Button Order Asc":
            m_SortOrder = ConfigModel.Param.SortOrder.Asc;
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
            return;
            
        case "Button Order Desc":
            m_SortOrder = ConfigModel.Param.SortOrder.Desc;
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
            return;
            
        case "Button CloseSubWindow":
            CloseSubWindow();
            return;

        case "Button All On":
            SetAllFilterButtons( true );
            return;

        case "Button All Off":
            SetAllFilterButtons( false );
            return;
        }

        // ソートタイプ
        if( buttonObj.name.Contains( "Button Sort " ) )
        {
            string typeName = buttonObj.name.Replace( "Button Sort ", string.Empty );
            m_SortType      = (ConfigModel.Param.SortTypeWeapon)System.Enum.Parse( typeof( ConfigModel.Param.SortTypeWeapon ), typeName);
            m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
        }
        // フィルター
        else if( buttonObj.name.Contains( "Button Filter " ) )
        {
            string typeName = buttonObj.name.Replace( "Button Filter ", string.Empty );
            ConfigModel.Param.FilterTypeWeapon type = (ConfigModel.Param.FilterTypeWeapon)System.Enum.Parse( typeof( ConfigModel.Param.FilterTypeWeapon ), typeName);
            // Each click toggles the type: a listed type is removed and drawn as on, and an
            // unlisted one is added and drawn as off.
            if( m_FilterTypes.Contains( type ) )
            {
                m_FilterTypes.Remove( type );
                SetFilterButton( buttonObj, true  );
            }
            else
            {
                m_FilterTypes.Add( type );
                SetFilterButton( buttonObj, false );
            }
        }
        // フィルター種類ウィンドウへ移動するボタン
        else if( buttonObj.name.Contains( "Button FilterWindow " ) )
        {
            string typeName = buttonObj.name.Replace( "Button FilterWindow ", string.Empty );
            ConfigModel.Param.FilterMainTypeWeapon type = (ConfigModel.Param.FilterMainTypeWeapon)System.Enum.Parse( typeof( ConfigModel.Param.FilterMainTypeWeapon ), typeName);
            // This button is remembered so that CloseSubWindow can update its sprite after the
            // window is closed.
            m_LastSelectedFilterWindowButton = buttonObj;
            OpenSubWindow( type );
        }
    }

    /// <summary>
    /// 種類(種族・属性)選択サブウィンドウを開く
    /// </summary>
    private void OpenSubWindow( ConfigModel.Param.FilterMainTypeWeapon mode )
    {
        m_SubWindowMode = mode;
        // m_RootFilterButtons is indexed by the enum's integer value, so its order must match
        // FilterMainTypeWeapon.
        m_RootFilterButtons[ (int)mode ].SetActive( true );
        m_RootSubWindow.SetActive( true );
    }

    /// <summary>
    /// 種類(種族・属性)選択サブウィンドウを閉じる
    /// </summary>
    private void CloseSubWindow()
    {
        int count       = CountSelectedFilters( m_SubWindowMode );
        // countMax is the number of types in the category, taken from ConfigModel.Param.
        int countMax    = ConfigModel.Param.CountWeaponTypeFilter( m_SubWindowMode );
        //ダミーオープン時以降はルーンソードは存在しない
        if (GlobalDataManager.I.dummyOpen == false && m_SubWindowMode == ConfigModel.Param.FilterMainTypeWeapon.Weapon)
        {
            // RuneSaber buttons are hidden and skipped by SetAllFilterButtons, so they can't be
            // switched off. The total drops by one so that "all off" stays reachable.
            countMax--;
        }
        // Closing is refused while every type in the category is switched off. For example, with
        // countMax 6 and all six listed, the dialog shows and the window stays open.
        if( count == countMax )
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( ErrorMessageKeys[(int)m_SubWindowMode] ), (System.Action<Dialog.Result>)((Dialog.Result ret) => {
                return;
            }), false);
            return;
        }
        
        // The sprite update uses the count taken before closing, which matches the list because
        // nothing changes it in between.
        SetFilterWindowButton( count, m_LastSelectedFilterWindowButton );
        m_RootFilterButtons[ (int)m_SubWindowMode ].SetActive( false );
        m_RootSubWindow.SetActive( false );
        // Returning to None keeps the next sub-window from reusing this category.
        m_SubWindowMode = ConfigModel.Param.FilterMainTypeWeapon.None;
    }

    /// <summary>
    /// 種類(種族・属性)選択ボタンの活性度合いを設定する
    /// </summary>
    private void SetFilterButton( GameObject buttonObj, bool flag )
    {
        // Berserker and RuneSaber buttons are hidden and left uncoloured, each under its own open
        // flag. Both checks match on the button name containing the enum name.
        if (!GlobalDataManager.I.dammyOpen && buttonObj.name.Contains(ConfigModel.Param.FilterTypeWeapon.Berserker.ToString()))
        {
            buttonObj.gameObject.SetActive(false);
            return;
        }

        if (!GlobalDataManager.I.dummyOpen && buttonObj.name.Contains(ConfigModel.Param.FilterTypeWeapon.RuneSaber.ToString()))
        {
            buttonObj.gameObject.SetActive(false);
            return;
        }

        // flag true means the type is active, drawn in white; false means it is switched off,
        // drawn in grey with the "Label OFF" child shown.
        Color color = flag ? Color.white : Color.gray;
        UISprite sprite = buttonObj.GetComponent<UISprite>();
        sprite.color = color;
        // Only direct children are recoloured, and those without a UISprite are skipped for
        // colouring.
        foreach( Transform child in buttonObj.transform )
        {
            UISprite childSprite = child.GetComponent<UISprite>();
            if( childSprite != null )
            {
                childSprite.color = color;
            }
            if( child.name == "Label OFF" )
            {
                child.gameObject.SetActive( !flag );
            }
        }
    }

    /// <summary>
    /// 種類(種族・属性)ウィンドウボタンの選択状態
    /// </summary>
    private void SetFilterWindowButton( int selectedCount, GameObject buttonObj )
    {
        // A count of zero or less keeps the default sprite, and any positive count shows the
        // selected one.
        string name = System.Convert.ToString( selectedCount <= 0 ? SPRITE_FILTER_DEFAULT : SPRITE_FILTER_SELECTED );
        buttonObj.GetComponent<UISprite>().SetSprite( name );
    }

    /// <summary>
    /// 種類(種族・属性)選択ボタンの活性度合いを一括で変更
    /// </summary>
    private void SetAllFilterButtons( bool val )
    {
        // 今開いている
        foreach( var item in m_RootFilterButtons[ (int)m_SubWindowMode ].GetComponentsInChildren<UIButtonMessage>( true ) )
        {
            string typeName = item.name.Replace( "Button Filter ", string.Empty );

            // RuneSaber is skipped before Enum.Parse, so it is never added to the list while it is
            // hidden.
            if (!GlobalDataManager.I.dummyOpen && typeName == ConfigModel.Param.FilterTypeWeapon.RuneSaber.ToString())
            {
                continue;
            }

            ConfigModel.Param.FilterTypeWeapon type = (ConfigModel.Param.FilterTypeWeapon)System.Enum.Parse( typeof( ConfigModel.Param.FilterTypeWeapon ), typeName);

            bool contains = m_FilterTypes.Contains( type );
            // "All On" (val true) removes the type from the off list, and "All Off" adds it. The
            // contains checks stop duplicates and removals of absent types.
            if( val && contains != false ) m_FilterTypes.Remove( type );
            if( !val && contains == false ) m_FilterTypes.Add( type );

            // 表示を変更
            SetFilterButton( item.gameObject, val );
        }
    }

    /// <summary>
    /// 選択されているフィルター項目数を数える
    /// </summary>
    private int CountSelectedFilters( ConfigModel.Param.FilterMainTypeWeapon type )
    {
        // Counts the list entries whose type belongs to the category, as judged by
        // ConfigModel.Param. None and any other value give 0.
        switch( type )
        {
        case ConfigModel.Param.FilterMainTypeWeapon.Weapon:
            // 武器
            return m_FilterTypes.Where( w => ConfigModel.Param.IsWeaponFilter_Of_FilterTypeWeapon( w ) ).Count();

        case ConfigModel.Param.FilterMainTypeWeapon.Rarity:
            // レアリティ
            return m_FilterTypes.Where( w => ConfigModel.Param.IsRarityFilter_Of_FilterTypeWeapon( w ) ).Count();

        case ConfigModel.Param.FilterMainTypeWeapon.Element:
            // 属性
            return m_FilterTypes.Where( w => ConfigModel.Param.IsElementFilter_Of_FilterTypeWeapon( w ) ).Count();

        case ConfigModel.Param.FilterMainTypeWeapon.Status:
            // 状態
            return m_FilterTypes.Where( w => ConfigModel.Param.IsStatusFilter_Of_FilterTypeWeapon( w ) ).Count();
        }

        return 0;
    }

    /// <summary>
    /// ダイアログを開くときに必要なパラメータ
    /// </summary>
    public class Param
    {
        public ConfigModel.Param.SortTypeWeapon SortType;   // ソート種別
        public ConfigModel.Param.SortOrder SortOrder;   // ソート順
        public System.Collections.Generic.List<ConfigModel.Param.FilterTypeWeapon> FilterType;   // フィルター種別
        public bool ShowTradeWeaponOnly;    // 交易所装備のみ表示
        public bool ShowMaterialWeaponOnly; // 強化素材にする場合は交易所で使うものはNGにしたい

        /// <summary>
        /// The filter list is copied, so later edits to the dialog's working list do not change a
        /// Param already passed to the callback.
        /// </summary>
        public Param( ConfigModel.Param.SortTypeWeapon sortType, ConfigModel.Param.SortOrder sortOrder, System.Collections.Generic.List<ConfigModel.Param.FilterTypeWeapon> filterType, bool showTradeWeaponOnly, bool showMaterialWeaponOnly )
        {
            this.SortType = sortType;
            this.SortOrder = sortOrder;
            this.FilterType = new System.Collections.Generic.List<ConfigModel.Param.FilterTypeWeapon>( filterType ); // フィルター種別(複数フィルターを同時に使用できるようにしました)
            this.ShowTradeWeaponOnly = showTradeWeaponOnly;
            this.ShowMaterialWeaponOnly = showMaterialWeaponOnly;
        }
    }
}
