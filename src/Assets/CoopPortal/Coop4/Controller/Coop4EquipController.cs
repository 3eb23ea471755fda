/*
 * Handles equipment and deck edit events from the view while the player is in a four-player co-op
 * room, and takes events only when EquipController.GetEquipType reports InRoomCoop4. Each edit
 * follows a stop-edit-resume pattern. On request, room info refresh is stopped and the local slot
 * is marked as editing; on completion, the slot edit is ended and refresh restarted. Server-side
 * changes run as coroutines that yield each frame until a callback sets a flag, and m_IsBusy stays
 * set until their wrapper callback fires. The fast character edit is tracked separately by
 * m_isInFastEditCharaProcessing together with the frontal collider, and OnCompleteFastEditChara is
 * where that flag is cleared.
 */
using System;
using System.Collections;
using App.Network;

namespace CoopPortal
{
    public
    class Coop4EquipController : ControllerBase
    {
        /// <summary>
        /// Set while a deck, weapon or accessory coroutine runs, and cleared only in the wrapper
        /// callbacks in OnCompleteEditUnit, OnUpdateUnitWeapon and OnUpdateUnitAccessory.
        /// </summary>
        bool m_IsBusy;              //!< 処理中フラグ


        /// <summary>
        /// True from a fast character edit request until OnCompleteFastEditChara runs, including
        /// while a retry dialog is open; it keeps IsBusy true and stops OnCompleteFastEditChara
        /// from doing its work twice.
        /// </summary>
        bool m_isInFastEditCharaProcessing;

        /// <summary>
        /// 機能取得に使用できるか
        /// </summary>
        public override bool
        CanRecive(ControllerFilter filetr)
        {
            // EquipController accepts OutRoom and this one InRoomCoop4, so the two never both
            // accept for the same room state.
            return EquipController.GetEquipType( m_ModelManager ) == EquipController.EquipType.InRoomCoop4;
        }

        /// <summary>
        /// 処理中か
        /// </summary>
        /// <returns></returns>
        public override bool
        IsBusy()
        {
            // The fast edit has no coroutine of its own, so its flag is checked alongside
            // m_IsBusy.
            return (m_IsBusy || m_isInFastEditCharaProcessing);
        }

        /// <summary>
        /// アプリケーションのポーズ状態変更時の呼び出し
        /// </summary>
        /// <param name="isGoToBack">バックグラウンドに移る直前ならtrue</param>
        IEnumerator
        OnApplicationPause(bool isGoToBack)
        {
            // A fast edit still in progress on pause is closed out now, clearing the flag and
            // collider; a network reply arriving later then hits the flag guard in
            // OnCompleteFastEditChara and does nothing.
            if (m_isInFastEditCharaProcessing) {
                RoomModel room = m_ModelManager.Room;
                RoomSlotModel slot = room.GetLocalSlotModel();
                OnCompleteFastEditChara(slot, room);
            }
            yield return null;
        }


        /// <summary>
        /// ビューからのイベント受信
        /// </summary>
        public override void
        OnRecvViewEvent(ViewEventBase baseEv)
        {
            // Each case casts baseEv to the event class that goes with its id, so an id carried by
            // a different class throws InvalidCastException; ids not listed are ignored.
            ViewEventId evId = baseEv.GetEventId();
            switch (evId)
            {
            case ViewEventId.RequestDeckEdit:
                OnRequestEditDeck();
                break;

            case ViewEventId.CompleteEditDeck:
            {
                var completeEditDeckEv = (CompleteEditDeckViewEvent)baseEv;
                OnCompleteEditUnit(completeEditDeckEv.IsNeedUpdate, completeEditDeckEv.UeId, completeEditDeckEv.OnComplete);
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

            case ViewEventId.RequestFastEditChara:
            {
                var evv = (RequestFastEditCharaViewEvent)baseEv;
                OnRequestFastEditChara(evv.sendParam);
                break;
            }
            case ViewEventId.CompleteEquipmentSetLoad:
            {
                var evv = (CompleteEquipmentSetLoadEvent)baseEv;
                OnCompleteEquipmentSetLoad(evv.UcId);
                break;
            }

            case ViewEventId.RequestEquipmentSetEdit:
            {
                var evv = (RequestEquipmentSetEditEvent)baseEv;
                OnRequestEquipmentSetEdit(evv.UcId);
                break;
            }

            case ViewEventId.CompleteEquipmentSetEdit:
            {
                var evv = (CompleteEquipmentSetEditEvent)baseEv;
                OnCompleteEquipmentSetEdit(evv.UcId);
                break;
            }
            }
        }


        void
        OnRequestEditDeck()
        {
            RoomModel room = m_ModelManager.Room;
            // Refresh stays stopped while the deck is edited and is restarted by
            // OnCompleteEditUnit.
            room.StopRefreshRoomInfo();
            RoomSlotModel slot = m_ModelManager.Room.GetLocalSlotModel();
            if (slot != null) {
                slot.StartEditDeck(false);
            }
        }


        void
        OnCompleteEditUnit(bool isUpdate, ulong ueid, Action< bool > onComplete)
        {
            RoomModel room = m_ModelManager.Room;
            RoomSlotModel slot = room.GetLocalSlotModel();
            if (slot == null) {
                return;
            }

            // Nothing is sent when the view reports no change or the requested ueid already equals
            // the slot's current eid, parsed from its string form; e.g. eid "42" with ueid 42 ends
            // the edit at once and reports true.
            if (isUpdate == false ||
                (ulong.Parse(slot.Client.equipment.eid) == ueid)) {
                slot.EndEditDeck(false);
                room.StartRefreshRoomInfo();
                onComplete.SafeInvoke(true);
                return;
            }

            // Busy until the two-step update calls back; on failure the slot edit still ends and
            // onComplete gets false, while room refresh is restarted only on success.
            m_IsBusy = true;
            StartCoroutine(_CompleteEditUnit(ueid, (bool success) => {
                m_IsBusy = false;
                if (success) {
                    slot.EndEditDeck(false);
                    room.StartRefreshRoomInfo();
                    onComplete.SafeInvoke(true);
                } else {
                    slot.EndEditDeck(false);
                    onComplete.SafeInvoke(false);
                }
            }));
        }


        IEnumerator
        _CompleteEditUnit(ulong ueid, Action< bool > onComplete)
        {
            bool isDeckUpdated = false;
            bool isDeckUpdateSuccess = false;
            // Step one is the deck update through CoopManager; the loop yields each frame until
            // its callback sets isDeckUpdated, and a failure returns before the room is touched.
            Singleton< CoopManager >.I.UpdateDeck(ueid, (bool success) => {
                isDeckUpdated = true;
                isDeckUpdateSuccess = success;
            });
            while (!isDeckUpdated) { yield return null; }
            if (!isDeckUpdateSuccess) {
                onComplete.SafeInvoke(false);
                yield break;
            }

            // Step two fetches room info after the deck change; with no room it is skipped and
            // true is still reported.
            RoomModel room = m_ModelManager.Room;
            if (room != null) {
                bool isEnd = false;
                bool isSuccess = false;
                room.UpdateRoomInfo((bool success) => {
                    isEnd = true;
                    isSuccess = success;
                });
                while (!isEnd) {
                    yield return null;
                }
                if (!isSuccess) {
                    onComplete.SafeInvoke(false);
                    yield break;
                }
            }

            onComplete.SafeInvoke(true);
            yield break;
        }
         


        void OnRequestFastEditChara(DeckUpdateDeckSendParam _sendParam)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null) {
                return;
            }
            RoomSlotModel slot = room.GetLocalSlotModel();
            // Only the leader, or a member who is not yet ready, may fast-edit; a ready
            // non-leader's request is dropped with no callback. OnCompleteFastEditChara tests the
            // same condition before ending the slot edit.
            if (slot == null ||
                (!slot.IsLeader && slot.IsReady)) {
                return;
            }

            // Set before the request so IsBusy holds through the round trip; the frontal collider
            // is turned on at the same time, and both are reset in OnCompleteFastEditChara.
            m_isInFastEditCharaProcessing = true;
            m_ModelManager.SetFrontalCollider(true);
            Singleton< NetworkManager >.I.Request< DeckUpdateDeckSendParam, DeckUpdateDeck >(DeckUpdateDeck.URL, _sendParam, 
            (DeckUpdateDeck ret) =>
            {
                switch (ret.Error)
                {
                case Error.None:
                    {
                        // If the player has left or is leaving, only local deck data is updated
                        // and the room slot is not put into edit.
                        if (room.IsLeaved || room.IsLeaving) {
                            UpdatePlayerDeck(ret);
                        }
                        else {
                            // Otherwise the slot enters deck edit, local data is updated, and
                            // completion waits for CoopManager's room info update, whatever flag
                            // that callback receives.
                            room.StopRefreshRoomInfo();
                            slot.StartEditDeck(false);
                            UpdatePlayerDeck(ret);
                            Singleton< CoopManager >.I.UpdateRoomInfo((bool flag) =>
                            {
                                OnCompleteFastEditChara(slot, room);
                            });
                        }
                        break;
                    }

                // These two known errors show a message and close the fast edit at once, which
                // clears the flag and collider.
                case Error.ERR_DECK_NO_SET_EQUIPMENT:
                    Singleton< UIManager >.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
                    OnCompleteFastEditChara(slot, room);
                    break;

                case Error.ERR_DECK_NOT_UPDATE_BY_HOST_PLAYING:
                    Singleton< UIManager >.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_DECK_NOT_UPDATE_BY_HOST_PLAYING), null);
                    OnCompleteFastEditChara(slot, room);
                    break;
                    
                default:
                {
                    // For any other error the collider is turned off for the dialog while the flag
                    // stays set; Yes resends the same send parameters through this method, and No
                    // leaves for the Fatal out-game scene.
                    m_ModelManager.SetFrontalCollider(false);
                    Singleton< UIManager >.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) => {
                        if (s == Dialog.Result.Yes) {
                            OnRequestFastEditChara(_sendParam);
                        }
                        else {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
                }
                }
            }, string.Empty);
        }

        void
        UpdatePlayerDeck(DeckUpdateDeck deckParam)
        {
            // Stock cards and decks from the server result replace the player's data, and
            // RefreshDecks runs only after both are set.
            Singleton< GlobalDataManager >.I.m_Player.SetStockCards(deckParam.result.cards);
            Singleton< GlobalDataManager >.I.m_Player.SetDecks(deckParam.result.decks);
            Singleton< GlobalDataManager >.I.m_Player.RefreshDecks();
        }


        void
        OnCompleteFastEditChara(RoomSlotModel slot, RoomModel room)
        {
            // Whichever of the network callback or OnApplicationPause arrives first does the work;
            // later calls return here.
            if (!m_isInFastEditCharaProcessing) {
                return;
            }
            m_isInFastEditCharaProcessing = false;
            m_ModelManager.SetFrontalCollider(false);
            
            if (slot != null) 
            {
                // Same leader-or-not-ready condition as the guard in OnRequestFastEditChara.
                if (slot.IsLeader || !slot.IsReady) {
                    slot.EndEditDeck(false);
                }
            }
            
            if (room != null) {
                room.StartRefreshRoomInfo();
            }
        }


        /// <summary>
        /// 装備変更開始
        /// </summary>
        void
        OnRequestEditUnitEquip(ulong ucId)
        {
            // Assumes a room and a local slot exist, since neither is null-checked; refresh is
            // stopped before the slot starts the edit and resumes in OnCompleteEditUnitEquip.
            RoomModel room = m_ModelManager.Room;
            RoomSlotModel slot = room.GetLocalSlotModel();
            room.StopRefreshRoomInfo();
            slot.StartEditEquip(ucId);
        }

        /// <summary>
        /// 装備変更完了
        /// </summary>
        void
        OnCompleteEditUnitEquip(ulong ucId)
        {
            RoomModel room = m_ModelManager.Room;
            RoomSlotModel slot = room.GetLocalSlotModel();
            // Refresh restarts before the slot's edit is ended.
            room.StartRefreshRoomInfo();
            slot.EndEditEquip(ucId);
        }
        /// <summary>
        /// 装装備セット変更開始
        /// </summary>
        void
        OnRequestEquipmentSetEdit(ulong ucId)
        {
            RoomModel room = m_ModelManager.Room;
            RoomSlotModel slot = room.GetLocalSlotModel();
            // Same stop-then-start order as OnRequestEditUnitEquip; OnCompleteEquipmentSetEdit
            // undoes it.
            room.StopRefreshRoomInfo();
            slot.StartEditEquipmentSet(ucId);
        }
        
        /// <summary>
        /// 装備セット変更完了
        /// </summary>
        void
        OnCompleteEquipmentSetEdit(ulong ucId)
        {
            RoomModel room = m_ModelManager.Room;
            RoomSlotModel slot = room.GetLocalSlotModel();
            room.StartRefreshRoomInfo();
            slot.EndEditEquipmentSet(ucId);
        }

        /// <summary>
        /// 武器の変更
        /// </summary>
        void
        OnUpdateUnitWeapon(ulong ucId, ulong uwId, bool isAppearanceChanged, Action<bool, ulong> onComplete)
        {
            // Busy until the coroutine calls back; onComplete then receives the coroutine's
            // success flag and unit id unchanged.
            m_IsBusy = true;
            StartCoroutine(_OnUpdateUnitWeapon(ucId, uwId, isAppearanceChanged, (bool success, ulong cid) => {
                                               m_IsBusy = false;
                                               onComplete.SafeInvoke(success, cid);
            }));
        }
        System.Collections.IEnumerator
        _OnUpdateUnitWeapon(ulong ucId, ulong uwId, bool isAppearanceChanged, Action<bool, ulong> onComplete)
        {

            UserModel user = m_ModelManager.User;
            if (user == null) {
                yield break;
            }
            UnitModel unit = m_ModelManager.User.UnitList.GetUnit(ucId);
            // A request counts as a change when the weapon differs or the appearance flag is set;
            // e.g. the same uwId with isAppearanceChanged true still runs the full update, while
            // the same uwId with false reports success at once.
            bool isWeaponChange = unit.IsChangeWeapon(uwId) ? true : isAppearanceChanged;
            if (isWeaponChange == false) {
                onComplete.SafeInvoke(true, ucId);
                yield break;
            }
            {
                bool isDone = false;
                // Card favorites are updated first, and the weapon change starts only after that
                // callback.
                m_ModelManager.User.UpdateCardFavorite( () => 
                {
                    isDone = true;
                });
                while (isDone == false) {
                    yield return null;
                }
            }

            {
                bool isDone = false;
                // The result reported to the caller comes from the room info update below, not
                // from this callback.
                unit.ChangeWeapon( uwId, isAppearanceChanged,
                (bool success) => 
                {
                    isDone = true;
                });
                while (isDone == false) {
                    yield return null;
                }
            }

            RoomModel room = m_ModelManager.Room;
            if (room == null) {
                yield break;
            }
            bool isSuccess = false;
            // Runs the room update as a nested coroutine and waits for it to finish before
            // isSuccess is read.
            yield return StartCoroutine(
            room.UpdateRoomInfoCoroutine(
                (bool success) => {
                    isSuccess = success;
                }));
            if (!isSuccess) {
                onComplete.SafeInvoke(false, ucId);
                yield break;
            }
            onComplete.SafeInvoke(true, ucId);
        }


        /// <summary>
        /// 装備の変更
        /// </summary>
        void
        OnUpdateUnitAccessory(ulong ucId, string[] uaIds, bool isUpdateFavorite, Action<bool, ulong> onComplete)
        {
            m_IsBusy = true;
            StartCoroutine(_OnUpdateUnitAccessory(ucId, uaIds, isUpdateFavorite, (bool success, ulong cid) => {
                                                  m_IsBusy = false;
                                                  onComplete.SafeInvoke(success, cid);
            }));
        }
        System.Collections.IEnumerator
        _OnUpdateUnitAccessory(ulong ucId, string[] uaIds, bool isUpdateFavorite, Action<bool, ulong> onComplete)
        {

            UserModel user = m_ModelManager.User;
            if (user == null) {
                yield break;
            }
            UnitModel unit = m_ModelManager.User.UnitList.GetUnit(ucId);
            // The accessory change runs only when IsChangeAccessory reports a difference;
            // otherwise success is reported at once.
            bool isChange = unit.IsChangeAccessory(uaIds);
            if (isChange == false) {
                onComplete.SafeInvoke(true, ucId);
                yield break;
            }

            {
                bool isDone = false;
                unit.ChangeAccessory( uaIds,
                (bool success) => 
                {
                    isDone = true;
                });
                while (isDone == false) {
                    yield return null;
                }
            }
            
            RoomModel room = m_ModelManager.Room;
            if (room == null) {
                yield break;
            }
            bool isSuccess = false;
            // As in the weapon path, success is decided by the room info update.
            yield return StartCoroutine(
            room.UpdateRoomInfoCoroutine(
            (bool success) => {
                isSuccess = success;
                }));
            if (!isSuccess) {
                onComplete.SafeInvoke(false, ucId);
                yield break;
            }
            onComplete.SafeInvoke(true, ucId);
        }

        /// <summary>
        /// 装備セットの変更
        /// </summary>
        void
        OnCompleteEquipmentSetLoad(ulong ucId)
        {
            // Reloads all user data after an equipment set load; the room is not refreshed here.
            m_ModelManager.User.RefreshAllData();  
        }
    }
}
