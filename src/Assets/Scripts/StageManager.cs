/*
 * Handles what happens inside a loaded stage: finding stage events by id, resolving touched warp
 * boxes against the generated stage's warp table, spawning enemies tied to an opened treasure box,
 * playing the timed warp effect, and building a stage asynchronously. Warps either move characters
 * within the stage (ChangePosition or OnChangePosition, then ChangePosition_Impl) or hand a new
 * stage id to StateContext through ChangeStage. ChangePosition_Impl freezes the warping characters
 * and sets IsDuringWarp, and OnCompleteWarpEffect, called when the closing tween ends, undoes
 * both; StopWarp forces that same restore early. CreateAsyncStage runs in order: field model,
 * stage objects, path-finding scan between PreProcessPathFind and PostProcessPathFind, players,
 * camera, minimap, then the event listener. stageObjects, CurrentStage, IsDuringWarp,
 * warpCoroutines and m_temporaryPassable are the state these methods share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ステージと動的やり取りするクラス.
/// </summary>
public partial class StageManager : Singleton<StageManager>
{
    /// <summary>
    /// Gets the stage event listeners.
    /// </summary>
    /// <returns>The stage event listeners.</returns>
    /// <param name="eventId">Event identifier.</param>
    public List<StageEvent> SearchEvents( int eventId )
    {
        // Collects every StageEvent in stageObjects whose EventID matches; if nothing matches, the
        // result is an empty list, not null.
        List<StageEvent > events = new List<StageEvent>();
        foreach( StageObject obj in stageObjects ) 
        {
            // The as-cast yields null for stage objects that are not StageEvent, so those are
            // skipped without an exception.
            StageEvent target = obj as StageEvent;
            if( target == null )
            {
                continue;
            }
            if( target.EventID != eventId )
            {
                continue;
            }
            events.Add( target );
        }

        return events;
    }

    /// <summary>
    /// 指定された宝箱が開いているか.
    /// </summary>
    private bool IsOpenTreasureBox(int id)
    {
        return false;
    }

    /// <summary>
    /// 放置ステージから対象のワープ情報を取得.
    /// </summary>
    public QuestGenerateModel.Stage.Warp GetWarpDataFromGenerate(TouchWarpBox box)
    {
        // Returns the current stage's warp entry whose spawnId equals the box's boxId, or null
        // when there is no stage, no stage data, or no match.
        if( CurrentStage == null )
        {
            return null;
        }
        if( CurrentStage.data == null )
        {
            return null;
        }
        // Linear scan where the first match wins, so if two warps share a spawnId the later one is
        // never returned.
        foreach( var value in CurrentStage.data.stageWarps ) 
        {
            if( value.spawnId == box.boxId )
            {
                return value;
            }
        }
        return null;
    }

    /// <summary>
    /// 放置ステージから対象のワープ情報を取得.
    /// </summary>
    public QuestGenerateModel.Stage.Warp GetWarpDataFromGenerate(int boxId)
    {
        // Same lookup as the TouchWarpBox overload, keyed directly by the box id.
        if( CurrentStage == null )
        {
            return null;
        }
        if( CurrentStage.data == null )
        {
            return null;
        }
        foreach( var value in CurrentStage.data.stageWarps ) 
        {
            if( value.spawnId == boxId )
            {
                return value;
            }
        }
        return null;
    }

    /// <summary>
    /// ワープボックスに触れたときの処理.
    /// </summary>
    /// <param name="box">Box.</param>
    public void OnTouchWarpBox(TouchWarpBox box)
    {
        var warpData = GetWarpDataFromGenerate(box);

        if (warpData == null)
            return;

        // A warp into the current stage with moveId other than -1 is an in-stage jump to the
        // StageEvent with that id; anything else loads warpStageId. Example: on stage 5,
        // {warpStageId 5, moveId 3} calls ChangePosition(3), while {warpStageId 5, moveId -1}
        // reloads stage 5 via ChangeStage(5, -1, dir).
        if (warpData.warpStageId == CurrentStage.data.stageId && warpData.moveId != -1)
        {
            ChangePosition(warpData.moveId);
        }
        else
        {
            // Rotating Vector3.forward by the box's rotation gives the box's facing in world
            // space, which the stage change carries as Direction.
            ChangeStage(warpData.warpStageId, warpData.moveId, (box.transform.rotation * Vector3.forward));
        }
    }

    /// <summary>
    /// 宝箱に触れた時の処理.
    /// </summary>
    public void OnOpenTreasureBox(TreasureBox treasureBox)
    {
        // In a coop session, only the room owner or a single-player session spawns enemies; every
        // other client returns here.
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            if (!Singleton<CoopManager>.I.IsRoomOwner() && !Singleton<CoopManager>.I.IsSinglePlayer())
            {
                return;
            }
        }

    	// Groups enemies by spawnId so each group is spawned with one SpawnEnemies call.
    	Dictionary<int, List<InGameManager.Enemy>> enemys = new Dictionary<int, List<InGameManager.Enemy>>();
        int length = CurrentStage.enemies.Count;
        for( int i=0 ; i < length ; ++i) 
        {
            var enemy = CurrentStage.enemies[i];
            // An enemy qualifies only if it has not popped yet, its appear value is 2, and its
            // val1 equals this box's treasureId.
            if( enemy.isPopComplete )
            {
                continue;
            }
            if(enemy.data.appear != 2)
            {
                continue;
            }
            if(enemy.data.val1 != treasureBox.treasureId)
            {
                continue;
            }
            if(enemys.ContainsKey(enemy.data.spawnId))
            {
                enemys[enemy.data.spawnId].Add(enemy);
            }
            else
            {
                enemys.Add(enemy.data.spawnId, new List<InGameManager.Enemy>());
                enemys[enemy.data.spawnId].Add(enemy);
            }
        }

        // Each group is a KeyValuePair of spawnId and its enemies, passed whole to SpawnEnemies.
        foreach(var enemyList in enemys)
        {
            SpawnEnemies(enemyList, false);
        }
    }

    // スキル演出時の明暗を反映
    void OnUpdateAmbientSkillColor(float value)
    {
        // Color.Lerp clamps value to 0..1: at 0 the background keeps defaultMulColor, at 1 both
        // colors are dark grey 0.2; e.g. value 0.5 gives skillMulColor (0.6, 0.6, 0.6, 1).
        backGroundMulColor = Color.Lerp(defaultMulColor, new Color(0.2f, 0.2f, 0.2f, 1f), value);
        skillMulColor = Color.Lerp(Color.white, new Color(0.2f, 0.2f, 0.2f, 1f), value);
    }

    void OnCompleteAmbientSkillColor()
    {
        // Sets the endpoint exactly, so the final color does not depend on the last update value,
        // and clears isAmbientUpdate.
        backGroundMulColor = new Color(0.2f, 0.2f, 0.2f, 1f);
        skillMulColor = backGroundMulColor;
        isAmbientUpdate = false;
    }

    // スキル演出解除の明暗を反映
    void OnUpdateAmbientStageColor(float value)
    {
        // Reverse of the skill darkening: value 0 is dark grey, value 1 returns to defaultMulColor
        // and white.
        backGroundMulColor = Color.Lerp(new Color(0.2f, 0.2f, 0.2f, 1f), defaultMulColor, value);
        skillMulColor = Color.Lerp(new Color(0.2f, 0.2f, 0.2f, 1f), Color.white, value);
    }

    void OnCompleteAmbientStageColor()
    {
        // Sets the undarkened endpoint exactly and clears isAmbientUpdate.
        backGroundMulColor = defaultMulColor;
        skillMulColor = Color.white;
        isAmbientUpdate = false;
    }

    /// <summary>
    /// ステージ切り替え.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ChangeStage(int id, int startEventId, Vector3 direction)
    {
        // The switch itself is done by the state object once StateContext enters it; this method
        // only packages the target and the carried-over values.
        StageManagerStateStageChange state = new StageManagerStateStageChange( this );
        state.StageId = id;
        state.EventId = startEventId;
        state.Direction = direction;
        // Object id counter, quest rest time and remaining add time are read now, at call time,
        // not when the state runs.
        state.MaxStageObjectsId = maxStageObjextsId;
        state.QuestGameRestTime = Singleton<InGameManager>.I.QuestGameRestTime;
        state.StageRemainingTime = this.StageRemainingAddTime;

        this.StateContext.SetState( state, true );
    }
    
    /// <summary>
    /// ポジション切り替え.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ChangePosition(int eventId)
    {
        // Unlike SearchEvents this stops at the first matching event, so duplicate event ids
        // resolve to the earliest in stageObjects.
        StageEvent targetEvent = null;
        foreach( StageObject obj in stageObjects ) 
        {
            StageEvent stageEvent = obj as StageEvent;
            if( stageEvent == null )
            {
                continue;
            }
            if( stageEvent.EventID != eventId )
            {
                continue;
            }
            targetEvent = stageEvent;
            break;
        }

        // An unknown event id leaves everything unchanged.
        if( targetEvent == null ) 
        {
            return;
        }

        List<Character> friends = Singleton<CharacterManager>.I.GetFriends(null);

        if( Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsSinglePlayer() )
        {
            // In a multi-player coop session only characters with IsOriginal set are moved here.
            friends = friends.Where(chara => chara.IsOriginal).ToList();
        }
        
        foreach( var friend in friends )
        {
            // The coroutine reads WarpTargetPosition after its delay, so the target must be stored
            // before it starts.
            friend.WarpTargetPosition = targetEvent.transform.position;
        }

        // Unlike OnChangePosition, this coroutine is not recorded in warpCoroutines, so StopWarp's
        // StopCoroutine loop does not reach it.
        StartCoroutine(ChangePosition_Impl(friends));
    }
    
    /// <summary>
    /// ワープボックスのIDから以下のファンクションを推測して処理を変更できるようにしたもの
    /// </summary>
    public void OnChangePosition(TouchWarpBox box, int anotherObjectId)
    {
        List<Character> warper = new List<Character>();
        // The touching object becomes the first warper only if it is a Character.
        StageObject anotherObject = GetStageObject(anotherObjectId);

        Character character = anotherObject as Character;
        if (character != null)
        {
            warper.Add(character);
        }
        
        var warpData = GetWarpDataFromGenerate(box);
        if (warpData == null)
            return;
        // The destination is the StageEvent whose id is the warp's moveId.
        StageEvent warpTarget = GetStageEvent(warpData.moveId);

        if (warpTarget == null)
            return;

        // Reached after both lookups succeed; a non-character touch still ends here without
        // warping.
        if (warper.Count <= 0)
            return;

        if (character != null)
        {
            // Characters returned by GetActiveUsingCharas for the touching character travel with
            // it.
            foreach (var subChara in Singleton<CharacterManager>.I.GetActiveUsingCharas(character))
            {
                warper.Add(subChara);
            }
        }
        
        foreach (var chara in warper)
        {
            chara.WarpTargetPosition = warpTarget.transform.position;
        }
        
        IEnumerator cor = ChangePosition_Impl(warper);

        // Keeping the IEnumerator lets StopWarp stop this exact coroutine by reference.
        warpCoroutines.Add(cor);

        StartCoroutine(cor);
    }

    /// <summary>
    /// ポジションを変更する.
    /// </summary>
    /// <returns>The position.</returns>
    /// <param name="friends">Friends.</param>
    /// <param name="isLookRot">Look at own character after warp.</param>
	public IEnumerator ChangePosition_Impl(List<Character> friends, bool isLookRot = false)
	{
		// isMyChara is true when the local player's character is among the warpers, which outside
		// coop is always assumed; it governs IsDuringWarp and the no-damage window, and
		// OnCompleteWarpEffect clears IsDuringWarp under the same condition.
		bool isMyChara = false;
		if(Singleton<CoopManager>.I.IsCoop)
		{
			// 自分がワープするときは操作開始時ワープ中状態にする
			if(Singleton<CoopManager>.I.IsIncludeMyChara(friends.ToArray()))
			{
				IsDuringWarp = isMyChara = true;
			}
		}
		else
		{
			IsDuringWarp = isMyChara = true;
		}

        // Freezes each warper: idle if alive, normal acting mode, actions cancelled, controller
        // disabled; user controllers also lose charge and combo index, other in-use controllers
        // stop thinking. OnCompleteWarpEffect re-enables controllers and thinking.
        foreach( var friend in friends ) 
        {
            if( !friend.IsDead() )
            {
                friend.Idle(false);
            }
            
            friend.ActingAction = Character.ActingActionMode.Normal;
            if( friend.controller != null )
            {
                friend.ForceCancelAction();
                friend.controller.enabled = false;
                if( friend.controller.IsUser() )
                {
                    UserController uc = friend.controller as UserController;
                    if( uc != null )
                    {
                        uc.ResetCharge(false);
                        uc.NormalAttackIndex = 0;
                    }
                }
                else if( friend.IsUsing )
                {
                    friend.controller.isStopThinking = true;
                }
            }
            var player = friend as Player;
            if( player != null )
            {
                // Bounds check so a slot number outside the UI's playerInfos array is ignored
                // rather than indexed.
                if( 0 <= player.PlayerSlotNo && player.PlayerSlotNo < Singleton<InGameManager>.I.InGameUI.playerInfos.Length )
                {
                    Singleton<InGameManager>.I.InGameUI.playerInfos[player.PlayerSlotNo].IsPlayerChangeable = false;
                }
                if( player != null && player.animation != null && !player.IsDead() )
                {
                    // AlwaysAnimate keeps the animation updating even when the renderer is culled
                    // during the warp.
                    player.animation.cullingType = AnimationCullingType.AlwaysAnimate;
                }
            }
        }

        Singleton<SoundManager>.I.PlaySE("warp_start",false);
		// Timeline from start: tween 0 to 1 over 0.5 s, start effects at 0.3 s, teleport at 1.0 s,
		// reverse tween from 1.0 to 1.5 s, goal sound and end effects at 1.1 s. The tween name
		// lets StopWarp stop it with StopByName.
		iTween.ValueTo(gameObject, iTween.Hash("name", "WarpEffect", "from", 0.0f, "to", 1.0f, "time", 0.5f, "onupdate", new iTween.OnUpdateDelegate((value) => OnUpdateWarpEffect(value, friends)), "easetype", iTween.EaseType.easeInQuad));
        
        if(isMyChara)
        {
            var player = Singleton<CharacterManager>.I.myChara as Player;
            if( player != null )
            {
                // The no-damage window is applied to the local character only, and only when it is
                // among the warpers.
                player.SetNoDamage(1.2f);
            }
        }

        yield return new WaitForSeconds(0.3f);

        foreach( var friend in friends ) 
        {
            if( friend == null )
            {
                continue;
            }
            var effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.WarpStart, friend.transform.position, Quaternion.identity);
            effect.LocalScale = Vector3.one;
        }

        yield return new WaitForSeconds(0.7f);

        foreach( var friend in friends ) 
        {
            if( friend == null )
            {
                continue;
            }
            // Characters jump to their stored target only after the shrink phase has run.
            friend.myTransform.position = friend.WarpTargetPosition;
            if(isLookRot)
            {
                // With isLookRot each warper faces the local character; zeroing y keeps the
                // rotation to yaw only.
                var forward = Singleton<CharacterManager>.I.myChara.myTransform.position - friend.WarpTargetPosition;
                forward.y = 0f;
                friend.TargetRotate = Quaternion.LookRotation(forward);
                friend.myTransform.rotation = friend.TargetRotate;
            }
        }

        // The oncomplete entry invokes OnCompleteWarpEffect by name on this gameObject with the
        // same list, which is what restores controllers and IsDuringWarp.
        iTween.ValueTo(gameObject, iTween.Hash("name", "WarpEffect", "from", 1.0f, "to", 0.0f, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", new iTween.OnUpdateDelegate((value) => OnUpdateWarpEffect(value, friends)), "oncomplete", "OnCompleteWarpEffect", "oncompleteparams", friends));

        yield return new WaitForSeconds(0.1f);
        Singleton<SoundManager>.I.PlaySE("warp_goal",false);

        foreach( var friend in friends ) 
        {
            if( friend == null )
            {
                continue;
            }
            var effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.WarpEnd, friend.transform.position, Quaternion.identity);
            effect.LocalScale = Vector3.one;
        }
    }

    /// <summary>
    /// At value 0 the scale is the initial scale; at 1, x and z reach 0 and y grows by 1. Example
    /// with initial (1,1,1) and value 0.5: (0.5, 1.5, 0.5). Add color reaches white at value 0.5
    /// because value*2 is clamped.
    /// </summary>
    void OnUpdateWarpEffect(float value, List<Character> friends)
    {        
        foreach( var friend in friends ) 
        {
            if( friend == null )
            {
                continue;
            }
            friend.OnStartWarpEffect();

            _tmp_vec.x = (1f - value) * friend.InitialTransformScale.x;
            _tmp_vec.y = friend.InitialTransformScale.y + 1f * value;
            _tmp_vec.z = (1f - value) * friend.InitialTransformScale.y;
            friend.transform.localScale = _tmp_vec;

            friend.SetAddColor(Color.Lerp(Color.black, Color.white, Mathf.Clamp01(value * 2f)));
            friend.SetMulColor(Color.Lerp(friend.StatusColor, Color.white, Mathf.Clamp01(value * 2f)));
        }
    }

    /// <summary>
    /// Puts every listed character back to its initial scale and colors, re-enables controllers and
    /// player changing; StopWarp also calls this for all friends.
    /// </summary>
    void OnCompleteWarpEffect(List<Character> friends)
    {
        foreach( var friend in friends ) 
        {
            if( friend == null )
            {
                continue;
            }
            friend.transform.localScale = friend.InitialTransformScale;
            if( friend.controller != null )
            {
                friend.controller.enabled = true;
            }

            friend.SetAddColor(Color.black);
            friend.SetMulColor(friend.StatusColor);

            if( !friend.IsDead() )
            {
                friend.Idle(false);
            }

            var player = friend as Player;
            if( player != null )
            {
                if( 0 <= player.PlayerSlotNo && player.PlayerSlotNo < Singleton<InGameManager>.I.InGameUI.playerInfos.Length )
                {
                    Singleton<InGameManager>.I.InGameUI.playerInfos[player.PlayerSlotNo].IsPlayerChangeable = true;
                }
            }
            else if( friend.IsUsing )
            {
                friend.controller.isStopThinking = false;
            }
            friend.OnCompleteWarpEffect();
        }

        // 全て操作キャラのワープが完了したら操作開始
		if(Singleton<CoopManager>.I.IsCoop)
		{
			// In coop IsDuringWarp is cleared only by the warp that included the local character.
			if(Singleton<CoopManager>.I.IsIncludeMyChara(friends.ToArray()))
			{
				IsDuringWarp = false;
			}
		}
		else
		{
			IsDuringWarp = false;
		}
    }

    /// <summary>
    /// ワープ停止.
    /// </summary>
    public void StopWarp()
    {
        // Stops both named tweens and tracked coroutines, then restores all friends and clears
        // IsDuringWarp, whether or not the local character was warping.
        iTween.StopByName(gameObject, "WarpEffect");
        
        foreach( var cor in this.warpCoroutines ) 
        {
            this.StopCoroutine( cor );
        }
        warpCoroutines.Clear();

        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsHelperMonsterValid)
        {
            Singleton<InGameManager>.I.GetHelperMonsterController().ForceStopWarp();
        }

        OnCompleteWarpEffect(Singleton<InGameManager>.I.friends);
        IsDuringWarp = false;
    }

    /// <summary>
    /// ステージの生成リクエスト.
    /// </summary>
    /// <returns>The stage request.</returns>
    /// <param name="stage">Stage.</param>
    /// <param name="onComplete">On complete.</param>
    public void CreateAsyncStageRequest(InGameManager.Stage stage, Action onComplete = null)
    {
        // Fire-and-forget: the caller learns of completion only through onComplete.
        StartCoroutine(CreateAsyncStage(stage, onComplete));
    }

    /// <summary>
    /// 非同期でステージを生成.
    /// </summary>
    private IEnumerator CreateAsyncStage(InGameManager.Stage stage, Action onComplete = null)
    {
        // In coop, the local client status moves to SETTING_FIELD here and to SETTING_PLAYER after
        // the path-finding scan.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        
        if(isCoop) Singleton<CoopManager>.I.SetLocalClientStatus(CoopManager.ClientStatus.SETTING_FIELD, true);

        keepTime = -1.0f;

        this.CurrentStage = stage;
        this.Map = stage.map;
        
        playerStart = null;

        if (characterManager != null)
        {
            characterManager.Init();
        }

        // A fresh FieldModel is created under fieldRoot for each stage built.
        this.fieldModel = ((GameObject) MonoBehaviour.Instantiate(Resources.Load("Common/Prefabs/FieldModel"))).GetComponent<FieldModel>();
        fieldModel.transform.parent = this.fieldRoot.transform;

        // Chip maps and model maps are built differently; on failure the callback destroys the
        // model and nulls fieldModel, which the check below turns into the Fatal scene.
        if ( Map.IsChip() )
        {
            int outsideSize = 5;
            yield return StartCoroutine(fieldModel.SetupFromMapChip(Map.MapChipID, outsideSize, (bool isSuccess)=>
            {
                if (isSuccess)
                {
                    // ストッパー作成
                    stoppers = this.CreateFieldStopper();
                }
                else
                {
                    MonoBehaviour.Destroy(fieldModel.gameObject);
                    fieldModel = null;
                }
            }));
        }
        else
        {
            yield return StartCoroutine(fieldModel.SetupFromModel(Map.StageName, (bool isSuccess)=>
            {
                if (isSuccess)
                {
                    // ストッパー作成
                    stoppers = this.CreateFieldStopper();
                }
                else
                {
                    MonoBehaviour.Destroy(fieldModel.gameObject);
                    fieldModel = null;
                }
            }));
        }

        if (fieldModel == null)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }

        this.FieldModel.SetupMaterials();
        this.FieldModel.transform.localScale = this.Map.BaseScale;
        this.ApplyEnvironment( stage.map );
        yield return null;

        // 処理負荷軽減のためステージモデルを画面外に配置して下さい
        // モデルを消すと消した時にすり抜けてプレイヤーが落ちてしまう可能性有
        List<CombinedMesh> combinedMeshs = new List<CombinedMesh>();
        // Combined meshes are hidden rather than destroyed while loading, per the note above, and
        // made visible again just before onComplete.
        combinedMeshs.AddRange(this.FieldModel.GetComponentsInChildren<CombinedMesh>());
        foreach (var cm in combinedMeshs)
        {
            cm.SetVisible(false);
        }

        // Objects are popped before the path-finding pass so PreProcessPathFind can see them in
        // stageObjects.
        this.PopObjects(stage, stage.map);
        yield return null;

        // スキャン前に、一時的に歩行可能となるものを無効化する.
        PreProcessPathFind();
        yield return null;

        if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTournament ) {
            // Grid size is chip count times two minus one per axis; e.g. mapChipXSize 10 gives 19
            // cells.
            Singleton<PathFindingManager>.I.SetupGridGraph(1, fieldModel.mapChipXSize * 2 - 1, fieldModel.mapChipZSize * 2 - 1, true, fieldModel.AttributeTexture, 0.3f, 0.3f);
        }
        else {
            // 通常クエストでは自身の位置によって歩行範囲が異なる。
            // 歩行範囲は基準位置からの円形で指定される。グラフの範囲を超えている場合でも円を描画してしまうので念のためマス数を二倍に設定
            Singleton<PathFindingManager>.I.SetupGridGraph(1, fieldModel.mapChipXSize * 2 - 1, fieldModel.mapChipZSize * 2 - 1, true, fieldModel.AttributeTexture, 1f, 0.5f);
        }
        // Scanning between Pre and Post processing keeps temporarily passable objects and closed
        // doors out of the scanned graph.
        Singleton<PathFindingManager>.I.Scan();
        yield return null;

        // スキャン終わったら戻し忘れないように.
        PostProcessPathFind();
        yield return null;


        if (isCoop)
        {
            Singleton<CoopManager>.I.SetLocalClientStatus(CoopManager.ClientStatus.SETTING_PLAYER, true);
        }
		
        // The first stage creates players and their UI, all-playable mode, the pop notification
        // and the rune drive menu; later stages only move existing players to the start position.
        if(IsFirstStage)
        {
            yield return StartCoroutine(PopPlayers());
            Singleton<InGameManager>.I.SetupPlayersUI();

            if( Singleton<InGameManager>.I.IsAllPlayableMode() )
            {
                Singleton<InGameManager>.I.CreateAllPlayableMode();
            }

            if (Singleton<InGameEventObserver>.IsValid())
            {
                Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventPopPlayers(Singleton<InGameManager>.I.players.Where(o => o != null).ToArray()));
            }

            if( Singleton<InGameManager>.I.IsValidRuneDrive() && Singleton<CharacterManager>.IsValid() ) 
            {
                if( Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.RuneDriveMenu != null ) {
                    var player = Singleton<CharacterManager>.I.myChara as Player;
                    if( player != null ) {
                        Singleton<InGameManager>.I.InGameUI.RuneDriveMenu.Init( player );
                    }
                }
            }
        }
        else
        {
            ResetPlayerPositionAtStartPosition();
        }

		float distance = 7.5f;
        // Example: min 5, max 15, rate 0.5 gives 5 + 10 * 0.5 = 10; later stages instead keep the
        // camera's current distance.
        if(Map != null) distance = Map.CameraDistanceMin + (Map.CameraDistanceMax - Map.CameraDistanceMin) * Singleton<GlobalDataManager>.I.m_Config.cameraDefaultDistanceRate;
		if(!IsFirstStage) distance = mainCamera.endPolar.d;
        // Without a main camera the coroutine ends here, so onComplete is never called.
        if (!SetupCamera(Map, distance))
        {
            yield break;
        }
        yield return null;

        // ミニマップ.
        SetupMiniMap();
        yield return null;

        // The listener is built from the stage's event name and argument and kept inactive.
        stageEventListener = InstantiateEventListener(CurrentStage.data.ev, CurrentStage.data.evArg);
        stageEventListener.gameObject.SetActive(false);

        Singleton<InGameManager>.I.result.RouteId = (XorInt)CurrentStage.data.routeId;

        if (isCoop)
        {
            // In coop, meshes are revealed and onComplete is called only after resource preloading
            // finishes.
            while(Singleton<ResourceManager>.I.IsPreloading())
            {
                yield return null;
            }
        }
        foreach (var cm in combinedMeshs)
        {
            cm.SetVisible(true);
        }
        if (onComplete != null)
        {
            onComplete();
        }

        // These lists are cleared after onComplete has already run.
        enemySpawnPoint.Clear();
        tresureBoxSpawnPoint.Clear();
        routePoints.Clear();

        // ステージトークのUI準備.
        if(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsStageTalkEventQuest)
        {
            if(Singleton<InGameManager>.I.InGameUI.stageTalkEventListener != null)
            {
                Singleton<InGameManager>.I.InGameUI.stageTalkEventListener.SetupEventList(this.CurrentStage.data.stageId);
            }
        }

        // ステージ生成のイベント送信.
        if (Singleton<InGameManager>.IsValid() == true && Singleton<InGameManager>.I.QuestTypeEventController != null)
        {
            Singleton<InGameManager>.I.QuestTypeEventController.OnStageCreate();
        }
    }


    /// <summary>
    /// 一時的に無視する地形について、パス探索の前処理.
    /// OnChangeStateが呼ばれた際に仕様不能になる物が原因
    /// </summary>
    private void PreProcessPathFind()
    {
        // Opens every WallDoor and makes each active Passable-tagged object walkable, via
        // IPassable or by deactivating it, recording it so PostProcessPathFind can undo exactly
        // those.
        m_temporaryPassable.Clear();
        foreach (StageObject obj in stageObjects)
        {
            if (obj == null)
            {
                continue;
            }
            if (obj is WallDoor)
            {
                (obj as WallDoor).Open(false);
            }
            if (obj.CompareTag(Tags.Passable) && obj.gameObject.activeInHierarchy)
            {
                // 破壊可能オブジェがシーンに存在すると起動時に判定を生み、パス探索ファイルの離散化が発生する.
                if (obj is IPassable)
                {
                    (obj as IPassable).ApplyTemporaryPassable();
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
                m_temporaryPassable.Add(obj);
            }
        }
    }

    /// <summary>
    /// 無視を戻す.
    /// </summary>
    private void PostProcessPathFind()
    {
        // Closes doors that are not open by default, then reverts only the recorded objects;
        // objects that were already inactive were never recorded and stay as they were.
        foreach (StageObject obj in stageObjects)
        {
            if (obj == null)
            {
                continue;
            }
            if( obj is WallDoor )
            {
                var door = obj as WallDoor;
                if( door.isDefaultOpen == false )
                {
                    door.Close(false);
                }
            }
        }
        foreach (StageObject obj in m_temporaryPassable)
        {
            if (obj == null)
            {
                continue;
            }
            if (obj is IPassable)
            {
                (obj as IPassable).RevertTemporaryPassable();
            }
            else
            {
                obj.gameObject.SetActive(true);
            }
        }
		
        m_temporaryPassable.Clear();
    }


    /// <summary>
    /// ステージリスナーをインスタンス化する.
    /// </summary>
    /// <returns>The event listener.</returns>
    /// <param name="eventName">Event name.</param>
    /// <param name="eventArgs">引数.</param>
    private StageEventListener InstantiateEventListener(string eventName, string eventArgs)
    {
        // The listener is parented to this manager, so it lives under the stage manager's
        // transform.
        var eventListener = ((GameObject) MonoBehaviour.Instantiate(Resources.Load("Common/Prefabs/StageEventListener"))).GetComponent<StageEventListener>();
        eventListener.name = "CompleteCheckListener";
        eventListener.transform.parent = this.transform;

        // Null or empty event name and argument fall back to "Common" and "-1".
        string safeName = "Common";
        string safeArg = "-1";
        
        if (string.IsNullOrEmpty(eventName) == false)
        {
            safeName = eventName;
        }

        if (string.IsNullOrEmpty(eventArgs) == false)
        {
            safeArg = eventArgs;
        }

        // Time attack appends "NoContinue" once: "Boss" becomes "BossNoContinue", and a name
        // already containing it is unchanged.
        if (Singleton<InGameManager>.I.IsTimeAttack && false == safeName.Contains("NoContinue"))
        {
            safeName += "NoContinue";
        }

        // Any exception from Setup falls back to the Common listener with "-1"; that second call
        // is outside the try.
        try
        {
            eventListener.Setup(safeName, safeArg);
        }
        catch (Exception)
        {
            // 存在しないファイルが指定されていると, global上で死ぬので保険.
            eventListener.Setup("Common", "-1");
        }

        return eventListener;
    }

    /// <summary>
    /// カメラのセットアップ.
    /// </summary>
    /// <returns><c>true</c>, if camera was setuped, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    public bool SetupCamera(StageData data, float distance)
    {
        // Returning false makes CreateAsyncStage stop before the minimap and listener setup.
        if (mainCamera == null)
        {
            return false;
        }

        mainCamera.Init(Singleton<CharacterManager>.I.myChara, data.CameraDegH, data.CameraDegV, distance, data.CameraDistanceMin, data.CameraDistanceMax, data.CameraOffset);
        // Outline distances are copied from the camera's min and max after Init has set them.
        Singleton<CameraManager>.I.outlineMinDistance = mainCamera.minDistance;
        Singleton<CameraManager>.I.outlineMaxDistance = mainCamera.maxDistance;
        Singleton<CameraManager>.I.outlineMinDistanceSize = data.OutLineSizeMin;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = data.OutLineSizeMax;

        // The stage's obliqueness is stored as the base value and applied to the camera.
        this.baseObliqueness = data.Obliqueness;
        mainCamera.obliqueness = this.baseObliqueness;

        return true;
    }

    /// <summary>
    /// ミニマップをセットアップする.
    /// </summary>
    public void SetupMiniMap()
    {
        Singleton<InGameManager>.I.InGameUI.MiniMap.SetTexture(FieldModel.MiniMapTexture, FieldModel.MiniMapLineTexture);
        // Field size is chip count times two per axis; e.g. 10 by 8 chips gives 20 by 16.
        Singleton<InGameManager>.I.InGameUI.MiniMap.SetFieldSize(FieldModel.mapChipXSize * 2, FieldModel.mapChipZSize * 2);
        Singleton<InGameManager>.I.InGameUI.MiniMap.SetZoom(0.7f);
        Singleton<InGameManager>.I.InGameUI.MiniMap.SetupMapMasking(this.CurrentStage.data.IsHideMapStage);

        // Only PlacementObjects that report IsDispInMiniMap are added as minimap markers.
        foreach (StageObject obj in stageObjects)
        {
            PlacementObject target = obj as PlacementObject;

            if (target == null)
                continue;

            if (target.IsDispInMiniMap() == false)
                continue;
            
            Singleton<InGameManager>.I.InGameUI.MiniMap.AddPlacementObject(target);
        }

        // ミニマップカメラプリセットがあれば取得して反映する.
        Singleton<InGameManager>.I.InGameUI.MiniMap.SetupFromStageMapCameraInfo( Singleton<InGameManager>.I.GetStageMapCameraInfo() );
    }

    /// <summary>
    /// アンビエントを取得します.
    /// </summary>
    /// <returns>The environment.</returns>
	private GlobalDataManager.StageEnvironment GetEnvironment()
    {
        // Uses the current Map, so it is meaningful only after CreateAsyncStage has set it.
        return GetEnvironment( this.Map );
    }


    /// <summary>
    /// 指定したステージ情報の環境ファイルを取得します.
    /// </summary>
    /// <returns>The environment.</returns>
    static public GlobalDataManager.StageEnvironment GetEnvironment( StageData data )
    {
        // GlobalDataManager が生成されていないと参照できない
        if( !Singleton<GlobalDataManager>.IsValid() )
        {
            // Without a GlobalDataManager no environment can be looked up, so null is returned.
            return null;
        }

        // Hard mode uses the second category, time zone and weather set; every other case uses the
        // first.
        if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsHardMode() )
        {
            return Singleton<GlobalDataManager>.I.GetStageEnvironment(data.StageCategory2, data.TimeZone2, data.Weather2);
        }

        return Singleton<GlobalDataManager>.I.GetStageEnvironment(data.StageCategory1, data.TimeZone1, data.Weather1);
    }
}
