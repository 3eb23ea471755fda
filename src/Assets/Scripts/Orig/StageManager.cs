/*
 * Builds the stage scene and decides when queued enemies may spawn. The map side (StageData)
 * supplies the start point, warps, spawn points, treasures, doors and events. The quest side
 * (InGameManager.Stage) supplies gimmicks such as switches, doors and capsules. Every placement
 * object goes through the core PopPlacementObject, which resolves master data from the type id,
 * attaches the component that data names and registers it in stageObjects and the id map; thin
 * typed wrappers then cast the result into their own lists. IsPop turns each enemy's appear code
 * into a condition over keepEvents, enemy groups, switches and the play timers. A nested
 * reference-counted coordinator keeps BGM stopped while any stop request is outstanding.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クエスト進行を管理するクラス
/// </summary>
public partial class StageManager : Singleton<StageManager>
{
    /// <summary>
    /// None is -1, outside the 0-based range. Max is 15, one past STAGE_RETRY.
    /// </summary>
    public enum StateID
    {
        None = -1,//ステートなし
        FirstSetting = 0,
        Setting,
        StageIn,
        Playing,//タップ入力　20秒スポーン
        Talking,//会話etc
        StageChange,
        Continue,//コンティニュー
        Clear,//クリア演出
        Fail,//失敗演出
        Result,//リザルト
        TalkWaiting,//会話確認
        PreResult,//リザルト遷移前演出
        BeforeStageClear,//ステージクリア前
        MissionComplete,//ミッション達成
        STAGE_RETRY,//ステージリトライ
        Max
    }
    public enum ReviveType
    {
        Juel = 0,
        PlayerAction,
        QuestSetting,
    }
    private enum StopperType
    {
        RightStopper = 0,
        LeftStopper,
        UpperStopper,
        BottomStopper,
    }

    public delegate void EnemyPopEventHandler(Character enemy);

    public delegate void TakeReviveHandler(StageObject ownRevive, StageObject reviver);

    /// <summary>
    /// 生成条件に当てはまるか判定するメソッド
    /// </summary>
    /// <returns><c>true</c> if this instance is pop the specified pop; otherwise, <c>false</c>.</returns>
    /// <param name="pop">Pop.</param>
    private bool IsPop(InGameManager.Enemy pop)
    {
        // Casts the raw appear value to SpawnTrigger and tests the matching condition. val1 and
        // val2 change meaning per trigger: an event key, a group id, a time or a switch id. Any
        // value not listed falls to default and never passes. A true result only says the
        // condition holds at this moment.
        switch ((Refer.SpawnTrigger)pop.data.appear)
        {
            case Refer.SpawnTrigger.None:
                return true;
            case Refer.SpawnTrigger.EventTouch:
                {
                    // val1 is a key into keepEvents. With no entry nothing was kept, so there is
                    // no spawn; with an entry, one event whose IsTouchTrigger is set is enough to
                    // pass.
                    if (keepEvents.ContainsKey(pop.data.val1) == false)
                        return false;
                    // 触ったことあり
                    List<StageEvent> eventList = keepEvents[pop.data.val1];
                    for(int i = 0; i < eventList.Count; i++)
                        if(eventList[i].IsTouchTrigger)
                            return true;
                    return false;
                }
            case Refer.SpawnTrigger.TreasureOpen:
                // Depends only on the isNeedPop flag on the enemy entry, which is set outside this
                // method.
                if (pop.isNeedPop == false)
                    return false;
                return true;
            case Refer.SpawnTrigger.EnemyGroupCrush:
                {
                    // Passes only once no member of enemy group val1 is alive.
                    if (IsAliveEnemyGroup(pop.data.val1))
                        return false;
                    return true;
                }
            case Refer.SpawnTrigger.TimeElapsed:
                // GetNowTime() is compared inclusively here, but playingTimer is compared strictly
                // in the next case. With val1 = 30, the first passes at exactly 30, while the
                // second needs more than 30.
                return GetNowTime() >= pop.data.val1;
            case Refer.SpawnTrigger.TimeElapsedRevival:
                return InGameManager.I.playingTimer > pop.data.val1;
            //回復カプセル召喚から生成される敵
            case Refer.SpawnTrigger.SpawnFromEnemy:
                // These triggers never pass through this check, so their enemies cannot appear
                // through IsPop.
                return false;
            case Refer.SpawnTrigger.StageGimmick:
            case Refer.SpawnTrigger.StageGimmickMultiple:
                return false;
            //ガンマギミック
            case Refer.SpawnTrigger.PuzzleSwitchGamma:
                // Gamma and Beta share IsMatchPuzzleSwitch and differ only in the symbol type;
                // val1 and val2 are passed through unchanged.
                return IsMatchPuzzleSwitch(PuzzleSwitchBase.SymbolType.Gamma, pop.data.val1, pop.data.val2);
            //ベータギミック
            case Refer.SpawnTrigger.PuzzleSwitchBeta:
                return IsMatchPuzzleSwitch(PuzzleSwitchBase.SymbolType.Beta, pop.data.val1, pop.data.val2);
            //特定のスイッチ
            case Refer.SpawnTrigger.SpecificSwitch:
                return IsValidSwitch(pop.data.val1);
            case Refer.SpawnTrigger.EnemyGroupCrushAndTime:
                {
                    // Group val1 must be gone first. The wait only starts afterwards, because
                    // IsOverPopStartWaitTime stamps its start time on its first call.
                    if (IsAliveEnemyGroup(pop.data.val1))
                        return false;
                    return IsOverPopStartWaitTime(pop, pop.data.val2);
                }
            case Refer.SpawnTrigger.StageEnemyDestroyRevival:
                {
                    if (IsAliveStageEnemy(pop.data.val1))
                        return false;
                    // val2 is multiplied by 100 because the wait helper scales by 0.01, so val2 =
                    // 3 gives 300 and a wait of 3.0. EnemyGroupCrushAndTime passes val2 unscaled,
                    // so val2 = 3 there waits only 0.03.
                    return IsOverPopStartWaitTime(pop, pop.data.val2 * 100);
                }
            default:
                return false;
        }

    }

    /// <summary>
    /// A negative startTime means the timer has not started, so the first call records playingTimer
    /// and returns true only when waitTime is 0 or less. waitTime is in hundredths: with startTime
    /// 10, playingTimer 12.5 and waitTime 250, the result is 2.5 &gt;= 2.5, which is true.
    /// startTime is never cleared here, so later checks keep counting from the first stamp.
    /// </summary>
    private bool IsOverPopStartWaitTime(InGameManager.Enemy enemy, int waitTime)
    {
        if (enemy.startTime < 0)
            enemy.startTime = InGameManager.I.playingTimer;

        float now = (InGameManager.I.playingTimer - enemy.startTime);
        return now >= (waitTime * 0.01f);
    }

    /// <summary>
    /// 起点を場所によってプレイヤーを生成
    /// </summary>
    /// <returns>The stop.</returns>
    private IEnumerator PopPlayers()
    {
        bool isTouchWarpBox;
        // GetStartTransform also reports, through isTouchWarpBox, whether the start point is a
        // touch warp box. Both values go to the player pop.
        var startTransform = GetStartTransform(out isTouchWarpBox);

        // Waits for the async player pop to finish, so the friends list is complete before the
        // next calls attach and register those characters.
        yield return StartCoroutine(InGameManager.I.PopAsyncPlayers(startTransform, isTouchWarpBox));

        AttachCharacters(InGameManager.I.friends);
        AddCharactersToIdMap(InGameManager.I.friends);

        // The action skill preload runs last, once the players exist.
        InGameManager.I.PriorLoadActionSkill();
    }

    /// <summary>
    /// 戦闘中に位置情報だけを戦闘開始位置に戻す
    /// </summary>
    private void ResetPlayerPositionAtStartPosition()
    {
        bool isTouchWarpBox;
        // Uses the same start lookup as PopPlayers but only moves existing friends; nothing is
        // instantiated or added to the id map.
        var startTransform = GetStartTransform(out isTouchWarpBox);
        // Attaches the current friends before ResetPositionPlayers moves them to the start
        // transform.
        AttachCharacters(InGameManager.I.friends);

        ResetPositionPlayers(startTransform, isTouchWarpBox);
    }

    /// <summary>
    /// Pops the objects.
    /// </summary>
    public void PopObjects(InGameManager.Stage data, StageData map)
    {
        // ステージオブジェクトの作成
        PopPlayerStart(map);
        // Map-side objects come first, then the quest-data gimmicks, and PopEvents runs last.
        // PopWarps reads CurrentStage.data.stageId and CoopManager.I, so both must be ready before
        // this call.
        PopWarps(map);
        PopEnemySpawnPoints(map);

        // 宝箱生成
        PopTreasures(map);

        // スイッチ設置物設定
        PopSwitchs(data);
        // Each gimmick helper from PopSwitchs through PopRotatingObjects returns at once when data
        // is null.
        PopPuzzleSwitchs(data);
        PopDoors(data);
        PopFlowerSpRecoveries(data);
        PopMonitoringCameraObjects(data);
        PopQuickSands(data);
        PopMoveObjects(data);
        PopRecoverCapsules(data);
        PopAttackableObjRoulettes(data);
        PopRotatingObjects(data);
        // Quest placement objects are skipped when their quest hp is zero or less, unless
        // isPopIgnoreHp is set.
        PopPlacementObjects(data);

        PopEvents(map);
    }

    /// <summary>
    /// Pops the objects.
    /// </summary>
    public void PopObjects(StageData map)
    {
        // ステージオブジェクトの作成
        PopPlayerStart(map);
        // Builds from map data alone. Doors come from map.Doors and honour isDefaultOpen, and
        // plain objects from map.Objects get no quest data.
        PopWarps(map);
        PopEnemySpawnPoints(map);

        // 宝箱生成
        PopTreasures(map);

        // 扉設置物設定
        PopDoors(map);
        PopPlacementObjects(map);

        PopEvents(map);
    }

    /// <summary>
    /// プレイヤースタートをクリエイションデータからポップ
    /// </summary>
    /// <param name="map">Map.</param>
    private void PopPlayerStart(StageData map)
    {
        // 物理ワープオブジェクト生成
        if (map.PlayerStart != null)
        {
            // Created only when the map defines a start. The prefab's own transform and event id
            // are overwritten with the map values, then it is registered like any other stage
            // object.
            playerStart = ((GameObject)Instantiate(Resources.Load("Stage/Event/PlayerStart"))).GetComponent<PlayerStart>();
            // GetWithoutClone strips the instance suffix; the other pops below strip "(Clone)" by
            // hand instead.
            playerStart.name = playerStart.name.GetWithoutClone();
            playerStart.myTransform.parent = transform;
            playerStart.myTransform.position = map.PlayerStart.position;
            playerStart.myTransform.localScale = map.PlayerStart.scale;
            playerStart.myTransform.rotation = map.PlayerStart.rotation;
            playerStart.EventID = map.PlayerStart.eventID;
            stageObjects.Add(playerStart);
            AddStageObjectToIdMap(playerStart);
        }
    }

    /// <summary>
    /// ワープオブジェクトをクリエイションデータからポップ
    /// </summary>
    /// <param name="map">Map.</param>
    private void PopWarps(StageData map)
    {
        foreach (var saveData in map.TouchWarpBoxies)
        {
            // Looks up generated warp data by boxId; the result may be null.
            var generateWarpDate = GetWarpDataFromGenerate( saveData.boxId );

            // ワープオブジェクト生成
            TouchWarpBox touchWarp = null;
            // The appearing variant needs all four conditions: generated data exists, appear > 0,
            // it targets the current stage, and moveId is not -1. Otherwise the plain box prefab
            // is used.
            if( generateWarpDate != null && generateWarpDate.appear > 0 && generateWarpDate.warpStageId == CurrentStage.data.stageId && generateWarpDate.moveId != -1 )
            {
                touchWarp = ((GameObject)Instantiate(Resources.Load("Stage/Event/NotForStageEditor/TouchWarpBoxAppear"))).GetComponent<TouchWarpBoxAppear>();
            }
            else
            {
                touchWarp = ((GameObject)Instantiate(Resources.Load("Stage/Event/TouchWarpBox"))).GetComponent<TouchWarpBox>();
            }

            if (touchWarp.name.Contains("(Clone)"))
            {
                // For example, "TouchWarpBox(Clone)" becomes "TouchWarpBox".
                touchWarp.name = touchWarp.name.Substring(0, touchWarp.name.IndexOf("(Clone)"));
            }
            touchWarp.myTransform.parent = transform;
            touchWarp.EventID = saveData.eventID;
            touchWarp.boxId = saveData.boxId;
            touchWarp.myTransform.position = saveData.position;
            touchWarp.myTransform.rotation = saveData.rotation;
            touchWarp.myTransform.localScale = saveData.scale;

            // Stored as found, including null.
            touchWarp.generateWarpDate = generateWarpDate;

            // In coop the room owner gets ORIGINAL and other players get MIRROR. Outside coop,
            // CoopMode is left as the prefab has it.
            if (CoopManager.I.IsCoop)
                touchWarp.CoopMode = CoopManager.I.IsRoomOwner() ? StageObject.CoopModeType.ORIGINAL : StageObject.CoopModeType.MIRROR;

            stageObjects.Add(touchWarp);
            AddStageObjectToIdMap(touchWarp);

            // This test omits appear > 0. A box whose generated data has appear 0 or less
            // therefore still gets the warp point effect, even though it uses the plain prefab.
            if(generateWarpDate != null && generateWarpDate.warpStageId == CurrentStage.data.stageId && generateWarpDate.moveId != -1)
            {
                touchWarp.SetupWarpPointEffect();
            }
            else if( InGameManager.IsValid() )
            {
                //ワープ降り注ぐフィールドをインスタンス化
                GameObject warpLine = (GameObject)Instantiate(
                    Resources.Load("Common/Prefabs/WarpLine"),
                    touchWarp.myTransform.position,
                    touchWarp.myTransform.rotation);
                // The line is spawned at the box transform, then parented and reset to zero local
                // position and identity local rotation, so it follows the box.
                warpLine.transform.localScale = Vector3.one;
                warpLine.transform.parent = touchWarp.myTransform;
                warpLine.transform.localPosition = Vector3.zero;
                warpLine.transform.localRotation = Quaternion.identity;

                //エネミー生成タイプのワープボックスの場合
                if (0 <= touchWarp.EventID)
                {
                    //回転を初期値にして向きを向き合わせる
                    warpLine.transform.localRotation = Quaternion.identity;

                    //ゴールタイプのワープボックスの場合
                    if (touchWarp.EventID == 100)
                    {
                        // EventID 100 registers the box as a goal on the mini map. EventIDs from
                        // 200 to 299 switch the child "yajirushi" arrow to its evil setup instead.
                        InGameManager.I.InGameUI.MiniMap.AddGoal(touchWarp);
                    }
                    //悪ワープタイプのワープボックスの場合
                    else if (200 <= touchWarp.EventID && touchWarp.EventID < 300)
                    {
                        //矢印を悪ワープ用に設定
                        warpLine.transform.FindChild("yajirushi").GetComponent<WarpArrow>().SetupEvil();
                    }
                }
                //プレイヤーが出てくるタイプのワープボックスの場合
                else
                {
                    //オブジェクト逆方向に回転させる
                    warpLine.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
            }
        }
    }

    /// <summary>
    /// エネミースポーンポイントをクリエイションデータからポップ
    /// </summary>
    /// <param name="map">Map.</param>
    private void PopEnemySpawnPoints(StageData map)
    {
        // Each spawn point copies its event id, radius and spawn id from the save data. Unlike
        // warps and treasures, it gets no coop mode.
        foreach (var saveData in map.EnemySpawns)
        {
            // スポーンポイント生成
            EnemySpawnPoint esp = ((GameObject)Instantiate(Resources.Load("Stage/Event/SpawnPoint"))).GetComponent<EnemySpawnPoint>();
            if (esp.name.Contains("(Clone)"))
            {
                esp.name = esp.name.Substring(0, esp.name.IndexOf("(Clone)"));
            }
            esp.myTransform.parent = transform;
            esp.EventID = saveData.eventID;
            esp.Radius = saveData.radius;
            esp.SpawnId = saveData.spawnId;
            esp.myTransform.position = saveData.position;
            esp.myTransform.rotation = saveData.rotation;
            esp.myTransform.localScale = saveData.scale;
            stageObjects.Add(esp);
            AddStageObjectToIdMap(esp);
        }
    }

    /// PlacementObjectから生成
    private void PopPlacementObjects(InGameManager.Stage data)
    {
        // Registration happens inside PopPlacementObject, so a null result just means the entry
        // was skipped.
        foreach (var questObj in data.placementObjects)
        {
            var po = PopPlacementObject(questObj);
            if (po == null)
            {
                continue;
            }
        }
    }
    
    /// PlacementObjectから生成
    private void PopPlacementObjects(StageData map)
    {
        foreach (var saveData in map.Objects)
        {
            // The map-side counterpart: no quest data, and no attack or defence values are
            // applied.
            var po = PopPlacementObject(saveData);
            if (po == null)
            {
                continue;
            }
        }
    }

    /// <summary>
    /// Refuses quest breakables that are already destroyed. Otherwise it builds from map data plus
    /// generate data, then applies quest state. questData.hp is cast to int before the test, so a
    /// fractional hp such as 0.5 becomes 0 and counts as destroyed.
    /// </summary>
    public PlacementObject PopPlacementObject(InGameManager.PlacementObject questObj)
    {
        // クエスト破壊物かつ破壊済みは生成しない
        if (questObj.questData != null && ((int)questObj.questData.hp) <= 0.0f && !questObj.isPopIgnoreHp)
        {
            return null;
        }

        // generateData may be null; attack and defence are then left as the prefab sets them.
        var po = PopPlacementObject(questObj.mapData, questObj.generateData);
        if (po != null)
        {
            po.SetupQuestData(questObj);
        }
        return po;
    }

    public PlacementObject PopPlacementObject(PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data)
    {
        var po = PopPlacementObject(map);
        if (data != null && po != null)
        {
            // Attack and defence are applied only when both the generate data and the popped
            // object exist.
            po.AttackValue = data.atk;
            po.defence.DefenseValue = data.def;
        }
        return po;
    }

    public PlacementObject PopPlacementObject(PlacementObject.SaveData map)
    {
        // Unpacks the save data into the full overload with isStandalone false and no parent, so
        // the object goes under this manager.
        return PopPlacementObject(map.GetTypeId(), map.position, map.rotation, map.scale, map.eventID, map.objectId);
    }

    /// <summary>
    /// The core creator for every placement-type object. It resolves master data from allTypeId,
    /// instantiates the prefab, attaches the scripted component and registers the result. It
    /// returns null, with nothing registered, when the prefab or the master entry is missing.
    /// </summary>
    public PlacementObject PopPlacementObject(int allTypeId, Vector3 position, Quaternion rotate, Vector3 scale, int eventId, int objectId, bool isStandalone = false, Transform parent = null)
    {
        // A type id packs a table index and an entry index; for example, allTypeId 30025 gives
        // surfaceType 3 and dataIndex 25.
        int surfaceType = allTypeId / 10000;//宝箱の種類を分ける
        int dataIndex = allTypeId % 10000;//10000番台は宝箱DATA

        // Missing master data sends the game to the Fatal out-game scene and returns null before
        // anything is instantiated. A null table for this surface type is handled the same way.
        if (GlobalDataManager.I.placementObjectDatas == null)
        {
            // マスターデータ取得されていない
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return null;//ぬるぽチェック
        }


        if (GlobalDataManager.I.placementObjectDatas[surfaceType] == null)
        {
            // マスターデータ設定異常
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return null;//ぬるぽチェック
        }

        // The prefab path is resolved from the full allTypeId. A missing resource returns null
        // quietly, without the Fatal change.
        var resource = Singleton<ResourceManager>.I.Load(AssetModel.PlacementObject.GetPrefabAssetPath(allTypeId));//Resources呼び出し
        if (resource == null)
        {
            return null;
        }
        var go = (GameObject)Instantiate(resource);
        if (go == null)
        {
            return null;
        }

        go.name = go.name.GetWithoutClone();
        // A caller-supplied parent wins; otherwise this manager's transform is used. Rotation and
        // position are then set in world space.
        go.transform.parent = parent != null ? parent : this.transform;
        go.transform.localScale = scale;
        go.transform.rotation = rotate;
        go.transform.position = position;

        // マスターデータ参照
        var sufaceArray = GlobalDataManager.I.placementObjectDatas[surfaceType];
        // An index past the end of the table, or a null entry, destroys the new object and returns
        // null, so nothing is registered.
        if (dataIndex >= sufaceArray.Length)
        {
            if (go != null) { Destroy(go); }
            return null;
        }

        var masterData = sufaceArray[dataIndex];
        if (masterData == null)
        {
            // マスターデータ指定が異常ならスキップ
            if (go != null) { Destroy(go); }
            return null;
        }

        PlacementObject po = null;

        // データで指定されたクラスが登録されていたら、そちらを探す
        var script = masterData.script;
        // When master data names a script, that component is looked up by name and added if it is
        // missing. The as cast leaves po null when the named type is not a PlacementObject.
        if (!string.IsNullOrEmpty(script))
        {
            var component = go.GetComponent(script);
            if (component == null)
            {
                component = go.AddComponent(script);
            }
            if (component != null)
            {
                po = component as PlacementObject;
            }
        }
        // 指定がない場合はPlacementObjectを探す
        else
        {
            // Without a script name, the prefab must already carry its own PlacementObject.
            po = go.GetComponent<PlacementObject>();
        }

        // マスターデータで毎回上書きしないとデータにかかわらず同一動作になってしまう
        po.IsAttackable = masterData.isAttackable;
        po.IsTargetable = masterData.isTargetable;
        po.IsBreakable = masterData.isBreakable;

        // 破壊できるなら経路探索用の物を追加
        if (masterData.isBreakable)
        {
            // Only breakable objects get DynamicGridObstacle.
            po.gameObject.AddComponent<DynamicGridObstacle>();
        }

        // ステージオブジェクトとして登録
        stageObjects.Add(po);
        // isStandalone chooses the standalone id map registration; stageObjects receives the
        // object either way.
        if (isStandalone)
        {
            AddStandaloneStageObjectToIdMap(po);
        }
        else
        {
            AddStageObjectToIdMap(po);
        }

        // CoopManager.IsValid is checked first here, whereas the map-side pops read CoopManager.I
        // directly. Only BreakableObjectBase objects get a coop mode.
        var isCooperation = CoopManager.IsValid() && CoopManager.I.IsCoop;

        if (isCooperation)
        {
            // マルチ用の処理
            var breakableObj = po as BreakableObjectBase;
            if (breakableObj != null)
                breakableObj.CoopMode = CoopManager.I.IsRoomOwner() ? StageObject.CoopModeType.ORIGINAL : StageObject.CoopModeType.MIRROR;
        }

        // イベント設定
        po.EventID = eventId;
        // EventID and objectId are set after registration.
        po.objectId = objectId;

        //特殊なgameObject
        if (po is InfinitDungeonGoal)
        {
            // InfinitDungeonGoal objects are returned inactive.
            go.SetActive(false);
        }

        return po;
    }

    /// <summary>
    /// 宝箱回収ポイントをクリエイションデータからポップ
    /// </summary>
    /// <param name="map">Map.</param>
    private void PopTreasures(StageData map)
    {
        // Same copy-and-register pattern as the warps, carrying treasureId and the same
        // owner/mirror coop mode.
        foreach (var saveData in map.TreasureBoxs)
        {
            // 宝箱スポーンポイント生成
            TreasureBoxSpawnPoint tbsp = ((GameObject)Instantiate(Resources.Load("Stage/Event/TreasureBoxSpawnPoint"))).GetComponent<TreasureBoxSpawnPoint>();
            if (tbsp.name.Contains("(Clone)"))
            {
                tbsp.name = tbsp.name.Substring(0, tbsp.name.IndexOf("(Clone)"));
            }
            tbsp.myTransform.parent = transform;
            tbsp.EventID = saveData.eventID;
            tbsp.treasureId = saveData.treasureId;
            tbsp.myTransform.position = saveData.position;
            tbsp.myTransform.rotation = saveData.rotation;
            tbsp.myTransform.localScale = saveData.scale;

            if (CoopManager.I.IsCoop)
                tbsp.CoopMode = CoopManager.I.IsRoomOwner() ? StageObject.CoopModeType.ORIGINAL : StageObject.CoopModeType.MIRROR;

            stageObjects.Add(tbsp);
            AddStageObjectToIdMap(tbsp);
        }
    }

    /// <summary>
    /// パズルスイッチをクエストデータからポップ
    /// </summary>
    /// <param name="data">Data.</param>
    private void PopPuzzleSwitchs(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        // Each entry's mapData goes through PopPuzzleSwitch. Only a result that really is a
        // PuzzleSwitchBase receives quest data and joins puzzleswitchs.
        foreach (var saveData in data.puzzleswitchs)
        {
            var popped = PopPuzzleSwitch(saveData.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(saveData);
            puzzleswitchs.Add(popped);
        }
    }

    /// <summary>
    /// パズルスイッチを単体で生成
    /// udpateから呼ばれない。
    /// </summary>
    /// <returns>生成したパズルスイッチ</returns>
    /// <param name="data">設置データ</param>
    private PuzzleSwitchBase PopPuzzleSwitch(PlacementObject.SaveData data)
    {
        // The object is created and registered in stageObjects before the cast. When the type does
        // not match, it stays in the scene and the id map, but null is returned and it is left out
        // of the typed list.
        StageObject stageObject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        PuzzleSwitchBase sw = stageObject as PuzzleSwitchBase;
        if (sw == null)
        {
            return null;
        }
        return sw;
    }

    /// <summary>
    /// スイッチをクエストデータからポップ
    /// </summary>
    /// <param name="data">Data.</param>
    private void PopSwitchs(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        foreach (var saveData in data.switchs)
        {
            // A null result means the prefab was missing, the master entry was missing, or the
            // object is not a SwitchBase.
            var popped = PopSwitch(saveData.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(saveData);
            switchs.Add(popped);
        }
    }

    /// <summary>
    /// スイッチを単体で生成
    /// udpateから呼ばれない。
    /// </summary>
    /// <returns>生成したスイッチ</returns>
    /// <param name="data">設置データ</param>
    private SwitchBase PopSwitch(PlacementObject.SaveData data)
    {
        // Same pattern as PopPuzzleSwitch: a result that is not a SwitchBase is still created and
        // registered, but this returns null.
        StageObject stageObject = PopPlacementObject(data.GetTypeId(),
                                                     data.position,
                                                     data.rotation,
                                                     data.scale,
                                                     data.eventID,
                                                     data.objectId);
        SwitchBase sw = stageObject as SwitchBase;
        if (sw == null)
        {
            return null;
        }
        return sw;
    }
    
    /// <summary>
    /// 障害物: 花からオーラ回復の生成
    /// </summary>
    /// <param name="data">Data.</param>
    private void PopFlowerSpRecoveries(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        foreach (var fsr in data.flowerSpRecoveries)
        {
            // Only real FlowerSpRecovery objects receive quest data and join flowerSpRecoveries.
            var popped = PopFlowerSpRecovery(fsr.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(fsr);
            flowerSpRecoveries.Add(popped);
        }
    }

    /// <summary>
    /// 花からオーラ回復を生成
    /// udpateから呼ばれない。
    /// </summary>
    /// <returns>生成した花からオーラ回復</returns>
    /// <param name="data">設置データ</param>
    private FlowerSpRecovery PopFlowerSpRecovery(PlacementObject.SaveData data)
    {
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        FlowerSpRecovery fsr = stageobject as FlowerSpRecovery;
        if (fsr == null)
        {
            return null;
        }
        return fsr;
    }

    private void PopMonitoringCameraObjects(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        foreach (var mcData in data.monitoringCameraObjects)
        {
            // Only MonitoringCameraObjectBase results receive quest data and join
            // monitoringCameraObjects.
            var popped = PopMonitoringCameraObject(mcData.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(mcData);
            monitoringCameraObjects.Add(popped);
        }
    }

    private MonitoringCameraObjectBase PopMonitoringCameraObject(PlacementObject.SaveData data)
    {
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        MonitoringCameraObjectBase mcObj = stageobject as MonitoringCameraObjectBase;
        if (mcObj == null)
        {
            return null;
        }
        return mcObj;
    }

    private void PopQuickSands(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        foreach (var quickSand in data.quickSands)
        {
            // Only QuickSand results receive quest data and join quickSands.
            var popped = PopQuickSand(quickSand.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(quickSand);
            this.quickSands.Add(popped);
        }
    }

    private QuickSand PopQuickSand(PlacementObject.SaveData data)
    {
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        QuickSand qsObj = stageobject as QuickSand;
        if (qsObj == null)
        {
            return null;
        }
        return qsObj;
    }
    
    private void PopMoveObjects(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }
        
        foreach (var moveObject in data.moveObjects)
        {
            // Only MoveObject results receive quest data and join moveObjects.
            var popped = PopMoveObject(moveObject.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(moveObject);
            this.moveObjects.Add(popped);
        }
    }
    
    private MoveObject PopMoveObject(PlacementObject.SaveData data)
    {
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        MoveObject moveObj = stageobject as MoveObject;
        if (moveObj == null)
        {
            return null;
        }
        return moveObj;
    }

    private void PopRecoverCapsules(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        foreach (var recoverCapsule in data.recoverCapsules)
        {
            // A null from the cast is skipped here, so only real RecoverCapsule objects join
            // recoverCapsules.
            var popped = PopRecoverCapsule(recoverCapsule.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(recoverCapsule);
            this.recoverCapsules.Add(popped);
        }
    }

    private RecoverCapsule PopRecoverCapsule(PlacementObject.SaveData data)
    {
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        // There is no null test here; the as cast yields null on a mismatch, and
        // PopRecoverCapsules handles that.
        RecoverCapsule recoverCapsule = stageobject as RecoverCapsule;
        return recoverCapsule;
    }
    
    private void PopAttackableObjRoulettes(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        foreach (var attackableObjRoulette in data.attackableObjRoulettes)
        {
            var popped = PopAttackableObjRoulette(attackableObjRoulette.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(attackableObjRoulette);
            attackableObjRoulettes.Add(popped);
        }
    }

    private AttackableObjRoulette PopAttackableObjRoulette(PlacementObject.SaveData data)
    {
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        // As with capsules, a mismatch returns null and the caller skips it.
        AttackableObjRoulette attackableObjRoulette = stageobject as AttackableObjRoulette;
        return attackableObjRoulette;
    }

    private void PopRotatingObjects(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }

        // An indexed loop that, unlike the other helpers, also skips null entries in the list.
        for (var i = 0; i < data.rotatingObjects.Count; i++)
        {
            var ro = data.rotatingObjects[i];
            if (ro == null)
            {
                continue;
            }
            var popped = PopRotatingObject(ro.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(ro);
            rotatingObjects.Add(popped);
        }
    }

    private RotatingObject PopRotatingObject(PlacementObject.SaveData data)
    {
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                 data.position,
                                                 data.rotation,
                                                 data.scale,
                                                 data.eventID,
                                                 data.objectId);
        // A mismatch returns null; PopRotatingObjects skips it.
        RotatingObject rObj = stageobject as RotatingObject;
        return rObj;
    }
    
    /// <summary>
    /// 扉の設置物をクエストデータから設定
    /// </summary>
    /// <param name="data">Data.</param>
    private void PopDoors(InGameManager.Stage data)
    {
        if (data == null)
        {
            return;
        }
        
        // Quest doors receive SetupQuestData and join doors. isDefaultOpen is not acted on here,
        // unlike in the map overload.
        foreach (var saveData in data.doors)
        {
            var popped = PopDoor(saveData.mapData);
            if (popped == null)
            {
                continue;
            }
            popped.SetupQuestData(saveData);
            this.doors.Add(popped);
        }
    }

    /// <summary>
    /// 扉の設置物をクリエイションデータからポップ
    /// </summary>
    /// <param name="map">Map.</param>
    private void PopDoors(StageData map)
    {
        foreach (var saveData in map.Doors)
        {
            var popped = PopDoor(saveData);
            if (popped == null)
            {
                continue;
            }
            // Default-open doors are opened through Open(false) before joining doors.
            if (popped.isDefaultOpen)
            {
                popped.Open(false);
            }
            doors.Add(popped);
        }
    }

    private Door PopDoor(Door.SaveData data)
    {
        // Door.SaveData goes through the same placement call, then supplies the door id and
        // default-open flag.
        StageObject stageobject = PopPlacementObject(data.GetTypeId(),
                                                     data.position,
                                                     data.rotation,
                                                     data.scale,
                                                     data.eventID,
                                                     data.objectId);
        Door door = stageobject as Door;
        if (door == null)
        {
            return null;
        }

        door.doorId = data.doorId;
        door.isDefaultOpen = data.isDefaultOpen;
        // SetupDynamicGridObstacle runs after doorId and isDefaultOpen are set, so it sees the
        // saved values.
        door.SetupDynamicGridObstacle();
        return door;
    }
    
    /// <summary>
    /// イベント設置物をステージ構成定義から生成
    /// </summary>
    /// <param name="map">Map.</param>
    private void PopEvents(StageData map)
    {
        foreach (var saveData in map.Events)
        {
            GameObject popEvent = null;
            // The prefab path is "Stage/Event/" plus the saved name, and the instance takes that
            // exact name, so no clone suffix remains.
            string resPath = "Stage/Event/" + saveData.name;
            popEvent = (GameObject)Instantiate(Resources.Load(resPath));
            popEvent.name = saveData.name;
            popEvent.transform.parent = transform;
            popEvent.transform.localScale = saveData.scale;
            popEvent.transform.rotation = saveData.rotation;
            popEvent.transform.position = saveData.position;

            StageObject stageObject = popEvent.GetComponent<StageObject>();
            if (stageObject == null)
            {
                // An event prefab with no StageObject stays in the scene under this transform but
                // is not registered.
                continue;//ぬるぽ回避
            }
            stageObjects.Add(stageObject);
            AddStageObjectToIdMap(stageObject);

            // An eventID of -1 keeps the prefab's own EventID. Other ids are applied only to
            // StageEvent components.
            if (saveData.eventID != -1)
            {
                var stageEvent = stageObject as StageEvent;
                if (stageEvent != null)
                {
                    stageEvent.EventID = saveData.eventID;
                }
            }
        }
    }

    /// <summary>
    /// スイッチに連動する敵の出現フラグを設定
    /// </summary>
    public void SetReSpawnEnemiesOnSwitch(int objectId)
    {
        // For each current-stage enemy whose appear value is 12 and whose val1 equals objectId,
        // isPopComplete is cleared and questData.hp is restored to maxHp, so that enemy can pop
        // again. Other enemies are left untouched.
        var enemies = CurrentStage.enemies;
        for (var i = 0; i < enemies.Count; ++i)
        {
            var enemy = enemies[i];
            if (enemy.data.appear == 12 && enemy.data.val1 == objectId)
            {
                enemy.isPopComplete = false;
                enemy.questData.hp = enemy.questData.maxHp;
            }
        }
    }
    /// <summary>
    /// BGMにタグを付けるクラス
    /// </summary>
    /// 
    public class BgmObject
    {
        public string name; // ファイル名
        public bool loop = false; // ループ再生か
        public enum Priority
        {
            TimeStop = 0x01,
            StageEvent = 0x02,
            OtherBuff = 0x03,
        }
        public Priority priority; // 優先度
    }
    /// <summary>
    /// BGM停止リクエスト管理クラス
    /// </summary>
    private class BGMStopRequestCoordinator
    {
        /// <summary>
        /// The number of outstanding stop requests; BGM stays stopped while this is above 0.
        /// </summary>
        private int _refCount;

        public bool IsActive()
        {
            return _refCount > 0;
        }

        /// <summary>
        /// BGMの停止のリクエストをする
        /// </summary>
        public void RequestToStop()
        {
            // Stops BGM only if it is playing. The count still rises when SoundManager is invalid
            // or nothing is playing.
            if (SoundManager.IsValid())
            {
                if (SoundManager.I.IsPlayingBGM())
                {
                    SoundManager.I.StopBGM(0);
                }
            }

            _refCount ++;
        }

        /// <summary>
        /// BGM再開のリクエストをする
        /// </summary>
        public void RequestToResume()
        {
            // A resume with no pending stop is ignored and leaves the count at 0.
            if (_refCount <= 0)
            {
                // エラー
                return;
            }

            // Only the last matching resume restarts BGM. Two stops give 2; the first resume
            // brings it to 1, and the second calls Reset.
            if (_refCount > 1)
            {
                _refCount --;
                return;
            }

            // 停止リクエストがなくなったタイミングでBGM再開したい
            Reset();
        }

        /// <summary>
        /// リセット(同時に再生中のBGMがあればpause解除)
        /// </summary>
        public void Reset()
        {
            // ResumeBGM runs only when requests were pending and BGM is not playing. The count is
            // zeroed regardless, so Reset also drops every pending request.
            if (_refCount > 0)
            {
                if (SoundManager.IsValid())
                {
                    if (!SoundManager.I.IsPlayingBGM())
                    {
                        SoundManager.I.ResumeBGM();
                    }
                }
            }

            _refCount = 0;
        }
    }
}
