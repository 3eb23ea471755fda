/*
 * Drives the weapon screens of the inn UI as states of a state machine: enhancement requests with
 * a one-time tutorial talk, the enhance and evolve presentation states, the evolution screen and
 * the sell screen's entry. The server calls for compo, enhance-to-max and evolve all follow the
 * same pattern. Input is blocked, and on success the player's stock entry for the sent uwId is
 * swapped for the returned weapon, then decks, gold and the top menu are refreshed and both
 * versions go to a callback. A confirmed evolution stores a presentation closure in
 * owner.m_WeaponCreateExecAction and moves to WeaponEvolutionExec, which runs that closure and
 * finally returns to WeaponEvolution. There, m_LastEvolvedWeapon is read and cleared so the weapon
 * that just changed is shown first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App;
// ----------------------------------------------------------------------------
/// <summary>
/// UI宿屋.
/// </summary>
public partial class UI_Inn : UIController
{
    // -------------------------------------------------------------------
    // 武器 : 強化
    // -------------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    public partial class State_WeaponEnhance : State_EvolEnhance
    {
        // -------------------------------------------------------------------
        // 成長を取得.
        // -------------------------------------------------------------------
        void RequestWeaponCompoData(DeckGetCompoWeaponDataSendParam sendParam, System.Action<bool, DeckGetCompoWeaponDataModel.Param> onComplete)
        {
            // Input is blocked for as long as the request is pending, and both result branches
            // lift the block before calling back.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // 通信.
            Singleton<NetworkManager>.I.Request<DeckGetCompoWeaponDataSendParam, DeckGetCompoWeaponDataModel>(DeckGetCompoWeaponDataModel.URL, sendParam, (DeckGetCompoWeaponDataModel ret) =>
            {
                // Error.Null is the success value; any other value takes the failure branch.
                if (ret.Error == App.Network.Error.Null)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    onComplete.Invoke(true, ret.result);
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // There is no retry dialog here, unlike the compo and evolve requests, so the
                    // caller must handle false together with a null result.
                    onComplete.Invoke(false, null);
                }
            });
        }

        // 合成.
        void RequestWeaponCompo(DeckCompoWeaponSendParam sendParam, System.Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete)
        {
            // Raising the front collider before sending keeps the player from starting a second
            // compo while the first is in flight.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // 通信.
            Singleton<NetworkManager>.I.Request<DeckCompoWeaponSendParam, DeckCompoWeaponModel>(DeckCompoWeaponModel.URL, sendParam, (DeckCompoWeaponModel ret) =>
            {
                if (ret.Error == App.Network.Error.Null)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // 更新前の武器を取得.
                    WeaponModel.Param weapon_old = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find((WeaponModel.Param w) => { return w.uwId == sendParam.uwId; });

                    // 更新後の武器を取得.
                    WeaponModel.Param weapon_new = ret.result.weapon;
                    // The returned weapon is a separate object from the stock entry, so the
                    // locally held Combine value is copied across before the old entry is dropped.
                    weapon_new.Combine = weapon_old.Combine;

                    // 武器更新.
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Remove(weapon_old);
                    // Remove followed by Add puts the updated weapon at the end of stockWeapons,
                    // so the list order changes after every compo; the decks are refreshed
                    // afterwards so they point at the new object.
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(weapon_new);
                    // デッキを更新.
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    // Gold is overwritten with the server's money value rather than reduced
                    // locally, and the top menu is redrawn to show it.
                    Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                    // weapon_old is no longer in stockWeapons at this point; callers use it only
                    // to compare before and after.
                    onComplete.Invoke(true, weapon_old, weapon_new);
                }
                else
                {
                    // A failure shows a Yes/No dialog with the error. Yes resends the same
                    // sendParam with the same callback, and No leaves for the fatal scene, so
                    // onComplete is only ever called with true.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result ans) =>
                    {
                        if (ans == Dialog.Result.Yes)
                        {
                            RequestWeaponCompo(sendParam, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            });
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Close.
        /// </summary>
        public override void Close(UI_Inn.State nextState, Action onComplete)
        {
            // The enhance detail panel may or may not exist when the state closes, so it is
            // destroyed only if present and its reference is cleared.
            if (m_WeaponEnhanceDetail != null)
            {
                Destroy(m_WeaponEnhanceDetail.gameObject);
                m_WeaponEnhanceDetail = null;
            }

            // 一覧.
            owner.m_WeaponEnhanceList.ClearList();
            // The list is cleared before it is hidden, so a later open starts from an empty list.
            owner.m_WeaponEnhanceList.gameObject.SetActive(false);

            // Any tutorial talk still on screen is removed here so that it does not stay up after
            // the state has closed.
            DestroySimpleTalk();

            // The base Close runs last, after this state's own objects are gone, and it receives
            // the caller's next state and callback unchanged.
            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// Shows a two-page talk only when IsWeaponEnhanceTutorialEnd returns true and the
        /// "weapon_enhance_end" flag is not yet recorded; once the talk completes the flag is
        /// written, and later calls stop at the second check.
        /// </summary>
        void TutorialSimpleTalk()
        {
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorialEnd() == false) { return; }
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("weapon_enhance_end") == true) { return; }
            // The bottom menu is opened before the talk is created.
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            // The talk is parented under the system GUI parent instead of this state's list, and
            // CreateSimpleTalk replaces any talk that already exists.
            UI_SimpleTalk simple_talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_END_0);
            pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);
            openInfo.m_PageInfos.Add(pageInfo);
            // A new PageInfo is created for the second page instead of editing the one already
            // added to m_PageInfos.
            pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_END_1);
            pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);
            openInfo.m_PageInfos.Add(pageInfo);
            // Both pages use the same NPC index, and the close callback runs after the last page.
            simple_talk.Open(openInfo, () =>
                {
                    // The tutorial flag is written in the completion callback, not when the talk
                    // opens.
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("weapon_enhance_end");
                    DestroySimpleTalk();
                }
            );
        }

        /// <summary>
        /// Destroys any previous talk first, so m_SimpleTalk only ever tracks one instance, then
        /// loads the prefab from Resources and attaches it under the given parent.
        /// </summary>
        UI_SimpleTalk CreateSimpleTalk(GameObject parent)
        {
            DestroySimpleTalk();
            GameObject simple_talk_obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
            simple_talk_obj.transform.parent = parent.transform;
            // Assigning transform.parent keeps the world transform, so the local scale is set back
            // to one to match the new parent.
            simple_talk_obj.transform.localScale = Vector3.one;
            m_SimpleTalk = simple_talk_obj.GetComponent<UI_SimpleTalk>();
            return m_SimpleTalk;
        }

        /// <summary>
        /// This can be called when no talk exists. Clearing the reference stops CreateSimpleTalk
        /// and Close from touching an object that was already destroyed.
        /// </summary>
        void DestroySimpleTalk()
        {
            if (m_SimpleTalk != null)
            {
                Destroy(m_SimpleTalk.gameObject);
                m_SimpleTalk = null;
            }
        }

    }

    // -------------------------------------------------------------------
    // 武器 : 強化演出
    // -------------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    public class State_WeaponEnhanceExec : State_Base
    {
        // -------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public State_WeaponEnhanceExec()
        {
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Open.
        /// </summary>
        public override void Open()
        {
            // The presentation state hides both menus, so nothing can be pressed during the
            // animation.
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            owner.m_PlaceInn.SetActive(false);
            // The inn backdrop is swapped for the weapon place that the shop animation plays in.
            owner.m_PlaceWeapon.SetActive(true);

            // owner.m_WeaponCreateExecAction must be assigned before this state is entered; both
            // evolution dialogs assign it right before calling ChangeState, and the closure
            // returns to WeaponEvolution when it ends.
            owner.m_WeaponCreateExecAction();
        }
    }

    // -------------------------------------------------------------------
    // 武器 : 進化
    // -------------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    public class State_WeaponEvolution : State_EvolEnhance
    {
        /// <summary>
        /// The detail panel currently open over the evolution list, or null while only the list is
        /// showing.
        /// </summary>
        UI_WeaponDetail m_WeaponDetail;

        // -------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public State_WeaponEvolution()
        {
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Open.
        /// </summary>
        public override void Open()
        {
            // Unlike the exec state, the bottom menu stays open here so the player can leave the
            // screen.
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            owner.m_PlaceInn.SetActive(false);
            owner.m_PlaceWeapon.SetActive(true);
            // Both the weapon place and its create sub-place are switched on before the shop plays
            // its Evolution_In animation.
            owner.m_PlaceWeaponCreate.SetActive(true);

            // クラフトショップ入った状態で
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_In, null);

            // EXP取得用に
            //    装備してる武器全部　を　除外リストにする
            List<UnitModel.Param> equipments = new List<UnitModel.Param>();
            // Gathers every unit in every deck whose uwId is not "0" into the exclusion list
            // passed to the list Open. A weapon used in more than one deck is added once per deck.
            Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((DeckModel.Param deck) =>
            {
                var query = deck.units.Where(u => u.uwId != "0");
                equipments.AddRange(query);
            });
            owner.m_WeaponEvolutionList.gameObject.SetActive(true);
            // The money display starts at 0 on each Open.
            owner.m_WeaponEvolutionList.UpdateMoney(0);

            // 進化ステート直後は、プレゼントしてくれた武器を売却リストの先頭に見せておく.
            WeaponModel.Param tmp_WeaponModelParam = Singleton<GlobalDataManager>.I.m_LastEvolvedWeapon;
            // The stored weapon is cleared right after it is read, so it is used only once. A
            // later Open, such as after cancelling the detail panel, falls through to the plain
            // list.
            Singleton<GlobalDataManager>.I.m_LastEvolvedWeapon = null;
            // A non-null value with wId of 0 or less is treated like null, and the ordinary list
            // is opened.
            if ((tmp_WeaponModelParam != null) && (0 < tmp_WeaponModelParam.wId))
            {
                // The list is prepared for its ease-in before a single weapon's status is shown,
                // and the list Open call is skipped on this path.
                owner.m_WeaponEvolutionList.ReadyToEaseInUI();

                // 見せる.
                owner.m_WeaponEvolutionList.SetWeaponStatus(tmp_WeaponModelParam);

                // 詳細を開く.
                OpenDetailProc(tmp_WeaponModelParam);
            }
            else
            {
                // 一覧を開く.
                owner.m_WeaponEvolutionList.Open(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, Vector3.zero, equipments);
                // Picking a weapon in the list hands it to OpenDetailProc. A null weapon sends the
                // state machine back to WeaponTop.
                owner.m_WeaponEvolutionList.m_OnClose = (WeaponModel.Param weapon) =>
                        {
                            OpenDetailProc(weapon);
                        };
            }

            // Scene-change hook: if the list is active it flushes pending weapon updates through
            // menuButtonWeaponUpdate and continues from there; otherwise the scene change
            // continues at once. Both paths must call oncomplete, or the change stalls.
            Singleton<OutGameManager>.I.m_OnChangeScene = (System.Action oncomplete) =>
            {
                if (owner.m_WeaponEvolutionList.isActiveAndEnabled == true)
                {
                    owner.m_WeaponEvolutionList.menuButtonWeaponUpdate(oncomplete);
                }
                else
                {
                    oncomplete();
                }
            };
        }

        /// <summary>
        /// Fetches level-up data for the weapon before the detail opens. A null weapon or a failed
        /// fetch both go back to WeaponTop without opening a panel.
        /// </summary>
        void OpenDetailProc(WeaponModel.Param weapon)
        {
            if (weapon != null)
            {
                // 成長時のレベルアップ情報を取得.
                PullWeaponCompoData(weapon, (bool bSuccess, DeckGetCompoWeaponDataListModel.Param leveledUpData) =>
                {
                    if (bSuccess)
                    {
                        OpenDetail(weapon, leveledUpData);
                    }
                    else
                    {
                        owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
                    }
                });
            }
            else
            {
                owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
            }
        }
        /// <summary>
        /// Builds the evolution detail panel under the list. Type, weapon, next-level data and the
        /// button handler are all assigned before Open is called.
        /// </summary>
        void OpenDetail(WeaponModel.Param weapon, DeckGetCompoWeaponDataListModel.Param leveledUpData)
        {
            // 詳細を開く.
            GameObject detail_object = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEvolutionDetail")) as GameObject;
            detail_object.transform.parent = owner.m_WeaponEvolutionList.transform;
            detail_object.transform.localScale = Vector3.one;
            // This sets the world position, not the local one, after re-parenting.
            detail_object.transform.position = Vector3.zero;
            m_WeaponDetail = detail_object.GetComponent<UI_WeaponDetail>();
            m_WeaponDetail.m_Type = UI_WeaponDetail.Type.Evolve;
            m_WeaponDetail.m_Weapon = weapon;
            if (leveledUpData != null)
            {
                // With null data, mNextLevelDataList keeps whatever the prefab component holds.
                m_WeaponDetail.mNextLevelDataList = leveledUpData.compoWeapons;
            }
            // The decision depends on two flags. mHasEvolution true with mMaxLevel false evolves
            // with auto level-up (isAutoLevelUp true). Both false runs enhance-to-max. Both true
            // evolves plainly (false). mHasEvolution false with mMaxLevel true shows the limit
            // warning and stops.
            m_WeaponDetail.m_OnButton = (UI_WeaponDetail d, bool bDecide) =>
                    {
                        if (bDecide == true)
                        {
                            // 最大レベルで最後以外は進化無し.
                            if (m_WeaponDetail.mHasEvolution == false && m_WeaponDetail.mMaxLevel)
                            {
                                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LIMIT));
                                return;
                            }
                            // The action goes ahead only when both gold and material are enough;
                            // mEnoughLevel is not part of this condition.
                            if (m_WeaponDetail.mEnoughGold == true && m_WeaponDetail.mEnoughMaterial == true)
                            {
                                string str = string.Empty;

                                // 強化安保ありで最後以外以外は強化含む進化.
                                if (m_WeaponDetail.mHasEvolution == true && m_WeaponDetail.mMaxLevel == false)
                                {
                                    str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WITH_ENHANCE_CONFIRM);
                                    OpenEvolutionDialog(str, weapon, true);
                                }
                                // 進化安保無しで最後以外は強化含みの進化.
                                else if (m_WeaponDetail.mHasEvolution == false && m_WeaponDetail.mMaxLevel == false)
                                {
                                    str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_IN_MAX_EVOL_CONFIRM);
                                    OpenEnhanceInMaxEvolDialog(str, weapon);
                                }
                                // それ以外は純粋か進化.
                                else
                                {
                                    str = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_CONFIRM), weapon.name);
                                    OpenEvolutionDialog(str, weapon, false);
                                }
                            }
                            else
                            {
                                string meg = string.Empty;
                                // The else-if chain adds just one message, checking gold first,
                                // then material, then level.
                                if (m_WeaponDetail.mEnoughGold == false)
                                {
                                    meg += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
                                }
                                else if (m_WeaponDetail.mEnoughMaterial == false)
                                {
                                    meg += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
                                }
                                else if (m_WeaponDetail.mEnoughLevel == false)
                                {
                                    meg += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_LV);
                                }
                                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, meg);
                            }
                        }
                        else
                        {
                            // Cancelling destroys the panel and calls Open again. That rebuilds
                            // the list, replays Evolution_In and reassigns the scene-change hook.
                            if (m_WeaponDetail != null)
                            {
                                Destroy(m_WeaponDetail.gameObject);
                                m_WeaponDetail = null;
                            }
                            Open();
                        }
                    };
            // The panel is shown only after m_OnButton is set, so the first button press already
            // has a handler.
            m_WeaponDetail.Open();
        }

        /// <summary>
        /// Answering No returns and leaves the detail panel open. Yes sends an evolve request for
        /// the weapon's uwId, with isAutoLevelUp passed through from the caller.
        /// </summary>
        void OpenEvolutionDialog(string str, WeaponModel.Param weapon, bool isAutoLevelUp)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, str, (Dialog.Result ans) =>
                    {
                        if (ans == Dialog.Result.No)
                        {
                            return;
                        }

                        // 進化.
                        DeckEvolveWeaponSendParam sendParam = new DeckEvolveWeaponSendParam();
                        sendParam.uwId = weapon.uwId;
                        sendParam.isAutoLevelUp = isAutoLevelUp;
                        RequestWeaponEvolve(sendParam, (bool bSuccess, WeaponModel.Param weaponOld, WeaponModel.Param weaponNew) =>
                        {
                            if (bSuccess == true)
                            {
                                // 売却リストのお披露目を行った時に利用するIDです.
                                Singleton<GlobalDataManager>.I.m_LastEvolvedWeapon = weaponNew;

                                if (owner.m_CacheLeveledUpData != null)
                                {
                                    // 強化、進化したばかりのデータでキャッシュっているものはクリアしてしまう.
                                    Dictionary<string, DeckGetCompoWeaponDataListModel.Param> c = owner.m_CacheLeveledUpData;
                                    // Entries for both the old and the new uwId are removed, so
                                    // neither version of the weapon keeps cached level-up data.
                                    if (c.ContainsKey(weaponOld.uwId))
                                    {
                                        c.Remove(weaponOld.uwId);
                                    }
                                    if (c.ContainsKey(weaponNew.uwId))
                                    {
                                        c.Remove(weaponNew.uwId);
                                    }
                                }

                                // ステートクラフト：コールバック指定.
                                owner.m_WeaponCreateExecAction = () =>
                                    {
                                        // ステートクラフト：演出を実行.
                                        owner.m_WeaponShop.PlayEvolution(weaponOld, weaponNew, () =>
                                            {
                                                // When the presentation ends, the machine returns to
                                                // WeaponEvolution, whose Open consumes
                                                // m_LastEvolvedWeapon.
                                                owner.m_StateContext.ChangeState(State.WeaponEvolution);
                                            });
                                    };

                                // ステートクラフト：演出ステートへ.
                                owner.m_StateContext.ChangeState(State.WeaponEvolutionExec);

                                // The null check lets this cleanup run whether or not the panel
                                // was already removed during the state change just before.
                                if (m_WeaponDetail != null)
                                {
                                    Destroy(m_WeaponDetail.gameObject);
                                    m_WeaponDetail = null;
                                }

                                // 武器モデルの進化演出をします.
                                owner.LoadCharacterWeapon(weaponNew, null);
                            }
                            else
                            {
                                if (m_WeaponDetail != null)
                                {
                                    Destroy(m_WeaponDetail.gameObject);
                                    m_WeaponDetail = null;
                                }
                            }
                        });
                    }, false);
        }

        /// <summary>
        /// Same flow as OpenEvolutionDialog, except that the weapon is levelled to its maximum
        /// through RequestWeaponEnhanceMax and the enhance animation plays instead of the evolve
        /// animation.
        /// </summary>
        void OpenEnhanceInMaxEvolDialog(string str, WeaponModel.Param weapon)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, str, (Dialog.Result ans) =>
                    {
                        if (ans == Dialog.Result.No)
                        {
                            return;
                        }

                        // 進化.
                        DeckEvolveWeaponSendParam sendParam = new DeckEvolveWeaponSendParam();
                        sendParam.uwId = weapon.uwId;
                        RequestWeaponEnhanceMax(weapon, (bool bSuccess, WeaponModel.Param weaponOld, WeaponModel.Param weaponNew) =>
                        {
                            if (bSuccess == true)
                            {
                                // すでに進化済みの武器を参照する事を防ぐ.
                                Singleton<GlobalDataManager>.I.m_LastEvolvedWeapon = null;

                                if (owner.m_CacheLeveledUpData != null)
                                {
                                    // 強化、進化したばかりのデータでキャッシュっているものはクリアしてしまう.
                                    Dictionary<string, DeckGetCompoWeaponDataListModel.Param> c = owner.m_CacheLeveledUpData;
                                    if (c.ContainsKey(weaponOld.uwId))
                                    {
                                        c.Remove(weaponOld.uwId);
                                    }
                                    if (c.ContainsKey(weaponNew.uwId))
                                    {
                                        c.Remove(weaponNew.uwId);
                                    }
                                }

                                // ステートクラフト：コールバック指定.
                                owner.m_WeaponCreateExecAction = ()=>
                                    {
                                        // ステートクラフト：演出を実行.
                                        owner.m_WeaponShop.PlayEnhance(weaponOld, weaponNew, () =>
                                            {
                                                // The enhance presentation also returns to
                                                // WeaponEvolution, not to the enhance state.
                                                owner.m_StateContext.ChangeState(State.WeaponEvolution);
                                            });
                                    };

                                // ステートクラフト：演出ステートへ.
                                owner.m_StateContext.ChangeState(State.WeaponEvolutionExec);

                                if (m_WeaponDetail != null)
                                {
                                    Destroy(m_WeaponDetail.gameObject);
                                    m_WeaponDetail = null;
                                }

                                // This overload is called without the null second argument used on
                                // the evolve path.
                                owner.LoadCharacterWeapon(weaponNew);
                            }
                            else
                            {
                                if (m_WeaponDetail != null)
                                {
                                    Destroy(m_WeaponDetail.gameObject);
                                    m_WeaponDetail = null;
                                }
                            }
                        });
                    }, false);
        }

        /// <summary>
        /// Sends a compo request for exactly the levels still missing, then updates stock, decks
        /// and gold the same way RequestWeaponCompo does.
        /// </summary>
        void RequestWeaponEnhanceMax(WeaponModel.Param weapon, System.Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete)
        {
            DeckCompoWeaponSendParam sendParam = new DeckCompoWeaponSendParam();
            sendParam.uwId = weapon.uwId;
            // For example, levelMax 40 and level 25 give up = 15; a weapon already at its maximum
            // gives up = 0.
            sendParam.up = weapon.levelMax - weapon.level;
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // 通信.
            Singleton<NetworkManager>.I.Request<DeckCompoWeaponSendParam, DeckCompoWeaponModel>(DeckCompoWeaponModel.URL, sendParam, (DeckCompoWeaponModel ret) =>
            {
                if (ret.Error == App.Network.Error.Null)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // 更新前の武器を取得.
                    WeaponModel.Param weapon_old = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find((WeaponModel.Param w) => { return w.uwId == sendParam.uwId; });

                    // 更新後の武器を取得.
                    WeaponModel.Param weapon_new = ret.result.weapon;
                    weapon_new.Combine = weapon_old.Combine;

                    // 武器更新.
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Remove(weapon_old);
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(weapon_new);
                    // デッキを更新.
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                    onComplete.Invoke(true, weapon_old, weapon_new);
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result ans) =>
                    {
                        if (ans == Dialog.Result.Yes)
                        {
                            // A retry rebuilds the request from the same weapon object, so the
                            // same up value is sent again.
                            RequestWeaponEnhanceMax(weapon, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            });
        }

        // -------------------------------------------------------------------
        // 進化.
        // -------------------------------------------------------------------
        void RequestWeaponEvolve(DeckEvolveWeaponSendParam sendParam, System.Action<bool, WeaponModel.Param, WeaponModel.Param> onComplete)
        {
            // On success this also replaces stockItems with the server's item list and updates
            // advanced job item info, because evolving uses up materials.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // 通信.
            Singleton<NetworkManager>.I.Request<DeckEvolveWeaponSendParam, DeckEvolveWeaponModel>(DeckEvolveWeaponModel.URL, sendParam, (DeckEvolveWeaponModel ret) =>
            {
                if (ret.Error == App.Network.Error.Null)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // 更新前の武器を取得.
                    WeaponModel.Param weapon_old = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find((WeaponModel.Param w) => { return w.uwId == sendParam.uwId; });

                    // 更新後の武器を取得.
                    WeaponModel.Param weapon_new = ret.result.weapon;
                    weapon_new.Combine = weapon_old.Combine;

                    Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                    // The item and job data are updated before the weapon swap and before the
                    // callback, so the callback sees the new inventory.
                    Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);

                    // 武器更新.
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Remove(weapon_old);
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(weapon_new);
                    // デッキを更新.
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                    // The callback runs before achievements are unlocked, so the state change into
                    // the presentation has already begun by then.
                    onComplete.Invoke(true, weapon_old, weapon_new);

                    // Achievement
                    NetworkNative.unlockAchievements(ret.result.achievements);
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result ans) =>
                    {
                        if (ans == Dialog.Result.Yes)
                        {
                            // A retry resends the same sendParam, isAutoLevelUp included.
                            RequestWeaponEvolve(sendParam, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            });
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Close.
        /// </summary>
        public override void Close(UI_Inn.State nextState, Action onComplete)
        {
            // The panel is destroyed here as well, because the state can close while a detail
            // panel is still open.
            if (m_WeaponDetail != null)
            {
                Destroy(m_WeaponDetail.gameObject);
                m_WeaponDetail = null;
            }

            // 一覧.
            owner.m_WeaponEvolutionList.ClearList();
            // The evolution list is cleared and hidden before the base Close runs.
            owner.m_WeaponEvolutionList.gameObject.SetActive(false);

            // The base Close is given the caller's next state and callback.
            base.Close(nextState, onComplete);
        }
    }

    // -------------------------------------------------------------------
    // 武器 : 進化演出
    // -------------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    public class State_WeaponEvolutionExec : State_WeaponEnhanceExec
    {
        // -------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public State_WeaponEvolutionExec()
        {
        }

        // -------------------------------------------------------------------
        /// <summary>
        /// Open.
        /// </summary>
        public override void Open()
        {
            // Runs the enhance exec Open (menus closed, places switched, closure called), then
            // hides the inn place again after the closure has run.
            base.Open();
            owner.m_PlaceInn.SetActive(false);
        }
    }

    // -------------------------------------------------------------------
    // 武器 : 売却
    // -------------------------------------------------------------------
    /// <summary>
    /// 
    /// </summary>
    public partial class State_WeaponSell : State_Base
    {
        // -------------------------------------------------------------------
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public State_WeaponSell()
        {
        }

        // -------------------------------------------------------------------
        // Open.
        // -------------------------------------------------------------------
        /// <summary>
        /// Open
        /// </summary>
        public override void Open()
        {
            // Same place layout as the evolution screen, using the sell place and the Sell_In
            // animation.
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            owner.m_PlaceInn.SetActive(false);
            owner.m_PlaceWeapon.SetActive(true);
            owner.m_PlaceWeaponSell.SetActive(true);

            // クラフトショップ入った状態で
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Sell_In, null);

            // When storage is enabled, the weapon selection opens only after the storage info
            // request calls back; otherwise it opens straight away.
            if (IsEnableStorage() == true) RequestStorageInfo(() => { OpenSelectWeapon(); });
            else OpenSelectWeapon();

            // Scene-change hook: an open dialog is closed as No after its handler is removed, so
            // its callback does not fire. The list close callbacks are cleared too, so closing the
            // lists does not start state actions.
            Singleton<OutGameManager>.I.m_OnChangeScene = (System.Action oncomplete) =>
            {
                if (Singleton<UIManager>.IsValid() == true && Singleton<UIManager>.I.CommonUI.IsOpenDialog() == true)
                {
                    Singleton<UIManager>.I.CommonUI.CurrentDialog.m_CompleteHandle = null;
                    Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
                }
                if (null != owner.m_WeaponSellList)
                {
                    owner.m_WeaponSellList.m_OnClose = null;
                }
                if (null != owner.m_AccessoryEditList)
                {
                    owner.m_AccessoryEditList.m_OnClose = null;
                }

                // The sell list is checked before the accessory list, and only the first active
                // one flushes its updates before oncomplete is called.
                if (owner.m_WeaponSellList.isActiveAndEnabled == true)
                {
                    owner.m_WeaponSellList.menuButtonWeaponUpdate(oncomplete);
                }
                else if (owner.m_AccessoryEditList.isActiveAndEnabled == true)
                {
                    owner.m_AccessoryEditList.menuButtonAccessoryUpdate(oncomplete);
                }
                else
                {
                    oncomplete();
                }
            };
        }

        /// <summary>
        /// Toggles storage on both the sell list and the accessory list together, keeping them in
        /// the same storage mode.
        /// </summary>
        void SwitchStorage()
        {
            owner.m_WeaponSellList.SwitchStorage();
            owner.m_AccessoryEditList.SwitchStorage();
        }
    }
}
