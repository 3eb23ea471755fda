/*
 * Drives the pop-up command menu shown over a selected town building. Show picks which buttons of
 * an enum-indexed button array are visible from the building's category, id, type checks and
 * whether it is under construction (isStartup). It then lays the visible children of baseObject
 * out left to right in name order and slides them in with iTween. Click handlers close the menu
 * and pass the building on to TownManager, dialogs or the skip menu, and several of them end by
 * clearing the selection. Close sends a rotate request when the building's direction differs from
 * the one recorded in Show, so Show must run before rotating or closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Message;
using static Refer;

/// <summary>
/// Attached to the menu object. Show sets targetBuilding and directionType, and the click handlers
/// and Close read them.
/// </summary>
public class BuildingMenu : MonoBehaviour
{
    /// <summary>
    /// Each value is an index into allButtonArray, so the serialized array order must match this
    /// enum. UNDEFINED (-1) and MAX are not used as indexes here, and ResetAllButtons walks the
    /// array's own Length rather than MAX.
    /// </summary>
    public enum BUTTON_INDEX
    {
        UNDEFINED = -1,
        ACTION, DESTROY, ROTATE, MOVE, CANCEL, INFO, COMPLETE, LEVEL_UP,
        COMPOSE, CHANGE_DAYTIME, EXPLORE, TRADE_SHOP, CHANGE_BASEMENT,
        MUSEUM, CHANGE_MODEL, GALLERY, GALLERY_NEXT, GALLERY_PRE, JUKE_BOX, EVOLVE, ALBUM,
        PROJECTOR, CHARA_ALBUM, JEWEL_GENERATOR, BUILD_TIME_TICKET, WEBVIEW, TRADING_CARD,
        MAX,
    }

    /// <summary>
    /// Compared with target.Data.category in Show. The trade-shop category is tested before any id
    /// or type check, so a building of that category never reaches the later branches.
    /// </summary>
    private const int CATEGORY_TRADE_SHOP = 5;
    private const int CATEGORY_UTILITY = 4;
    /// <summary>
    /// Building ids. isCityBase treats CITY and COFFEE_HOUSE as city bases for the day-time button.
    /// ENTRANCE and ENTRANCE_BASEMENT pick their own branches in Show and the destination in
    /// OnClickExploreEntrance.
    /// </summary>
    private const int BUILDING_ID_CITY = 0;
    private const int BUILDING_ID_ENTRANCE = 43;
    private const int BUILDING_ID_COFFEE_HOUSE = 47;
    private const int BUILDING_ID_ENTRANCE_BASEMENT = 48;

    public Building targetBuilding = null;

    [SerializeField] private UILabel buildingNameLabel;    //! ビルの名前表示
    [SerializeField] private GameObject[] allButtonArray;  //! ビルメニューの全てのボタン

    /// <summary>
    /// Parent whose active children Show collects and positions. Its own local position is
    /// recentred on every Show from the summed collider widths.
    /// </summary>
    [SerializeField] private GameObject baseObject = null;

    /// <summary>
    /// Close and OnClickComplete use this directly, so SetBuidingSkipMenu must have assigned it
    /// before either runs.
    /// </summary>
    private BuildingSkipMenu skipMenu = null;              //! 建設スキップメニュー

    /// <summary>
    /// Direction captured in Show. Close compares it with the building's current direction to
    /// decide whether to send a rotate request, then updates it so that a repeated Close does not
    /// send the same rotation again.
    /// </summary>
    private Refer.TownDirectionType directionType;               //! 回転状態を保存

    /// <summary>
    /// Rebuilt on every Show from the active children of baseObject. ShowMenuTween animates exactly
    /// these transforms.
    /// </summary>
    private List<Transform> buttonList = new List<Transform>();

    /// <summary>
    /// Mid grey, 128 of 255 in each channel at full alpha. It tints the ticket button when the
    /// building can no longer use a ticket.
    /// </summary>
    private readonly Color DISABLED_COLOR = new Color(128 / 255.0f, 128 / 255.0f, 128 / 255.0f, 1.0f);

    /// <summary>
    /// Taken lazily from the BUILD_TIME_TICKET button on first use and then cached for later Show
    /// calls.
    /// </summary>
    private BuildingMenuButtonController m_ticketBtnCtrl = null;

    //! 建物設置メニューを設定
    public void SetBuidingSkipMenu(BuildingSkipMenu _menu)
    {
        skipMenu = _menu;
    }

    //! 開く
    public void Show(Building target)
    {
        // Records the target and its direction before any button changes. It also activates the
        // menu object, because StartCoroutine at the end needs an active GameObject.
        targetBuilding = target;
        directionType = target.DirectionType;
        this.gameObject.SetActive(true);

        // Every button starts hidden, and each branch below only turns on what it needs, so a
        // button a branch does not mention stays hidden.
        ResetAllButtons();

        // Branches are tested in order and only the first match applies: category, then specific
        // ids, then type checks, then the generic under-construction case, and last the building's
        // own default menu.
        if (target.Data.category == CATEGORY_TRADE_SHOP)
        {
            this.buildingNameLabel.text = target.Data.name;
            if (target.isStartup)
            {
                // While under construction a trade shop gets only the shared construction buttons:
                // COMPLETE, CANCEL and the ticket button.
                this.ActivateBuildingOptionButton(target);
            }
            else
            {
                this.allButtonArray[(int)BUTTON_INDEX.DESTROY].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.COMPOSE].SetActive(target.IsComposeEnable());
                // The day-time switch appears only for a city-base id while the town data reports
                // IsVariation. The same condition is repeated in the utility and generic
                // construction branches.
                this.allButtonArray[(int)BUTTON_INDEX.CHANGE_DAYTIME].SetActive(this.isCityBase(target.Data.bId) && Singleton<TownManager>.I.Data.IsVariation);
                this.allButtonArray[(int)BUTTON_INDEX.TRADE_SHOP].SetActive(target.IsTradeShop());
            }
        }
        else if (target.Data.category == CATEGORY_UTILITY)
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            if (target.isStartup)
            {
                this.ActivateBuildingOptionButton(target);
                this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
            }
            else
            {
                // LEVEL_UP requires EnableLevelUp and HasMultiLevel and also that composing is not
                // possible. COMPOSE uses IsComposeEnable, so in this branch the two buttons never
                // show together.
                this.allButtonArray[(int)BUTTON_INDEX.LEVEL_UP].SetActive(target.EnableLevelUp() && target.HasMultiLevel() && !target.IsComposeEnable());
                this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.ROTATE].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.COMPOSE].SetActive(target.IsComposeEnable());
                this.allButtonArray[(int)BUTTON_INDEX.CHANGE_DAYTIME].SetActive(this.isCityBase(target.Data.bId) && Singleton<TownManager>.I.Data.IsVariation);
                this.allButtonArray[(int)BUTTON_INDEX.TRADE_SHOP].SetActive(target.IsTradeShop());
                this.SetChangeModelButton(target.IsEnableChangeButton());
            }
        }
        else if (target.Data.bId == BUILDING_ID_ENTRANCE_BASEMENT)
        {
            this.buildingNameLabel.text = target.Data.name;
            // The basement entrance shows only the explore button, and its construction state is
            // not consulted.
            this.allButtonArray[(int)BUTTON_INDEX.EXPLORE].SetActive(true);
        }
        else if (target.Data.bId == BUILDING_ID_ENTRANCE)
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            // Unlike the utility branch, INFO here depends on HasMultiLevel. EXPLORE is always
            // offered at the entrance.
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(target.HasMultiLevel());
            this.allButtonArray[(int)BUTTON_INDEX.LEVEL_UP].SetActive(target.EnableLevelUp() && target.HasMultiLevel() && !target.IsComposeEnable());
            this.allButtonArray[(int)BUTTON_INDEX.EXPLORE].SetActive(true);
        }
        else if (target.IsBasementEntrance())
        {
            this.buildingNameLabel.text = target.Data.name;
            this.allButtonArray[(int)BUTTON_INDEX.CHANGE_BASEMENT].SetActive(true);
        }
        else if (target.IsMuseum())
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            this.allButtonArray[(int)BUTTON_INDEX.MUSEUM].SetActive(true);
        }
        else if (target.IsGallery())
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            if (target.isStartup)
            {
                this.ActivateBuildingOptionButton(target);
                this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
            }
            else
            {
                this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.GALLERY].SetActive(true);
                // Gallery level-up also needs the town-wide isGalleryLevelOpen flag. HasMultiLevel
                // is not checked here.
                this.allButtonArray[(int)BUTTON_INDEX.LEVEL_UP].SetActive(target.EnableLevelUp() && !target.IsComposeEnable() && Singleton<TownManager>.I.Data.isGalleryLevelOpen);
            }
        }
        else if (target.IsGallerBasementNext())
        {
            // The room label formats roomNo plus one into the localized room-name message, so room
            // 0 is shown as 1.
            this.buildingNameLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_GALLERY_ROOM_NAME), Singleton<TownManager>.I.Data.roomNo + 1);
            this.allButtonArray[(int)BUTTON_INDEX.GALLERY_NEXT].SetActive(true);
        }
        else if (target.IsGalleryBasementPre())
        {
            this.buildingNameLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_GALLERY_ROOM_NAME), Singleton<TownManager>.I.Data.roomNo + 1);
            this.allButtonArray[(int)BUTTON_INDEX.GALLERY_PRE].SetActive(true);
        }
        else if (target.IsJukeBox())
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            // While under construction, the construction buttons take MOVE's place. The feature,
            // info and trade buttons show in both states.
            if (target.isStartup) { this.ActivateBuildingOptionButton(target); }
            else { this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(true); }
            this.allButtonArray[(int)BUTTON_INDEX.JUKE_BOX].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.TRADE_SHOP].SetActive(target.IsTradeShop());
        }
        else if (target.IsEvolveTree())
        {
            this.buildingNameLabel.text = target.Data.name;
            if (target.isStartup) { this.ActivateBuildingOptionButton(target); }
            else { this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(true); }
            this.allButtonArray[(int)BUTTON_INDEX.EVOLVE].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.TRADE_SHOP].SetActive(target.IsTradeShop());
        }
        else if (target.IsAlbumBuilding())
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            if (target.isStartup)
            {
                this.ActivateBuildingOptionButton(target);
            }
            else
            {
                this.allButtonArray[(int)BUTTON_INDEX.LEVEL_UP].SetActive(target.EnableLevelUp() && target.HasMultiLevel() && !target.IsComposeEnable());
                // MOVE is hidden when Data.move is 0.
                this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(!(0 == target.Data.move)); // 変更できない物は動かせない
            }
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.ALBUM].SetActive(true);

            // 3Fのアルバムだったら専用の状態表示に切り替え
            var isAlbum3 = target.IsBuildingType(Building.Type.AlbumBuilding3);
            // The icon is found by the exact child name under the ALBUM button. It is reassigned
            // on every Show, so moving from an album-3 building to another album restores the
            // normal icon.
            var image = allButtonArray[(int)BUTTON_INDEX.ALBUM].transform.Find("Sprite (icn_door)").GetComponent<UISprite>();
            image.spriteName = isAlbum3 ? "icn_house3_album" : "icn_album"; 
        }
        else if (target.IsProjector())
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            if (target.isStartup) { this.ActivateBuildingOptionButton(target); }
            else { this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(!(0 == target.Data.move)); }
            this.allButtonArray[(int)BUTTON_INDEX.PROJECTOR].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
        }
        else if (target.IsJewelGenerator())
        {
            // The jewel generator has its own routine, which also sets the label and resets the
            // buttons.
            ShowJewelGeneratorMenuButtons(target);
        }
        else if (target.IsCharaAlbumBuilding())
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            this.ResetAllButtons();
            if (target.isStartup)
            {
                // These set CANCEL and COMPLETE directly instead of calling
                // ActivateBuildingOptionButton, so the ticket button is left hidden for this
                // building type.
                this.allButtonArray[(int)BUTTON_INDEX.CANCEL].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.COMPLETE].SetActive(true);
            }
            else
            {
                this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(!(0 == target.Data.move));
            }
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.CHARA_ALBUM].SetActive(true);
        }
        else if (target.IsTradingCardAlbumBuilding())
        {
            this.buildingNameLabel.text = target.GetLevelLabelName();
            if (target.isStartup)
            {
                this.ActivateBuildingOptionButton(target);
            }
            else
            {
                this.allButtonArray[(int)BUTTON_INDEX.MOVE].SetActive(true);
                this.allButtonArray[(int)BUTTON_INDEX.LEVEL_UP].SetActive(target.EnableLevelUp() && target.HasMultiLevel() && !target.IsComposeEnable());
            }
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.TRADING_CARD].SetActive(true);
        }
        else if (target.isStartup)
        {
            // Generic under-construction case. COMPLETE and INFO show only when target.Info is
            // present, while CANCEL is always offered.
            this.buildingNameLabel.text = target.GetLevelLabelName();
            this.SetEnableBuildTimeTicketButton(target);

            this.allButtonArray[(int)BUTTON_INDEX.COMPLETE].SetActive(null != target.Info);
            this.allButtonArray[(int)BUTTON_INDEX.CANCEL].SetActive(true);
            this.allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(null != target.Info);
            this.allButtonArray[(int)BUTTON_INDEX.CHANGE_DAYTIME].SetActive(this.isCityBase(target.Data.bId) && Singleton<TownManager>.I.Data.IsVariation);
            this.allButtonArray[(int)BUTTON_INDEX.TRADE_SHOP].SetActive(target.IsTradeShop());
            // Info is checked first, so a building without Info hides the web-view button instead
            // of reading webviewButton.
            this.allButtonArray[(int)BUTTON_INDEX.WEBVIEW].SetActive(target.Info != null && !(null == target.Info.webviewButton));
        }
        else
        {
            // Any remaining completed building picks its own buttons through
            // SetDefaultBuildingMenu. The public Set...Button methods at the end let outside code
            // toggle single buttons.
            target.SetDefaultBuildingMenu();
        }

        // ボタンリストを作成
        this.buttonList.Clear();

        // Sums each active child's collider width minus 5. Three buttons 100 wide give 3*100 - 3*5
        // = 285, and baseObject moves to x = -142.5, y = 200 to centre the row.
        float totalButtonWidth = 0;

        for (int i = 0; i < this.baseObject.transform.childCount; i++)
        {
            Transform temp = this.baseObject.transform.GetChild(i);
            // Hidden buttons are skipped, so only buttons a branch turned on take up space. Each
            // active child needs a BoxCollider, because its size.x is used as the button width.
            if (!NGUITools.GetActive(temp.gameObject))
                continue;
            this.buttonList.Add(temp);
            BoxCollider col = temp.GetComponent<BoxCollider>();
            totalButtonWidth += col.size.x;
            totalButtonWidth -= 5;
        }
        this.baseObject.transform.localPosition = new Vector3(-(totalButtonWidth * 0.5f), 200);

        // 名前順でソート
        this.buttonList.Sort(SortByName);

        // Buttons are placed by ascending GameObject name, not enum order, each starting where the
        // previous collider ends. Widths 100, 80 and 120 give x = 0, 100 and 180.
        float buttonInterval = 0;
        foreach (Transform button in buttonList)
        {
            button.localPosition = new Vector3(buttonInterval, 0);
            buttonInterval += button.GetComponent<BoxCollider>().size.x;
        }

        // For trade-shop buildings, the DESTROY button's label shows the money value of the
        // level-master entry whose bLevel equals the current Level.
        if (target.Data.category == CATEGORY_TRADE_SHOP)
        {
            // 現在レベルの金額表示
            var button = this.allButtonArray[(int)BUTTON_INDEX.DESTROY].GetComponentInChildren<UILabel>();
            var level = target.Data.cityBuildlingLevelMasterArr.Find((o) => o.bLevel == target.Level);
            button.text = level.money.ToString();
        }

        // Stops any slide-in still running from an earlier Show before a new one starts, so two
        // tweens do not move the same button at once.
        foreach (Transform button in this.buttonList)
        {
            iTween.StopByName(button.transform.gameObject, "ShowMenu");
        }
        StartCoroutine(ShowMenuTween());
    }
    //====================================================================================================
    /*
     *  建物に関連する操作メニューのボタンの状態を新規一式で更新する
     *  title   :   メニューを開いたときに初回表示する状態について
     */
    //====================================================================================================
    void ActivateBuildingOptionButton(Building _target)
    {
        // Shared construction-state buttons: COMPLETE and CANCEL always, plus the ticket button,
        // whose presence and look SetEnableBuildTimeTicketButton decides.
        this.allButtonArray[(int)BUTTON_INDEX.COMPLETE].SetActive(true);
        this.allButtonArray[(int)BUTTON_INDEX.CANCEL].SetActive(true);

        this.SetEnableBuildTimeTicketButton( _target );
    }
    //====================================================================================================
    /*
     *  時間短縮チケット使用関連を更新
     *  title   :   メニューを開いたときに初回表示する状態について
     */
    //====================================================================================================
    void SetEnableBuildTimeTicketButton( Building _targetBuilding )
    {
        // Returns without touching anything when no ticket button is assigned in the array.
        if ( null == this.allButtonArray[ ( int )BUTTON_INDEX.BUILD_TIME_TICKET ] )
        {
            return;
        }
        if ( null == this.m_ticketBtnCtrl )
        {
            this.m_ticketBtnCtrl = this.allButtonArray[ ( int )BUTTON_INDEX.BUILD_TIME_TICKET ].GetComponent<BuildingMenuButtonController>();
        }

        // There are three outcomes. A prohibited ticket calls DeactivateObject and stops there. A
        // usable one shows white with an empty label. Otherwise the button shows grey with the
        // already-used text. Prohibition is checked first and overrides the usable check.
        if ( _targetBuilding.IsProhibitUseBuildTimeShortenTicket() )
        {
            this.m_ticketBtnCtrl.DeactivateObject();
            return;
        }
        if ( _targetBuilding.IsEnableUseBuildTimeShortenTicket() )
        {
            this.m_ticketBtnCtrl.ActivateObject();
            this.m_ticketBtnCtrl.SetColorAll( Color.white );
            this.m_ticketBtnCtrl.SetLabelText( string.Empty );
        }
        else
        {
            this.m_ticketBtnCtrl.ActivateObject();
            this.m_ticketBtnCtrl.SetColorAll( this.DISABLED_COLOR );
            this.m_ticketBtnCtrl.SetLabelText( Singleton<MessageManager>.I.GetMessage( Common_msg.TOWN_SHORTEN_TICKET_USED_TEXT ) );
        }
    }
    //! 全てのボタンの表示を解消する
    void ResetAllButtons()
    {
        // Runs over the whole serialized array, so every slot, including ones with no enum name,
        // is turned off.
        for (int i = 0; i < this.allButtonArray.Length; ++i)
        {
            this.allButtonArray[i].SetActive(false);
        }
    }

    // 宝石生産管制塔の操作メニューのボタン表示設定
    void ShowJewelGeneratorMenuButtons(Building target)
    {
        // Resets the buttons again here, so the result does not depend on Show's earlier reset.
        // Construction buttons are added only while building, and the generator, info and trade
        // buttons show in both states.
        buildingNameLabel.text = target.GetLevelLabelName();

        // ボタンは一律非表示
        ResetAllButtons();

        // 建設中の操作メニュー処理
        if (target.isStartup)
        {
            ActivateBuildingOptionButton(target);
        }

        // 生産情報表示メニュー
        allButtonArray[(int)BUTTON_INDEX.JEWEL_GENERATOR].SetActive(true);

        allButtonArray[(int)BUTTON_INDEX.INFO].SetActive(true);
        allButtonArray[(int)BUTTON_INDEX.TRADE_SHOP].SetActive(target.IsTradeShop());
    }

    private IEnumerator ShowMenuTween()
    {
        // Drops every listed button to y = -300, waits for the end of the frame, then tweens each
        // back to y = 0 over 0.05 s.
        buttonList.ForEach(t =>
        {
            t.transform.localPosition = new Vector3(t.transform.localPosition.x, -300);
        });

        yield return new WaitForEndOfFrame();
        // Each button starts 0.05 s after the previous one, beginning at 0.01 s, so three buttons
        // start at 0.01, 0.06 and 0.11 s in sorted list order.
        float delay = 0.01f;
        foreach (Transform t in buttonList)
        {
            // The "ShowMenu" name lets the next Show stop these tweens by name before restarting
            // them.
            iTween.MoveTo(t.transform.gameObject, iTween.Hash(
                "name", "ShowMenu",
                "y", 0f,
                "islocal", true,
                "time", 0.05f,
                "delay", delay,
                "easetype", iTween.EaseType.linear));
            delay += 0.05f;
        }
    }

    //! 都市かどうか
    public bool isCityBase(int in_bId)
    {
        // True only for the CITY and COFFEE_HOUSE ids. Every other id, negative ones included,
        // gives false.
        switch (in_bId)
        {
            case BUILDING_ID_CITY:
            case BUILDING_ID_COFFEE_HOUSE:
                return true;
        }
        return false;
    }
    // ソート関数の作成
    private static int SortByName(Transform a, Transform b)
    {
        // A culture-sensitive comparison of GameObject names, so renaming a button in the
        // hierarchy changes where it appears in the row.
        return string.Compare(a.gameObject.name, b.gameObject.name);
    }
    //! 閉じる
    public void Close()
    {
        // 回転後の方向を送信
        if(null != targetBuilding && !Singleton<TownManager>.I.IsSuspend)
        {
            // Skipped while TownManager is suspended. A request goes out only when the direction
            // changed since Show or the last send, and directionType is updated afterwards so the
            // same rotation is not sent twice.
            if(directionType != targetBuilding.DirectionType)
            {
                Singleton<TownManager>.I.RequestServerRotateBuilding(targetBuilding, (int)targetBuilding.DirectionType);
                directionType = targetBuilding.DirectionType;
            }
            // Cleared whether or not a request was sent. OnClickRotate sets it back to true.
            targetBuilding.IsUpdateDirectionType = false;
        }

        // The skip menu is closed on every Close, including when targetBuilding is null.
        skipMenu.Close();
        this.gameObject.SetActive(false);
    }
    //! 移動
    private void OnClickMove()
    {
        // Close runs first, so any pending rotation is sent before the building enters move mode.
        Close();
        targetBuilding.OnMoving(Building.MoveMode.BuildingMove);
    }
    //! 回転
    private void OnClickRotate()
    {
        // Cycles Type0 to Type1 to Type2 to Type3 and back to Type0. Any other value leaves the
        // direction unchanged, but the model is still re-rotated and the flag set. The server is
        // told only later, by Close.
        switch (targetBuilding.DirectionType)
        {
            //! 左
            case TownDirectionType.Type0:
                targetBuilding.DirectionType = TownDirectionType.Type1;
                break;
            //! 下
            case TownDirectionType.Type1:
                targetBuilding.DirectionType = TownDirectionType.Type2;
                break;
            //! 右
            case TownDirectionType.Type2:
                targetBuilding.DirectionType = TownDirectionType.Type3;
                break;
            //! 上
            case TownDirectionType.Type3:
                targetBuilding.DirectionType = TownDirectionType.Type0;
                break;
        }
        targetBuilding.RotateModelObject();
        targetBuilding.IsUpdateDirectionType = true;
    }
    //! 状態
    private void OnClickAction()
    {
        Close();
        // The basement-change button goes through the same path: close, then OnAction with this
        // building.
        Singleton<TownManager>.I.OnAction(targetBuilding);
    }
    //! 情報
    private void OnClickInfo()
    {
        Close();

        // The selection is cleared when the info menu reports back, whatever the result.
        Singleton<TownManager>.I.BuildingInfoMenu.Open(targetBuilding, (bool result) =>
        {
            Singleton<TownManager>.I.CancelSelectBuilding();
        });
    }
    //! モデル変更
    private void OnClickChangeModel()
    {
        Close();

        Singleton<TownManager>.I.ChangeModelMenu.Open(targetBuilding, (bool result) =>
        {
            Singleton<TownManager>.I.CancelSelectBuilding();
        });
    }
    //! キャンセル
    private void OnClickCancel()
    {
        // Ignored unless the building is under construction.
        if (!targetBuilding.isStartup)
            return;
        Close();
        string _message = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_CANCEL_RETURN_MATERIAL_MSG);
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, _message, (Dialog.Result sel) =>
        {
            if (sel == Dialog.Result.Yes)
            {
                // The answer arrives later, so the building is checked again. Cancellation runs
                // only if it is still under construction and its current state is a
                // BuildingStateConstruction. The selection is cleared in every case.
                if (null == targetBuilding) return;
                if (!targetBuilding.isStartup) return;
                BuildingStateConstruction construction = targetBuilding.StateContext.CurrentState as BuildingStateConstruction;
                if (construction == null) return;
                construction.CancelConstruct();
            }

            // 無条件で選択解除
            Singleton<TownManager>.I.CancelSelectBuilding();

        }, false);
    }
    //! 完了
    private void OnClickComplete()
    {
        if (!targetBuilding.isStartup) return;

        Close();

        // On a positive result the construction finishes at once through ComplateNow, after the
        // same re-checks as cancel. On a negative result the selection is cleared.
        skipMenu.Open(targetBuilding, (bool result, int count) =>
        {
            if (result)
            {
                if (null == targetBuilding) return;
                if (!targetBuilding.isStartup) return;
                BuildingStateConstruction construction = (BuildingStateConstruction)targetBuilding.StateContext.CurrentState;
                if (construction == null) return;
                construction.ComplateNow();
            }
            else
                Singleton<TownManager>.I.CancelSelectBuilding();
        });
    }
    //! 解体
    private void OnClickDestroy()
    {
        Close();

        // Each failing check clears the selection and returns without a message. The destroy
        // request goes out only when carpenters are free and the materials check for the current
        // Level passes.
        if (!Singleton<TownManager>.I.CheckCarpentersFree())
        {
            // 大工がいない
            Singleton<TownManager>.I.CancelSelectBuilding();
            return;
        }
        if (!Singleton<TownManager>.I.CheckBuildingMaterial(targetBuilding.Data, targetBuilding.Level))
        {
            // 建設資材不足
            Singleton<TownManager>.I.CancelSelectBuilding();
            return;
        }

        Singleton<TownManager>.I.RequestServerDestroyBuilding(targetBuilding);
        Singleton<TownManager>.I.CancelSelectBuilding();
    }
    //! レベルアップ
    private void OnClickLevelUp()
    {
        Close();
        // Max level is detected by the lack of a level-master entry for Level + 1. With entries
        // for levels 1 to 3 and Level 3, FindIndex returns -1 and the max-level dialog replaces
        // the confirm menu.
        if (targetBuilding.Data.cityBuildlingLevelMasterArr.FindIndex(o => o.bLevel == targetBuilding.Level + 1) == -1)
        {
            //MAXだから回避
            Singleton<TownManager>.I.CancelSelectBuilding();
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MAXLEVEL_MSG), (Dialog.Result ret) =>
            {

            }, false);
            return;
        }

        // 確認画面を開く
        Singleton<TownManager>.I.BuildingConfirmMenu.Open(
            targetBuilding.Data.bId,
            targetBuilding.Level + 1,
            true,
            (bool result) =>
        {
            // On confirm the checks run in order: next-level entry, free carpenters (only when the
            // default carpenter count is at least 1), crystal balance, then materials for Level +
            // 1. The first failure stops the level-up.
            if (result)
            {
                var info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == targetBuilding.Level + 1);
                if (info == null) // 次のレベルが存在しない
                {
                    Singleton<TownManager>.I.CancelSelectBuilding();
                    return;
                }

                if (1 <= Singleton<TownManager>.I.GetDefaultUseCarpenterNum(info) && !Singleton<TownManager>.I.CheckCarpentersFree())
                {
                    // 大工がいない
                    Singleton<TownManager>.I.CancelSelectBuilding();
                    return;
                }
                if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < info.crystal)
                {
                    // Too little crystal: Yes loads the purchase prefab under the system GUI
                    // camera, and its close callback destroys it and clears the selection whether
                    // or not anything was bought. The level-up is not retried.
                    string message2 = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message2, (Dialog.Result ret) =>
                    {
                        if (ret == Dialog.Result.Yes)
                        {
                            GameObject purchaseDlg = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                            //親を設定
                            purchaseDlg.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                            purchaseDlg.transform.localScale = Vector3.one;
                            purchaseDlg.transform.localPosition = Vector3.zero;
                            var purchase = purchaseDlg.GetComponent<UI_Purchase>();
                            purchase.m_OnClose = (bool bPurchased) =>
                            {
                                UnityEngine.Object.Destroy(purchase.gameObject);
                                Singleton<TownManager>.I.CancelSelectBuilding();
                            };
                        }
                        else
                        {
                            Singleton<TownManager>.I.CancelSelectBuilding();
                        }
                    }, false);
                    return;
                }
                if (!Singleton<TownManager>.I.CheckBuildingMaterial(targetBuilding.Data, targetBuilding.Level + 1)) 
                {
                    // 建設資材不足
                    Singleton<TownManager>.I.CancelSelectBuilding();
                    return;
                }

                // The carpenter count chosen in the confirm menu is copied to both the building
                // and its Info before the request is built.
                targetBuilding.useCarpenterNum = Singleton<TownManager>.I.BuildingConfirmMenu.GetUseCarpenterNum();
                targetBuilding.Info.useCarpenterNum = targetBuilding.useCarpenterNum;

                // レベルアップ指令送信
                Action<TownModel.BuiltBuildingInfo> sendServerLevelupAction = (builtBuildingInfo) => {
                    Singleton<TownManager>.I.RequestServerLevelupBuilding(builtBuildingInfo, null);

                    // 選択状態の解除
                    Singleton<TownManager>.I.CancelSelectBuilding();
                };


                // The ticket dialog is offered only when the player holds a ticket and the
                // building may use one. Without a dialog instance the request is sent at once, and
                // the next-level entry is handed to the dialog as its last argument.
                if ( Singleton<GlobalDataManager>.I.m_Player.HasBuildTimeShortenTicket()
                    && targetBuilding.IsEnableUseBuildTimeShortenTicket() )
                {
                    // チケットダイアログがあるならそちらを開く
                    var shortenTicketDialog = Singleton<TownManager>.I.GetShortenTicketDialog();
                    if (shortenTicketDialog != null)
                    {
                        ShopTownBuildingList.BuildingData data;
                        data = new ShopTownBuildingList.BuildingData()
                        {
                            param = targetBuilding.Data,
                            info = targetBuilding.Info,
                        };
                        shortenTicketDialog.Open(
                            data,
                            Singleton<GlobalDataManager>.I.m_Player.stockItems,
                            null,
                            sendServerLevelupAction,
                            info); // 次のレベルの建物情報
                    }
                    else
                    {
                        sendServerLevelupAction(targetBuilding.Info);
                    }
                }
                else
                {
                    sendServerLevelupAction(targetBuilding.Info);
                }
            }
            else
            {
                Singleton<TownManager>.I.CancelSelectBuilding();
            }
        });

        // チュートリアルで出てきていたら消す
        Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial(false);
    }
    //! 合成
    private void OnClickCompose()
    {
        // When isOpenUnion is 0 the menu stays open and only a warning showing unionOpenLv
        // appears. Otherwise the menu closes and the compose menu opens.
        if(Singleton<TownManager>.I.Data.isOpenUnion==0){

            string message2 = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WARNING_COMPOSE_RANK),Singleton<TownManager>.I.Data.unionOpenLv);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message2, null, false);

        }else{

        Close();
        // The selection is cleared first. Composing follows only when the compose menu returns a
        // non-null building.
        Singleton<TownManager>.I.BuildingComposeMenu.Open(targetBuilding, (Building target) =>
        {
            Singleton<TownManager>.I.CancelSelectBuilding();
            // 何かを選択された場合は合成指示
            if (target != null) Singleton<TownManager>.I.ComposeBuilding(target, null);
        });
        }
    }
    //! 昼・夜・黄昏切り替え
    private void OnClickChangeDaytime()
    {
        Close();
        // Sets IsChangeTheme before reloading the Town scene.
        Singleton<GlobalDataManager>.I.IsChangeTheme = true;
        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
    }
    //! 探索入口
    private void OnClickExploreEntrance()
    {
        Close();
        // Only the two entrance ids lead anywhere. Any other id just closes the menu.
        if (targetBuilding.Data.bId == BUILDING_ID_ENTRANCE)
        {
            Singleton<TownManager>.I.ExploreEntrance(targetBuilding);
        }
        else if (targetBuilding.Data.bId == BUILDING_ID_ENTRANCE_BASEMENT)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
        }
    }
    // 取引所クリック処理
    private void OnClickTradeShop()
    {
        // Leaves the menu open. isOpenShopTradeListAll decides which shop opens, and either shop
        // clears the selection when it closes.
        if (targetBuilding != null)
        {
            if (Singleton<TownManager>.I.Data.isOpenShopTradeListAll)
            {
                Singleton<OutGameManager>.I.Menu.OpenTradeShopAll(() =>
                {
                    Singleton<TownManager>.I.CancelSelectBuilding();
                });
            }
            else
            {
                Singleton<OutGameManager>.I.Menu.OpenTradeShop(targetBuilding.Info.bId, () =>
                {
                    Singleton<TownManager>.I.CancelSelectBuilding();
                });
            }
        }
    }
    //! 地下室変更
    private void OnClickChangeBasementButton()
    {
        Close();
        Singleton<TownManager>.I.OnAction(targetBuilding);
    }

    // JukeBoxボタンを押された時
    public void OnClickJukeBoxButton()
    {
        // This handler and the feature-button handlers after it, through OnClickCharaAlbum, open
        // their UI without calling Close.
        Singleton<TownManager>.I.OpenJukeBoxUI();
    }

    // 心の進化ボタンを押された時
    public void OnClickEvolve()
    {
        Singleton<TownManager>.I.OpenTownEvolMenu();
    }

    // アルバムボタンを押された時
    public void OnClickAlbum()
    {
        // Passes this building's id, so the album that opens matches the selected building.
        Singleton<TownManager>.I.OpenAlbumMenu(targetBuilding.Data.bId);
    }

    // プロジェクターボタンを押された時
    public void OnClickProjector()
    {
        // The projector button opens the museum UI.
        Singleton<TownManager>.I.OpenMuseumUI();
    }

    // 宝石生産通知設定メニューボタンを押された時
    public void OnClickJewelGeneratorNotificationSettingsButton()
    {
        Singleton<TownManager>.I.OpenJewelGeneratorNotificationSettingsUI();
    }

    // キャラアルバムボタンを押された時
    public void OnClickCharaAlbum()
    {
        Singleton<TownManager>.I.OpenCharaAlbumUI(targetBuilding.Data.bId);
    }

    //! 時短チケット利用ボタン
    public void OnClickBuildTimeShorterTicketButton()
    {
        // Acts only during construction. If a ticket can no longer be used, a dialog explains why,
        // and on OK it closes the menu and clears the selection.
        if ( !this.targetBuilding.isStartup )
        {
            return;
        }

        if ( !this.targetBuilding.IsEnableUseBuildTimeShortenTicket() )
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.OK,
                Singleton<MessageManager>.I.GetMessage( Common_msg.TOWN_SHORTEN_TICKET_WARNING_ALREADY_USED_TICKET_TEXT ),
                ( Dialog.Result r ) =>
                {
                    this.Close();
                    Singleton<TownManager>.I.CancelSelectBuilding();
                },
                false );
            return;
        }

        // The menu closes before the ticket dialog opens with the building, its data, the player's
        // stock items and its building info.
        this.Close();
        var shortenTicketDialog = Singleton<TownManager>.I.GetShortenTicketDialog();
        if (shortenTicketDialog != null)
        {
            shortenTicketDialog.Open(targetBuilding, targetBuilding.Data, Singleton<GlobalDataManager>.I.m_Player.stockItems, targetBuilding.GetBuildingInfo());
        }
    }

    //! ウェブビュー起動
    public void OnClickOpenWebViewButton()
    {
        Singleton<TownManager>.I.OpenWebView(this.targetBuilding);
    }

    private void OnClickOpenTradingCardAlbumButton()
    {
        Singleton<TownManager>.I.OpenTradingCardAlbumUI();
    }

    /// <summary>
    /// ビルメニュー：ビルディング名ラベルセット
    /// </summary>
    /// <param name="str">ビルディング名文字列</param>
    public void SetBuildingNameLabel(string str)
    {
        buildingNameLabel.text = str;
    }

    /// <summary>
    /// Each public setter toggles one button by its enum index. A change made after Show has laid
    /// out the row does not re-run the layout or the slide-in.
    /// </summary>
    public void SetLevelUpButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.LEVEL_UP].SetActive(val);
    }

    public void SetActionButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.ACTION].SetActive(val);
    }

    public void SetCompleteButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.COMPLETE].SetActive(val);
    }

    public void SetCancelButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.CANCEL].SetActive(val);
    }

    public void SetInfoButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.INFO].SetActive(val);
    }

    public void SetMoveButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.MOVE].SetActive(val);
    }

    public void SetRotateButton (bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.ROTATE].SetActive(val);
    }

    public void SetComposeButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.COMPOSE].SetActive(val);
    }

    public void SetChangetimeButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.CHANGE_DAYTIME].SetActive(val);
    }

    public void SetExploreButton(bool val)
    {
        allButtonArray[ ( int )BuildingMenu.BUTTON_INDEX.EXPLORE ].SetActive( val );
    }

    public void SetTradeShopButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.TRADE_SHOP].SetActive(val);
    }

	public void SetChangeBasementButton(bool val)
	{
		allButtonArray[(int)BuildingMenu.BUTTON_INDEX.CHANGE_BASEMENT].SetActive(val);
	}

    public void SetChangeMuseumButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.MUSEUM].SetActive(val);
    }

    public void SetChangeModelButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.CHANGE_MODEL].SetActive(val);
    }

    public void SetChangeGalleryButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.GALLERY].SetActive(val);
    }

    public void SetChangeGalleryNextButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.GALLERY_NEXT].SetActive(val);
    }

    public void SetChangeGalleryPreButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.GALLERY_PRE].SetActive(val);
    }

    public void SetJukeBoxButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.JUKE_BOX].SetActive(val);
    }

    public void SetEvolveButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.EVOLVE].SetActive(val);
    }

    public void SetAlbumButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.ALBUM].SetActive(val);
    }

    public void SetProjectorButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.PROJECTOR].SetActive(val);
    }

    public void SetJewelGeneratorNotificationSettingsButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.JEWEL_GENERATOR].SetActive(val);
    }

    public void SetCharaAlbumButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.CHARA_ALBUM].SetActive(val);
    }

    public void SetWebviewButton(bool val)
    {
        allButtonArray[(int)BuildingMenu.BUTTON_INDEX.WEBVIEW].SetActive(val);
    }
}
