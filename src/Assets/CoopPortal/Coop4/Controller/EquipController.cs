/*
 * Handles equipment, deck, costume, equipment set and SoulBorad edit events from the view when the
 * player is outside any room, as decided by GetEquipType. Unlike Coop4EquipController, it works
 * only on the user's own models. Edits are opened and closed on the user's DeckList or UnitModel,
 * with no room refresh. Weapon and accessory changes run as coroutines while m_IsBusy is set, and
 * their wrapper callback clears it. GetEquipType is static and also serves Coop4EquipController,
 * so the room state picks which controller accepts events.
 */
using System;
using System.Collections;

namespace CoopPortal
{
    /// <summary>
    /// 装備関連のビューからのイベント受信をハンドリングするコントローラ
    /// </summary>
    public
    class EquipController : ControllerBase
    {
        /// <summary>
        /// 装備変更の種類
        /// </summary>
        public
        enum EquipType
        {
            OutRoom,        //!< ルーム外
            InRoomCoop4,    //!< ルーム内4人協力
            InRoomCoop2,    //!< ルーム内2人協力
        }

        /// <summary>
        /// Set by OnUpdateUnitWeapon and OnUpdateUnitAccessory and cleared only in their coroutine
        /// callbacks.
        /// </summary>
        bool m_IsBusy;              //!< 処理中フラグ

        /// <summary>
        /// 装備の変更の種類
        /// </summary>
        public static
        EquipType
        GetEquipType(ModelManager modelManager)
        {
            // No room means OutRoom; a room that is not Coop4 maps to InRoomCoop2, which neither
            // this controller nor Coop4EquipController accepts.
            if (!modelManager.HasRoom) {
                return EquipType.OutRoom;
            }
            if (modelManager.Room.IsCoop4) {
                return EquipType.InRoomCoop4;
            }
            else {
                return EquipType.InRoomCoop2;
            }
        }


        /// <summary>
        /// 機能取得に使用できるか
        /// </summary>
        public override bool
        CanRecive(ControllerFilter filetr)
        {
            return GetEquipType(m_ModelManager) == EquipType.OutRoom;
        }

        /// <summary>
        /// 処理中か
        /// </summary>
        public override bool
        IsBusy()
        {
            return m_IsBusy;
        }

        /// <summary>
        /// ビューからのイベント受信
        /// </summary>
        public override void
        OnRecvViewEvent(ViewEventBase baseEv)
        {
            // As in Coop4EquipController, each cast follows the event id; CompleteEquipmentSetLoad
            // needs no payload here.
            ViewEventId evId = baseEv.GetEventId();
            switch (evId)
            {
            case ViewEventId.RequestDeckEdit:
                OnRequestEditDeck();
                break;

            case ViewEventId.CompleteEditDeck:
            {
                var completeEditDeckEv = (CompleteEditDeckViewEvent)baseEv;
                OnCompleteEditUnit(completeEditDeckEv.OnComplete);
                break;
            }

            case ViewEventId.RequestEquipEdit:
            {
                var evv = (RequestEditUnitEquipViewEvent)baseEv;
                OnRequestEditUnitEquip(evv.UcID);
                break;
            }

            case ViewEventId.CompleteEquipEdit:
            {
                var evv = (CompleteEditUnitEquipViewEvent)baseEv;
                OnCompleteEditUnitEquip(evv.UcID);
                break;
            }

            case ViewEventId.CompleteEquipmentSetLoad:
            {
                OnCompleteEquipmentSetLoad();
                break;
            }

            case ViewEventId.CompleteChangeCostume:
            {
                var evv = (CompleteChangeCostumeViewEvent)baseEv;
                OnCompeteChangeCostume(evv.OnComplete);
                break;
            }

            case ViewEventId.UpdateUnitWeapon:
            {
                var evv = (UpdateUnitWeaponViewEvent)baseEv;
                OnUpdateUnitWeapon(evv.UcID, evv.UwID, evv.IsAppearanceChanged, evv.OnComplete);
                break;
            }

            case ViewEventId.UpdateUnitAccessory:
            {
                var evv = (UpdateUnitAccessoryViewEvent)baseEv;
                OnUpdateUnitAccessory(evv.UcID, evv.UaIDs, evv.IsUpdateFavorite, evv.OnComplete);
                break;
            }

            case ViewEventId.RequestEditSoulBorad:
            {
                var evv = (RequestEditSoulBoradViewEvent)baseEv;
                OnRequestEditSoulBorad(evv.UcID);
                break;
            }

            case ViewEventId.CompleteEditSoulBorad:
            {
                var evv = (CompleteEditSoulBoradViewEvent)baseEv;
                OnCompleteEditSoulBorad(evv.UcID);
                break;
            }
            }
        }

        /// <summary>
        /// デッキ変更開始
        /// </summary>
        void
        OnRequestEditDeck()
        {
            UserModel user = m_ModelManager.User;
            if (user == null) {
                return;
            }
            // Opens deck editing on the user's deck list, which OnCompleteEditUnit closes with
            // EndEdit; with no user this does nothing.
            user.DeckList.StartEdit();
        }

        /// <summary>
        /// デッキ変更完了
        /// </summary>
        void
        OnCompleteEditUnit(Action<bool> onComplete)
        {

            UserModel user = m_ModelManager.User;
            if (user == null) {
                return;
            }
            // Ends the edit and reports true in every case; with no user, onComplete is not
            // called.
            user.DeckList.EndEdit();
            onComplete.SafeInvoke(true);
        }

        /// <summary>
        /// 装備変更開始
        /// </summary>
        void
        OnRequestEditUnitEquip(ulong ucId)
        {
            UserModel user = m_ModelManager.User;
            if (user == null) {
                return;
            }
            // The unit for ucId is used without a null check, so it must exist.
            UnitModel unit = user.UnitList.GetUnit(ucId);
            unit.StartEditEquip();
        }

        /// <summary>
        /// 装備変更完了
        /// </summary>
        void
        OnCompleteEditUnitEquip(ulong ucId)
        {
            UserModel user = m_ModelManager.User;
            if (user == null) {
                return;
            }
            UnitModel unit = user.UnitList.GetUnit(ucId);
            unit.EndEditEquip();
        }

        /// <summary>
        /// 武器の変更
        /// </summary>
        void
        OnUpdateUnitWeapon(ulong ucId, ulong uwId, bool isAppearanceChanged, Action<bool, ulong> onComplete)
        {
            // The wrapper reports true for every completion and passes on the unit id the
            // coroutine gives.
            m_IsBusy = true;
            StartCoroutine(_OnUpdateUnitWeapon(
                ucId, uwId, isAppearanceChanged,
                (ulong cid) => {
                    m_IsBusy = false;
            		onComplete.SafeInvoke(true, cid);
                }));
        }
        System.Collections.IEnumerator
        _OnUpdateUnitWeapon(ulong ucId, ulong uwId, bool isAppearanceChanged, Action<ulong> onComplete)
        {

            UserModel user = m_ModelManager.User;
            if (user == null) {
                yield break;
            }
            UnitModel unit = m_ModelManager.User.UnitList.GetUnit(ucId);
            // Same change test as the co-op path: a differing weapon or a set appearance flag.
            bool isWeaponChange = unit.IsChangeWeapon(uwId) ? true : isAppearanceChanged;
            if (isWeaponChange == false) {
                onComplete.SafeInvoke(ucId);
                yield break;
            }
            {
                bool isFinished = false;
                // Favorites are always updated before a weapon change here, while the accessory
                // path updates them only when isUpdateFavorite is set.
                user.UpdateCardFavorite(() => 
                {
                    isFinished = true;
                });
                while (isFinished == false) {
                    yield return null;
                }
            }
             
            // onComplete is called from inside the ChangeWeapon callback, so busy ends only when
            // that finishes; no room update follows outside a room.
            unit.ChangeWeapon( uwId, isAppearanceChanged,
                               (bool success) => 
                                   {
                                       onComplete.SafeInvoke(ucId);
                                   });
        }


        /// <summary>
        /// 装備の変更
        /// </summary>
        void
        OnUpdateUnitAccessory(ulong ucId, string[] uaIds, bool isUpdateFavorite, Action<bool, ulong> onComplete)
        {
            m_IsBusy = true;
            StartCoroutine(_OnUpdateUnitAccessory(
                ucId, uaIds, isUpdateFavorite,
                (ulong cid) => {
                    m_IsBusy = false;
            		onComplete.SafeInvoke(true, cid);
                }));
        }
        System.Collections.IEnumerator
        _OnUpdateUnitAccessory(ulong ucId, string[] uaIds, bool isUpdateFavorite, Action<ulong> onComplete)
        {

            UserModel user = m_ModelManager.User;
            if (user == null) {
                yield break;
            }
            UnitModel unit = m_ModelManager.User.UnitList.GetUnit(ucId);
            bool isChange = unit.IsChangeAccessory(uaIds);
            if (isChange == false) {
                onComplete.SafeInvoke(ucId);
                yield break;
            }
            
            // Favorites are updated only when the caller asks, and the accessory change waits for
            // that to finish.
            if (isUpdateFavorite) {
                bool isFinished = false;
                user.UpdateCardFavorite(() => 
                {
                    isFinished = true;
                });
                while (isFinished == false) {
                    yield return null;
                }
            }
                // Completion comes from the ChangeAccessory callback, whatever its success value.
                unit.ChangeAccessory( uaIds,
                                      (bool success) => 
                                      {
                                          onComplete.SafeInvoke(ucId);
                                      });
        }

        /// <summary>
        /// 魂の楔変更開始
        /// </summary>
        void
        OnRequestEditSoulBorad(ulong ucid)
        {
            UserModel user = m_ModelManager.User;
            if (user == null) {
                return;
            }
            UnitModel unit = user.UnitList.GetUnit(ucid);
            unit.StartEditSoulBorad();
        }

        /// <summary>
        /// 魂の楔変更完了
        /// </summary>
        void
        OnCompleteEditSoulBorad(ulong ucid)
        {
            UserModel user = m_ModelManager.User;
            if (user == null) {
                return;
            }
            // The unit list entry is refreshed before the unit is fetched and its edit ended.
            user.UnitList.RefreshUnit(ucid);
            UnitModel unit = user.UnitList.GetUnit(ucid);
            unit.EndEditSoulBorad();
        }

        void OnCompeteChangeCostume(Action onComplete)
        {
            // A costume change reloads all user data, then signals the view.
            m_ModelManager.User.RefreshAllData();
            onComplete.SafeInvoke();
        }

        /// <summary>
        /// 装備の変更
        /// </summary>
        void
        OnCompleteEquipmentSetLoad()
        {
            // Same full reload as after a costume change, with no callback.
            m_ModelManager.User.RefreshAllData();  
        }
    }
}
