/*
 * Handles deck and equipment editing events for the two-player co-op room. It accepts an event
 * only when EquipController.GetEquipType reports InRoomCoop2, whatever filter is passed. A request
 * to edit a deck or equipment stops the room's periodic refresh and marks the local slot as
 * editing, and the matching complete event restarts the refresh and clears the mark, so these
 * events are meant to arrive in pairs. Weapon and accessory changes run as coroutines on this
 * component. Each coroutine waits on callback flags, then reloads room info and reports success or
 * failure, together with the unit id, through the caller's callback.
 */
using System;
using System.Collections;

namespace CoopPortal {
    public class Coop2EquipController : ControllerBase {

        /// <summary>
        /// The filter argument plays no part; only the equip type read from the model decides.
        /// </summary>
        public override bool CanRecive(ControllerFilter filetr) {
            return EquipController.GetEquipType(m_ModelManager) == EquipController.EquipType.InRoomCoop2;
        }

        public override void OnRecvViewEvent(ViewEventBase baseEv) {
            var eventTypeId = baseEv.GetEventId();
            // Event ids not listed here are ignored.
            switch(eventTypeId) {
                case ViewEventId.RequestDeckEdit:
                    OnRequestEditDeck();
                break;

                case ViewEventId.CompleteEditDeck: {
                        var ev = (CompleteEditDeckViewEvent)baseEv;
                        OnCompleteEditUnit(ev.IsNeedUpdate, ev.UeId, ev.OnComplete);
                    }
                break;

                case ViewEventId.RequestEquipEdit: {
                        var ev = (RequestEditUnitEquipViewEvent)baseEv;
                        OnRequestEditUnitEquip(ev.UcID);
                    }
                break;

                case ViewEventId.CompleteEquipEdit: {
                        var ev = (CompleteEditUnitEquipViewEvent)baseEv;
                        OnCompleteEditUnitEquip(ev.UcID);
                    }
                break;

                case ViewEventId.UpdateUnitWeapon: {
                        var ev = (UpdateUnitWeaponViewEvent)baseEv;
                        OnUpdateUnitWeapon(ev.UcID, ev.UwID, ev.IsAppearanceChanged, ev.OnComplete);
                    }
                break;

                case ViewEventId.UpdateUnitAccessory: {
                        var ev = (UpdateUnitAccessoryViewEvent)baseEv;
                        OnUpdateUnitAccessory(ev.UcID, ev.UaIDs, ev.IsUpdateFavorite, ev.OnComplete);
                    }
                break;

                case ViewEventId.CompleteEquipmentSetLoad: {
                        var ev = (CompleteEquipmentSetLoadEvent)baseEv;
                        OnCompleteEquipmentSetLoad();
                    }
                break;
            }
        }

        private void OnRequestEditDeck() {
            var room = m_ModelManager.Room;
            //ここでポーリングを行い、自分が編集している間は勝手に表示が変わらないように抑制する
            room.StopRefreshRoomInfo();

            // When GetLocalSlotModel returns null, only the refresh is stopped.
            var localSlot = m_ModelManager.Room.GetLocalSlotModel();
            if(localSlot != null) {
                localSlot.StartEditDeck(isCoop2p: true);
            }
        }

        private void OnCompleteEditUnit(bool isUpdate, ulong ueid, Action<bool> onComplete) {
            //Roomの自動更新を再開
            var room = m_ModelManager.Room;
            room.StartRefreshRoomInfo();

            var localSlot = m_ModelManager.Room.GetLocalSlotModel();
            if(localSlot != null) {
                localSlot.EndEditDeck(isCoop2p: true);
            }

            // Reports true whatever isUpdate was.
            Util.SafeInvoke(onComplete, true);
        }

        /// <summary>装備編集を開始を伝える</summary>
        private void OnRequestEditUnitEquip(ulong ucId) {
            var room = m_ModelManager.Room;
            var localSlot = room.GetLocalSlotModel();

            // Refresh is stopped before the slot is marked as editing, in the same order as
            // OnRequestEditDeck.
            room.StopRefreshRoomInfo();
            localSlot.StartEditEquip(ucId);
        }

        /// <summary>装備編集を終了を伝える</summary>
        private void OnCompleteEditUnitEquip(ulong ucId) {
            var room = m_ModelManager.Room;
            var localSlot = room.GetLocalSlotModel();

            room.StartRefreshRoomInfo();

            localSlot.EndEditEquip(ucId);
        }

        /// <summary>
        /// 武器更新
        /// 見た目が違う場合はマイデータに保存し、装着は道具箱側にする
        /// 同じユニットを複数選択しても処理しない
        /// </summary>
        private void OnUpdateUnitWeapon(ulong ucId, ulong uwId, bool isAppearanceChanged, Action<bool, ulong> onComplete) {
            // The coroutine runs on this component, so Unity stops it if this GameObject is
            // destroyed or deactivated.
            base.StartCoroutine(_OnUpdateUnitWeapon(ucId, uwId, isAppearanceChanged, (success, cid) => {
                Util.SafeInvoke(onComplete, success, cid);
            }));
        }

        private IEnumerator _OnUpdateUnitWeapon(ulong ucId, ulong uwId, bool isAppearanceChanged, Action<bool, ulong> onComplete) {
            var user = m_ModelManager.User;
            if(user == null) {
                // When User is null the coroutine ends without calling onComplete.
                yield break;
            }

            var unit = m_ModelManager.User.UnitList.GetUnit(ucId);
            // Proceeds when the weapon differs from uwId, or when only the appearance changed; for
            // example, the same uwId with isAppearanceChanged true still goes through.
            bool isWeaponChange = unit.IsChangeWeapon(uwId) ? true : isAppearanceChanged;
            //setupと同じ品だったら行わない
            if(isWeaponChange == false) {
                // When nothing changed, success is reported at once and room info is not touched.
                Util.SafeInvoke(onComplete, true, ucId);
                yield break;
            }
            //装備したものが必ずお気に入りに登録されるため、処理の前に更新を行う
            {
                bool isFinished = false;
                m_ModelManager.User.UpdateCardFavorite(() => {
                    isFinished = true;
                });

                // Polls once per frame until the favorite update callback fires; the coroutine
                // stays suspended until then.
                while(isFinished == false) {
                    yield return null;
                }
            }

            //見た目の違う武器かどうか　＝＞　マイデータに入っている武器 とも限らない
            {
                bool isFinished = false;
                // The success argument is not checked, so the flow moves on to the room update
                // either way.
                unit.ChangeWeapon(uwId, isAppearanceChanged, success => {
                    isFinished = true;
                });

                while(isFinished == false) {
                    yield return null;
                }
            }

            //洞窟装備基本の処理
            var room = m_ModelManager.Room;
            if(room == null) {
                // A null room ends the coroutine without calling onComplete.
                yield break;
            }

            bool isSuccess = false;
            // yield return on the nested coroutine waits for it to finish; if its callback never
            // ran, isSuccess stays false and failure is reported.
            yield return base.StartCoroutine(room.UpdateRoomInfoCoroutine(success => {
                isSuccess = success;
            }));
            if(isSuccess == false) {
                Util.SafeInvoke(onComplete, false, ucId);
                yield break;
            }

            Util.SafeInvoke(onComplete, true, ucId);
        }

        /// <summary>
        /// 同じユニットを複数選択しても処理しない
        /// </summary>
        private void OnUpdateUnitAccessory(ulong ucId, string[] uaIds, bool isUpdateFavorite, Action<bool, ulong> onComplete) {
            base.StartCoroutine(_OnUpdateUnitAccessory(ucId, uaIds, isUpdateFavorite, (success, cid) => {
                Util.SafeInvoke(onComplete, success, cid);
            }));
        }

        private IEnumerator _OnUpdateUnitAccessory(ulong ucId, string[] uaIds, bool isUpdateFavorite, Action<bool, ulong> onComplete) {
            var user = m_ModelManager.User;
            if(user == null) {
                yield break;
            }

            var unit = m_ModelManager.User.UnitList.GetUnit(ucId);
            // Same flow as the weapon path but without an appearance override: only a real
            // accessory difference goes on.
            bool isChange = unit.IsChangeAccessory(uaIds);
            //setupと同じ品だったら行わない
            if(isChange == false) {
                Util.SafeInvoke(onComplete, true, ucId);
                yield break;
            }

            //装備アイテムの切り替え
            {
                bool isFinished = false;
                // As with the weapon change, the result of the accessory change is not checked
                // before the room update.
                unit.ChangeAccessory(uaIds, success => {
                    isFinished = true;
                });
                while(isFinished == false) {
                    yield return null;
                }
            }

            //洞窟装備基本の処理
            var room = m_ModelManager.Room;
            if(room == null) {
                yield break;
            }

            bool isSuccess = false;
            yield return base.StartCoroutine(room.UpdateRoomInfoCoroutine(success => {
                isSuccess = success;
            }));
            if(isSuccess == false) {
                Util.SafeInvoke(onComplete, false, ucId);
                yield break;
            }

            Util.SafeInvoke(onComplete, true, ucId);
        }

        /// <summary>
        /// 装備プリセットの読込完了時
        /// 現在装備画面開いてプリセットと手元のデータ破棄、再取得
        /// </summary>
        private void OnCompleteEquipmentSetLoad() {
            // Discards the locally held user data and fetches it again after an equipment preset
            // finishes loading.
            m_ModelManager.User.RefreshAllData();
        }
    }
}
