/*
 * Shows the tournament ranking as one icon per ranking entry, read from InGameManager's tournament
 * info, for the player and for each ghost. Setup builds the icons, and Play then runs the result
 * animation: the icons slide in, and if the player's rank changed, the player's icon grows, every
 * icon moves to its current-rank slot, and the player's icon shrinks back. After that,
 * onUpdateRank fires, the rank numbers turn into view, and onComplete fires after a wait that a
 * click can skip. StopPlay ends the animation early, still firing both callbacks, then shows the
 * tower section for the current floor and moves the icons under its anchors. From then on,
 * LateUpdate repositions the icons by floor while the stage is in its Playing state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ランキング部分.
/// </summary>
public class UI_InGameTournamentMember : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned for each ghost entry.
    /// </summary>
    [SerializeField] private GameObject m_OriginalItem = null;
    /// <summary>
    /// Prefab cloned for the player's own entry, which uses its own art so it draws in front of the
    /// ghosts.
    /// </summary>
    [SerializeField] private GameObject m_OriginalSelfItem = null;
    [SerializeField] private Transform m_ListRoot = null;
    /// <summary>
    /// Vertical distance between two adjacent rank slots; CalculateItemPosition multiplies it by
    /// the zero-based rank.
    /// </summary>
    [SerializeField] private float m_OffsetHeight = 0f;
    /// <summary>
    /// Tower sections indexed by floor minus one; UpdateTowerUI activates at most one and reads its
    /// start anchors.
    /// </summary>
    [SerializeField] private GameObject[] m_TowerObject;

    /// <summary>
    /// ゴーストサイズの割合.
    /// </summary>
    private static float GhostScale = 0.8f;

    /// <summary>
    /// リスト.
    /// </summary>
    private List<UI_InGameTournamentMemberListItem> m_ItemList = new List<UI_InGameTournamentMemberListItem>();

    /// <summary>
    /// Setup プレイ実行中か取得する.
    /// </summary>
    public bool IsSetup
    {
        // True while any icon is still loading its leader card textures.
        get
        {
            for (int i = 0; i < m_ItemList.Count; i++)
            {
                if (m_ItemList[i].IsSetup)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Setup.
    /// </summary>
    public void Setup()
    {
        // リストをクリアする.
        ClearList();

        // 生成する.
        var infos = Singleton<InGameManager>.I.tornamentInfo.rankingInfoList;
        // Each ranking entry gets one icon; an entry whose IsGhost is false is the player.
        for (int i = 0; i < infos.Count; i++)
        {
            GameObject instance = null;
            if (!infos[i].IsGhost)
            {
                // 自分だけ描画を最前方にするため、画像を出し分ける.
                instance = (GameObject)Instantiate(m_OriginalSelfItem);
            }
            else
            {
                instance = (GameObject)Instantiate(m_OriginalItem);
            }
            instance.SetActive(true);
            instance.transform.SetParent(m_ListRoot, false);
            // A self rank of 1000 is far above any index here, so CalculateItemPosition adds no
            // gap and the slot is simply rank times m_OffsetHeight.
            instance.transform.localPosition = CalculateItemPosition(i, 1000);

            // セットアップする.
            var item = instance.GetComponent<UI_InGameTournamentMemberListItem>();
            // Starts the icon's asynchronous texture load, which IsSetup reports on.
            item.Setup(infos[i]);

            m_ItemList.Add(item);
        }
    }

    /// <summary>
    /// リストのクリア.
    /// </summary>
    private void ClearList()
    {
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            // DestroyImmediate removes the old icons within this call, so they are gone before the
            // new ones are created in the same frame.
            DestroyImmediate(m_ItemList[i].gameObject);
        }
        m_ItemList.Clear();
    }

    /// <summary>
    /// Running Play coroutine, or null when none is running; _Play clears it when it finishes, so
    /// StopPlay fires the callbacks only for an unfinished run.
    /// </summary>
    private Coroutine m_PlayCoroutine = null;
    private System.Action m_OnCompletePlay = null;
    /// <summary>
    /// Each callback is set to null right after it is called, so _Play and StopPlay never call the
    /// same one twice.
    /// </summary>
    private System.Action m_OnUpdateRank = null;

    /// <summary>
    /// プレイ.
    /// </summary>
    public void Play(float endWaitTime, bool canSkip, System.Action onUpdateRank, System.Action onComplete)
    {
        //tower BG非表示(タイムアップの時前回階層が表示されてるため)
        for (int i = 0, max = m_TowerObject.Length; i < max; ++i)
        {
            if (m_TowerObject[i] != null)
            {
                m_TowerObject[i].gameObject.SetActive(false);
            }
        }

        m_OnCompletePlay = onComplete;
        m_OnUpdateRank = onUpdateRank;
        // Setup must have run first, because _Play looks up the player's icon with First and
        // throws if the list has no non-ghost icon.
        m_PlayCoroutine = StartCoroutine(_Play(endWaitTime, canSkip));
    }

    /// <summary>
    /// プレイの停止.
    /// </summary>
    public void StopPlay()
    {
        // Only an interrupted run fires the callbacks here, so listeners still get onUpdateRank
        // and onComplete when the animation is cut short.
        if (m_PlayCoroutine != null)
        {
            StopCoroutine(m_PlayCoroutine);
            m_PlayCoroutine = null;

            Util.SafeInvoke(m_OnCompletePlay);
            m_OnCompletePlay = null;

            Util.SafeInvoke(m_OnUpdateRank);
            m_OnUpdateRank = null;
        }

        // Runs even when nothing was playing, so the tower view and icon anchors are refreshed on
        // every stop.
        UpdateTowerUI();
    }

    /// <summary>
    /// プレイのコルーチン.
    /// </summary>
    private IEnumerator _Play(float endWaitTime, bool canSkip)
    {
        // Places every icon at its pre-change slot, shifted 500 units left, and reports whether
        // the player's rank changed.
        bool isRankChange = InitializeMenberItem();

        // 開幕時のアニメーション.
        {
            int count = 0;
            for (int i = 0; i < m_ItemList.Count; i++)
            {
                var item = m_ItemList[i];
                var pos = item.transform.localPosition;
                var targetPos = pos;
                targetPos.x = 0f;
                // Each icon slides back to x = 0 over 0.15 s, with a start delay of 0.5 + 0.1 ×
                // index, so the icons arrive one after another.
                item.Transform(0.15f, 0.5f + 0.1f * i, targetPos, () => {
                    count--;
                });
                count++;
            }
            // The counter goes up once per started tween and down in each completion callback, so
            // this loop waits until every tween has finished.
            while (count > 0)
            {
                yield return null;
            }
        }

        // 今回の競合結果を表示.
        if (isRankChange)
        {
            // 自分を拡大する.
            {
                bool isFinished = false;
                var myItem = m_ItemList.Where(o => !o.RankingInfo.IsGhost).First();
                {
                    var targetPos = myItem.transform.localPosition;
                    var targetRot = myItem.transform.localRotation;
                    // Scales the player's icon up to 1.5 times its size; the shrink step below
                    // multiplies by 1 / 1.5 to return to this starting size.
                    var targetScale = myItem.transform.localScale * 1.5f;
                    myItem.Transform(0.3f, 0f, targetPos, targetRot, targetScale, iTween.easeOutCubic, () => {
                        isFinished = true;
                    });
                }
                while (!isFinished)
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(0.2f);

            // 必要なゴーストを後退する.
            {
                int count = 0;
                var myItem = m_ItemList.Where(o => !o.RankingInfo.IsGhost).First();
                for (int i = 0; i < m_ItemList.Count; i++)
                {
                    var item = m_ItemList[i];
                    var info = item.RankingInfo;
                    if (info.IsGhost)
                    {
                        // The player's current zero-based rank is the self rank here, so every
                        // icon lands in its final slot, with the gaps that CalculateItemPosition
                        // adds around the player.
                        var targetPos = CalculateItemPosition(info.currentRank - 1, myItem.RankingInfo.currentRank - 1);
                        var targetRot = item.transform.localRotation;
                        var targetScale = item.transform.localScale;
                        item.Transform(0.5f, 0f, targetPos, targetRot, targetScale, iTween.easeOutCubic, () => {
                            count--;
                        });
                    }
                    else
                    {
                        // 自分だけ移動.
                        var targetPos = CalculateItemPosition(item.RankingInfo.currentRank - 1, myItem.RankingInfo.currentRank - 1);
                        var targetRot = item.transform.localRotation;
                        var targetScale = item.transform.localScale;
                        item.Transform(0.5f, 0f, targetPos, targetRot, targetScale, iTween.easeOutCubic, () => {
                            count--;
                        });
                    }

                    count++;
                }
                while (count > 0)
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(0.1f);

            // 自分を縮小する.
            {
                bool isFinished = false;
                var myItem = m_ItemList.Where(o => !o.RankingInfo.IsGhost).First();
                {
                    var targetPos = myItem.transform.localPosition;
                    var targetRot = myItem.transform.localRotation;
                    var targetScale = myItem.transform.localScale * (1f / 1.5f);
                    myItem.Transform(0.3f, 0f, targetPos, targetRot, targetScale, iTween.easeInOutElastic, () => {
                        isFinished = true;
                    });
                }
                while (!isFinished)
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(0.2f);

            // Listeners are told about the new rank only after the move animation, and before the
            // rank numbers turn into view.
            Util.SafeInvoke(m_OnUpdateRank);
            m_OnUpdateRank = null;
            // 後方からランキングを出現させる.
            for (int i = 0; i < m_ItemList.Count; i++)
            {
                var item = m_ItemList[i];
                // The rank numbers were turned edge-on in InitializeMenberItem and now rotate back
                // to face the camera.
                item.SetActiveRank(true);
            }
        }

        float timer = 0f;
        // Waits up to endWaitTime seconds; a left click ends the wait early only when canSkip is
        // true.
        while (timer <= endWaitTime)
        {
            if (Input.GetMouseButtonDown(0) && canSkip)
            {
                // スキップ.
                break;
            }

            timer += Time.deltaTime;
            yield return null;
        }

        // 終了.
        Util.SafeInvoke(m_OnCompletePlay);
        m_OnCompletePlay = null;
        m_PlayCoroutine = null;
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    private bool InitializeMenberItem()
    {
        // 初期位置.
        var offsetPos = new Vector3(-500f, 0f, 0f);

        // The player's icon is the first icon whose IsGhost is false.
        var myItem = m_ItemList.Where(o => !o.RankingInfo.IsGhost).First();
        InGameManager.RankingInfo info = myItem.RankingInfo;
        int min = Mathf.Min(info.currentRank, info.prevRank);
        int max = Mathf.Max(info.currentRank, info.prevRank);
        // A smaller rank number is a better placing, so a drop from 3 to 5 gives isUpRank false,
        // with min 3 and max 5.
        bool isUpRank = info.currentRank < info.prevRank;

        // 順位は変わっているか.
        bool isRankChange = info.currentRank != info.prevRank;

        // 更新.
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            var item = m_ItemList[i];
            var itemInfo = m_ItemList[i].RankingInfo;

            item.gameObject.SetActive(true);
            item.transform.SetParent(m_ListRoot, false);

            // 通常.
            var pos = Vector3.zero;
            item.UpdateRank(true);
            // When the rank changed, the numbers start rotated away and are revealed at the end of
            // _Play; otherwise they turn into view at once.
            item.SetActiveRank(!isRankChange);

            // 入れ替わりに伴うゴーストの位置.
            bool isInserted = isRankChange && (itemInfo.currentRank <= max && min <= itemInfo.currentRank);

            // 階層開始時は全部巻き戻すよ.
            if (itemInfo.IsGhost == false)
            {
                // The player's icon starts in its previous slot, measured against its own previous
                // rank.
                pos = CalculateItemPosition((itemInfo.prevRank) - 1, itemInfo.prevRank - 1);
            }
            else if (isInserted)
            {
                // A ghost whose current rank lies between the player's old and new ranks is drawn
                // one slot away from its current rank, on the far side from the player's move; for
                // a drop from 3 to 5, the ghosts now ranked 3 and 4 start in the slots for ranks 4
                // and 5.
                int plus = !isUpRank ? 1 : -1;
                pos = CalculateItemPosition(itemInfo.currentRank + plus - 1, myItem.RankingInfo.prevRank - 1);
            }
            else
            {
                pos = CalculateItemPosition(itemInfo.currentRank - 1, myItem.RankingInfo.prevRank - 1);
            }

            // The -500 x offset is what the opening slide in _Play removes.
            m_ItemList[i].transform.localPosition = pos + offsetPos;

            // 一部は例外.
            if (!itemInfo.IsGhost)
            {
                m_ItemList[i].transform.localScale = Vector3.one;
                // The player's icon tracks every enemy of the current stage except those with the
                // Boss appear type, and its Update turns their kill count into height.
                var stage = Singleton<InGameManager>.I.GetEnemyDatasFromGroup(Singleton<StageManager>.I.CurrentStage.data.stageId, -1);
                m_ItemList[i].CheckEnemyList = stage.FindAll(o => o.data.appear != (int)StageEnemyData.AppearType.Boss);
            }
            else
            {
                // Ghosts are drawn at GhostScale (0.8), and CalculateItemPosition leaves room for
                // the larger player icon by using the 20% difference.
                m_ItemList[i].transform.localScale = new Vector3(GhostScale, GhostScale, GhostScale);
            }
        }

        // 階層開始時はアイコンを順番通りに配置し直すよ.
        m_ItemList.Sort((a, b) => { return (int)(b.transform.localPosition.y - a.transform.localPosition.y); });
        return isRankChange;
    }

    /// <summary>
    /// アイテムの座標を計算する.
    /// ランク１を０とする.
    /// </summary>
    private Vector3 CalculateItemPosition(int rank, int selfRank)
    {
        float height = 0f;
        float offsetHeight = 0f;
        // Both ranks are zero-based. With m_OffsetHeight 100, the extra gap is 100 × (1 − 0.8) =
        // 20; for self rank 2, ranks 0, 1, 2, 3 give heights 0, 100, 220, 340.
        if (rank == selfRank && rank != 0)
        {
            offsetHeight = m_OffsetHeight * (1f - GhostScale);
        }
        else if(rank > selfRank)
        {
            offsetHeight = m_OffsetHeight * (1f - GhostScale);
            // The gap is doubled below the player unless the player is first; for self rank 0,
            // ranks 1 and 2 give heights 120 and 220.
            offsetHeight += selfRank != 0 ? offsetHeight : 0f;
        }

        height = m_OffsetHeight * rank + offsetHeight;
        return new Vector3(0f, height, 0f);
    }

    private void OnDisable()
    {
        // Disabling ends any running animation through StopPlay, so both callbacks still fire.
        StopPlay();
    }

    private void LateUpdate()
    {
        // Floor tracking only runs while the stage state is Playing.
        if(Singleton<StageManager>.I.StateContext.CurrentState.GetID() !=(int)StageManager.StateID.Playing)
        {
            return;
        }
        SetIconTowerPos();
        
    }

    /// <summary>
    /// タワーの階層表示に合わせてUI表示更新
    /// </summary>
    private void UpdateTowerUI()
    {
        int num = m_TowerObject.Length;

        // Converts the one-based floor level to an index into m_TowerObject.
        int curr = Singleton<InGameManager>.I.TowerAttackFloorLevel - 1;
        for (int i = 0; i < num; ++i)
        {
            //節の終わりであり最終階層の場合は一番上の節を用意する
            bool active = i == curr || (curr >= num && i + 1 == num);
            if (m_TowerObject[i] != null)
            {
                m_TowerObject[i].gameObject.SetActive(active);
                if (active)
                {
                    // Searches only the active children of the shown section for the two named
                    // anchors that SetIconTowerPos parents icons under.
                    foreach (var child in m_TowerObject[i].transform.GetComponentsInChildren<Transform>(false))
                    {
                        if(child != null)
                        {
                            if (child.name == "Top Start Pos") m_topStartPos = child;
                            if (child.name == "Under Start Pos") m_underStartPos = child;
                        }
                    }
                }
            }
        }
        // Forces every icon to be re-parented under the new anchors, even if its floor has not
        // changed.
        SetIconTowerPos(true);
    }

    /// <summary>
    /// ミニアイコンの表示位置を階層に合わせて変化させる
    /// </summary>
    private Transform m_topStartPos = null;
    private Transform m_underStartPos = null;

    private void SetIconTowerPos(bool isInit = false)
    {
        int currentFloor = Singleton<InGameManager>.I.TowerAttackFloorLevel;
        bool isTopFloor = currentFloor == Singleton<InGameManager>.I.TowerAttackFloorLevelTotal;
        // Converts the tournament's total time from seconds to milliseconds, the unit that
        // GetCurrentFloor takes.
        int elapsedTimeMilliSec = Util.Ftoi(Singleton<InGameManager>.I.tornamentInfo.totalTime * 1000);

        for (int i = 0; i < m_ItemList.Count; i++)
        {
            var item = m_ItemList[i];
            if (item == null)
            {
                continue;
            }

            InGameManager.RankingInfo info = item.RankingInfo;
            if (info == null)
            {
                continue;
            }

            int itemFloor = info.GetCurrentFloor(elapsedTimeMilliSec);

            bool isVisible = true;
            // On the top floor, icons on the current floor and the one below are shown; otherwise,
            // icons on the current floor and the one above are; on floor 4 of 10, icons on floors
            // 4 and 5 are visible.
            if (isTopFloor)
            {
                //最終階層だったら下の節を後ろに下にできないようにする
                if (currentFloor - 1 > itemFloor || itemFloor > currentFloor)
                {
                    isVisible = false;
                }
            }
            else
            {
                if (currentFloor > itemFloor || itemFloor > currentFloor + 1)
                {
                    isVisible = false;
                }
            }
            
            item.gameObject.SetActive(isVisible);

            item.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            //前回と違ったら再セットアップする
            var isChenge = item.CurrentFloor != itemFloor;
            // When an icon reaches a new floor, it restarts at the bottom of the climb, and its
            // progress counters are reset.
            if (isChenge)
            {
                item.CurrentFloor = itemFloor;
                item.ResetFloorPostion();
            }

            if (isInit || isChenge )
            {
                //ゴーストは自身の階層より上なら上の階層より下なら下の階層
                if (!info.IsGhost)
                {
                    // The player's icon sits under the top anchor only on the top floor; on every
                    // other floor, it sits under the lower anchor.
                    item.transform.SetParent(isTopFloor ? m_topStartPos : m_underStartPos, false);
                }
                else
                {
                    // A ghost goes under the top anchor when it is a floor above the player, or
                    // when both are on the top floor; otherwise, it goes under the lower anchor.
                    item.transform.SetParent(currentFloor < itemFloor || (isTopFloor && currentFloor == itemFloor) ? m_topStartPos : m_underStartPos, false);
                }
                
                // Passing false hides the rank number while the icons are in the tower view.
                item.UpdateRank(false);
            }
        }
    }
}
