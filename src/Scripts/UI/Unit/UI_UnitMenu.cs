/*
 * Shows a unit's detail menu: it fills labels, rebuilds a clickable unit list item, sets which
 * action buttons are enabled, and stacks optional equipment-set, advanced-job and style sections
 * under the original block before sizing the background to fit. Button clicks and equipment-set
 * observer events are passed out through the public Action fields, so the owning screen decides
 * what each action does. Open must run before the other handlers, since they read m_Unit. Costume
 * changes and favorite toggles end by calling Open again or by refreshing m_Unit from the player's
 * current deck.
 */
using System;
using UnityEngine;


public class UI_UnitMenu : MonoBehaviour,EquipmentSet.IManagerObserver {

  [SerializeField] private UIPanel m_panel;
  [SerializeField] private GameObject m_ParentUnitListItem;
  [SerializeField] private UILabel m_NameLabel;
  [SerializeField] private UILabel m_LvLabel;
  [SerializeField] public UIButton m_ButtonChangeWeapon;
  [SerializeField] public UIButton m_ButtonSoulBoard;
  [SerializeField] public UIButton m_ButtonJoin;
  [SerializeField] public UIButton m_ButtonLeave;
  [SerializeField] private UILabel m_LabelTribe;
  [SerializeField] private UISprite m_SpriteEvoPotential;
  [SerializeField] private GameObject m_ObjButtonFavorite;
  [SerializeField] private GameObject m_ObjButtonUnFavorite;
  [SerializeField] private UI_UnitMenuBase m_Original;
  [SerializeField] private UI_UnitMenuBase m_Set;
  [SerializeField] private UI_UnitMenuAdvancedJob m_UIAdvancedJob;
  [SerializeField] private UI_UnitMenuStyle m_UIStyle;
  [SerializeField] private UISprite m_SpriteBg;
  [SerializeField] private UIButton m_BtnCostumeChange;
  [SerializeField] private UISprite m_SprCostumeTxt;
  [SerializeField] private UISprite m_SprModelTxt;
  [SerializeField] private float m_PaddingBottom;

  public Action<UI_UnitMenu> m_OnClickWeaponChange;
  public Action<UI_UnitMenu,int> m_OnClickAccessoryChange;
  public Action<UI_UnitMenu> m_OnClickShowEnhanceTree;
  public Action<UI_UnitMenu> m_OnClickButtonJoin;
  public Action<UI_UnitMenu> m_OnClickButtonLeave;
  public Action<UI_UnitMenu> m_OnClose;
  public Action m_OnClickExBoardChange;
  public Action m_OnClickCostumeChange;
  public Action m_OnClickUnit;
  public Action m_OnCompleteAdvanceJob;
  public Action<UnitModel.Param> m_OnLoadEquipmentSet;

  public UnitModel.Param m_Unit;
  private UI_UnitListItem m_UnitListItem;

  /// <summary>
  /// One manager lives for the life of this menu; each Open that shows the equipment set subscribes
  /// this menu to it and sets it up again.
  /// </summary>
  private EquipmentSet.Manager m_equipmentSetManager = new EquipmentSet.Manager();

  [SerializeField] private Transform m_SetRoot;
  /// <summary>
  /// Read only inside Open, so SetCloseEquipmentSet must be called before Open to hide the
  /// equipment set.
  /// </summary>
  private bool m_isCloseEquipmentSet = false;
  //装備セット関連
  void EquipmentSet.IManagerObserver.OnLoadEquipmentSet(UnitModel.Param unit)
  {
    // The loaded set replaces the menu's unit, so later handlers such as SetFavorite and the
    // costume menu work on the unit with the loaded equipment.
    m_Unit = unit;
    Util.SafeInvoke(m_OnLoadEquipmentSet, unit);
  }

  void EquipmentSet.IManagerObserver.OnExBoardClose(UI_ExBoard.CloseType closeType, int slot, ExBoardModel.Param e,ExBoardTreeListModel.Board board)
  {
    // Closing the board without a result (None) does not notify the owner.
    if (closeType != UI_ExBoard.CloseType.None) {
      Util.SafeInvoke(m_OnClickExBoardChange);
    }
  }

  void EquipmentSet.IManagerObserver.OnClickWeaponChange()
  {
    Util.SafeInvoke(m_OnClickWeaponChange, this);
  }

  void EquipmentSet.IManagerObserver.OnClickAccessoryChange(int index)
  {
    Util.SafeInvoke(m_OnClickAccessoryChange,this,index);
  }

  public void SetCloseEquipmentSet(bool isClose) {
    m_isCloseEquipmentSet = isClose;
  }

  /// <summary>
  /// The arguments of the last Open, kept so the costume-change callback can call Open again with
  /// the same button options.
  /// </summary>
  private bool m_OpenEnableJoin = true;
  private bool m_OpenEnableLeave = true;
  private bool m_OpenDisableButton = false;
  private bool m_OpenDiableSoul = false;

  public void Open(UnitModel.Param unit, bool enableJoin = true, bool enableLeave = true, bool disableButton = false, bool diableSoul = false)
  {
    m_OpenEnableJoin = enableJoin;
    m_OpenEnableLeave = enableLeave;
    m_OpenDisableButton = disableButton;
    m_OpenDiableSoul = diableSoul;

    m_Unit = unit;

    m_NameLabel.text = m_Unit.Name;
    m_LvLabel.text = m_Unit.Level.ToString();

    if (m_BtnCostumeChange != null)
    {
      // The costume button is shown only outside the tutorial and only once the player's
      // card-change feature is open.
      bool isCostumeChangeOpen = (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false) 
        && Singleton<GlobalDataManager>.I.m_Player.info.isCardChangeOpen;
      m_BtnCostumeChange.gameObject.SetActive(isCostumeChangeOpen);
    }

    if (m_SprCostumeTxt != null)
    {
      m_SprCostumeTxt.gameObject.SetActive(m_Unit.Card.IsCharaChange);
    }

    if (m_SprModelTxt != null)
    {
      m_SprModelTxt.gameObject.SetActive(!m_Unit.Card.IsCharaChange);
    }

    // Each Open destroys the previous list item and loads a fresh one from Resources, so only one
    // item sits under m_ParentUnitListItem.
    if (m_UnitListItem != null)
    {
      Destroy(m_UnitListItem.gameObject);
      m_UnitListItem = null;
    }

    GameObject item = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
    item.transform.parent = m_ParentUnitListItem.transform;
    item.transform.localScale = Vector3.one;
    item.transform.localPosition = Vector3.zero;
    m_UnitListItem = item.GetComponent<UI_UnitListItem>();

    m_UnitListItem.Open(m_Unit,UI_UnitListItem.ParamShowType.None);

    m_UnitListItem.m_OnClick = delegate( UI_UnitListItem item_arg ) {
      if (m_OnClickUnit != null) {
        m_OnClickUnit();
      }

      // When the detail screen closes, the favorite buttons are refreshed because the favorite
      // flag may have changed there.
      Singleton<OutGameManager>.I.Menu.OpenUnitDetail( item_arg.m_Unit, delegate() {
        m_ObjButtonFavorite.SetActive(!m_Unit.Card.favorite);
        m_ObjButtonUnFavorite.SetActive(m_Unit.Card.favorite);
      } );
    };

    // 部族
    SetupTribe(m_Unit, m_LabelTribe);

    // 進化
    if (m_SpriteEvoPotential != null)
    {
      m_SpriteEvoPotential.gameObject.SetActive(m_Unit.Card.IsEnableShowEvolvPotential);
    }

    // チュートリアル中の処理
    m_ButtonChangeWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponChange());
    m_ButtonSoulBoard.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnUnitEnhance());

    // コネクトのボタンなどフィールドで変更できないボタンの処理
    bool btnEnable = !(disableButton || unit.Card.IsInExplore);
    if (m_ButtonJoin != null)
    {
      EnableButton(m_ButtonJoin, enableJoin);
    }
    if (m_ButtonLeave != null)
    {
      EnableButton(m_ButtonLeave, enableLeave);
    }

    // 装備・武器ボタンの処理
    if (btnEnable == false)
    {
      // With diableSoul only the soul board is disabled and weapon change stays available; the
      // costume button keeps whatever state it had.
      if(diableSoul){
        EnableButton(m_ButtonChangeWeapon, true);
        DisableSoulButtons();
      }else{
        
        DisableButtons();
      }
    }
    else
    {
      EnableButton();
    }

    // いろいろ
    if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(u => u.UcId == unit.UcId) != null)
    {
      m_ObjButtonFavorite.SetActive(!m_Unit.Card.favorite);
      m_ObjButtonUnFavorite.SetActive(m_Unit.Card.favorite);
    }
    else
    {
      m_ObjButtonFavorite.SetActive(false);
      m_ObjButtonUnFavorite.SetActive(false);
    }

    // buttonParent is the anchor for the next section; each section that opens is anchored to it
    // and then becomes the new anchor, so the shown sections stack in order.
    Transform buttonParent = m_Original.GetAnchorTarget();

    // 装備セット
    m_Set.Close();
    // The equipment set is skipped while exploring, during the tutorial, or when
    // SetCloseEquipmentSet(true) was called beforehand.
    bool openEquipment = !unit.Card.IsInExplore 
                         && !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()
                         && !m_isCloseEquipmentSet;
    if (openEquipment)
    {
      m_Set.Open(this, unit);
      m_Set.SetAnchorTarget(buttonParent);
      buttonParent = m_Set.GetAnchorTarget();
    }

    // 転職
    bool openClass = !(disableButton 
                       || unit.Card.IsInExplore 
                       || Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()
                       || unit.Card.IsDefaultAdvancedJob());
    m_UIAdvancedJob.Close();
    // The advanced-job section appears only while the job level is below its maximum, for example
    // level 2 of 3 but not 3 of 3.
    if (openClass && unit.Card.advancedJobInfo.level < unit.Card.advancedJobInfo.maxLevel)
    {
      m_UIAdvancedJob.Open(this, unit);
      m_UIAdvancedJob.SetAnchorTarget(buttonParent);
      buttonParent = m_UIAdvancedJob.GetAnchorTarget();
    }
    // 上級職変更
    m_UIStyle.Close();
    // The style section appears once any advanced-job level is reached, so both sections show for
    // a unit at level 1 of 3.
    if (openClass && unit.Card.advancedJobInfo.level > 0)
    {
      m_UIStyle.Open(this, unit);
      m_UIStyle.SetAnchorTarget(buttonParent);
      buttonParent = m_UIStyle.GetAnchorTarget();
    }

    // サイズ調整
    m_SpriteBg.height = (int)(m_Original.transform.localPosition.y - (buttonParent.parent.localPosition.y + buttonParent.localPosition.y) + m_PaddingBottom);

    //装備セットを開く
    if (openEquipment) OpenEquipmentSet();

    // Background
    if (!m_SpriteBg.gameObject.activeSelf)
    {
      m_SpriteBg.gameObject.SetActive(true);
    }
  }

  private void OpenEquipmentSet()
  {
    OutGameManager outGameMng = Singleton<OutGameManager>.I;

    m_equipmentSetManager.Subscribe(this);
    // The manager's UI is placed under this panel and told whether the top and bottom menus are
    // both active and on screen, so it can lay out around them.
    m_equipmentSetManager.Setup(new EquipmentSet.InitializeParameter
    {
      unit = m_Unit,
      masterData = new EquipmentSet.MasterDataModel{player = Singleton<GlobalDataManager>.I.m_Player },
      uiParent = m_panel.transform,
      isFooterVisible = (outGameMng.Menu.IsActiveBottomMenu() && outGameMng.Menu.IsInScreenBottomMenu),
      isHeaderVisible = (outGameMng.Menu.IsActiveTopMenu() && outGameMng.Menu.isInScreenTopMenu),
      resourcesOwner = outGameMng.CachedResourcesOwnerObject
    }, () =>
    {
      // Opening waits for setup to finish, so the set only appears once its data is ready.
      m_equipmentSetManager.Open(m_SetRoot, m_SpriteBg.gameObject);
    });
  }

  // 部族
  private void SetupTribe(UnitModel.Param unit, UILabel label)
  {
    var tribes = unit.Card.TribeNames;
    // Only the first tribe name is shown; with no tribes the label is cleared.
    label.text = Util.Empty(tribes) == false ? tribes[0] : string.Empty;
  }

  private void DisableButton()
  {
    m_ButtonChangeWeapon.isEnabled = false;
    m_ButtonSoulBoard.isEnabled = false;
    foreach (UISprite sp in m_ButtonChangeWeapon.GetComponentsInChildren<UISprite>())
    {
      sp.color = m_ButtonChangeWeapon.disabledColor;
    }

    foreach (UISprite sp in m_ButtonSoulBoard.GetComponentsInChildren<UISprite>())
    {
      sp.color = m_ButtonSoulBoard.disabledColor;
    }

    if (m_BtnCostumeChange != null)
    {
      m_BtnCostumeChange.isEnabled = false;

      foreach (UISprite sp in m_BtnCostumeChange.GetComponentsInChildren<UISprite>())
      {
        sp.color = m_BtnCostumeChange.disabledColor;
      }
    }
  }

  private void EnableButtons()
  {
    EnableButton(m_ButtonChangeWeapon, true);
    EnableButton(m_ButtonSoulBoard, true);
    EnableButton(m_BtnCostumeChange, true);

    if (m_ButtonJoin != null)
    {
      EnableButton(m_ButtonJoin, true);
    }
    if (m_ButtonLeave != null)
    {
      EnableButton(m_ButtonLeave, true);
    }
  }

  private void DisableButtons()
  {
    EnableButton(m_ButtonChangeWeapon, false);
    EnableButton(m_ButtonSoulBoard, false);
    EnableButton(m_BtnCostumeChange, false);
  }
  private void DisableSoulButtons(){
    EnableButton(m_ButtonSoulBoard, false);
  }

  /// <summary>
  /// Besides isEnabled, every child sprite is tinted with the button's disabled or default color so
  /// the look matches the state.
  /// </summary>
  private void EnableButton(UIButton button, bool enable)
  {
    button.isEnabled = enable;
    foreach (UISprite sp in button.GetComponentsInChildren<UISprite>())
    {
      sp.color = (enable == false) ? button.disabledColor : button.defaultColor;
    }
  }
  /// <summary>
  /// Turns weapon change, soul board and (if present) costume change back on and restores their
  /// default colors; join and leave buttons are not touched.
  /// </summary>
  private void EnableButton()
  {
    m_ButtonChangeWeapon.isEnabled = true;
    m_ButtonSoulBoard.isEnabled = true;
    foreach (UISprite sp in m_ButtonChangeWeapon.GetComponentsInChildren<UISprite>())
    {
      sp.color = m_ButtonChangeWeapon.defaultColor;
    }

    foreach (UISprite sp in m_ButtonSoulBoard.GetComponentsInChildren<UISprite>())
    {
      sp.color = m_ButtonSoulBoard.defaultColor;
    }

    if (m_BtnCostumeChange != null)
    {
      m_BtnCostumeChange.isEnabled = true;

      foreach (UISprite sp in m_BtnCostumeChange.GetComponentsInChildren<UISprite>())
      {
        sp.color = m_BtnCostumeChange.defaultColor;
      }
    }
  }

  private void OnButton( GameObject buttonObj )
  {
    // Buttons are matched by GameObject name, so renaming a button in the scene stops its case
    // from matching.
    switch( buttonObj.name )
    {
    case "Button Weapon Change":

      if (m_OnClickWeaponChange != null) {
        m_OnClickWeaponChange(this);
      }

      break;

    case "Button Show Enhance Tree":
      if (m_OnClickShowEnhanceTree != null) {
        m_OnClickShowEnhanceTree( this );
      }
      break;

    case "Button Close":
      // The equipment-set UI is closed before the owner is told the menu is closing.
      m_equipmentSetManager.Close();
      Util.SafeInvoke(m_OnClose, this);
      break;

    case "Button Costume Change":
      OpenCostumeChangeMenu();
      break;
    case "Button Favorite":
      SetFavorite( true );
      break;
    case "Button UnFavorite":
      SetFavorite( false );
      break;
    }
  }

  private void OnButtonJoin( GameObject buttonObj )
  {
    // Joining always closes the menu afterward; the join callback runs first.
    if (m_OnClickButtonJoin != null) {
      m_OnClickButtonJoin( this );
    }
    if (m_OnClose != null) {
      m_OnClose( this );
    }
  }

  private void OnButtonLeave( GameObject buttonObj )
  {
    // Leaving also closes the menu, after the leave callback.
    if (m_OnClickButtonLeave != null) {
      m_OnClickButtonLeave( this );
    }
    if (m_OnClose != null) {
      m_OnClose( this );
    }
  }

  // お気に入りの設定、解除
  private void SetFavorite( bool enable )
  {
    if( !Singleton<OutGameManager>.IsValid() ) { return; }

    // Marks that a favorite changed, which the out-game manager reads elsewhere.
    Singleton<OutGameManager>.I.IsUpdateCardFavorite = true;

    string ucId = m_Unit.Card.ucId;
    // The flag is set on the current deck's copy right away, before the server request, so the
    // local data already shows the new value.
    Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find( u => u.ucId == ucId ).Card.favorite = enable;

    Singleton<OutGameManager>.I.RequestCardUpdateFavorite( delegate(){
      Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
      // After the decks refresh, m_Unit is looked up again by ucId so the menu holds the refreshed
      // object, and the buttons flip so only the opposite action is offered.
      m_Unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find( u => u.ucId == ucId );
      m_ObjButtonFavorite.SetActive(!enable);
      m_ObjButtonUnFavorite.SetActive(enable);
    } );
  }

  /// <summary>
  /// 衣装変更メニュー
  /// </summary>
  private bool isTopMenuOpen;
  /// <summary>
  /// These record whether the top and bottom menus were on screen when the costume menu opened, so
  /// its callback can bring back only those that were hidden.
  /// </summary>
  private bool m_isBottomMenuOpen;
  private void OpenCostumeChangeMenu()
  {
    if (m_Unit == null) { return; }

    if (!Singleton<OutGameManager>.IsValid()) { return; }

    // トップメニューが開いていたら閉じる
    isTopMenuOpen = Singleton<OutGameManager>.I.Menu.isInScreenTopMenu;
    if (isTopMenuOpen)
    {
      // Menus are moved out at once (duration 0) and later moved back in over 1 second.
      Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);
    }

    // ボトムメニューが開いていたら閉じる
    m_isBottomMenuOpen = Singleton<OutGameManager>.I.Menu.IsInScreenBottomMenu;
    if (m_isBottomMenuOpen)
    {
      Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0f);
    }

    // 衣装変更前のユニットの武器ID
    ulong beforeWeaponId = 0;
    // Stays 0 when the unit has no weapon, so after the change any non-zero default weapon id
    // counts as a new weapon.
    if (m_Unit.Weapon != null)
    {
      beforeWeaponId = (ulong)m_Unit.Weapon.weaponId;
    }

    // 衣装変更メニュー表示
    Singleton<OutGameManager>.I.Menu.OpenCostumeMenu(m_Unit, transform, delegate(UnitModel.Param unit)
    {
      // 表示
      if (isTopMenuOpen)
      {
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
      }

      if (m_isBottomMenuOpen)
      {
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1f);
      }

      if (unit != null)
      {
        // The menu is rebuilt for the returned unit with the options of the last Open.
        Open(unit, m_OpenEnableJoin, m_OpenEnableLeave, m_OpenDisableButton, m_OpenDiableSoul);

        Util.SafeInvoke(m_OnClickCostumeChange);

        // The dialog appears only when the new weapon is an unowned default (UwId 0) with a
        // different id; for example, before id 5 and after id 3 asks the player, while id 5 again
        // does not.
        if (unit != null && unit.Weapon != null && unit.Weapon.UwId == 0 && unit.Weapon.weaponId != (long)beforeWeaponId)
        {
          // 武器が強制的にデフォルト武器に変更された場合は、武器変更画面を開く
          string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COSTUME_WEAPON_CHANGE_DEFAULT), unit.Weapon.name);
          Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result ret)
          {
            if (ret == Dialog.Result.Yes)
            {
              // Choosing Yes goes on to the owner's weapon-change flow.
              Util.SafeInvoke(m_OnClickWeaponChange, this);
            }
          });
        }
      }
    });
  }

  public Transform GetBaseTransform()
  {
    // The background sprite is the root that callers can position or anchor against.
    return m_SpriteBg.transform;
  }

  public void SubscribeEquipmentSetEvent(EquipmentSet.IManagerObserver observer)
  {
    // Lets other objects receive the same equipment-set events as this menu.
    m_equipmentSetManager.Subscribe(observer);
  }

  public void OnCompleteClassChange()
  {
    // The callback is cleared before it runs, so it fires once per registration, and a new
    // callback set during the call is kept.
    var onCompleteAdvanceJob = m_OnCompleteAdvanceJob;
    m_OnCompleteAdvanceJob = null;
    Util.SafeInvoke(onCompleteAdvanceJob);
  }
}
