/*
 * Runs the tournament overlay shown during a quest: the member ranking panel, header, player rank,
 * rival info and result screen. The SetupUI coroutine waits for the member panel, fills the rank
 * UI from the first non-ghost ranking entry, creates one log tracker per ghost, and prepares rival
 * info. m_IsBusy covers the async steps and IsIdle reports it. Floor changes replay the member
 * panel and show rival info on the first stage. LateUpdate adds frame time to the tournament's
 * floor and total times while the stage is playing, and posts an event log line as each ghost's
 * recorded floor time is passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_InGameTournament : MonoBehaviour
{
    [SerializeField] UI_InGameTournamentMember m_MemberRank;
    [SerializeField] GameObject m_HeaderObj;
    [SerializeField] UI_InGameTournamentRank m_RankUI;
    [SerializeField] UI_InGameTournamentResult m_ResultUI;
    [SerializeField] UI_InGameTournamentRivalInfo m_RivalUI;

    public static string PrefabPath = "UI/Prefabs/Quest/Tournament/UI_InGameTournament";

    /// <summary>
    /// While true, SyncActiveInGameUI makes this object follow the in-game UI's active state. It is
    /// cleared during the in-game start sequence and on the result screen.
    /// </summary>
    public bool IsSyncActiveInGameUI { set; get; }

    /// <summary>
    /// Set during the setup coroutine and from OnFloorChange until the member panel's completion
    /// callback.
    /// </summary>
    bool m_IsBusy;
    System.Action m_OnComplete;
    bool m_IsRivalInfo;

    /// <summary>
    /// One entry per ghost, holding the next floor whose clear is still to be announced.
    /// </summary>
    List<Data> m_AddLogData = new List<Data>();

    class Data
    {
        public int currentFloor;
        public InGameManager.RankingInfo info;
    }

    public bool IsIdle()
    {
        return !m_IsBusy;
    }

    public void SetupUI(System.Action onComplete)
    {
        StartCoroutine(_SetupUI(onComplete));
    }

    IEnumerator _SetupUI(System.Action onComplete)
    {
        m_IsBusy = true;
        IsSyncActiveInGameUI = true;

        m_MemberRank.Setup();

        // Member setup finishes over later frames, so this waits until IsSetup turns false.
        while (m_MemberRank.IsSetup)
        {
            yield return null;
        }

        m_MemberRank.gameObject.SetActive(false);

        // ユーザーの情報をセットします
        {
            // First() throws if the list is empty or every entry is a ghost.
            var info = Singleton<InGameManager>.I.tornamentInfo.rankingInfoList
                .Where(o => !o.IsGhost ).First();

            m_RankUI.Setup(info);
        }
        m_RankUI.gameObject.SetActive(false);

        // ゴースト追加ログデータを作成
        for (var i = 0; i < Singleton<InGameManager>.I.tornamentInfo.rankingInfoList.Count; i++)
        {
            var info = Singleton<InGameManager>.I.tornamentInfo.rankingInfoList[i];
            if (!info.IsGhost)
            {
                continue;
            }

            var d = new Data();
            // Floors are counted from 1. IsNeedUpdateGhostFloor rejects 0 and below.
            d.currentFloor = 1;
            d.info = info;

            m_AddLogData.Add(d);
        }

        // 対象ランキングに対しての情報を追加します
        m_IsRivalInfo = false;
        var rankingInfo = Singleton<InGameManager>.I.generate.rankingEvent;
        if ( rankingInfo != null && rankingInfo.IsRivalInfo() )
        {
            m_IsRivalInfo = true;

            m_RivalUI.SetUp(rankingInfo);
        }
        m_RivalUI.gameObject.SetActive(false);
        
        // The flag is cleared before onComplete runs, so the callback already sees IsIdle as true.
        m_IsBusy = false;
        Util.SafeInvoke(onComplete);
    }

    public void StartPlaying()
    {
        
        GameObjectExtension.TrySetActive(m_HeaderObj,true);
        
        m_RankUI.gameObject.SetActive(true);
        m_RivalUI.gameObject.SetActive(false);

    }

    /// <summary>
    /// Turns off syncing and the header, then runs the normal floor-change playback.
    /// OnCompleteInGameStart turns syncing back on.
    /// </summary>
    public void OnInGameStart(float endWaitTime, System.Action onComplete)
    {
        IsSyncActiveInGameUI = false;
        GameObjectExtension.TrySetActive(m_HeaderObj,false);
        OnFloorChange(endWaitTime, true, onComplete);
    }

    public void OnCompleteInGameStart()
    {
        IsSyncActiveInGameUI = true;
        OnCompleteFloorChange();
    }

    public void OnFloorChange(float endWaitTime, bool canSkip, System.Action onComplete)
    {
        m_IsBusy = true;
        m_MemberRank.gameObject.SetActive(true);
        // The first callback refreshes the player's rank. The completion callback runs onComplete
        // before clearing m_IsBusy, so IsIdle is still false inside onComplete.
        m_MemberRank.Play(
            endWaitTime,
            canSkip,
            ()=>
            {
                m_RankUI.UpdateRank();
            },
            ()=>
            {
                Util.SafeInvoke(onComplete);
                m_IsBusy = false;
            });

        if ( m_IsRivalInfo && Singleton<StageManager>.I.IsFirstStage )
        {
            m_RivalUI.gameObject.SetActive(true);
            m_RivalUI.StartAction();
        }
    }

    /// <summary>
    /// Stops the member playback. EndAction is called only if the rival panel is active, which
    /// happens on the first stage.
    /// </summary>
    public void OnCompleteFloorChange()
    {
        m_MemberRank.StopPlay();

        if (m_RivalUI.gameObject.activeSelf)
        {
            m_RivalUI.EndAction();
        }
    }

    public void SyncActiveInGameUI()
    {
        if (IsSyncActiveInGameUI && Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null)
        {
            GameObjectExtension.TrySetActive(gameObject, Singleton<InGameManager>.I.InGameUI.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Switches to results: stops syncing so the in-game UI's state cannot hide this object, hides
    /// the header and member panel, and forces this object and the result UI active.
    /// </summary>
    public void SetupResultUI(QuestRankingModel.Param param, System.Action onComplete)
    {
        IsSyncActiveInGameUI = false;
        GameObjectExtension.TrySetActive(m_HeaderObj,false);
        m_MemberRank.gameObject.SetActive(false);
        
        GameObjectExtension.TrySetActive(gameObject,true);
        GameObjectExtension.TrySetActive( m_ResultUI.gameObject, true );
        m_ResultUI.Setup(param, onComplete);
    }
    public void PlayResultUI(float time, Vector3[] positions, System.Action onComplete)
    {
        m_ResultUI.PlayRankInfo(time, positions, onComplete);
    }

    public void ResetResultUI()
    {
        m_ResultUI.ClearInfoList();
    }

    public void PlayRankingList(float time, float delay, System.Action onClose)
    {
        m_ResultUI.PlayRankingList(time, delay, onClose);
    }

    // クエスト中のUIとの連携に沿う為に
    // LateUpdateでの処理にしています
    void LateUpdate()
    {
        // Uses Time.deltaTime, not the UI delta used elsewhere.
        if (IsNeedTimeCount())
        {
            Singleton<InGameManager>.I.tornamentInfo.currentFloorTime += Time.deltaTime;
            Singleton<InGameManager>.I.tornamentInfo.totalTime += Time.deltaTime;

            for(var i=0; i<m_AddLogData.Count; i++)
            {
                var data = this.m_AddLogData[i];
                // Each ghost can move at most one floor per frame, so if several floor times pass
                // in one frame, the remaining lines are posted on later frames.
                var isNeed = IsNeedUpdateGhostFloor(data,Singleton<InGameManager>.I.tornamentInfo.totalTime);
                if (isNeed)
                {
                    UpdateGhostFloor(data);
                }
            }
        }
    }

    /// <summary>
    /// Returns false when there is no stage state, or on a boss floor with no enemies alive.
    /// Otherwise it returns true only in the Playing state.
    /// </summary>
    bool IsNeedTimeCount()
    {
        // インゲーム状態以外はカウントしない
        if (Singleton<StageManager>.I.StateContext.CurrentState == null )
        {
            return false;
        }

        // ボスが居るフロアでボスが倒された.
        if (Singleton<StageManager>.IsValid() &&
            Singleton<StageManager>.I.Map != null &&
            Singleton<StageManager>.I.Map.IsBoss &&
            Singleton<CharacterManager>.I.GetAliveEnemyNum(-1) <= 0)
        {
            return false;
        }

        return Singleton<StageManager>.I.StateContext.CurrentState.GetID() == (int)StageManager.StateID.Playing;
    }

    bool IsNeedUpdateGhostFloor(Data data, float elapsedTime)
    {
        // Elapsed seconds are truncated to milliseconds, so 1.2345 s becomes 1234.
        int elapsedTime1000 = (int)(elapsedTime * 1000);

        // Past the tower's last floor the ghost has already finished, so nothing more is logged.
        if (data.currentFloor > Singleton<InGameManager>.I.TowerAttackFloorLevelTotal)
        {
            // ゴールしちゃって居る
            return false;
        }

        // A floor beyond the ghost's recorded list is never announced, so logging for that ghost
        // stops there.
        if (data.currentFloor <= 0 || data.currentFloor > data.info.floorClearTimeList.Count)
        {
            // フロアが見つからない.
            return false;
        }

        // The ghost's cumulative time to this floor, in milliseconds, compared with total elapsed
        // time.
        int floorClearTimeMS = data.info.GetTotalTimeFromFloor(data.currentFloor);
        if (floorClearTimeMS <= elapsedTime1000)
        {
            //  ログ流します
            return true;
        }

        return false;
    }

    void UpdateGhostFloor(Data data)
    {
        string message = string.Empty;
        // On the final floor the finish message uses only the name. Other floors get the name and
        // floor number. The increment then pushes currentFloor past the total, so the finish line
        // is posted once.
        if ( data.currentFloor >= Singleton<InGameManager>.I.TowerAttackFloorLevelTotal)
        {
            var baseMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOURNAMENT_LOG_TEXT2);
            message = string.Format(baseMsg, data.info.UserName);
        }
        else
        {
            var baseMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOURNAMENT_LOG_TEXT1);
            message = string.Format(baseMsg, data.info.UserName, data.currentFloor);
        }

        Singleton<InGameManager>.I.InGameUI.AddEventLog(message);

        data.currentFloor = data.currentFloor + 1;
    }
}
