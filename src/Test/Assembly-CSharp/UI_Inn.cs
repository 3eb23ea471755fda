/*
 * Drives several nested states of the inn screen. The weapon-sell state gathers the weapons
 * equipped in the player's decks and opens a sell list that can switch to an accessory list. Each
 * list confirms the sale in a Yes/No dialog, sends a sell request and rebuilds itself from the
 * server's reply. The exit state plays the shop's Out animation and returns to the inn top. The
 * costume-change state and the equipment-set state blur the inn background camera and hand control
 * to a menu whose close callbacks pick the next state. The combine state fetches weapon and
 * accessory stock before it opens its base-weapon selection.
 */
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

public partial class UI_Inn : UIController
{
    public partial class State_WeaponSell : State_Base
    {
        /// <summary>
        /// Builds the weapon-sell screen and binds every callback on both the weapon list and the
        /// accessory list. It is called again after a sale, a storage switch or a return from the
        /// accessory side, so each run replaces the earlier handlers instead of adding to them.
        /// </summary>
        private void OpenSelectWeapon()
        {
            // Collects the units across all decks whose uwId is not "0". These units are passed to
            // the list as the equipped set, and the No path of the confirm dialog reuses them.
            List<UnitModel.Param> equipments = new List<UnitModel.Param>();
            Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck => {
                var x = from u in deck.units where u.uwId != "0" select u;
                equipments.AddRange(x);
            });
            owner.m_WeaponSellList.gameObject.SetActive(true);
            owner.m_WeaponSellList.UpdateMoney(0);
            owner.m_WeaponSellList.Open(owner.m_WeaponSellList.StockWeapons, Vector3.zero, equipments, null, false);
            // Removing a weapon from a unit in the list hands that unit back to the owner, which
            // gives the inn character its default weapon.
            owner.m_WeaponSellList.m_OnWeaponUnEquip = (weapon, unit) => {
                owner.SetDefaultWeaponInnCharacter(weapon, unit);
            };
            // Closing the list with nothing selected goes back to the weapon top state. With a
            // selection, a confirm dialog is built, and the sale is sent only if the player
            // answers Yes.
            owner.m_WeaponSellList.m_OnClose = (weapon) => {
                var selectWeapons = owner.m_WeaponSellList.m_SelectWeapons;
                if (selectWeapons == null || selectWeapons.Count == 0)
                {
                    owner.m_StateContext.ChangeState(State.WeaponTop);
                }
                else
                {
                    string message = String.Empty;

                    // With one weapon, the confirm text names it and shows its own sMoney. With
                    // more, the text lists them grouped by rarity and shows the summed price.
                    if (selectWeapons.Count == 1)
                    {
                        var param = selectWeapons[0];
                        message += String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_CONFIRM), param.name, param.sMoney);
                    }
                    else
                    {
                        var sellMoney = 0;
                        // Sorts by rarity, highest first, so each rarity heading is written once
                        // above its group.
                        selectWeapons.Sort((a, b) => b.rarity - a.rarity);
                        selectWeapons.ForEach(x => sellMoney += x.sMoney);
                        string weaponNames = string.Empty;
                        var rarity = -1;
                        foreach (var select in selectWeapons)
                        {
                            // A heading is written only when the rarity changes and is below 6.
                            // Example: rarities 5, 5, 3 give the rarity-5 heading, two names, a
                            // blank line, the rarity-3 heading and one name. Weapons of rarity 6
                            // or more are sorted first but get no heading. Because rarity stays -1
                            // while they are listed, the first heading after them gets no blank
                            // line before it.
                            if (select.rarity != rarity && select.rarity < 6)
                            {
                                if (rarity != -1)
                                {
                                    weaponNames += "\n";
                                }
                                // The heading text is picked by offset from RARITY_N. Rarity 1
                                // uses RARITY_N itself, and rarity 3 uses RARITY_N + 2.
                                weaponNames += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RARITY_N + (select.rarity - 1)) + "\n";
                                rarity = select.rarity;
                            }

                            weaponNames += String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_NAME), select.name) + "\n";
                        }
                        weaponNames += "\n";
                        message += String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_CONFIRM_MULTI), weaponNames, sellMoney);
                    }

                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message
                        , sel =>
                        {
                            // On No, the list reopens with the stored equipment set and the player
                            // can change the selection. The selection is not sent.
                            if (sel == Dialog.Result.No)
                            {
                                owner.m_WeaponSellList.Open(owner.m_WeaponSellList.StockWeapons, Vector3.zero, owner.m_WeaponSellList.m_Equipments, null, false);
                                return;
                            }
                            DeckSellWeaponSendParam sendMsg = new DeckSellWeaponSendParam();
                            // The storage number goes into the request together with the selected
                            // weapons, so the server sells from whichever storage the list is
                            // showing.
                            sendMsg.SetMaterialUwIds(selectWeapons, owner.m_WeaponSellList.StorageNo);
                            RequestWeaponSell(sendMsg, selectWeapons);
                        }
                        , true);
                }
            };
            // Swaps to the accessory list. Resume, Setup and ReOpen are called before the weapon
            // list is hidden.
            owner.m_WeaponSellList.m_OnSwitchAccessory = () =>
            {
                owner.m_AccessoryEditList.gameObject.SetActive(true);
                owner.m_AccessoryEditList.Resume();
                owner.m_AccessoryEditList.Setup();
                owner.m_AccessoryEditList.ReOpen();
                owner.m_WeaponSellList.gameObject.SetActive(false);
            };
            // A storage switch rebuilds the whole screen by calling this method again. The weapon
            // list's OnDestroy is called before the list is reactivated, so the rebuilt content
            // starts from the new storage.
            owner.m_WeaponSellList.m_OnSwitchStorage = () =>
            {
                SwitchStorage();
                owner.m_AccessoryEditList.gameObject.SetActive(false);
                owner.m_WeaponSellList.OnDestroy();
                owner.m_WeaponSellList.gameObject.SetActive(true);
                OpenSelectWeapon();
            };
            // Replaces any handler left from another state with one that does nothing.
            owner.m_WeaponSellList.m_OnUpdateWeapon = (weapon) =>
            {
            };
            // The accessory list is set up but kept hidden, so the weapon list is what shows when
            // this method opens the screen.
            owner.m_AccessoryEditList.gameObject.SetActive(false);
            owner.m_AccessoryEditList.Setup();
            // Mirrors the weapon close handler. An empty selection returns to the weapon top
            // state. With several accessories, the text shows only their count and summed sMoney,
            // with no names.
            owner.m_AccessoryEditList.m_OnClose = (accessory) =>
            {
                var selectAccessories = owner.m_AccessoryEditList.GetSelectedList();
                if (selectAccessories == null || selectAccessories.Count == 0) {
                    owner.m_StateContext.ChangeState(State.WeaponTop);
                } else {
                    String message = String.Empty;
                    if (selectAccessories.Count == 1) {
                        AccessoryModel.Param param = selectAccessories[0];
                        message = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_CONFIRM), param.name, param.sMoney);
                    } else {
                        int sellMoney = 0;
                        selectAccessories.ForEach(x => sellMoney += x.sMoney);
                        message = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_CONFIRM_MULTI), selectAccessories.Count, sellMoney);
                    }
                    // On No, the accessory list reopens without sending anything. On Yes, the sale
                    // request carries the accessory list's storage number.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel => {
                    if(sel == Dialog.Result.No)
                    {
                        owner.m_AccessoryEditList.ReOpen();
                        return;
                    }
                    DeckSellAccessorySendParam sendMsg = new DeckSellAccessorySendParam();
                    sendMsg.SetMaterialUaIds(selectAccessories, owner.m_AccessoryEditList.StorageNo);
                    RequestAccessorySell(sendMsg, selectAccessories);
                    }, false);
                }
            };
            // Stored here for the No path of the weapon dialog and for the switch back from
            // accessories. Those callbacks run only after this method returns, so the field is
            // already set by then.
            owner.m_WeaponSellList.m_Equipments = equipments;
            // Returning to weapons reopens the weapon list with the stored equipment set. The
            // weapon screen is not rebuilt.
            owner.m_AccessoryEditList.m_OnSwitchWeapon = () => {
                owner.m_AccessoryEditList.gameObject.SetActive(false);
                owner.m_WeaponSellList.gameObject.SetActive(true);
                owner.m_WeaponSellList.Open(owner.m_WeaponSellList.StockWeapons, Vector3.zero, owner.m_WeaponSellList.m_Equipments, null, false);
            };
            // Unlike the weapon-side storage switch, this one refreshes only the accessory list in
            // place and keeps it visible.
            owner.m_AccessoryEditList.m_OnSwitchStorage = () => {
                SwitchStorage();
                owner.m_AccessoryEditList.gameObject.SetActive(true);
                owner.m_AccessoryEditList.Setup();
                owner.m_AccessoryEditList.Resume();
                owner.m_AccessoryEditList.ReOpen();
                owner.m_WeaponSellList.gameObject.SetActive(false);
            };
            owner.m_AccessoryEditList.m_OnUpdateAccessory = (accessory) =>
            {
            };
            // After an accessory sale, the success dialog sets this flag and calls this method
            // again. The flag is cleared and the switch handler moves the screen straight to the
            // accessory list, so the player stays where the sale began.
            if (owner.m_AccessoryEditList.isChangedAccessoryMode)
            {
                owner.m_AccessoryEditList.isChangedAccessoryMode = false;
                owner.m_WeaponSellList.m_OnSwitchAccessory();
            }
        }

        /// <summary>
        /// Sends a weapon sale. The FrontalCollider flag stays set until the reply is handled. Each
        /// reply path clears it, apart from a retry, which sets it again.
        /// </summary>
        private void RequestWeaponSell(DeckSellWeaponSendParam sendParam, List<WeaponModel.Param> weapons)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<NetworkManager>.I.Request<DeckSellWeaponSendParam, DeckSellWeaponModel>( 
                DeckSellWeaponModel.URL,
                sendParam,
                delegate(DeckSellWeaponModel ret) {
                    switch (ret.Error) {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // The server's reply gives the new gold total, the amount earned and the
                        // new weapon stock. They are applied before the decks are refreshed, so
                        // the refresh sees the new stock.
                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        owner.m_WeaponSellList.UpdateMoney(ret.result.sellMoney);
                        owner.m_AccessoryEditList.UpdateGoldLabel();
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        owner.m_WeaponSellList.StockWeapons = ret.result.weapons;
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        // Clears the weapon list's current content. OpenSelectWeapon runs when the
                        // report dialog is dismissed, and it rebuilds the screen from the
                        // refreshed decks.
                        owner.m_WeaponSellList.OnDestroy();
                        Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0f);
                        string text = string.Empty;
                        if (weapons.Count == 1)
                        {
                            string name = weapons[0].name;
                            text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_REPORT), name, ret.result.sellMoney);
                        }
                        else
                        {
                            text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_REPORT_MULTI), weapons.Count, ret.result.sellMoney);
                        }
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, text, delegate(Dialog.Result s)
                        {
                            OpenSelectWeapon();
                        }, false);
                        break;
                    // These two error codes close the dialog and return to the weapon top state
                    // without retrying.
                    case App.Network.Error.ERR_DECK_EMPTY_WEAPON_ID:
                    case App.Network.Error.ERR_DECK_NOT_SELL_WEAPON:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate (Dialog.Result s) {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            owner.m_StateContext.ChangeState(State.WeaponTop);
                        });
                        break;
                    default:
                        // Any other error offers a retry. Yes resends the same parameters, and No
                        // leaves for the fatal scene.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result s) {
                            if (s == Dialog.Result.Yes) {
                                RequestWeaponSell(sendParam, weapons);
                                return;
                            }
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        });
                        break;
                    }
                },
                string.Empty
            );
        }

        /// <summary>
        /// Sends an accessory sale and handles the reply the same way as the weapon sale. The
        /// weapon list's money display also gets the amount earned.
        /// </summary>
        private void RequestAccessorySell(DeckSellAccessorySendParam sendParam, List<AccessoryModel.Param> accessories)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<NetworkManager>.I.Request<DeckSellAccessorySendParam, DeckSellAccessoryModel>(
                DeckSellAccessoryModel.URL,
                sendParam,
                delegate (DeckSellAccessoryModel ret) {
                    switch (ret.Error) {
                    case App.Network.Error.None:
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        owner.m_WeaponSellList.UpdateMoney(ret.result.sellMoney);
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        // Replaces the accessory stock with the server's list before the decks are
                        // refreshed.
                        owner.m_AccessoryEditList.StockAccessories = ret.result.accessories;
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0f);
                        string text = string.Empty;
                        if (accessories.Count == 1)
                        {
                            AccessoryModel.Param param = accessories[0];
                            string name = param.name;
                            text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_REPORT), name, ret.result.sellMoney);
                        }
                        else
                        {
                            text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_REPORT_MULTI), accessories.Count, ret.result.sellMoney);
                        }
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, text, delegate (Dialog.Result s)
                        {
                            // Sets the flag that makes OpenSelectWeapon switch straight back to
                            // the accessory list.
                            owner.m_AccessoryEditList.isChangedAccessoryMode = true;
                            OpenSelectWeapon();
                        }, false);
                        // Runs as soon as the report dialog is opened, before the player dismisses
                        // it, so the accessory list is set up again from the new stock.
                        owner.m_AccessoryEditList.Setup();
                        break;
                    // Handles the same two error codes as the weapon sale: an OK dialog, then a
                    // return to the weapon top state.
                    case App.Network.Error.ERR_DECK_EMPTY_WEAPON_ID:
                    case App.Network.Error.ERR_DECK_NOT_SELL_WEAPON:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate (Dialog.Result s) {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            owner.m_StateContext.ChangeState(State.WeaponTop);
                        });
                        break;
                    default:
                        // Yes resends the same accessory request. No clears the collider and
                        // leaves for the fatal scene.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result s) {
                            if (s == Dialog.Result.Yes) {
                                RequestAccessorySell(sendParam, accessories);
                                return;
                            }
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        });
                        break;
                    }
                },
                string.Empty
            );
        }

        /// <summary>
        /// Clears and hides both lists before the base close, so the next state starts without
        /// them.
        /// </summary>
        public override void Close(State nextState, Action onComplete)
        {
            owner.m_WeaponSellList.ClearList();
            owner.m_WeaponSellList.gameObject.SetActive(false);
            owner.m_AccessoryEditList.ClearList();
            owner.m_AccessoryEditList.gameObject.SetActive(false);

            base.Close(nextState, onComplete);
        }
    }
    /// <summary>
    /// Leaves the weapon shop. The top and bottom menus close and the inn place is hidden. The
    /// shop's Out animation plays, and its completion callback moves the state to the inn top.
    /// </summary>
    public class State_WeaponExit : State_Base
    {
        public State_WeaponExit() : base()
        {
        }

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
            owner.m_PlaceInn.SetActive(false);
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Out, () => owner.m_StateContext.ChangeState(State.InnTop));
        }

        public override void Close(State nextState, Action onComplete)
        {
            base.Close(nextState, onComplete);
        }
    }

    /// <summary>
    /// Opens the costume menu for the current inn unit over a blurred background, then returns to
    /// the inn top when the menu closes.
    /// </summary>
    public class State_CostumeChange : State_Base
    {
        /// <summary>
        /// Length of the background blur in OpenImpl.
        /// </summary>
        private float moveTime = 0.3f;

        public State_CostumeChange() : base()
        {
        }

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            // SetOverAll(true) is set before the coroutine starts and cleared only after the blur
            // finishes and the costume menu is opened.
            owner.SetOverAll(true);
            owner.StartCoroutine(OpenImpl());
        }

        private IEnumerator OpenImpl()
        {
            // Adds a new blur component to the inn background camera and waits until its value
            // reaches 0.5 over moveTime.
            BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
            yield return owner.StartCoroutine(owner.ExecuteBlurAndAlpha(blur, new BlurConfig { valueTo = 0.5f, time = this.moveTime }));

            // Records the weapon id from before the costume change. It stays 0 when there is no
            // unit or no weapon, and then any weapon with a nonzero id counts as changed.
            ulong beforeWeaponId = 0;
            if (owner.m_InnCurrentUnit != null && owner.m_InnCurrentUnit.Weapon != null) {
                beforeWeaponId = (ulong)owner.m_InnCurrentUnit.Weapon.weaponId;
            }

            bool isOpenWeaponChangeDialog = false;
            Singleton<OutGameManager>.I.Menu.OpenCostumeMenu(owner.m_InnCurrentUnit, owner.transform, (u) =>
            {
                // The callback changes the state to the inn top first. The dialog below then opens
                // after that state change.
                owner.m_StateContext.ChangeState(State.InnTop);

                // The offer to go to weapon edit appears only when the unit now holds a weapon
                // with UwId 0 whose id differs from the recorded one.
                if (u != null && u.Weapon != null && u.Weapon.UwId == 0 && u.Weapon.weaponId != (long)beforeWeaponId) {
                    string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COSTUME_WEAPON_CHANGE_DEFAULT), u.Weapon.name);
                    isOpenWeaponChangeDialog = true;
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, ret => {
                        // When the answer arrives, the dialog acts only if the scene is still the
                        // inn. Yes moves to weapon edit, and either answer brings the bottom menu
                        // back.
                        if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Inn) {
                            if (ret == Dialog.Result.Yes) {
                                owner.m_StateContext.ChangeState(State.InnWeaponEdit);
                            }
                            Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1.0f);
                        }
                    }, false);
                }

                // When no dialog was opened, the bottom menu comes back at once. When one was
                // opened, its answer handler brings the menu back instead.
                if (!isOpenWeaponChangeDialog) {
                    Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1.0f);
                }
            }, false);

            // Runs right after the costume menu opens. It does not wait for that menu's close
            // callback.
            owner.SetOverAll(false);
        }
    }

    /// <summary>
    /// Shows the unit menu for the inn character at placement 0 over a blurred background. It
    /// subscribes to its equipment-set events and sends weapon, accessory and enhance-tree actions
    /// to the owner's editors.
    /// </summary>
    public class State_EquipmentSet : State_Base, EquipmentSet.IManagerObserver
    {
        private const float BLUR_TIME = 0.3f;
        /// <summary>
        /// The ucId of the unit opened in Open. Each Refresh uses it to look the unit up again in
        /// global data, so the menu reflects changes made in the editors.
        /// </summary>
        private string m_ucId;

        public State_EquipmentSet() : base()
        {
        }

        void EquipmentSet.IManagerObserver.OnLoadEquipmentSet(UnitModel.Param unit)
        {
            // Sets the global force-update flag for the inn character after an equipment set is
            // loaded.
            Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate = true;
        }

        void EquipmentSet.IManagerObserver.OnExBoardClose(UI_ExBoard.CloseType closeType, int slot, ExBoardModel.Param exBoard, ExBoardTreeListModel.Board board) { }
        void EquipmentSet.IManagerObserver.OnClickWeaponChange() { }
        void EquipmentSet.IManagerObserver.OnClickAccessoryChange(int index) { }

        public override void Open()
        {
            // Captures the ucId once when the state opens, from the character at placement index
            // 0.
            m_ucId = owner.GetCharacterInfoByPlacementIndex(0).m_Unit.ucId;

            owner.m_unitMenu.m_OnClose = OnEnd;
            owner.m_unitMenu.m_OnClickWeaponChange = OnClickWeaponChange;
            owner.m_unitMenu.m_OnClickAccessoryChange = OnClickAccessoryChange;
            owner.m_unitMenu.m_OnClickShowEnhanceTree = OnClickShowEnhanceTree;
            owner.m_unitMenu.m_OnCompleteAdvanceJob = OnCompleteAdvanceJob;
            owner.m_unitMenu.m_OnClickCostumeChange = Refresh;
            // Cleared, so this state handles no ExBoard change from the menu.
            owner.m_unitMenu.m_OnClickExBoardChange = null;
            // After an equipment set loads, the inn character's weapon is reloaded from the unit
            // found in global data by ucId.
            owner.m_unitMenu.m_OnLoadEquipmentSet = (unit) => {
                owner.LoadCharacterWeapon(owner.FindUnitFromGlobal(m_ucId), unit.Weapon, null);
            };

            owner.SetOverAll(true);
            owner.StartCoroutine(OpenImp());
        }

        /// <summary>
        /// Blurs the background and fades alpha. Refresh then opens the menu, and after one
        /// end-of-frame wait the menu is shown.
        /// </summary>
        private IEnumerator OpenImp()
        {
            BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
            yield return owner.StartCoroutine(owner.ExecuteBlurAndAlpha(blur, new BlurConfig { time = BLUR_TIME, valueTo = 0.5f, doChangeAlpha = true }));
            owner.SetOverAll(false);

            Refresh();
            yield return new WaitForEndOfFrame();
            SetMenuVisible(true);
        }

        public override void Close(State nextState, Action onComplete)
        {
            owner.SetOverAll(true);
            owner.StartCoroutine(CloseImp(nextState, onComplete));
        }

        /// <summary>
        /// Reuses the blur component added in OpenImp. When nextState is None, the reverse blur is
        /// skipped, but the component is still destroyed and onComplete still runs.
        /// </summary>
        private IEnumerator CloseImp(State nextState, Action onComplete)
        {
            BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();

            if (nextState != State.None)
            {
                yield return owner.StartCoroutine(owner.ExecuteBlurAndAlpha(blur, new BlurConfig {
                time = BLUR_TIME,
                valueFrom = 1.0f,
                blurSpread = 1.0f,
                doChangeAlpha = true
            }));
            }

            UnityEngine.Object.Destroy(blur);
            owner.SetOverAll(false);

            Util.SafeInvoke(onComplete);
        }

        /// <summary>
        /// Reopens the unit menu on a fresh lookup of the unit and subscribes this state to its
        /// equipment-set events again.
        /// </summary>
        private void Refresh()
        {
            owner.m_unitMenu.Open(owner.FindUnitFromGlobal(m_ucId), false, true, false, false);
            owner.m_unitMenu.SubscribeEquipmentSetEvent(this);
        }

        private void SetMenuVisible(bool isVisible)
        {
            owner.m_unitMenu.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Opens the weapon editor for the placement-0 unit and hides the unit menu.
        /// OnCloseEquipmentEdit restores the menu when the editor closes.
        /// </summary>
        private void OnClickWeaponChange(UI_UnitMenu unitMenu)
        {
            owner.m_PlaceInnWeaponEdit.SetActive(true);
            SetMenuVisible(false);
            owner.ShowEquipmentEdit(owner.GetCharacterInfoByPlacementIndex(0).m_Unit, new ShowEquipmentEditConfig(), OnCloseEquipmentEdit);
        }

        /// <summary>
        /// Hides and clears both edit lists and the weapon-edit place, then shows the unit menu
        /// again and refreshes it so the new equipment appears.
        /// </summary>
        private void OnCloseEquipmentEdit()
        {
            owner.m_InnWeaponEditList.ClearList();
            owner.m_InnWeaponEditList.gameObject.SetActive(false);

            owner.m_AccessoryEquipList.ClearList();
            owner.m_AccessoryEquipList.gameObject.SetActive(false);

            owner.m_PlaceInnWeaponEdit.SetActive(false);

            SetMenuVisible(true);
            Refresh();
        }

        /// <summary>
        /// Same as the weapon editor path, but the editor opens in accessory mode at the clicked
        /// slot index.
        /// </summary>
        private void OnClickAccessoryChange(UI_UnitMenu unitMenu, int index)
        {
            owner.m_PlaceInnWeaponEdit.SetActive(true);
            SetMenuVisible(false);
            owner.ShowEquipmentEdit(owner.GetCharacterInfoByPlacementIndex(0).m_Unit, new ShowEquipmentEditConfig{ equipmentType = ShowEquipmentEditConfig.EquipmentType.ACCESSORY, accessoryIndex = index}, OnCloseEquipmentEdit);
        }

        /// <summary>
        /// Hides the unit menu while the enhance tree is shown. When the tree closes, the menu is
        /// shown and refreshed.
        /// </summary>
        private void OnClickShowEnhanceTree(UI_UnitMenu unitMenu)
        {
            SetMenuVisible(false);
            owner.ShowEnhanceTree(owner.GetCharacterInfoByPlacementIndex(0).m_Character, owner.FindUnitFromGlobal(m_ucId), ()=> {
                SetMenuVisible(true);
                Refresh();
            });
        }

        /// <summary>
        /// The menu is made visible one frame later through the coroutine. The handler is assigned
        /// again after Refresh, so the menu keeps it after the Open call.
        /// </summary>
        private void OnCompleteAdvanceJob()
        {
            owner.StartCoroutine(ShowMenuCoroutine());
            Refresh();
            owner.m_unitMenu.m_OnCompleteAdvanceJob = OnCompleteAdvanceJob;
        }

        private IEnumerator ShowMenuCoroutine()
        {
            yield return null;
            SetMenuVisible(true);
        }

        /// <summary>
        /// Hides the menu object and returns to the inn top. Close then runs the reverse blur.
        /// </summary>
        private void OnEnd(UI_UnitMenu unitMenu)
        {
            unitMenu.gameObject.SetActive(false);
            owner.m_StateContext.ChangeState(State.InnTop);
        }
    }

    public partial class State_WeaponCombine : State_Base
    {
        /// <summary>
        /// Key names for read flags, one for the first combine and one for the first extended
        /// combine.
        /// </summary>
        private static string READ_FLG_COMBINE_FIRST = "weapon_combine_first";
        private static string READ_FLG_COMBINE_EXT_FIRST = "weapon_combine_ext_first";

        private WeaponModel.Param m_CustomWeapon;
        private UI_SimpleTalk m_SimpleTalk;

        private List<WeaponModel.Param> m_WeaponCombineCandidatesArmory;
        private List<WeaponModel.Param> m_WeaponCombineCandidatesStorage;
        private List<WeaponModel.Param> m_WeaponMaterialCandidatesArmory;
        private List<WeaponModel.Param> m_WeaponMaterialCandidatesStorage;
        private List<WeaponModel.Param> m_SelectedMaterials;
        private List<AccessoryModel.Param> m_SelectedAccessories;
        private List<string> m_SelectMaterialIds;
        private List<string> m_SelectedAccessoryIds;
        private List<WeaponModel.Param> m_backupSelectedWeapons;
        private List<AccessoryModel.Param> m_backupSelectedAccessories;

        public State_WeaponCombine() : base()
        {
        }

        /// <summary>
        /// Hides the inn place, shows the custom place and plays the Enhance_In animation. It then
        /// fetches custom data and installs a scene-change hook.
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            owner.m_PlaceInn.SetActive(false);
            owner.m_PlaceWeapon.SetActive(true);
            owner.m_PlaceWeaponCustom.SetActive(true);
            owner.m_PlaceWeaponCombine.SetActive(false);
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Enhance_In, null);

            RequestWeaponCustomInfo();
            // Before any scene change, whichever list is active gets to finish its update and
            // calls oncomplete when done. When neither list is active, the change goes ahead at
            // once.
            Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) =>
            {
                if (owner.m_WeaponCustomMaterialList.isActiveAndEnabled)
                {
                    owner.m_WeaponCustomMaterialList.menuButtonWeaponUpdate(oncomplete);
                }
                else if (owner.m_AccessoryCustomList.isActiveAndEnabled)
                {
                    owner.m_AccessoryCustomList.menuButtonAccessoryUpdate(oncomplete);
                }
                else
                {
                    oncomplete();
                }
            };
        }

        /// <summary>
        /// Fetches the weapon and accessory stock used for combining. Base-weapon selection and the
        /// tutorial open only after the data has been stored.
        /// </summary>
        private void RequestWeaponCustomInfo()
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<NetworkManager>.I.Request<WeaponCustomListModel>(WeaponCustomListModel.URL, delegate(WeaponCustomListModel ret)
            {
                App.Network.Error e = ret.Error;
                if (e != App.Network.Error.None)
                {
                    // On error, Yes repeats this request and keeps the collider set. No clears the
                    // collider and leaves for the fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestWeaponCustomInfo();
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // Stores the returned stock in global player data and refreshes the decks
                    // before any selection screen reads them.
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                    Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    // When storage is enabled, the storage info is fetched first, so the selection
                    // screen opens with both sources loaded.
                    if (IsEnableStorage())
                    {
                        RequestWeaponCustomStorageInfo(() =>
                        {
                            OpenSelectCombineBaseWeapon(false);
                            OpenTutorial();
                        });
                    }
                    else
                    {
                        OpenSelectCombineBaseWeapon(false);
                        OpenTutorial();
                    }
                }
            }, string.Empty);
        }
    }
}
