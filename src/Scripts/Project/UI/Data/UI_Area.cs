/*
 * Drives several parts of the area screen: event list sorting, the weapon and accessory equipment
 * editor, weapon model reloading, the enhance tree, and spawning the displayed character on the
 * area map or at a location. SwitchEventsSortType stores a new sort type in the common save data,
 * and SortEvents reads it back to relabel, reorder and reposition the list and its groups.
 * ShowEquipmentEdit creates a weapon list and an accessory list together and wires their
 * callbacks. Those callbacks send changes through RequestWeaponUpdate and then refresh models
 * through LoadCharacterWeapon. The spawn coroutines replace m_MapInfo.m_Character or
 * m_LocationInfo.m_Character. m_createLocationPlayer tracks the running location spawn, so a new
 * request can stop the previous one.
 */
using App;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController
{
    /// <summary>
    /// Moves the saved event sort type forward by addCount and wraps it at the number of available
    /// types, so repeated calls cycle through the types.
    /// </summary>
    private void SwitchEventsSortType(int addCount)
    {
        // Three sort types are available by default; a fourth is offered only while the current
        // event has rank sorting active.
        int MaxType = 3;
        if (Singleton<GlobalDataManager>.IsValid())
        {
            if (Singleton<GlobalDataManager>.I.m_CurrentEvent != null &&
                Singleton<GlobalDataManager>.I.m_CurrentEvent.IsRankSortActive)
            {
                MaxType = 4;
            }
        }
        int type = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.eventType;
        // Example: with type 2, addCount 1 and MaxType 3, (2 + 1) % 3 gives 0, so the cycle
        // returns to the first type; with MaxType 4 the same input gives 3.
        int setType = (type + addCount) % MaxType;
        Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.eventType = (ConfigModel.Param.SortTypeEvent)setType;
    }

    /// <summary>
    /// Turns a sort type into the localized label shown on the sort button. Because the default
    /// label shares the Recommend case, an unknown value also displays as Recommend.
    /// </summary>
    private static string SortTypeEventToMessage(ConfigModel.Param.SortTypeEvent type)
    {
        // BLANK is only a starting value; every path through the switch overwrites it, including
        // the default.
        var msgId = Message.Common_msg.BLANK;
        switch (type) {
            case ConfigModel.Param.SortTypeEvent.LastPlayed:
                msgId = Message.Common_msg.CMN_LAST_PLAYED;
                break;
            case ConfigModel.Param.SortTypeEvent.RestTime:
                msgId = Message.Common_msg.CMN_REST_TIME;
                break;
            case ConfigModel.Param.SortTypeEvent.Popular:
                msgId = Message.Common_msg.CMN_POPULAR;
                break;
            default:
            case ConfigModel.Param.SortTypeEvent.Recommend:
                msgId = Message.Common_msg.CMN_RECOMMEND;
                break;
        }
        return Singleton<MessageManager>.I.GetMessage(msgId);
    }

    /// <summary>
    /// Applies the saved sort type to the event/location list. It updates the label, sorts the
    /// visible items, places the first item, relayouts the list and then re-sorts the sub-groups of
    /// every group with the same type.
    /// </summary>
    private void SortEvents()
    {
        {
            m_EventSelectInfo.m_LabelSort.text = SortTypeEventToMessage(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.eventType);
        }

        // The comparer is built from the saved type, so the sort follows whatever
        // SwitchEventsSortType last stored.
        IComparer<UI_EventLocationListItem> comparer = UI_EventLocationListItem.CreateComparer(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.eventType);

        // イベント、場所サブ共通
        m_EventSelectInfo.m_EventLocationListShowItems.Sort(comparer);
        int eventLocationCount = m_EventSelectInfo.m_EventLocationListShowItems.Count;
        // The location event list starts from the shorter top offset; the other lists use the
        // regular one.
        float topStartPosY = m_IsLocationEventList ? m_EventSelectInfo.ListItemTopPosYShort : m_EventSelectInfo.ListItemTopPosY;
        // NEWグループの場合は位置調整
        if ( 0 < eventLocationCount &&
            m_EventSelectInfo.m_EventLocationListShowItems[0].IsNeedStamp())
        {
            // When the first item after sorting needs a stamp, the whole list starts lower by the
            // stamp difference to leave room for it.
            topStartPosY -= m_EventSelectInfo.ListItemTopPosStampDiff;
        }
        // リストの先頭位置を設定
        if (0 < eventLocationCount)
        {
            // Only the first item is positioned here, and only when the list is not empty.
            // UpdatePosition is called after this top position has been set.
            m_EventSelectInfo.m_EventLocationListShowItems[0].transform.localPosition = Vector3.up * topStartPosY;
        }

        m_EventSelectInfo.UpdatePosition();

        // グループ分けされているイベントを並び変えを更新
        List<UI_Area.EventLocationGroupInfo> locationGroupInfos = m_EventSelectInfo.m_EventLocationGroupInfoList;
        for (int i = 0, cnt = locationGroupInfos.Count; i < cnt; ++i) {
            var group = locationGroupInfos[i];
            // Each group's sort parameters are refreshed before its sub-groups are sorted with the
            // same saved type.
            group.group.UpdateSortParameter();
            group.group.SortSubGroup(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.eventType);
        }
    }

    /// <summary>
    /// Opens the weapon editor for a unit, with the accessory editor created alongside it but
    /// hidden. The two editors swap visibility through m_OnSwitchAccessory and m_OnSwitchWeapon and
    /// share modelPosition. Each closing path (weapon close, accessory close via atFirst) clears
    /// onChangeScene and destroys both lists before calling onClose. onChangeScene lets a scene
    /// change flush a pending weapon change first.
    /// </summary>
    private void ShowEquipmentEdit(UnitModel.Param unit, ShowEquipmentEditConfig config, Action onClose = null)
    {
        // The chained assignment keeps each list in both a local and a field. Callbacks use the
        // locals, while the destroy steps go through the fields and then null them.
        UI_WeaponEditList weaponEditList
           = m_WeaponEditList = UI_WeaponEditList.Create(Singleton<UIManager>.I.UICamera.transform, m_WeaponEditPlayerCamera);
        UI_AccessoryEquipList accessoryEditList
            = m_AccessoryEquipList = UI_AccessoryEquipList.Create(Singleton<UIManager>.I.UICamera.transform, m_WeaponEditPlayerCamera);

        var editUnit = unit;
        weaponEditList.gameObject.SetActive(true);
        // Candidate weapons are the player's stock weapons that match the weapon type of the
        // unit's card.
        var weapons = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);
        var s = weapons.ToList();

        var defaultWeapons = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);
        var d = defaultWeapons.FirstOrDefault();

        if (d != null)
        {
            // The first default weapon of that type, if one exists, goes at the head of the list;
            // otherwise the list is the stock weapons only.
            s.Insert(0, d);
        }

        List<UnitModel.Param> equipmentsWeapon = new List<UnitModel.Param>();
        // Collects units from every deck whose uwId is not "0" and hands them to Open as the
        // currently equipped units.
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
        {
            var units = deck.units.Where(u => u.uwId != "0");
            equipmentsWeapon.AddRange(units);
        });

        // The same fixed model position is reused whenever the model is handed between the weapon
        // and accessory lists.
        Vector3 modelPosition = new Vector3(-0.1f, 0, 9);
        // The last argument is true only when the config asks to start on the accessory side.
        weaponEditList.Open(s, modelPosition, equipmentsWeapon, editUnit, config.equipmentType == ShowEquipmentEditConfig.EquipmentType.ACCESSORY);

        // Called when the scene changes during editing. If the weapon list is visible, its close
        // handler is replaced so that any pending weapon change is sent before control passes to
        // m_ForceAction and the unit edit list is cancelled. If the weapon list is hidden, the
        // accessory list handles the scene change and then does the same hand-off.
        onChangeScene = (oncomplete) =>
            {
                if (weaponEditList.gameObject.activeSelf)
                {
                    // This replacement overrides the normal close handler set further down, so
                    // this path does not run that handler's destroy and model-reload steps.
                    weaponEditList.m_OnClose = (weapon) =>
                        {
                            // A change is sent when a weapon was chosen and either its uwId
                            // differs from the unit's current weapon or its appearance was
                            // changed.
                            bool updateWeapon = weapon != null && (weapon.uwId != editUnit.Weapon.uwId || weaponEditList.m_IsWeaponAppearanceChanged);
                            if (updateWeapon)
                            {
                                Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
                                {
                                    DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                                    sendParam.ueid = editUnit.ueId;
                                    sendParam.uwid = weapon.uwId;

                                    RequestWeaponUpdate(sendParam, () =>
                                    {
                                        // The success and failure callbacks do the same thing, so
                                        // the scene change continues even if the request fails.
                                        m_ForceAction = oncomplete;
                                        m_UnitEditList.OnCancelEvent(false);
                                    },
                                    () =>
                                    {
                                        m_ForceAction = oncomplete;
                                        m_UnitEditList.OnCancelEvent(false);
                                    });
                                }
                                );
                                return;
                            }

                            m_ForceAction = oncomplete;
                            m_UnitEditList.OnCancelEvent(false);
                        };
                    weaponEditList.OnCancelEvent(false);
                }
                else
                {
                    accessoryEditList.OnChangeScene(() =>
                    {
                        m_ForceAction = oncomplete;
                        m_UnitEditList.OnCancelEvent(false);
                    });
                }
            };

        // Normal weapon-list close. It tears down both lists and works out whether the choice
        // needs saving. If it does, it sends the change, reloads the affected models and then
        // calls onClose; otherwise it calls onClose right away.
        weaponEditList.m_OnClose = (weapon) =>
        {
            // onChangeScene is cleared first, so a later scene change cannot reach the lists
            // destroyed just below.
            onChangeScene = null;
            GameObject.Destroy(m_WeaponEditList.gameObject);
            m_WeaponEditList = null;
            GameObject.Destroy(m_AccessoryEquipList.gameObject);
            m_AccessoryEquipList = null;

            bool updateWeapon = false;
            if (weapon != null)
            {
                 updateWeapon = weapon.uwId != editUnit.Weapon.uwId || weaponEditList.m_IsWeaponAppearanceChanged;
            }
            // isChangedSub starts from the appearance flag, which is read here and then reset so
            // the next edit starts clean.
            bool isChangedSub = weaponEditList.m_IsWeaponAppearanceChanged;
            weaponEditList.m_IsWeaponAppearanceChanged = false;

            if(updateWeapon) {
                // 変更時
                foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
                    if (u.Weapon.uwId == weapon.uwId) {
                        isChangedSub = true;
                        break;
                    }
                }
            }
            if (updateWeapon)
            {
                Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
                {
                    DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                    sendParam.ueid = editUnit.ueId;
                    sendParam.uwid = weapon.uwId;

                    // The unit that lost the chosen weapon is read before the request, so its
                    // model can be reset to the default weapon afterwards.
                    UnitModel.Param snatchedUnit = weaponEditList.GetSnatchedUnit();

                    RequestWeaponUpdate(sendParam, () =>
                    {
                        if(isChangedSub) {
                            // 選択キャラ以外の更新
                            foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits) {
                                // Every hand unit except the one whose card is being edited is
                                // reloaded with its own current weapon.
                                if (u.Card.cId != editUnit.Card.cId) {
                                    LoadCharacterWeapon(u, u.Weapon);    // なぜか最後で変更が反映されるため
                                }
                            }
                        }

                        // 装備キャラ表示
                        LoadCharacterWeapon(editUnit, weapon, () =>
                        {
                            // 外した装備品反映して、終了
                            if (snatchedUnit == null)
                            {
                                if (onClose != null)
                                    onClose();
                            }
                            else
                            {
                                // The unit that lost the weapon is shown with the default weapon
                                // of the same type. onClose is passed to this last load so it runs
                                // only after this load finishes.
                                WeaponModel.Param snatchedWeapon = WeaponModel.GetDefaultWeapon(weapon.WeaponType);

                                LoadCharacterWeapon(snatchedUnit, snatchedWeapon, onClose);
                            }
                        });
                    }, onClose);
                });
                return;
            }

            // Nothing needs saving, so the caller is notified at once.
            if (onClose != null)
                onClose();
        };

        // Hands the displayed model from the weapon list to the accessory list at the shared
        // position, resumes the accessory list and then hides the weapon list.
        weaponEditList.m_OnSwitchAccessory = () =>
        {
            accessoryEditList.gameObject.SetActive(true);
            accessoryEditList.SetModelParent(weaponEditList.Player, modelPosition);
            accessoryEditList.Resume();

            weaponEditList.gameObject.SetActive(false);
       };

        // Runs when a weapon is confirmed without closing. Unlike the close handler, only a
        // different uwId counts as a change. After a successful update it stores the weapon on the
        // unit, reloads models and switches to the accessory list. A failed request also switches
        // to the accessory list.
        weaponEditList.m_OnUpdateWeapon = (weapon) =>
        {
            bool updateWeapon = weapon != null && weapon.uwId != editUnit.Weapon.uwId;

            if (updateWeapon)
            {
                Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
                {
                    DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                    sendParam.ueid = editUnit.ueId;
                    sendParam.uwid = weapon.uwId;

                    RequestWeaponUpdate(sendParam, () =>
                    {
                        // 装備情報更新
                        editUnit.Weapon = weapon;

                        UnitModel.Param snatchedUnit = weaponEditList.GetSnatchedUnit();

                        // 外した装備品反映して、終了
                        LoadCharacterWeapon(editUnit, weapon, () =>
                        {
                            // 外した装備品反映して、終了
                            if (snatchedUnit == null)
                            {
                                weaponEditList.m_OnSwitchAccessory();
                            }
                            else
                            {
                                WeaponModel.Param defWeapon = WeaponModel.GetDefaultWeapon(weapon.WeaponType);
                                LoadCharacterWeapon(snatchedUnit, defWeapon);
                                weaponEditList.m_OnSwitchAccessory();
                            }

                            // RequestWeaponUpdate blocks input when it starts; on this path the
                            // block is lifted only after the model reloads have finished.
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        });
                    }, () =>
                    {
                        weaponEditList.m_OnSwitchAccessory();
                    });
                });
                return;
            }

            // With no change, the editor moves straight to the accessory list.
            weaponEditList.m_OnSwitchAccessory();
        };

        // The accessory list starts hidden and is prepared with the unit and the accessory slot
        // index from the config.
        accessoryEditList.gameObject.SetActive(false);
        accessoryEditList.Setup(editUnit, config.accessoryIndex);

        // Close settings for the accessory list. atFirst performs the same teardown as the weapon
        // close handler. Every outcome (complete, failed, keep) ends with onClose.
        AccessoryEditHelper.Argument param = new AccessoryEditHelper.Argument();
        param.ui = accessoryEditList;
        param.editUnit = editUnit;
        param.atFirst = () =>
        {
            onChangeScene = null;
            GameObject.Destroy(m_WeaponEditList.gameObject);
            m_WeaponEditList = null;
            GameObject.Destroy(m_AccessoryEquipList.gameObject);
            m_AccessoryEquipList = null;
        };
        param.onComplete = onClose;
        param.onFailed = onClose;
        param.onKeep = onClose;
        AccessoryEditHelper.SetOnClose(param);

        // Mirror of m_OnSwitchAccessory: the model returns to the weapon list at the same
        // position, and then the accessory list is hidden.
        accessoryEditList.m_OnSwitchWeapon = () =>
        {
            weaponEditList.gameObject.SetActive(true);
            weaponEditList.SetModelParent(accessoryEditList.Player, modelPosition);
            weaponEditList.Resume();

            accessoryEditList.gameObject.SetActive(false);
        };

        // A fresh Argument is created so the update settings do not alter the close settings
        // already registered.
        param = new AccessoryEditHelper.Argument();
        param.ui = accessoryEditList;
        param.editUnit = editUnit;
        param.onComplete = () =>
            {
                // After an accessory update, the unit's accessory ids are copied from the unit in
                // the first deck with the same ucId, and its accessory cache is rebuilt from stock
                // before returning to the weapon list.
                editUnit.SetUaIds(Singleton<GlobalDataManager>.I.m_Player.decks[0].units.FirstOrDefault(u => u.ucId == editUnit.ucId).CreateUaidArray());
                editUnit.RefreshAccessoriesCache(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
                accessoryEditList.m_OnSwitchWeapon();
            };
        // A failed or kept accessory update simply returns to the weapon list.
        param.onFailed = accessoryEditList.m_OnSwitchWeapon;
        param.onKeep = accessoryEditList.m_OnSwitchWeapon;
        AccessoryEditHelper.SetOnUpdate(param);
    }

    /// <summary>
    /// Reloads a weapon model for a unit and applies it to whichever views show that unit: the
    /// matching slot of the unit edit list and the map character. onClose runs after the load. It
    /// also runs without a load when no view shows the unit.
    /// </summary>
    private void LoadCharacterWeapon(UnitModel.Param editUnit, WeaponModel.Param weapon, Action onClose = null)
    {
        // If the map character is gone, no view can be updated, so the caller is released
        // immediately.
        if (m_MapInfo.m_Character == null)
        {
            // ロード中に終了された場合の対応
            if (onClose != null)
                onClose();
            return;
        }

        // Updates are gathered into a multicast delegate; if it stays null, no view shows this
        // unit.
        Action onLoaded = null;

        for (int i = 0, cnt = m_UnitEditList.SelectUnits.Length; i < cnt; ++i) {
            var u = m_UnitEditList.SelectUnits[i];
            if (u == null) {
                continue;
            }
            if (u.UcId == editUnit.UcId) {
                onLoaded += () => {
                    m_UnitEditList.SetupWeapon(editUnit, weapon);
                };
                // Only the first slot with a matching UcId is updated.
                break;
            }
        }

        if (m_MapInfo.m_Character.unit.UcId == editUnit.UcId)
        {
            onLoaded += () =>
            {
                m_MapInfo.m_Character.SetupWeapon(weapon);
            };
        }

        // When neither the edit list nor the map character shows this unit, no assets are loaded
        // and onClose runs at once.
        if (onLoaded == null)
        {
            // ロード中にキャラクター変更された場合の対応
            if (onClose != null)
                onClose();
            return;
        }

        List<string> assets = new List<string>();
        // One model asset is always requested; double swords also request the variant path built
        // with true, giving two assets.
        assets.Add(WeaponModel.GetModelPath(weapon.appearanceId, false));
        if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
        {
            assets.Add(WeaponModel.GetModelPath(weapon.appearanceId, true));
        }

        // The assets are unloaded for this owner before the asynchronous load is started.
        Singleton<ResourceManager>.I.Unload(assets, this);

        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync
        (
            assets,
            this,
            (assets_cb) =>
            {
                // On a load error, Yes repeats the whole reload with the same arguments, including
                // the unload, and No goes to the fatal scene; onClose is not called on this path.
                if(assets_cb.Error != App.Network.Error.NONE)
                {
                     Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets_cb.Error, (sel) => {
                        if (sel == Dialog.Result.Yes)
                        {
                            LoadCharacterWeapon(editUnit,weapon, onClose);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }
                // The views are updated before onClose, so the caller continues with the new
                // weapon already applied.
                onLoaded();
                if (onClose != null)
                    onClose();
            },
            true,
            false,
            true,
            false
        ));
    }

    /// <summary>
    /// Sends an equipment change to the server while input is blocked. Deck errors show a notice
    /// and call onFailed. Success replaces the player's cards and decks with the response and calls
    /// onComplete. Any other error offers a retry or sends the player to the fatal scene.
    /// </summary>
    private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, Action onComplete, Action onFailed)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>
        (
            DeckUpdateEquipmentModel.URL,
            sendParam,
            (ret) =>
            {
                switch (ret.Error)
                {
                    // These two deck errors cannot be retried, so after the OK dialog the input
                    // block is lifted and the caller's failure path runs.
                    case App.Network.Error.ERR_DECK_NO_SET_CARD:
                    case App.Network.Error.ERR_DECK_NO_SET_WEAPON:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (s) =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            onFailed();
                        });
                        break;

                    case App.Network.Error.NONE:
                        // Success replaces the stock cards and decks with the server's copies and
                        // refreshes the decks before onComplete. This branch leaves
                        // FrontalCollider as it is.
                        Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);

                        Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        if (onComplete != null)
                            onComplete();
                        break;

                    default:
                        // Yes resends the same parameters with input still blocked; No lifts the
                        // block and leaves for the fatal scene.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestWeaponUpdate(sendParam, onComplete, onFailed);
                            }
                            else
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                }
            }
            , ""
        );
    }
    /// <summary>
    /// Starts the coroutine that builds a model for the unit and then opens the enhance tree.
    /// </summary>
    private void ShowEnhanceTree(UnitModel.Param unit, Action onClose = null)
    {
        StartCoroutine(ShowEnhanceTree_Impl(unit, onClose));
    }

    /// <summary>
    /// Loads the unit's soul board assets, spawns the player under this transform at the origin
    /// with identity rotation and unit scale, and wraps onClose so that the spawned model is
    /// destroyed before the caller is notified.
    /// </summary>
    private IEnumerator ShowEnhanceTree_Impl(UnitModel.Param unit, Action onClose = null)
    {
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForSoulBoard(unit));
        var chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
        chara.gameObject.transform.parent = this.transform;
        chara.gameObject.transform.localScale = Vector3.one;
        chara.gameObject.transform.localPosition = Vector3.zero;
        chara.gameObject.transform.localRotation = Quaternion.identity;

        Action close = () =>
        {
            GameObject.Destroy(chara.gameObject);
            if (onClose != null)
                onClose();
        };

        ShowEnhanceTree(chara, unit, close);
    }

    /// <summary>
    /// Opens the enhance tree for a given model. Any tree already open is destroyed first. The unit
    /// edit list and the top and bottom menus are hidden while the tree is shown, and the close
    /// handler restores them.
    /// </summary>
    private void ShowEnhanceTree(Player chara, UnitModel.Param unit, Action onClose = null)
    {
        // 既存のものを消しておく
        if (m_UnitEnhanceTree != null)
        {
            GameObject.Destroy(m_UnitEnhanceTree.gameObject);
            m_UnitEnhanceTree = null;
        }

        m_UnitEditList.gameObject.SetActive(false);
        m_UnitEnhanceTree = UI_UnitEnhanceTree.Create(this.transform);
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_UnitEnhanceTree.m_OnClose = () =>
        {
            Player currentChara = m_MapInfo.m_Character;
            if (currentChara != null) {
                // 転職可能な場合で、装備変更している場合は切り替えモーションを再生する
                if (currentChara.IsAdvancedJob() && Singleton<GlobalDataManager>.I.IsDeckEditFormChanged) {
                    // The idle motion is reapplied so the map character reflects the changed form.
                    currentChara.currentAnimationName = currentChara.unit.GetIdleMotion(0, currentChara.jobStyleScene);
                }
            }

            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            m_UnitEditList.gameObject.SetActive(true);
            // The tree is destroyed and its field cleared before onClose, so the next open starts
            // without one.
            GameObject.Destroy(m_UnitEnhanceTree.gameObject);
            m_UnitEnhanceTree = null;
            if (onClose != null)
                onClose();
        };

        m_UnitEnhanceTree.Open(chara, unit);
    }

    /// <summary>
    /// Spawns the current deck's leader on the area map. It does nothing when an area is current
    /// and the map hides the leader unit.
    /// </summary>
    private IEnumerator PopLeaderUnitArea(bool isReset = false)
    {
        if (Singleton<GlobalDataManager>.I.m_CurrentArea != null) {
            // 処理しないフラグをチェック
            bool isIgnorePop = false;
            {
                // The skip conditions are OR-ed together; currently only the map's hide flag feeds
                // in.
                isIgnorePop |= m_MapInfo.IsHideLeaderUnit;
            }
            if (isIgnorePop) {
                yield break;
            }
        }

        var leaderUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit;

        // Leader assets are loaded and the character manager is initialised before the character
        // is popped.
        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadLeaderUnitArea());
        Singleton<CharacterManager>.I.Init();

        Vector3 targetPos = new Vector3(0, 0, 0);

        // A replaced character hands its world position to the new one; without an existing
        // character, the new one starts at the origin.
        if (m_MapInfo.m_Character != null)
        {
            targetPos = m_MapInfo.m_Character.myTransform.position;
            GameObject.Destroy(m_MapInfo.m_Character.gameObject);
        }

        m_MapInfo.m_Character = Singleton<CharacterManager>.I.PopAreaCharacter(leaderUnit, targetPos, Quaternion.identity, LayerMask.NameToLayer("Player"));
        m_MapInfo.m_Character.myTransform.parent = m_MapInfo.m_CharacterAdjust.transform;
        m_MapInfo.m_Character.myTransform.localScale = Vector3.one;

        // The right-hand rotation is applied first, so the model turns 180 degrees about the down
        // axis and is then tilted by CharaSlant degrees about the right axis.
        Quaternion rotate = Quaternion.AngleAxis(m_MapInfo.CharaSlant, Vector3.right) * Quaternion.AngleAxis(180, Vector3.down);
        m_MapInfo.m_Character.myTransform.rotation = rotate;
        m_MapInfo.m_Character.TargetRotate = rotate;

        // The added component is only given a camera when the map enables camera distance scaling;
        // otherwise its camera is null.
        CameraDistanceScale cameraDistanceScale = m_MapInfo.m_Character.gameObject.AddComponent<CameraDistanceScale> ();
        cameraDistanceScale.m_Camera = m_MapInfo.UseCameraDistanceScale ? m_MapInfo.m_3DCamera : null;
        cameraDistanceScale.m_CameraDistanceMin = m_MapInfo.CameraDistanceScaleMin;
        cameraDistanceScale.m_CameraDistanceMax = m_MapInfo.CameraDistanceScaleMax;
        cameraDistanceScale.m_CameraDistanceMin = 0.5f;
        cameraDistanceScale.m_CameraDistanceMax = 1.5f;
        cameraDistanceScale.m_AxisIdentity = Vector3.up;
        cameraDistanceScale.m_ScaleRateMin = 0.2f;
    }

    /// <summary>
    /// Same flow as PopLeaderUnitArea, but the displayed character is built from ChangeUnitInfo
    /// instead of the deck leader. The info can also hide the weapon and give its own tilt.
    /// </summary>
    private IEnumerator PopSpecifyUnitArea(QuestListModel.ChangeUnitInfo info)
    {
        if (Singleton<GlobalDataManager>.I.m_CurrentArea != null) {
            // 処理しないフラグをチェック
            bool isIgnorePop = false;
            {
                isIgnorePop |= m_MapInfo.IsHideLeaderUnit;
            }
            if (isIgnorePop) {
                yield break;
            }
        }


        // A throwaway unit is built with its card, weapon and extend data created before any field
        // is set, so the assignments below have objects to write to.
        var areaUnit = new UnitModel.Param();
        areaUnit.Card = new CardModel.Param();
        areaUnit.Weapon = new WeaponModel.Param();

        areaUnit.Card.extendData = new CardModel.Param.ExtendData();

        areaUnit.Card.modelId = info.modelId;
        areaUnit.Card.motionType = info.motionType;
        areaUnit.Card.weaponClass = info.weaponClass;
        areaUnit.Card.weaponSubId = info.weaponSubId;
        areaUnit.Card.advancedJobInfo.styleLevel = info.styleLevel;
        areaUnit.Weapon.weaponId = info.weaponId;
        // Motion names are "anm_" plus the info ids. For example, walkAnimationId 12 gives
        // "anm_12", which is used for walk, run and dash alike.
        areaUnit.Card.extendData.motion.idle = "anm_" + info.waitAnimationId;
        areaUnit.Card.extendData.motion.walk = "anm_" + info.walkAnimationId;
        areaUnit.Card.extendData.motion.run = "anm_" + info.walkAnimationId;
        areaUnit.Card.extendData.motion.dash = "anm_" + info.walkAnimationId;
        // The substitution happens before loading, so a zero weapon id never reaches
        // LoadSpecifyUnitArea.
        if (areaUnit.Weapon.weaponId == 0)
        {
            areaUnit.Weapon.weaponId = 10000;
        }

        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadSpecifyUnitArea(areaUnit));
        Singleton<CharacterManager>.I.Init();

        Vector3 targetPos = new Vector3(0, 0, 0);

        if (m_MapInfo.m_Character != null)
        {
            targetPos = m_MapInfo.m_Character.myTransform.position;
            GameObject.Destroy(m_MapInfo.m_Character.gameObject);
        }

        m_MapInfo.m_Character = Singleton<CharacterManager>.I.PopAreaCharacter(areaUnit, targetPos, Quaternion.identity, LayerMask.NameToLayer("Player"));
        // Any positive hideWeapon value hides the weapon after the character has been popped.
        if (0 < info.hideWeapon) {
            m_MapInfo.m_Character.HideWeapon();
        }

        m_MapInfo.m_Character.myTransform.parent = m_MapInfo.m_CharacterAdjust.transform;
        m_MapInfo.m_Character.myTransform.localScale = Vector3.one;

        // The tilt comes from the info rather than the map, applied in the same order as for the
        // leader.
        Quaternion rotate = Quaternion.AngleAxis(info.characterSlant, Vector3.right) * Quaternion.AngleAxis(180, Vector3.down);
        m_MapInfo.m_Character.myTransform.rotation = rotate;
        m_MapInfo.m_Character.TargetRotate = rotate;

        CameraDistanceScale cameraDistanceScale = m_MapInfo.m_Character.gameObject.AddComponent<CameraDistanceScale> ();
        cameraDistanceScale.m_Camera = m_MapInfo.UseCameraDistanceScale ? m_MapInfo.m_3DCamera : null;
        cameraDistanceScale.m_CameraDistanceMin = m_MapInfo.CameraDistanceScaleMin;
        cameraDistanceScale.m_CameraDistanceMax = m_MapInfo.CameraDistanceScaleMax;
        cameraDistanceScale.m_CameraDistanceMin = 0.5f;
        cameraDistanceScale.m_CameraDistanceMax = 1.5f;
        cameraDistanceScale.m_AxisIdentity = Vector3.up;
        cameraDistanceScale.m_ScaleRateMin = 0.2f;
    }

    /// <summary>
    /// Sets up the character for the current location prefab. A "Player Location Pos" child
    /// restarts the leader spawn coroutine. Otherwise a "PartyPlayerLocationPos" child hides the
    /// location name, sets the light and places the party. With neither child, or with no prefab,
    /// nothing happens.
    /// </summary>
    private void CreateLocationPlayer(bool isForceLoad = false)
    {
        if (m_LocationInfo.LocationPrefabObject != null)
        {
            Transform tras = m_LocationInfo.LocationPrefabObject.transform.FindChild("Player Location Pos");
            if (tras != null)
            {
                // Any spawn still running is stopped first, so only one coroutine writes
                // m_LocationInfo.m_Character at a time.
                if (m_createLocationPlayer != null)
                {
                    StopCoroutine(m_createLocationPlayer);
                    m_createLocationPlayer = null;
                }

                // The rider position may be missing; PopLeaderUnitLocation then falls back to the
                // player position.
                Transform riderPos = m_LocationInfo.LocationPrefabObject.transform.FindChild("Rider Location Pos");
                m_createLocationPlayer = StartCoroutine(PopLeaderUnitLocation(tras, riderPos, isForceLoad));
            }
            else
            {
                Transform partyTras = m_LocationInfo.LocationPrefabObject.transform.FindChild("PartyPlayerLocationPos");
                if (partyTras != null)
                {
                    SetShowLocationName(false);

                    // ライティング調整
                    Singleton<GraphicsManager>.I.ResetLightDirection();
                    // The light direction is reset before the new direction is set.
                    Singleton<GraphicsManager>.I.SetLightDirection(new Vector4(20, 90, 25, 0));

                    PopPartyCharacterOnLocation(partyTras);
                }
            }
        }
    }

    /// <summary>
    /// Places the deck leader at the location. An existing character is kept and re-shown unless a
    /// reload is forced, the unit or its weapon changed, or the deck form changed. Otherwise the
    /// leader is reloaded and popped under the rider or player position.
    /// </summary>
    private IEnumerator PopLeaderUnitLocation(Transform tras, Transform riderTrans, bool isForceLoad = false)
    {
        var leaderUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit;

        // 既に作ってたらそのまま
        if (!isForceLoad &&
            m_LocationInfo.m_Character != null &&
            m_LocationInfo.m_Character.unit.UcId == leaderUnit.UcId &&
            m_LocationInfo.m_Character.unit.UwId == leaderUnit.UwId &&
            !Singleton<GlobalDataManager>.I.IsDeckEditFormChanged)
        {
            m_LocationInfo.m_Character.gameObject.SetActive(true);
            LocationPlayerPlayMoveMotion();
            // The handle is cleared on both exits, so CreateLocationPlayer only stops a coroutine
            // that is still running.
            m_createLocationPlayer = null;
            yield break;
        }
        // The form-changed flag is consumed here, so the next call can reuse the character built
        // now.
        Singleton<GlobalDataManager>.I.IsDeckEditFormChanged = false;

        yield return StartCoroutine(Singleton<CharacterManager>.I.LoadLeaderUnitArea());

        Singleton<CharacterManager>.I.Init();
        Vector3 targetPos = new Vector3(0, 0, 0);

        m_LocationInfo.DestoryCharacter();

        m_LocationInfo.m_Character = Singleton<CharacterManager>.I.PopAreaCharacter(leaderUnit, targetPos, Quaternion.identity, LayerMask.NameToLayer("Location"));
        bool isRider = leaderUnit.Card.WeaponType == Refer.WeaponType.RiderLance;
        // Rider-lance leaders go to the rider position when the prefab has one; all others go to
        // the player position.
        m_LocationInfo.m_Character.myTransform.parent = isRider && riderTrans != null? riderTrans : tras;
        m_LocationInfo.m_Character.myTransform.localPosition = Vector3.zero;
        m_LocationInfo.m_Character.myTransform.localScale = Vector3.one;

        // Only the yaw of the player position's local rotation is used, and it is applied as a
        // world rotation.
        Quaternion rotate = Quaternion.AngleAxis(tras.localRotation.eulerAngles.y , Vector3.up);
        m_LocationInfo.m_Character.myTransform.rotation = rotate;
        m_LocationInfo.m_Character.TargetRotate = rotate;

        // In a Unity coroutine, yielding a plain value such as this bool resumes on the next
        // frame, so the move motion starts one frame after the pop.
        yield return (m_LocationInfo.m_Character.StateContext.CurrentState is CharacterStateIdle == false);

        LocationPlayerPlayMoveMotion();
         m_createLocationPlayer = null;
    }
}
