/*
 * Wraps one unit's parameter record in the coop portal and carries out edits of its equipped
 * weapon and accessories. Weapon and accessory changes are sent as deck update requests. When a
 * request reports back, the owner's user lists are rebuilt and the caller's callback gets a
 * success flag. A rebuilt deck hands in a new record through UpdateParam. If the weapon id
 * changed, or ChangeWeapon cached an appearance-only change, the view receives the old and new
 * weapon. Two lock flags, toggled by the Start and End methods, tell the view whether equipment or
 * the soul board is open for editing.
 */
using System;
using System.Linq;
using App.Network;

using static Refer;

namespace CoopPortal
{
    /// <summary>
    /// ユニットモデル
    /// </summary>
    public class UnitModel : ModelBase
    {
        private global::UnitModel.Param m_UnitPram;
        /// <summary>
        /// Set by ChangeWeapon when only the look changed. It makes IsChangeWeapon report true for
        /// an unchanged weapon id until the next UpdateParam clears it.
        /// </summary>
        private bool m_IsAppearanceChangedChache;

        public UnitModel(ModelManager owner, global::UnitModel.Param unitParam)
            : base(owner)
        {
            m_UnitPram = unitParam;
            // Units start with equipment locked; StartEditEquip must be called before the view is
            // told editing is open.
            IsEquipLock = true;
        }

        //ユニットパラム
        public global::UnitModel.Param Param
        {
            get { return m_UnitPram; }
        }
        //使用武器種
        public WeaponType WeaponType
        {
            get { return m_UnitPram.Card.WeaponType; }
        }

        //武装武器を所持しているか
        public bool HasWeapon
        {
            // A raw uwId of "0" means no weapon is equipped.
            get { return !m_UnitPram.uwId.Equals("0"); }
        }

        //武装武器ID
        public UInt64 EquipWeaponId
        {
            get { return m_UnitPram.UwId; }
        }

        //武装武器
        public WeaponModel EquipWeapon
        {
            // Looked up by id in the user's weapon list, and null when no stocked weapon matches;
            // NotifyChangeWeapon substitutes the type's default weapon in that case.
            get { return m_Owner.User.WeaponList.GetWeapon(Param.UwId); }
        }

        public string[] EquipAccessoryUaids
        {
            get { return Param.CreateUaidArray(); }
        }

        //武装編集中フラグ
        public bool IsEquipLock { get; private set; }

        //魂のボード編集中フラグ.
        public bool IsSoulBoradLock { get; private set; }

        //パラメータを更新（デッキ変更など）
        public void UpdateParam(global::UnitModel.Param param)
        {
            // The change check and the previous weapon are both read before m_UnitPram is
            // replaced, and the check still sees the cached appearance flag, which is reset right
            // after.
            bool isChangeWeapon = IsChangeWeapon(param.UwId);
            WeaponModel prevWeapon = EquipWeapon;

            //外見の変更フラグをリセット
            m_IsAppearanceChangedChache = false;

            m_UnitPram = param;

            if (isChangeWeapon)
            {
                NotifyChangeWeapon(prevWeapon);
            }
        }

        //武器変更イベントを通知
        private void NotifyChangeWeapon(WeaponModel prevWeapon)
        {
            // A missing weapon on either side is replaced with a new default-weapon model for the
            // unit's weapon type, so neither event argument is null.
            var weapon = EquipWeapon;
            if (weapon == null)
            {
                weapon = m_Owner.User.WeaponList.GetDefaultWeapon(WeaponType);
            }

            if (prevWeapon == null)
            {
                prevWeapon = m_Owner.User.WeaponList.GetDefaultWeapon(WeaponType);
            }

            SendEventToView(new ChangeUnitEquipWeaponEvent(this, weapon, prevWeapon));
        }

        //編集（装備変更・魂確殻変更）を開始
        public void StartEditEquip()
        {
            IsEquipLock = false;
            // The event carries the new lock state together with the unit's parameters and the
            // user model, for the view to update its equipment display.
            m_Owner.SendEventToView(new ChangeUnitEquipLockEvent(IsEquipLock, Param, m_Owner.User));
        }
        //編集終了
        public void EndEditEquip()
        {
            IsEquipLock = true;
            m_Owner.SendEventToView(new ChangeUnitEquipLockEvent(IsEquipLock, Param, m_Owner.User));
        }

        #region Weapon

        /// <summary>
        /// 武器が変更されているかチェックする
        /// </summary>
        public bool IsChangeWeapon(UInt64 uwid)
        {
            // Example: an equipped id of 12 checked against 12 gives false, unless an
            // appearance-only change was cached by ChangeWeapon.
            if (EquipWeaponId != uwid) { return true; }
            if (m_IsAppearanceChangedChache) { return true; }
            return false;
        }

        /// <summary>
        /// 武器を変更する
        /// </summary>
        public void ChangeWeapon(UInt64 uwId, bool isAppearanceChanged, System.Action<bool> onComplete)
        {
            //外見だけが変更されているかどうかのフラグをキャッシュ.
            m_IsAppearanceChangedChache = isAppearanceChanged;

            // The flag is cached before the request. That way the UpdateParam reached through the
            // later list refresh treats the weapon as changed even when its id is the same.
            UpdateWeapon(uwId, success =>
            {
                Util.SafeInvoke(onComplete, success);
            });
        }

        /// <summary>
        /// 指定したアイテムで艦を装備する(更新リクエスト)
        /// </summary>
        void UpdateWeapon(UInt64 uwId, System.Action<bool> onComplete)
        {
            DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
            sendParam.ueid = this.Param.ueId;
            // The weapon id is sent as a decimal string, together with the unit's ueId.
            sendParam.uwid = uwId.ToString();

            RequestWeaponUpdate(sendParam, success =>
            {
                // The lists are rebuilt whenever the request reports back, success or not.
                // Rebuilding the unit list is what calls UpdateParam on this unit.
                m_Owner.User.RefreshAllData();
                Util.SafeInvoke(onComplete, success);
            });
        }

        //武器変更のリクエスト
        public static void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, System.Action<bool> onComplete)
        {
            // A missing-card or missing-weapon error reports false after its OK dialog closes. A
            // host-playing error shows a line message and still reports true. Success stores the
            // returned cards and decks.
            Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>
                (DeckUpdateEquipmentModel.URL, sendParam, delegate(DeckUpdateEquipmentModel ret)
            {
                switch (ret.Error)
                {
                    case Error.ERR_DECK_NO_SET_CARD:
                    case Error.ERR_DECK_NO_SET_WEAPON:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
                        {
                            Util.SafeInvoke(onComplete, false);
                        });
                        break;

                    case Error.ERR_DECK_NOT_UPDATE_BY_HOST_PLAYING:
                        Singleton<UIManager>.I.CommonUI.OpenLineDialog(
                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_DECK_NOT_UPDATE_BY_HOST_PLAYING), null);
                        if (onComplete != null)
                        {
                            Util.SafeInvoke(onComplete, true);
                        }
                        break;

                    case Error.None:
                        var player = Singleton<GlobalDataManager>.I.m_Player;
                        // Stock cards are replaced as well as decks; the accessory path replaces
                        // only the decks.
                        player.SetStockCards(ret.result.cards);
                        player.SetDecks(ret.result.decks);
                        player.RefreshDecks();   // UpdateStockDataなので、デッキを最新化
                        Util.SafeInvoke(onComplete, true);
                        break;

                    default:
                        // Any other error asks the user. Yes resends the same parameters with the
                        // same callback, and No moves to the Fatal out-game scene without calling
                        // onComplete.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestWeaponUpdate(sendParam, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                }
            });
        }

        #endregion //Weapon

        #region Accessory

        /// <summary>
        /// アクセサリが変更されているかチェックする
        /// </summary>
        public bool IsChangeAccessory(string[] uaids)
        {
            // Order matters: SequenceEqual compares position by position, so the same ids in a
            // different order count as a change.
            return !this.EquipAccessoryUaids.SequenceEqual(uaids);
        }

        /// <summary>
        /// アクセサリを変更する
        /// </summary>
        public void ChangeAccessory(string[] uaids, System.Action<bool> onComplete)
        {
            UpdateAccessory(uaids, success =>
            {
                Util.SafeInvoke(onComplete, success);
            });
        }

        /// <summary>
        /// 指定したアイテムで艦を装備する(更新リクエスト)
        /// </summary>
        void UpdateAccessory(string[] uaIds, System.Action<bool> onComplete)
        {
            DeckUpdateAttachmentSendParam sendParam = new DeckUpdateAttachmentSendParam();
            sendParam.ueid = this.Param.ueId;
            // The whole array is sent, so the unit's accessory set is replaced in one request.
            sendParam.uaids = uaIds;

            RequestAccessoryUpdate(sendParam, success =>
            {
                m_Owner.User.RefreshAllData();
                Util.SafeInvoke(onComplete, success);
            });
        }

        //アクセサリ変更のリクエスト
        public static void RequestAccessoryUpdate(DeckUpdateAttachmentSendParam sendParam, System.Action<bool> onComplete)
        {
            // Handles errors as RequestWeaponUpdate does, except that success updates only the
            // decks.
            Singleton<NetworkManager>.I.Request<DeckUpdateAttachmentSendParam, DeckUpdateAttachmentModel>
                (DeckUpdateAttachmentModel.URL, sendParam, delegate(DeckUpdateAttachmentModel ret)
                {
                    switch (ret.Error)
                    {
                        case Error.ERR_DECK_NO_SET_CARD:
                        case Error.ERR_DECK_NO_SET_WEAPON:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
                            {
                                Util.SafeInvoke(onComplete, false);
                            });
                            break;

                        case Error.ERR_DECK_NOT_UPDATE_BY_HOST_PLAYING:
                            Singleton<UIManager>.I.CommonUI.OpenLineDialog(
                                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_DECK_NOT_UPDATE_BY_HOST_PLAYING), null);
                            if (onComplete != null)
                            {
                                Util.SafeInvoke(onComplete, true);
                            }
                            break;

                        case Error.None:
                            var player = Singleton<GlobalDataManager>.I.m_Player;
                            player.SetDecks(ret.result.decks);
                            player.RefreshDecks();   // UpdateStockDataなので、デッキを最新化
                            Util.SafeInvoke(onComplete, true);
                            break;

                        default:
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
                            {
                                if (s == Dialog.Result.Yes)
                                {
                                    RequestAccessoryUpdate(sendParam, onComplete);
                                }
                                else
                                {
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                            break;
                    }
                });
        }
        #endregion //Accessory

        //編集（魂の欠片装備変更）を開始
        public void StartEditSoulBorad()
        {
            // Unlike IsEquipLock, this flag starts false because the constructor does not set it.
            IsSoulBoradLock = false;
            m_Owner.SendEventToView(new ChangeUnitSoulBoradLockEvent(IsSoulBoradLock, this));
        }

        //編集（魂の欠片装備変更）を終了.
        public void EndEditSoulBorad()
        {
            IsSoulBoradLock = true;
            m_Owner.SendEventToView(new ChangeUnitSoulBoradLockEvent(IsSoulBoradLock, this));
        }

    }
}
