/*
 * Runs the inn's weapon skill customization screen as a state of UI_Inn. Open shows the weapon
 * area, then RequestWeaponCustomInfo loads stock weapons, accessories and cost tables from the
 * server, stores them on the player and in this state, opens the candidate list and shows a
 * first-visit tutorial. Picking a weapon opens a detail panel, and its confirm opens a material
 * panel on top. Confirming with enough cost and gold fades out, sends the customize request and
 * hands the result animation to the WeaponCustomExec state, which re-enters this state when it
 * finishes. Slot-lock toggles in the detail panel use a separate request that refreshes the panel
 * in place, and Close destroys every panel this state still holds.
 */
using UnityEngine;

using App;
using System.Linq;
using System.Collections.Generic;

public partial class UI_Inn : UIController
{
    public partial class State_WeaponCustom : State_Base
    {
        public override void Open()
        {
            // Hides the top menu and shows the bottom menu while this screen is up.
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            // Turns off the inn place and turns on the weapon area with its customize sub-place.
            owner.m_PlaceInn.SetActive(false);
            owner.m_PlaceWeapon.SetActive(true);
            owner.m_PlaceWeaponCustom.SetActive(true);

            // Plays the same Evolution_In entry animation that the storage state uses.
            owner.m_WeaponShop.Play( UI_WeaponShop.Anim.Evolution_In );

            // The request runs asynchronously, so the candidate list opens only in its success
            // callback.
            RequestWeaponCustomInfo();

            //イベントハンドリングを登録
            Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) =>
            {
                // When a scene change is asked for and the customize list is showing, the list
                // gets the completion callback through menuButtonWeaponUpdate. Otherwise the
                // change goes ahead at once.
                if(owner.m_WeaponCustomList.isActiveAndEnabled){
                    owner.m_WeaponCustomList.menuButtonWeaponUpdate(oncomplete);
                }else{
                    oncomplete();
                }

            };

        }

        /// <summary>
        /// Blocks input with the frontal collider and then requests the customize list. On an
        /// error, a Yes/No dialog either retries by calling this method again or clears the
        /// collider and goes to the Fatal scene. On success it replaces the player's stock weapons
        /// and accessories, rebuilds the decks, stores costs, locked costs and max lockable, and
        /// then opens the selection list and the tutorial check, in that order.
        /// </summary>
        private void RequestWeaponCustomInfo()
        {
            // Costs are cleared before sending, so until a response arrives m_Costs is empty and
            // m_LockedCosts is null.
            m_Costs.Clear();
            m_LockedCosts = null;

            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<WeaponCustomListModel>(WeaponCustomListModel.URL,(ret) =>
            {
                if(ret.Error != App.Network.Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if(sel == Dialog.Result.Yes)
                        {
                            // A retry leaves the collider on, because the new request sets it
                            // again anyway.
                            this.RequestWeaponCustomInfo();
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                // Stock is replaced before RefreshDecks, so the decks are rebuilt from the freshly
                // returned lists.
                Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                // These three values come from the same response and stay until the next list
                // request.
                this.m_Costs = ret.result.costs;
                this.m_LockedCosts = ret.result.lockedCosts;
                this.m_MaxLockable = ret.result.maxLockable;

                // The list opens before OpenTutorial, which returns at once when both tutorial
                // flags are already set.
                this.OpenSelectCustomWeapon();

                OpenTutorial();
            });
        }

		// シンプルトーク生成
		private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
        {
            // Keeps at most one talk: any earlier instance is destroyed before a new one is made
            // and stored in m_SimpleTalk.
            DestroySimpleTalk();

			// Instantiates the talk prefab under the given parent at unit scale.
			GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk_v2")) as GameObject;
			go.transform.parent = parent.transform;
            go.transform.localScale = Vector3.one;
            m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();

            return m_SimpleTalk;
        }

        // シンプルトーク破棄
        private void DestroySimpleTalk()
        {
            // Does nothing when no talk is open, and nulls the field so Close won't destroy the
            // same object again.
            if (m_SimpleTalk != null) {

                Destroy( m_SimpleTalk.gameObject );
                m_SimpleTalk = null;
            }
        }

        /// <summary>
        /// Chooses the pages from two flags. If the first flag is unset and the extended flag is
        /// unset, it shows pages 01, 02, 03, 05 and 06. If the first flag is set and the extended
        /// flag is unset, it shows 04, 05 and 06. If the first flag is unset and the extended flag
        /// is set, it shows 01, 02 and 03. If both flags are set, it returns before creating any
        /// talk.
        /// </summary>
        private void OpenTutorial()
        {
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_CUSTOM_FIRST) &&
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_CUSTOM_EXT_FIRST))
            {
                return;
            }

            // The talk is parented to the system GUI parent rather than the weapon list.
            UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

            // 開く
            UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
            // Semi-transparent black backdrop with alpha 0.7.
            info.m_ColorBG    = new Color(0, 0, 0, 0.7f);
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_CUSTOM_FIRST))
            {
                // ページ情報
                UI_SimpleTalk.PageInfo pageInfo1 = new UI_SimpleTalk.PageInfo();
                pageInfo1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILLCHANGE_TUT_01);
                pageInfo1.SetCharacter(CardModel.Param.NPCIndex.Baron);
                info.m_PageInfos.Add(pageInfo1);

                UI_SimpleTalk.PageInfo pageInfo2 = new UI_SimpleTalk.PageInfo();
                pageInfo2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILLCHANGE_TUT_02);
                pageInfo2.SetCharacter(CardModel.Param.NPCIndex.Baron);
                info.m_PageInfos.Add(pageInfo2);

                UI_SimpleTalk.PageInfo pageInfo3 = new UI_SimpleTalk.PageInfo();
                pageInfo3.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILLCHANGE_TUT_03);
                pageInfo3.SetCharacter(CardModel.Param.NPCIndex.Baron);
                info.m_PageInfos.Add(pageInfo3);
            }
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_CUSTOM_EXT_FIRST))
            {
                // Page 04 appears only when the first tutorial was already seen, that is, when
                // pages 01 to 03 are not in front of it.
                if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_CUSTOM_FIRST))
                {
                    info.m_PageInfos.Add(new UI_SimpleTalk.PageInfo() {
                        m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILLCHANGE_TUT_04)
                    }.SetCharacter(CardModel.Param.NPCIndex.Baron));
                }

                info.m_PageInfos.Add(new UI_SimpleTalk.PageInfo() {
                    m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILLCHANGE_TUT_05)
                }.SetCharacter(CardModel.Param.NPCIndex.Baron));
                info.m_PageInfos.Add(new UI_SimpleTalk.PageInfo() {
                    m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILLCHANGE_TUT_06)
                }.SetCharacter(CardModel.Param.NPCIndex.Baron));
            }

            // The close callback sets both flags together, so the talk never repeats even when
            // only one of the two parts was shown.
            simpleTalk.Open(info,
            () => {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_CUSTOM_FIRST);
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_CUSTOM_EXT_FIRST);
                DestroySimpleTalk();
                // After the talk it opens the same help page as the list's description button.
                OpenDescription();
            });
        }

        // CLOSE
        public override void Close(State nextState, System.Action onComplete)
        {
            // Destroys each panel this state may hold (menu, detail, material detail and talk) and
            // nulls its field. It then clears and hides the list before base.Close handles the
            // transition.
            if (this.m_WeaponCustomMenu != null)
            {
                Destroy( m_WeaponCustomMenu.gameObject );
                m_WeaponCustomMenu = null;
            }

            if (this.m_WeaponCustomDetail != null)
            {
                Destroy(m_WeaponCustomDetail.gameObject);
                m_WeaponCustomDetail = null;
            }

            if (this.m_WeaponCustomMaterialDetail != null)
            {
                Destroy(m_WeaponCustomMaterialDetail.gameObject);
                m_WeaponCustomMaterialDetail = null;
            }

            if ( m_SimpleTalk != null ) {
                Destroy( m_SimpleTalk.gameObject );
                m_SimpleTalk = null;
            }

            // The list is cleared and hidden on every close, so the next Open starts from a fresh
            // request.
            owner.m_WeaponCustomList.ClearList();
            owner.m_WeaponCustomList.gameObject.SetActive(false);

            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// Creates the candidate list lazily and then empties it, so the same List instance is
        /// reused across visits. It must run before GenerateCustomCandidate, which only appends.
        /// </summary>
        private void InitCustomWeaponCandidate()
        {
            if (m_WeaponCustomCandidates == null)
            {
                m_WeaponCustomCandidates = new List<WeaponModel.Param>();
            }
            m_WeaponCustomCandidates.Clear();
        }

        private void GenerateCustomCandidate()
        {
            // Reads the player's stock weapons as last set by a server response. Only weapons
            // whose Combine.IsOpenSlot is true are added, and the query is evaluated when AddRange
            // enumerates it.
            List<WeaponModel.Param> list = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;

            // 表示対象を抽出
            var q = list
                .Where(w => w.Combine.IsOpenSlot) ;

            // 表示対象になる武器を追加
            m_WeaponCustomCandidates.AddRange(q);
        }

        /// <summary>
        /// 武器錬金したい武器選択を開く
        /// </summary>
        private void OpenSelectCustomWeapon()
        {
            // Collects every unit from every deck whose uwId is not "0" and passes them to the
            // list's Open.
            List<UnitModel.Param> equipments = new List<UnitModel.Param>();
            Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((deck) => {
                var q1 = deck.units.Where(u => u.uwId != "0");
                equipments.AddRange(q1);
            });

            // Clears first and then fills, so reopening never duplicates candidates.
            this.InitCustomWeaponCandidate();

            this.GenerateCustomCandidate();

            // The mode is set before Open so the list opens in custom-select mode.
            owner.m_WeaponCustomList.mMode = UI_WeaponEditList.MODE.CUSTOM_SELECT;
            owner.m_WeaponCustomList.gameObject.SetActive( true );
            owner.m_WeaponCustomList.UpdateMoney( 0 );
            // The candidate list is passed as is, with Vector3.zero and null for the last two
            // arguments.
            owner.m_WeaponCustomList.Open(this.m_WeaponCustomCandidates, Vector3.zero, equipments, null );

            // The list's help button opens the same help notification that follows the tutorial.
            owner.m_WeaponCustomList.m_OnClickDescription = () => {
                OpenDescription();
            };

            // 武器クリック時コールバック
            owner.m_WeaponCustomList.m_OnClose = (weapon) => {
                // A null weapon means the list was left without a choice: the selection is cleared
                // and the state returns to WeaponTop. Otherwise the weapon becomes m_CustomWeapon,
                // which every later step reads.
                if(weapon == null)
                {
                    this.m_CustomWeapon = null;
                    owner.m_StateContext.ChangeState(State.WeaponTop);
                }else{
                    this.m_CustomWeapon = weapon;
                    OpenCustomDetail();
                }

            };

        }

        private void OpenDescription()
        {
            // Opens the customize help URL held by GlobalDataManager in the notification view.
            string url = GlobalDataManager.NotificationUrl_WeaponCustomHelp;

            Singleton<NotificationManager>.I.Open(url);
        }

        /// <summary>
        /// Does nothing without a selected weapon. The detail panel's weapon is hidden while the
        /// skill list page is open and shown again in the page's callback. Both sides re-check the
        /// panel, because it may have been destroyed in between.
        /// </summary>
        private void OpenWeaponSkillDescription()
        {
            if (m_CustomWeapon != null)
            {
                if (m_WeaponCustomDetail != null)
                {
                    m_WeaponCustomDetail.SetWeaponVisible(false);
                }

                // The URL is APP_HOST plus the skill-list path, with the player id and weapon id
                // appended as query parameters through Util.AddGetParam.
                string url = NetworkManager.APP_HOST + "weaponcombineskill/list";
                url = Util.AddGetParam(url, "id", Singleton<GlobalDataManager>.I.m_Player.info.id.ToString());
                url = Util.AddGetParam(url, "weaponId", m_CustomWeapon.wId.ToString());

                Singleton<NotificationManager>.I.Open(url,
                    (str) =>
                {
                    if (m_WeaponCustomDetail != null)
                    {
                        m_WeaponCustomDetail.SetWeaponVisible(true);
                    }
                });
            }
        }

        /// <summary>
        /// 選択した武器の錬金詳細を開く
        /// </summary>
        private void OpenCustomDetail()
        {
            // Returns without creating anything when no weapon is selected.
            if (m_CustomWeapon == null)
            {
                return;
            }

            // メニュー作成
            GameObject go;
			// The detail panel is parented under the list at unit scale and placed at the world
			// origin.
			go = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCustomDetail")) as GameObject;
			go.transform.parent = owner.m_WeaponCustomList.transform;
			go.transform.localScale = Vector3.one;
            go.transform.position = new Vector3(0, 0, 0.0f);

            // Passed to the detail panel as its third argument; it opens the skill description
            // page.
            var work = new System.Action(() => {
                OpenWeaponSkillDescription();
            });

            // メニュー初期化
            m_WeaponCustomDetail = go.GetComponent<UI_WeaponCustomDetail>();

            // ロックスロットタッチ通知登録
            m_WeaponCustomDetail.OnToggleSlotLock += OnToggleCustomSkillSlotLock;

            // The lock handler is subscribed before Open, and the context is built from
            // m_CustomWeapon. A true result opens the material panel on top and keeps the detail
            // panel. A false result destroys the detail panel, reshows the bottom menu and
            // rebuilds the selection list through OpenSelectCustomWeapon.
            m_WeaponCustomDetail.Open(this.CreateWeaponCustomContext(m_CustomWeapon), (bool d) =>
            {
                if( d == true){
                    // 材料詳細開く
                    OpenCustomMaterialDetail();
                }else{

                    if (m_WeaponCustomDetail != null)
                    {
                        Destroy(m_WeaponCustomDetail.gameObject);
                        m_WeaponCustomDetail = null;
                    }
                    Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
                    this.OpenSelectCustomWeapon();
                }
            },
                                        work
            );

        }

        /// <summary>
        /// ロックスロットタッチ通知処理
        /// </summary>
        /// <param name="sender">更新を通知された武器錬金詳細UI</param>
        /// <param name="slotIndex">ロック指定スロットインデックス</param>
        private void OnToggleCustomSkillSlotLock(IWeaponCustomDetail sender, int slotIndex)
        {
            // Sends the lock request for the weapon in the sender's context. Only a successful
            // response updates the player's weapon and m_CustomWeapon and refreshes the sender
            // with a new context. On an error, the dialog shown by RequestCustomSkillLock is the
            // only effect and the panel keeps its previous state.
            this.RequestCustomSkillLock(sender.context.weapon, slotIndex,(WeaponCustomLockModel res) =>
            {
                // Lock status API Result
                if(res.Error == App.Network.Error.None)
                {
                    var update_data = res.result;
                    Singleton<GlobalDataManager>.I.m_Player.UpdateWeapon(update_data.weapon);

                    this.m_CustomWeapon = update_data.weapon;
                    sender.Refresh(this.CreateWeaponCustomContext(update_data.weapon));
                }
              
            });

        }

        /// <summary>
        /// 武器錬金に於けるスキルロック使用の通信を行います。
        /// </summary>
        /// <param name="slotIndex"></param>
        private void RequestCustomSkillLock(WeaponModel.Param weapon,int slotIndex,System.Action<WeaponCustomLockModel> onComplete)
        {
            // The post data is built from the weapon and slot index. The collider is on for the
            // request and is cleared in both callbacks.
            var sendParam    = WeaponCustomLockModel.PostData.Create(weapon,slotIndex);

            // ぐるぐるカーソル開始
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // サーバーリクエスト
            Singleton<NetworkManager>.I.RetriableRequest<WeaponCustomLockModel.PostData, WeaponCustomLockModel>(
                WeaponCustomLockModel.URL, 
                sendParam, 
                (res) => {

                    // ぐるぐるカーソル終了
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    // On an error response, an OK dialog shows the server message and onComplete
                    // still receives the response after it is dismissed, so the caller must check
                    // res.Error itself.
                    if(res.Error != App.Network.Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.OK,
                            res.ErrorMsg,
                            (sel) =>
                            {
                                onComplete(res);
                            }, false );

                        return ;
                    }
                    onComplete(res);
                },
                () => {

                    // ぐるぐるカーソル終了
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // The second callback goes to the Fatal scene without calling onComplete.
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                },
                string.Empty
             );

        }



        // 武器錬金材料詳細
        private void OpenCustomMaterialDetail()
        {
            // Returns without a panel when no weapon is selected.
            if (m_CustomWeapon == null)
            {
                return;
            }

            GameObject go;
			// The material panel is also parented under the list, so it sits alongside the detail
			// panel that stays open beneath it.
			go = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCustomMaterialDetail")) as GameObject;
            go.transform.parent      = owner.m_WeaponCustomList.transform;
			go.transform.localScale = Vector3.one;
            go.transform.position = new Vector3(0, 0, 0);

            // Kept in a field so the callback below and Close can destroy it.
            m_WeaponCustomMaterialDetail = go.GetComponent<UI_WeaponCustomMaterialDetail>();

            //錬金に必要なマテリアルを検索
            List<WeaponCustomListModel.CustomCost> cost = this.FindCost(m_CustomWeapon);

            // The callback's d is true on confirm and false on cancel. mat reports whether the
            // cost and the gold are enough.
            m_WeaponCustomMaterialDetail.Open( m_CustomWeapon, cost, (mat, d)=>{

                if (d)
                {
                    // Only when both cost and gold are enough are both panels destroyed and the
                    // customize started. Otherwise a dialog is shown and both panels stay open.
                    if (mat.IsEnoughCost && mat.IsEnoughGold)
                    {
                        // 詳細画面を閉じる
                        if (m_WeaponCustomMaterialDetail != null)
                        {
                            Destroy(m_WeaponCustomMaterialDetail.gameObject);
                            m_WeaponCustomMaterialDetail = null;
                        }

                        if (m_WeaponCustomDetail != null)
                        {
                            Destroy(m_WeaponCustomDetail.gameObject);
                            m_WeaponCustomDetail = null;
                        }
                        // 武器錬金開始
                        ExecWeaponSkillCustom();
                    }
                    else
                    {
                        /// コスト足りない・Goldたりない場合の処理

                        string msg = string.Empty;
                        // Whenever the cost is short, the rune warning is shown whatever the gold.
                        // The gold-shortage message appears only when the cost is enough, for
                        // example IsEnoughCost true and IsEnoughGold false.
                        if ( !mat.IsEnoughCost && !mat.IsEnoughGold)
                        {
                            msg += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
                        }
                        else if ( !mat.IsEnoughCost && mat.IsEnoughGold)
                        {
                            msg += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LESS_RUNE);
                        }
                        else
                        {
                            msg += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_GOLD_SHORTAGE);
                        }

                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg);
                    }
                }
                else
                {
                    // Cancel destroys only the material panel, which leaves the detail panel
                    // showing.
                    if (m_WeaponCustomMaterialDetail != null)
                    {
                        Destroy(m_WeaponCustomMaterialDetail.gameObject);
                        m_WeaponCustomMaterialDetail = null;
                    }
                }
            });
        }

        // 武器錬金実行
        private void ExecWeaponSkillCustom()
        {
            // Returns without a selected weapon. Input is blocked, and the request is sent only
            // after FadeOut finishes, through its completion callback.
            if (m_CustomWeapon == null)
            {
                return;
            }
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true ;
            Singleton<TransitionManager>.I.FadeOut(0.0f, 0.4f, null, () =>
            {
                RequestWeaponSkillCustom();
            });
        }


        //　武器錬金の通信
        private void RequestWeaponSkillCustom()
        {
            // パラメータ設定
            DeckCustomWeaponSkillSendParam sendParam = new DeckCustomWeaponSkillSendParam();
            // Only the selected weapon's uwId is sent.
            sendParam.uwId = m_CustomWeapon.uwId;

            // まぶたを閉じながら待つ
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // サーバーリクエスト
            Singleton<NetworkManager>.I.Request<DeckCustomWeaponSkillSendParam, DeckCustomWeaponSkillModel>(
                DeckCustomWeaponSkillModel.URL,
                sendParam,
                (DeckCustomWeaponSkillModel ret) =>
                {
                    // エラーが起きなかった場合は、成長後の情報が返ってくる
                    if (ret.Error == App.Network.Error.None)
                    {
                        // On success the player's stock weapons, items, advanced job item info and
                        // gold are all replaced from the response.
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                        Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                        Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);

                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;

                        //  Response( weapons.evolutionWeapon ? ) Before比較用
                        WeaponModel.Param newWeapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find((w) =>
                        {
                            // Looks up the customized weapon in the new stock by matching UwId.
                            // newWeapon is null if no entry matches.
                            return w.UwId == m_CustomWeapon.UwId;
                        });

                        // m_CustomWeapon still holds the weapon from before the request, so it
                        // serves as the "before" side of the animation.
                        var oldWeapon = m_CustomWeapon;

                        //演出実行
                        this.PlaySkillCustomAnimation(oldWeapon, newWeapon);

                        return;
                    }

                    // 錬金時処理
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // Any error goes straight to the Fatal scene, with no retry dialog as the list
                    // request offers.
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                },
                string.Empty
            );
        }

        /// <summary>
        /// 武器錬金演出を行います。
        /// </summary>
        /// <param name="weaponOld"></param>
        /// <param name="weaponNew"></param>
        private void PlaySkillCustomAnimation(WeaponModel.Param weaponOld,WeaponModel.Param weaponNew)
        {
            // The animation is not started here: it is stored on owner as
            // m_WeaponCreateExecAction, then the state changes to WeaponCustomExec.
            owner.m_WeaponCreateExecAction = () =>
            {
				// The action plays with a context built from the new weapon, the old weapon for
				// comparison and the same lock handler. When it finishes it clears
				// ReSkillChangeWeapon and re-enters WeaponCustom, which requests the list again.
				owner.m_WeaponShop.PlaySkillCustom(this.CreateWeaponCustomContext(weaponNew),weaponOld, this.OnToggleCustomSkillSlotLock,()=>
                {
                    owner.m_WeaponCustomList.ReSkillChangeWeapon = null;
                    owner.m_StateContext.ChangeState(State.WeaponCustom);
                }
                );
            };

            // The action must be assigned before this change, because the change is the last step
            // here.
            owner.m_StateContext.ChangeState(State.WeaponCustomExec);

        }
    }
}
