/*
 * A pushable, carryable object that spawns enemies near itself from time to time while it is idle.
 * At Start it collects the stage's enemy entries for its configured group, keyed by spawn point
 * id, and looks up those spawn points. While in Idle, Update counts down a random wait. When the
 * wait runs out, it picks the nearest spawn points, builds a weighted candidate list limited by
 * per-type and total caps, and spawns a random subset through StageManager. Only the solo player
 * or the coop room owner spawns, and the wait restarts after a spawn, on entering Idle, or while
 * the group is full.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PushableCarryableObjectPopMonster : PushableCarryableObjectHuman
{
    /// <summary>
    /// Stage enemy entries that may be spawned, grouped by their spawn point id and rebuilt by
    /// SetPopEnemyDatas.
    /// </summary>
    Dictionary<int, List<InGameManager.Enemy>> popEnemyDatas;
    Dictionary<int, EnemySpawnPoint> popEnemySpawnPoints;

    /// <summary>モンスター出現グループ</summary>
    int popEnemyGroup = -1;
    /// <summary>一度に出現するモンスターの数(最小値)</summary>
    int popEnemyOnceNumMin = 1;
    /// <summary>一度に出現するモンスターの数(最大値)</summary>
    int popEnemyOnceNumMax = 3;
    /// <summary>モンスター出現数の最大値</summary>
    int popEnemyMaxCount = 5;
    /// <summary>出現までの待ち時間(最小値)</summary>
    float popIdleTimeMin = 15f;
    /// <summary>出現までの待ち時間(最大値)</summary>
    float popIdleTimeMax = 15f;
    /// <summary>残りの出現待ち時間</summary>
    float popIdleTimeCount = float.MaxValue;
    /// <summary>出現地点の検索距離</summary>
    float spawnPointSearchRange = 5f;
    /// <summary>敵の出現用スポーンポイントの数</summary>
    int spawnPointCount = 1;
    
    // モンスター出現管理初期化
    protected override void Start()
    {
        base.Start();
        // Reads popEnemyGroup as it stands at this moment, so a Group parameter applied after
        // Start does not change which entries are collected.
        SetPopEnemyDatas(popEnemyGroup);
        // Replaces the initial float.MaxValue wait, which kept anything from spawning before this
        // point.
        popIdleTimeCount = GetPopIdleTime();
    }

    /// <summary>
    /// Three-way result: null and true from the base are passed straight through, and this class
    /// only examines the key when the base returned false.
    /// </summary>
    protected override bool? SetParameter(string key, string value)
    {
        var ret = base.SetParameter(key, value);

        if (ret == null) return null;
        if (ret == true) return true;

        int intValue;
        // Every key here needs an integer value, so times and ranges take whole numbers only; a
        // non-integer value or an unknown key returns false.
        if (int.TryParse(value, out intValue)) {

            switch (key) {
                case "Group":
                    popEnemyGroup = intValue;
                    return true;
                case "OnceMin":
                    popEnemyOnceNumMin = intValue;
                    return true;
                case "OnceMax":
                    popEnemyOnceNumMax = intValue;
                    return true;
                case "MaxCnt":
                    popEnemyMaxCount = intValue;
                    return true;
                case "TimeMin":
                    popIdleTimeMin = (float)intValue;
                    return true;
                case "TimeMax":
                    popIdleTimeMax = (float)intValue;
                    return true;
                case "SearchRange":
                    spawnPointSearchRange = (float)intValue;
                    return true;
                case "SearchCnt":
                    spawnPointCount = intValue;
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 出現可能敵データ設定処理
    /// </summary>
    private void SetPopEnemyDatas(int group)
    {
        // 設定データ放置ケアで初期化。
        if (null != popEnemyDatas) {
            foreach (var data in popEnemyDatas) {
                data.Value.Clear();
            }
            popEnemyDatas.Clear();
            popEnemyDatas = null;
        }

        // 出現可能敵の抽出。
        popEnemyDatas = new Dictionary<int, List<InGameManager.Enemy>>();
        if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId)) {
            var stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];

            if (stage != null) {
                // Keeps entries of the configured group whose appear value is 6 and whose
                // clusterId is positive; clusterId later acts as the per-type cap on live enemies
                // at a spawn point.
                var candidateEnemies = stage.enemies.FindAll((o) => o.data.group == group && o.data.appear == 6 && 0 < o.data.clusterId);

                foreach (var o in candidateEnemies) {
                    var spawnPointId = o.spawnPointId;
                    if (!popEnemyDatas.ContainsKey(spawnPointId)) {
                        popEnemyDatas.Add(spawnPointId, new List<InGameManager.Enemy>());
                    }
                    popEnemyDatas[spawnPointId].Add(o);
                }
            }

        }

        // モンスターの出現をする地点を設定。
        SetPopEnemySpawnPoint(popEnemyDatas.Keys.ToArray());

    }

    /// <summary>
    /// 出現地点設定処理
    /// </summary>
    private void SetPopEnemySpawnPoint(int[] spawnPointIds)
    {
        if (null != popEnemySpawnPoints) {
            popEnemySpawnPoints.Clear();
            popEnemySpawnPoints = null;
        }

        // 敵の出現ポイントを抽出
        popEnemySpawnPoints = new Dictionary<int, EnemySpawnPoint>();
        foreach (var spawnPointId in spawnPointIds) {
            // Each id is stored with whatever StageManager returns for it; the ids come from
            // dictionary keys, so Add never sees a duplicate.
            popEnemySpawnPoints.Add(spawnPointId, Singleton<StageManager>.I.GetEnemySpawnPoint(spawnPointId));
        }
    }

    /// <summary>
    /// 近辺にある出現地点を取得する
    /// searchRange = 出現地点を探す範囲
    /// cnt = 見つける数
    /// </summary>
    List<int> GetNearSpawnPointIds(float searchRange, int cnt)
    {
        Func<List<EnemySpawnPoint>, List<int>> toIds = (esps) =>
        {
            var results = new List<int>();
            foreach (var esp in esps) {
                results.Add(esp.SpawnId);
            }
            return results;
        };

        // Distance is measured from this object's current position, so spawn points move in and
        // out of range as the object is carried.
        var esps = popEnemySpawnPoints.Values.ToList().FindAll((esp) => (esp.myTransform.position - myTransform.position).magnitude < searchRange);

        // 見つかった数が指定数より少なかったらそのまま。
        if (esps.Count < cnt) {
            // When fewer than cnt points are in range, all of them are returned unsorted;
            // otherwise only the nearest cnt are kept.
            return toIds(esps);
        }

        // The comparer uses distance times 100 truncated to int, so ordering has a resolution of
        // about a hundredth of a unit: distances 1.234 and 1.239 both give 123 and compare as
        // equal.
        esps.Sort((a, b) => ((int)((a.myTransform.position - myTransform.position).magnitude * 100) - (int)((b.myTransform.position - myTransform.position).magnitude * 100)));
        var ret = esps.Take(cnt).ToList();

        return toIds(ret);
    }

    /// <summary>
    /// 出現できるモンスターリストを取得する
    /// </summary>
    List<InGameManager.Enemy> GetPopEnemyList(int spawnPointId)
    {
        var list = new List<InGameManager.Enemy>();

        // 抽出したデータに出現ポイントIDが無い場合はスキップ。
        if (!popEnemyDatas.ContainsKey(spawnPointId)) {
            return list;
        }
        
        //出現ポイントからの敵グループで指定したグループのもの。
        var monsters = Singleton<CharacterManager>.I.GetEnemiesFromGroup(popEnemyGroup).FindAll((o) => o.stageEnemyData.spawnPointId == spawnPointId);

        //　最大出現数。
        foreach (var data in popEnemyDatas[spawnPointId]) {
            // Live enemies at this spawn point with the same smonId count against this entry's
            // clusterId.
            var activeMonsterCount = monsters.FindAll((o) => o.stageEnemyData.data.smonId == data.data.smonId).Count;
            var maxCountInGroup = data.data.clusterId;
            var groupRest = maxCountInGroup - activeMonsterCount;
            // The entry is added once per free slot, which weights the later random pick:
            // clusterId 3 with 1 alive adds it twice, and with 3 or more alive adds it not at all.
            for (var idx = 0; idx < groupRest; ++idx) {
                list.Add(data);
            }
        }

        return list;
    }

    /// <summary>
    /// モンスター出現の最大数を取得する
    /// </summary>
    int PopEnemyCountMax()
    {
        var current = Singleton<CharacterManager>.I.GetEnemiesFromGroup(popEnemyGroup).Count;
        // Free room in the group: popEnemyMaxCount 5 with 3 alive gives 2, and a group already
        // over the limit gives 0 rather than a negative number.
        return Mathf.Max(0, popEnemyMaxCount - current);
    }

    /// <summary>
    /// モンスター出現時のパターン生成
    /// </summary>
    List<InGameManager.Enemy> ChoicePopMonsterData(List<int> spawnIds)
    {
        var enemyDatas = new List<InGameManager.Enemy>();

        // 出現許容最大値を超えないように最大数算出。
        var maxCount = PopEnemyCountMax();
        // Unity's integer Random.Range excludes its upper bound, so the defaults 1 and 3 draw 1 or
        // 2. Min then cuts this down to the free room; a result of 0 makes Take below return an
        // empty list.
        var enemyOnceNum = Mathf.Min(UnityEngine.Random.Range(popEnemyOnceNumMin, popEnemyOnceNumMax), maxCount); // 最大値を超えていたら修正のため、ここはMin。
        if (enemyOnceNum < 0) {
            return enemyDatas;
        }

        // 出現が可能なモンスターリストを取得する
        var allCandidateEnemyDatas = new List<InGameManager.Enemy>();
        foreach (var spawnId in spawnIds) {
            var candidateEnemyDatas = GetPopEnemyList(spawnId);
            if (candidateEnemyDatas.Count <= 0) {
                continue;
            }

            allCandidateEnemyDatas.AddRange(candidateEnemyDatas);
        }

        // 出現可能数でモンスター生成
        enemyDatas = allCandidateEnemyDatas.OrderBy((i) => Guid.NewGuid()).Take(enemyOnceNum).ToList();

        return enemyDatas;

    }

    /// <summary>
    /// 指定のモンスターデータからモンスター出現実態生成処理
    /// </summary>
    bool PopMonster(List<InGameManager.Enemy> popMonsterData)
    {
        // Checked again here so that spawning happens only for the solo player or the coop room
        // owner, even if this is called directly.
        if (!IsPopMonster()) {
            return false;
        }

        if (popMonsterData.Count <= 0) {
            return false;
        }

        // リソースタイプ別データ整理
        var targetSpawnDatas = new Dictionary<int, List<InGameManager.Enemy>>();
        foreach (var data in popMonsterData) {
            // Copies are grouped by data.spawnId, and each group is spawned with one
            // StageManager.SpawnEnemies call.
            if (!targetSpawnDatas.ContainsKey(data.data.spawnId)) {
                targetSpawnDatas.Add(data.data.spawnId, new List<InGameManager.Enemy>());
            }

            // 浅いコピー。
            var copy = new InGameManager.Enemy(data);

            // 仕様メモ
            // SpawnEnemyで出現した敵がアイテム所持している場合にてKILLした時のみアイテム取得判定が発生する。
            // アイテム判定を出現させる敵の所持アイテム判定をさせないためにここではダミーで上書きする。
            copy.isItemDroped = true;

            // リソースタイプ別データ割り振り
            targetSpawnDatas[data.data.spawnId].Add(copy);
        }

        // リソースタイプ別に生成
        bool popAny = false;
        foreach (var o in targetSpawnDatas) {
            var spawnIds = Singleton<StageManager>.I.SpawnEnemies(o, false, false);

            // The attempt counts as a spawn if any group returned at least one id.
            if (null != spawnIds && 0 < spawnIds.Count()) {
                popAny = true;
            }
        }

        return popAny;
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (CurrentStateId == CarryableObjectBase.StateID.Idle) {

            if (IsPopMonster()) {

                // The full-group check runs every fifth frame; while the group is full it keeps
                // resetting the wait, so the countdown only makes progress once there is room.
                if (UnityEngine.Time.frameCount % 5 == 0) {
                    // 雑魚敵出現出来るかどうかのチェック
                    var maxCount = PopEnemyCountMax();
                    if (maxCount <= 0) {
                        popIdleTimeCount = GetPopIdleTime();
                    }
                }

                // 発生時間待ち.
                if (0.0f < popIdleTimeCount) {
                    // Counts down using the time manager's 3D delta time.
                    popIdleTimeCount -= Singleton<TimeManager>.I.DeltaTime3D;
                }

                // 残り時間が0.0f以下になったら処理
                if (popIdleTimeCount < 0.0f) {

                    //　近距離に出現可能なスポーンポイント取得。見つかったら そのポイントIDから出現可能な敵を抽出。
                    var spawnIds = GetNearSpawnPointIds(spawnPointSearchRange, spawnPointCount);
                    // If no spawn point is in range, or nothing spawns, the wait stays below zero
                    // and the attempt repeats every frame until one succeeds.
                    if (0 < spawnIds.Count) {

                        // モンスター出現時のパターン生成
                        var popMonsterData = ChoicePopMonsterData(spawnIds);

                        // モンスター出現数が1以上なら出現処理実行
                        if (0 < popMonsterData.Count) {
                            var popAny = PopMonster(popMonsterData);

                            // 一体でも出現していたら次の出現待ち時間をセット
                            if (popAny) {
                                popIdleTimeCount = GetPopIdleTime();
                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// ステートチェンジ処理
    /// </summary>
    protected override void ChangeState(CarryableObjectBase.StateID nextStateId)
    {
        base.ChangeState(nextStateId);

        // Entering Idle, for example after being carried or pushed, always restarts the wait with
        // a fresh random value.
        if (nextStateId == CarryableObjectBase.StateID.Idle) {
            popIdleTimeCount = GetPopIdleTime();
        }
    }

    /// <summary>
    /// 出現可能判定処理
    /// </summary>
    bool IsPopMonster()
    {

        // Stage管理がない場合は出現判定しない.
        if (!Singleton<StageManager>.IsValid()) {
            return false;
        }

        // Stage管理のStateが状態Playingで無かったら出現判定しない.
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
            return false;
        }

        // コープ中
        var coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        var coopHost = (coop && Singleton<CoopManager>.I.IsRoomOwner()); // ホストならtrue

        // Outside coop this is always true; in coop only the room owner gets true.
        return (!coop ? true : coopHost);
    }

    /// <summary>
    /// モンスターの出現待ち時間を取得
    /// </summary>
    float GetPopIdleTime()
    {
        // The float overload of Random.Range includes both ends, so the defaults of 15 and 15
        // always give a wait of 15.
        return UnityEngine.Random.Range(popIdleTimeMin, popIdleTimeMax);
    }

    /// <summary>
    /// 現在出現している雑魚敵の数を取得
    /// </summary>
    int PopdEnemyCount()
    {
        // The same count that PopEnemyCountMax subtracts from the limit: every enemy of the group,
        // at any spawn point.
        return Singleton<CharacterManager>.I.GetEnemiesFromGroup(popEnemyGroup).Count;
    }
}
