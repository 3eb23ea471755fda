/*
 * Receives room screen events from the view and forwards them to the current RoomModel or to its
 * local player slot. These events cover match start, ready state, leaving, emotions, stamps,
 * movement, online mode, initial position sync, public room list refresh, quest change and
 * character model creation. OnRecvViewEvent casts each event to the class for its id and calls one
 * handler. Nearly every handler first reads m_ModelManager.Room or checks HasRoom, and returns
 * silently when there is no room, so events that arrive without a room do nothing. The busy flag
 * is held only around the start of the initial position request.
 */
using System.Collections;
using System;
using UnityEngine;

namespace CoopPortal
{
    /// <summary>
    /// ルーム管理画面操作クラス
    /// </summary>
    public class RoomController : ControllerBase
    {
        /// <summary>
        /// True from OnRequestInitialTransform until its coroutine calls the completion action.
        /// IsBusy reports it.
        /// </summary>
        private bool m_IsBusy = false;

        /// <summary>
        /// 現在処理中かどうか
        /// </summary>
        /// <returns>処理中か</returns>
        public override bool IsBusy()
        {
            return m_IsBusy;
        }

        /// <summary>
        /// Viewからのイベント受取
        /// </summary>
        /// <param name="baseEv"></param>
        public override void OnRecvViewEvent(ViewEventBase baseEv)
        {
            // Ids with no case are ignored, and each case casts to the event class for its id.
            ViewEventId eventId = baseEv.GetEventId();
            switch (eventId)
            {
                // 招待コードの作成と参加完了通知
                case ViewEventId.RequestInvokeMatch:
                    {
                        RequestInvokeMatch e = (RequestInvokeMatch)baseEv;
                        OnRequestInvokeMatch(e);
                    }
                    break;

                // 準備完了の変更
                case ViewEventId.RequestChangePrepare:
                    {
                        RequestChangePrepareViewEvent ev = (RequestChangePrepareViewEvent)baseEv;
                        OnRequestChangePrepare(ev);
                    }
                    break;

                // ルームからの離脱
                case ViewEventId.RequestLeaveRoom:
                    {
                        RequestLeaveRoomEvent ev = (RequestLeaveRoomEvent)baseEv;
                        OnRequestLeaveRoom(ev);
                    }
                    break;

                // エモーション
                case ViewEventId.PlayEmotion:
                    {
                        PlayEmotionViewEvent ev = (PlayEmotionViewEvent)baseEv;
                        OnPlayEmotion(ev);
                    }
                    break;

                // スタンプ
                case ViewEventId.SendStamp:
                    {
                        SendStampViewEvent ev = (SendStampViewEvent)baseEv;
                        OnSendStamp(ev);
                    }
                    break;

                // エントリー登録要求
                case ViewEventId.RequestOpenOnline:
                    {
                        RequestOpenOnlineViewEvent ev = (RequestOpenOnlineViewEvent)baseEv;
                        OnRequestOpenOnline(ev);
                    }
                    break;

                // 移動完了
                case ViewEventId.PlayerMove:
                    {
                        SendPlayerMoveViewEvent ev = (SendPlayerMoveViewEvent)baseEv;
                        OnSendPlayerMove(ev);
                    }
                    break;
                // 初期移動位置要求
                case ViewEventId.RequestInitialTransform:
                    {
                        RequestInitialTransformViewEvent ev = (RequestInitialTransformViewEvent)baseEv;
                        OnRequestInitialTransform(ev);
                    }
                    break;

                // 公開ルーム一覧更新要求
                case ViewEventId.RequestRefreshPublicRoomList:
                {
                    RequestRefreshPublicRoomListViewEvent ev = (RequestRefreshPublicRoomListViewEvent)baseEv;
                    OnRequestRefreshPublicRoomList(ev);
                }
                break;

                // ルームのクエスト変更
                case ViewEventId.RequestRoomQuestChange:
                    // Room quest change follows a start, update, end order. RequestRoomQuestChange
                    // starts it, UpdateRoomQuestChange sets location, difficulty and quest, and
                    // CompleteRoomQuestChange ends it.
                    OnRequestRoomQuestChange();
                    break;
                case ViewEventId.UpdateRoomQuestChange:
                {
                    UpdateRoomQuestChangeViewEvent ev = (UpdateRoomQuestChangeViewEvent)baseEv;
                    OnUpdateRoomQuest(ev.LocationId, ev.Difficulty, ev.QuestID, ev.OnComplete);
                }
                    break;
                case ViewEventId.CompleteRoomQuestChange:
                    OnCompleteRoomQuestChange();
                    break;
                case ViewEventId.CreateCharacterModel:
                {
                    CreateCharacterModelViewEvent ev = (CreateCharacterModelViewEvent)baseEv;
                    OnCreateCharacterModel();
                }
                break;
            }
        }

        /// <summary>
        /// 出撃通知(招待コードの作成と参加完了通知)
        /// </summary>
        /// <param name="ev"></param>
        private void OnRequestInvokeMatch(RequestInvokeMatch ev)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                return;
            }

            // Both flags come straight from the view event.
            room.InvokeMatch(ev.IsIgnoreUnprepared, ev.IsIgnoreRestrictedMember);
        }

        /// <summary>
        /// 準備完了の変更
        /// </summary>
        /// <param name="ev"></param>
        void OnRequestChangePrepare(RequestChangePrepareViewEvent ev)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                return;
            }

            // Every slot flagged IsMe gets the new ready state, because the loop does not stop at
            // the first match.
            for (int i = 0; i < room.SlotList.Length; ++i)
            {
                RoomSlotModel slot = room.SlotList[i];
                if (slot.IsMe)
                {
                    slot.ChangePrepared(ev.IsPrepared);
                }
            }
        }

        /// <summary>
        /// ルームからの離脱
        /// </summary>
        /// <param name="ev"></param>
        void OnRequestLeaveRoom(RequestLeaveRoomEvent ev)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                return;
            }

            // Leaves with a null callback, so this controller receives no completion for the
            // leave.
            room.LeaveRoom(null);
        }

        /// <summary>
        /// エモーション
        /// </summary>
        /// <param name="ev"></param>
        void OnPlayEmotion(PlayEmotionViewEvent ev)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                return;
            }

            // Emotions and stamps are sent from the local player's slot.
            RoomSlotModel selfSlot = room.GetLocalSlotModel();
            selfSlot.SendEmotion(ev.EmotionType);
        }

        void OnSendStamp(SendStampViewEvent ev)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                return;
            }

            RoomSlotModel selfSlot = room.GetLocalSlotModel();
            selfSlot.SendStamp(ev.StampId);
        }

        void OnSendPlayerMove(SendPlayerMoveViewEvent ev)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                return;
            }

            // A missing local slot ends the call without sending anything.
            RoomSlotModel selfSlot = room.GetLocalSlotModel();
            if (selfSlot == null)
            {
                return;
            }

            // IsWalk chooses between a move message and a stop message. Both carry the same
            // direction, speed and position.
            if (ev.IsWalk)
            {
                selfSlot.SendPlayerMove(ev.Direction, ev.Speed, ev.Position);
            }
            else
            {
                selfSlot.SendPlayerStop(ev.Direction, ev.Speed, ev.Position);
            }
        }

        /// <summary>
        /// フレンド限定/ライブ配信の切り替え
        /// </summary>
        /// <param name="ev"></param>
        void OnRequestOpenOnline(RequestOpenOnlineViewEvent ev)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                return;
            }
            // Example: if the room is already in the requested mode, nothing is sent. Otherwise
            // the tags come from the event, or from the room's current tags when the event has
            // none. If both are null or empty, the mode is left unchanged.
            bool isChangeOnline = (room.OnlineMode != ev.OnlineMode);
            if (!isChangeOnline)
            {
                return;
            }

            RoomTag[] targetRoomTagList = ev.RoomTagList;
            if (targetRoomTagList == null || targetRoomTagList.Length <= 0)
            {
                targetRoomTagList = room.RoomTagList;
            }
            if (targetRoomTagList == null || targetRoomTagList.Length <= 0)
            {
                return;
            }

            // ここは特に処理中マスクは必要ない
            room.OpenOnline(ev.OnlineMode, targetRoomTagList);
        }

        /// <summary>
        /// 初期移動位置要求
        /// </summary>
        /// <param name="ev"></param>
        void OnRequestInitialTransform(RequestInitialTransformViewEvent ev)
        {
            // Busy is set before the coroutine starts and cleared by its completion action.
            m_IsBusy = true;
            StartCoroutine(_RequestInitialTransform(ev, () =>
            {
                m_IsBusy = false;
            }));
        }

        /// <summary>
        /// Without a room, onComplete runs at once and ev.OnComplete is never called. With a room,
        /// the sync request is issued and onComplete runs right after it, so the busy flag clears
        /// without waiting for the sync. ev.OnComplete is called from the sync callback whatever
        /// its success value.
        /// </summary>
        System.Collections.IEnumerator _RequestInitialTransform(RequestInitialTransformViewEvent ev, Action onComplete)
        {
            RoomModel room = m_ModelManager.Room;
            if (room == null)
            {
                Util.SafeInvoke(onComplete);
                yield break;
            }

            room.SyncInitialCharaPosition((bool success) =>
            {
                Util.SafeInvoke(ev.OnComplete);
            });

            Util.SafeInvoke(onComplete);
        }

        /// <summary>
        /// 公開ルーム一覧更新要求
        /// </summary>
        /// <param name="ev"></param>
        void OnRequestRefreshPublicRoomList(RequestRefreshPublicRoomListViewEvent ev)
        {
            // The refresh is requested only by storing null as the public room list.
            m_ModelManager.SetPublicRoomList(null);
        }

        /// <summary>
        /// ルームのクエスト変更
        /// </summary>
        void OnRequestRoomQuestChange()
        {
            // Without a room, the quest change is not started.
            if (!m_ModelManager.HasRoom)
            {
                return;
            }
            m_ModelManager.Room.StartQuestChange();
        }

        void OnUpdateRoomQuest(int locationId, int difficulty, int questId, Action<App.Network.Error> onComplete)
        {
            if (!m_ModelManager.HasRoom)
            {
                return;
            }
            // The bool result becomes a network error for the view: true gives Error.None and
            // false gives ERR_UNKNOWN. Without a room the method returns earlier, and onComplete
            // is never called.
            m_ModelManager.Room.UpdateQuest(locationId, difficulty, questId, (bool success) =>
            {
                Util.SafeInvoke(onComplete, success ? App.Network.Error.None : App.Network.Error.ERR_UNKNOWN);
            });
        }

        void OnCompleteRoomQuestChange()
        {
            if (!m_ModelManager.HasRoom)
            {
                return;
            }

            m_ModelManager.Room.EndQuestChange();
        }

        void OnCreateCharacterModel()
        {
            if (!m_ModelManager.HasRoom)
            {
                return;
            }

            m_ModelManager.Room.CreateCharacterModel();
        }
    }
}
