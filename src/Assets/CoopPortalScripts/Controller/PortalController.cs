/*
 * Receives events from the portal view and turns each one into a change on the shared model
 * manager. The changes cover location, difficulty and quest selection, talk-scene completion, room
 * join mode and room choice, public room filter editing, event data and a bingo mission screen.
 * OnRecvViewEvent switches on the event id, casts the event to its concrete class and passes its
 * fields to one private handler, so an event whose id and class disagree throws at the cast. The
 * start-portal callback must be set with SetStartPortalCallback before the StartPortalComplete
 * event arrives, and it is consumed when that event's coroutine finishes. IsBusy reports true only
 * while a quest data request started after a talk scene is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CoopPortal
{
    /// <summary>
    /// ポータル画面操作クラス
    /// </summary>
    public class PortalController : ControllerBase
    {
        // 処理中フラグ
        private bool m_IsBusy = false;

        // ポータルを起動したことの返答をするコールバック
        // チュートリアルの状態を返す
        private Action<bool> m_OnCompletePortalStart = null;

        /// <summary>
        /// 起動したことの返答用コールバックの設定
        /// </summary>
        /// <param name="onCompletePortalStart"></param>
        public void SetStartPortalCallback(Action<bool> onCompletePortalStart)
        {
            // Replaces any earlier callback. OnCompletePortalStart may invoke it with the flag
            // from the start event and then sets the field back to null, so each later start needs
            // this to be called again.
            m_OnCompletePortalStart = onCompletePortalStart;
        }

        /// <summary>
        /// 現在処理中かどうか
        /// </summary>
        /// <returns>処理中か</returns>
        public override bool IsBusy()
        {
            // True only between the quest data request in OnCompleteReadTalk and that request's
            // callback.
            return m_IsBusy;
        }

        /// <summary>
        /// Viewからのイベント受取
        /// </summary>
        /// <param name="baseEv"></param>
        public override void OnRecvViewEvent(ViewEventBase baseEv)
        {
            // Each case casts to the event class that belongs to its id, and ids without a case
            // are ignored.
            ViewEventId eventId = baseEv.GetEventId();
            switch (eventId)
            {
                // ポータル起動完了
                case ViewEventId.StartPortalComplete:
                {
                    StartPortalCompleteViewEvent ev = (StartPortalCompleteViewEvent)baseEv;
                    OnCompleteStartPortal(ev.IsSuccess);
                }
                    break;

                // クエスト場所選択
                case ViewEventId.SelectLocation:
                {
                    SelectLocationViewEvent ev = (SelectLocationViewEvent)baseEv;
                    OnSelectLocation(ev.LocationId);
                }
                    break;

                // クエスト難易度選択
                case ViewEventId.SelectDifficulty:
                {
                    SelectDifficultViewEvent ev = (SelectDifficultViewEvent)baseEv;
                    OnSelectDifficulty(ev.Difficulty);
                }
                    break;

                // クエスト選択
                case ViewEventId.SelectQuest:
                {
                    SelectQuestViewEvent ev = (SelectQuestViewEvent)baseEv;
                    OnSelectQuest(ev.QuestId);
                }
                    break;

                // 会話読み終わり
                case ViewEventId.CompleteReadTalk:
                {
                    CompleteReadTalkEvent ev = (CompleteReadTalkEvent)baseEv;
                    OnCompleteReadTalk(ev.QuestId, ev.ResultViewMode);
                }
                    break;

                // ルーム参加方法選択
                case ViewEventId.SelectJoinMode:
                {
                    SelectJoinModeViewEvent ev = (SelectJoinModeViewEvent)baseEv;
                    OnSelectJoinMode(ev.JoinMode);
                }
                    break;

                // ルーム選択
                case ViewEventId.SelectJoinRoom:
                {
                    SelectJoinRoomViewEvent ev = (SelectJoinRoomViewEvent)baseEv;
                    // The whole event is passed because the handler needs its Type to choose
                    // between the room number and the invite code.
                    OnSelectJoinRoom(ev);
                }
                    break;

                // 公開ルーム検索条件編集要求
                case ViewEventId.RequestEditRoomFilter:
                {
                    // Filter editing comes in three steps: this request opens editing,
                    // UpdateRoomFilter events in between change the filter, and
                    // CompleteEditRoomFilter ends editing.
                    OnRequestEditRoomFilter();
                }
                    break;

                // 公開ルーム検索条件編集更新
                case ViewEventId.UpdateRoomFilter:
                {
                    UpdateRoomFilterViewEvent ev = (UpdateRoomFilterViewEvent)baseEv;
                    OnUpdateRoomFilter(ev);
                }
                    break;

                // 公開ルーム検索条件編集完了
                case ViewEventId.CompleteEditRoomFilter:
                {
                    OnCompleteEditRoomFilter();
                }
                    break;

                case ViewEventId.CompleteShowRaidDestroyAct:
                {
                    OnCompleteShowRaidBossDestroyAct();
                }
                    break;

                case ViewEventId.UpdateEventResourceData:
                {
                    UpdateEventResourceDataEvent ev = (UpdateEventResourceDataEvent)baseEv;
                    OnUpdateEventResourceData(ev);
                }
                break;
                case ViewEventId.SelectLocationListCategory:
                {
                    SelectLocationCategoryViewEvent ev = (SelectLocationCategoryViewEvent)baseEv;
                    OnSelectLocationListCategory(ev.CategoryId);

                }
                break;
                case ViewEventId.AdditionalEventButton:
                {
                    AdditionalEventButtonViewEvent ev = (AdditionalEventButtonViewEvent)baseEv;
                    OnClickAdditionalEventButtonInfo(ev.Info);
                }
                break;
                case ViewEventId.ChangeQuestViewMode:
                {
                    ChangeQuestViewModeViewEvent ev = (ChangeQuestViewModeViewEvent)baseEv;
                    OnChangeQuestViewMode();
                }
                break;
            }
        }

        /// <summary>
        /// ポータル起動完了
        /// </summary>
        /// <param name="isSuccess">成功か</param>
        private void OnCompleteStartPortal(bool isSuccess)
        {
            // Runs as a coroutine because on a rematch it may wait over several frames for the
            // room join or invite code state to settle.
            StartCoroutine(OnCompletePortalStart(isSuccess));
        }

        /// <summary>
        /// ルーム内からキャンプメニューを戻ってきた場合は表示しない
        /// オンライン処理前にコールしたい処理
        /// </summary>
        /// <param name="isSuccess">チュートリアル中かどうか</param>
        /// <returns></returns>
        private IEnumerator OnCompletePortalStart(bool isSuccess)
        {
            // Stays true unless the rematch wait finds the player already in a room. In that case
            // the callback is not invoked, and the next event is left to carry on.
            bool callOnStart = true;
            // On a rematch the portal BGM starts here, before the wait. Otherwise it starts only
            // after the callback.
            if (m_ModelManager.Portal.IsRematch())
            {
                // BGM再生
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal, true, null, false, 0f);

                // Polls once per frame. It leaves when the owner is gone, when a room has been
                // joined, or when there is no invite code, and keeps waiting only while the owner
                // exists, no room is joined yet and an invite code is held.
                while (true)
                {
                    // このタイミングで破棄されるケース：通信エラー
                    if (m_Owner == null)
                    {
                        break;
                    }
                    // ルーム入場済みなら次のイベント発行まで待機
                    if (m_Owner.IsJoinRoom())
                    {
                        callOnStart = false;
                        break;
                    }
                    // 招待コードが無ければ待機しない
                    else if (!m_Owner.HasInviteCode())
                    {
                        break;
                    }
                    yield return null;
                }
            }

            if (callOnStart)
            {
                m_OnCompletePortalStart(isSuccess);

                // BGM再生
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal, true, null, false, -1f);
            }

            // Runs whether or not the callback was invoked, so SetInitialized runs once for each
            // callback set with SetStartPortalCallback.
            if(m_OnCompletePortalStart != null)
            {
                m_OnCompletePortalStart = null;
                m_ModelManager.SetInitialized();
            }
        }



        /// <summary>
        /// クエスト場所選択
        /// </summary>
        /// <param name="locationId">選択したクエスト場所ID</param>
        private void OnSelectLocation(int locationId)
        {
            m_ModelManager.SetSelectLocation(locationId, true);
        }

        /// <summary>
        /// クエスト難易度選択
        /// </summary>
        /// <param name="difficulty">選択したクエスト難易度ID</param>
        private void OnSelectDifficulty(int difficulty)
        {
            m_ModelManager.SetSelectDifficulty(difficulty);
        }

        /// <summary>
        /// クエスト選択
        /// </summary>
        /// <param name="questId">選択したクエストID</param>
        private void OnSelectQuest(int questId)
        {
            // An id that GetQuest does not resolve is still stored through SetSelectQuest. Only a
            // resolved quest can take the talk path.
            QuestModel selectedQuest = m_ModelManager.GetQuest(questId);
            if (selectedQuest == null)
            {
                // プレイ不可のクエストを選択していた場合
                m_ModelManager.SetSelectQuest(questId, true);
                return;
            }

            // 会話クエストスタート可否
            if (selectedQuest.IsTalk)
            {
                m_ModelManager.SetSelectTalkQuest(questId);
            }
            else
            {
                m_ModelManager.SetSelectQuest(questId, true);
            }
        }

        /// <summary>
        /// 場面読み終わり
        /// </summary>
        /// <param name="questId">会話場面後のクエストID</param>
        /// <param name="rewardViewMode">会話場面後のクエスト状態</param>
        private void OnCompleteReadTalk(int questId, CoopTalkReadModel.ResultViewMode rewardViewMode)
        {
            // An unknown quest id ends here, and the requested result view mode is not applied.
            QuestModel selectedQuest = m_ModelManager.GetQuest(questId);
            if (selectedQuest == null)
            {
                return;
            }

            // 会話で変わる状態を反映させるためクエストが開放されたタイミングで最新情報を取るようにする
            if (!selectedQuest.IsNew())
            {
                AdjustDataForTalkRewardViewMode(rewardViewMode);
                return;
            }

            // Busy stays set until the callback. The callback clears it and applies the view mode
            // whether or not ret reports success, and the returned data is not read here.
            m_IsBusy = true;
            m_ModelManager.RequestCoopQuestData((bool ret, CoopQuestModel.Param data) =>
            {
                m_IsBusy = false;

                AdjustDataForTalkRewardViewMode(rewardViewMode);
                return;
            });
        }

        /// <summary>
        /// 会話後に表示する表示状態に合わせてデータを変更
        /// </summary>
        /// <param name="rewardViewMode"></param>
        private void AdjustDataForTalkRewardViewMode(CoopTalkReadModel.ResultViewMode rewardViewMode)
        {
            // Example: SelectDiffcult sets the quest to -1 and the difficulty to DefaultDifficulty
            // but keeps the location. SelectQuest only refreshes the quest list and leaves every
            // selection as it is.
            switch (rewardViewMode)
            {
                // なし
                case CoopTalkReadModel.ResultViewMode.None:
                    break;

                // 場所選択に戻る
                case CoopTalkReadModel.ResultViewMode.SelectLocation:
                    // Quest, then difficulty, then location are reset. Quest and location get -1,
                    // and difficulty gets DefaultDifficulty, which is also -1.
                    m_ModelManager.SetSelectQuest(-1, true);
                    m_ModelManager.SetSelectDifficulty(DifficultModel.DefaultDifficulty);
                    m_ModelManager.SetSelectLocation(-1, true);
                    break;

                // 難易度選択に戻る
                case CoopTalkReadModel.ResultViewMode.SelectDiffcult:
                    m_ModelManager.SetSelectQuest(-1, true);
                    m_ModelManager.SetSelectDifficulty(DifficultModel.DefaultDifficulty);
                    break;

                // クエスト選択に戻る
                case CoopTalkReadModel.ResultViewMode.SelectQuest:
                    m_ModelManager.RefreshQuestListView();
                    break;
            }
        }

        /// <summary>
        /// ルーム参加方法変更
        /// </summary>
        /// <param name="joinMode">ルーム参加方法</param>
        private void OnSelectJoinMode(PortalModel.JoinMode joinMode)
        {
            // Entering either public room mode resets the volatile filter before the mode is set,
            // so the new mode starts from the reset filter. Every other mode keeps the filter.
            if(joinMode == PortalModel.JoinMode.PublicRoom ||
                joinMode == PortalModel.JoinMode.PublicRoomNoQuest)
            {
                m_ModelManager.RoomFilter.ResetVolatileFilter();
            }

            m_ModelManager.Portal.SelectJoinMode(joinMode);
        }

        /// <summary>
        /// ルーム選択
        /// </summary>
        /// <param name="ev">ルーム選択イベント</param>
        private void OnSelectJoinRoom(SelectJoinRoomViewEvent ev)
        {
            // Only the RoomNo and PublicRoom types are handled, and any other type changes
            // nothing.
            switch (ev.Type)
            {
                case SelectJoinRoomViewEvent.SelectType.RoomNo:
                    {
                        m_ModelManager.Portal.SetRoomNo(ev.RoomNo);
                    }
                    break;

                case SelectJoinRoomViewEvent.SelectType.PublicRoom:
                    {
                        m_ModelManager.Portal.SetInviteCode(ev.InviteCode);
                    }
                    break;
            }
        }

        /// <summary>
        /// 公開ルーム検索条件編集
        /// </summary>
        private void OnRequestEditRoomFilter()
        {
            m_ModelManager.RoomFilter.StartEdit();
        }

        /// <summary>
        /// 公開ルーム検索条件更新
        /// </summary>
        private void OnUpdateRoomFilter(UpdateRoomFilterViewEvent ev)
        {
            // Both update types receive the same tags, location id and quest id list. They differ
            // only in which RoomFilter filter is written.
            switch (ev.Type)
            {
                case UpdateRoomFilterViewEvent.UpdateType.UserFilter:
                    m_ModelManager.RoomFilter.UpdateUserFilter(ev.FilterTags, ev.LocationId, ev.QuestIdList);
                    break;

                case UpdateRoomFilterViewEvent.UpdateType.VolatileFilter:
                    m_ModelManager.RoomFilter.UpdateVolatileFilter(ev.FilterTags, ev.LocationId, ev.QuestIdList);
                    break;
            }
        }

        /// <summary>
        /// 公開ルーム検索条件編集完了
        /// </summary>
        private void OnCompleteEditRoomFilter()
        {
            m_ModelManager.RoomFilter.EndEdit();
        }

        private void OnCompleteShowRaidBossDestroyAct()
        {
            m_ModelManager.Event.RaidBoss.NotifyDestroyActData();
        }

        private void OnUpdateEventResourceData(UpdateEventResourceDataEvent ev)
        {
            // Event resource data goes only to the model of the current location.
            m_ModelManager.CurrentLocation.UpdateEventStatusData(ev.EventResourceData);
        }

        private void OnSelectLocationListCategory(int categoryId)
        {
            m_ModelManager.SetSelectLocationListCategory(categoryId);
        }

        private void OnClickAdditionalEventButtonInfo(AdditionalEventButtonInfo info)
        {
            // A null info is ignored.
            if(info == null)
            {
                return;
            }
            switch(info.EventType)
            {
                // These three button types are accepted but do nothing in this controller.
                case AdditionalEventButtonType.OpenNewLocation:
                case AdditionalEventButtonType.WalkMode:
                case AdditionalEventButtonType.ViewMode:
                    break;
                case AdditionalEventButtonType.BingoMission:
                    // The bingo id is parsed from the button's string value. If the value is not a
                    // valid int, TryParse fails and no screen opens.
                    int bingoId = 0;
                    if(int.TryParse(info.value, out bingoId))
                    {
                        OpenBingoMission(bingoId);
                    }
                    break;
            }
        }

        private void OpenBingoMission(int bingoId)
        {
            // Opens the bingo mission UI for this id, and Menu.CloseUI is called from that
            // screen's completion callback.
            Singleton<OutGameManager>.I.Menu.OpenUI<UI_EventBingoMission>().Open(bingoId, () =>
            {
                Singleton<OutGameManager>.I.Menu.CloseUI();
            });
        }


        private void OnChangeQuestViewMode()
        {
            m_ModelManager.OnChangeQuestViewMode();
        }

    }
}
