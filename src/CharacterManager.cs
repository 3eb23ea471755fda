/*
 * Creates, sets up and registers characters for the out-of-game scenes (town, inn, costume, team
 * edit, gacha, portal) and for in-game enemies, summoned monsters and friendship ghosts, as part
 * of CharacterManager. Most scene spawners pass through PopOutGameCharacter, which loads a prefab
 * for a model id and scene style, instantiates it under this manager, adds a Player, assigns
 * shaders, sets parameters and animation, disables the character controller and calls
 * AddCharacter. Enemy monsters can be built ahead of time by PreCreateMonster and parked inactive
 * in queues in cachedEnemies keyed by enemy.instanceId; PopMonsterPrefab dequeues from there
 * before loading, and SetupMonster returns an already configured Monster unchanged. OnDestroy runs
 * DestroyAllReserveMonsters, which drains and destroys both caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CharacterManager : Singleton<CharacterManager>
{
	/// <summary>
	/// 追従タウンクエスト用キャラクター生成
	/// </summary>
	public Player PopTowAreaWalkCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer, Transform parent, int replaceModelId = 0, string _saderName = "")
	{
		// Returns null before anything is loaded when the unit or its card is missing, so callers
		// must handle a null Player.
		if (unit == null || unit.Card == null)
		{
			return null;
		}

		// A positive replaceModelId overrides the card: 0 or -5 keeps unit.Card.modelId, while 3
		// loads model 3. The raw modelId field is read here, not GetModelId().
		int modelId = (replaceModelId <= 0) ? unit.Card.modelId : replaceModelId;

		// The prefab is loaded with the Area style even though jobStyleScene is set to Town
		// further down.
		UnityEngine.Object prefab = LoadPlayerPrefab(modelId, CardModel.Param.JobStyleScene.Area);
		if (null == prefab)
		{
			return null;
		}

		GameObject obj = Instantiate(prefab, popPosition, popRotation) as GameObject;
		// Among the scene spawners, only this one runs SetupPlayerCharacterController on the new
		// object before its component is added.
		SetupPlayerCharacterController(obj);
		Util.SetLayerInChildren(obj.transform, layer);

		// AddComponent(Type) returns a Component, so the cast is needed to reach AreaTownPlayer
		// members such as SetChangeShader.
		AreaTownPlayer player = (AreaTownPlayer)obj.AddComponent(typeof(AreaTownPlayer));

		// The shader name is stored on the player before SetupShaderToChara runs.
		player.SetChangeShader(_saderName);

		//シェーダーを割り当てる
		SetupShaderToChara(player);

		player.SetupParameterFromUnitModel(unit);
		// The prefab must contain a child named HitForOtherChara; if FindChild returns null, the
		// gameObject access throws.
		player.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);

		player.IsTargetable = true;
		// Fresh base data and quest data are created so that code reading
		// player.baseData.questData finds objects for this non-battle character.
		player.baseData = new InGameManager.Data();
		player.baseData.questData = new StageObject.QuestData();
		// The chained assignment gives Hp and MaxHp the same value, taken from
		// JUDGE_CUTIN_PREFAB_TYPE.
		player.Hp = player.MaxHp = JUDGE_CUTIN_PREFAB_TYPE;
		player.TeamID = 0;


		player.jobStyleScene = CardModel.Param.JobStyleScene.Town;
		// The parent is set before localPosition and localRotation, so popPosition and popRotation
		// are applied again relative to parent, replacing the world pose given to Instantiate.
		player.myTransform.parent = parent;
		player.myTransform.localPosition = popPosition;
		player.myTransform.localRotation = player.TargetRotate = popRotation;
		obj.transform.localScale = Vector3.one;
		obj.layer = layer;

		// StartPos is read after reparenting, so it holds popPosition transformed from parent
		// space into world space.
		player.StartPos = player.myTransform.position;

		player.DepopCharacter = DePopCharacter;
		player.motionType = (int)unit.Card.motionType;
		AttachPlayerAnimationTown(player);
		// Idle can only play after AttachPlayerAnimationTown has set up the animations.
		player.PlayMotionIdle();

		// 当たり判定は無視
		player.characterController.enabled = false;

		AddCharacter(player);

		return player;
	}

	/// <summary>
	/// 自街エリアのキャラクタ生成する。
	/// </summary>
	/// <param name="unit">生成するキャラクター</param>
	public Player PopAreaNpcCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// Among the PopOutGameCharacter wrappers, only the animation setup callback and the scene
		// style differ.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachNpcAnimationArea, CardModel.Param.JobStyleScene.Area);
	}

	/// <summary>
	/// 宿背景用キャラクター生成
	/// </summary>
	public Player PopInnCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// The Inn style prefab gets inn animations and starts in idle.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationInn, CardModel.Param.JobStyleScene.Inn);
	}

	/// <summary>
	/// 着せ替え用キャラクター生成
	/// </summary>
	/// <param name="unit">Unit.</param>
	/// <param name="popPosition">Pop position.</param>
	/// <param name="popRotation">Pop rotation.</param>
	/// <param name="isChange">If set to <c>true</c> is change.</param>
	public Player PopCostumeCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer, bool isChange, int[] photoActionIdList)
	{
		// Both branches choose Costume, so isChange only decides whether the mesh combining step
		// below runs.
		CardModel.Param.JobStyleScene jscene;
		if (isChange)
		{
			jscene = CardModel.Param.JobStyleScene.Costume;
		}
		else
		{
			jscene = CardModel.Param.JobStyleScene.Costume;
		}

		// unit and unit.Card must be non-null at this point; the later null test does not guard
		// this call.
		UnityEngine.Object prefab = LoadPlayerPrefab(unit.Card.GetModelId(), jscene);
		if (prefab == null)
		{
			return null;
		}

		GameObject obj = Instantiate(prefab, popPosition, popRotation) as GameObject;
		Util.SetLayerInChildren(obj.transform, layer);
		// Setting Transform.parent keeps the world pose from Instantiate; only the scale is reset
		// to one.
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		Player player = (Player)obj.AddComponent(typeof(Player));

		//シェーダーを割り当てる
		SetupShaderToChara(player);

		// Costume characters keep a shadow set up with (0.2f, true, false), whereas
		// PopOutGameCharacter passes (0f, false, false) and hides ShadowRoot.
		player.SetupShadow(0.2f, true, false);
		player.SetupParameterFromUnitModel(unit);
		player.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		player.jobStyleScene = jscene;
		if (unit != null && unit.Card != null) {
			player.motionType = (int)unit.Card.motionType;
		}
		AttachPlayerAnimationCostume(player, photoActionIdList);
		player.PlayMotionIdle();

		// 当たり判定は無視
		player.characterController.enabled = false;

		AddCharacter(player);

		// With isChange, the skinned meshes are merged. On success, each combined renderer gets
		// the character's layer and fixed local bounds of 1 x 0.5 x 1 centred on the origin; on
		// failure, the combiner component is removed again.
		if (isChange) {
			// 描画バッチング
			var combiner = obj.AddComponent<SkinnedMeshCombiner>();
			if (combiner.Combine()) {
				for (int i = 0; i < combiner.CombinedRenderers.Length; i++) {
					// Null entries in CombinedRenderers are skipped.
					if(combiner.CombinedRenderers[i] != null){
						combiner.CombinedRenderers[i].gameObject.layer = layer;
						combiner.CombinedRenderers[i].localBounds = new Bounds (new Vector3(0,0,0), new Vector3(1.0f, 0.5f, 1.0f));
					}
				}
			}else{
				UnityEngine.Object.Destroy(combiner);
			}
		}

		return player;
	}

	/// <summary>
	/// 編成ツリー用キャラクター生成
	/// </summary>
	public Player PopTeamEditCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationTeamEdit, CardModel.Param.JobStyleScene.TeamEdit);
	}

	/// <summary>
	/// This wrapper uses the same pattern with SoulBoard animation and style.
	/// </summary>
	public Player PopSoulBoardPlayer(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationSoulBoard, CardModel.Param.JobStyleScene.SoulBoard);
	}

	/// <summary>
	/// 覚醒演出用キャラクター生成
	/// </summary>
	public Player PopGachaCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// setupAnime is null, so PopOutGameCharacter skips both the animation setup and
		// PlayMotionIdle, and no motion is started here.
		Player ret = PopOutGameCharacter(unit, popPosition, popRotation, layer, null, CardModel.Param.JobStyleScene.Gacha);
		return ret;
	}

	/// <summary>
	/// 強化・売却結果演出用キャラクター生成
	/// </summary>
	public Player PopGachaResultCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// This uses the same Gacha style and raw modelId as PopGachaCharacter, but it attaches
		// result animations and so starts in idle.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationGachaResult, CardModel.Param.JobStyleScene.Gacha);
	}

	/// <summary>
	/// ポータルロビー用キャラクター生成
	/// </summary>
	public Player PopPotalLobbyCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationPortalLobby, CardModel.Param.JobStyleScene.Portal);
	}

    /// <summary>
    /// ポータルルーム用キャラクター生成
    /// </summary>
    public Player PopPotalPortalRoomCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
    {
        // Loads with the Area style. If the equipped weapon has a changed appearance, it is
        // switched to CHANGE; a null result or a missing weapon skips that step.
        Player ret = PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationPortalRoom, CardModel.Param.JobStyleScene.Area);
        // 武器表示変更
        if (ret != null && ret.EquipWeapon != null)
        {
            if (ret.EquipWeapon.HasChangeAppearance())
            {
                ret.EquipWeapon.ChangeAppearance(WeaponAppearance.AppearanceIndex.CHANGE);
            }
        }

        return ret;
    }

	/// <summary>
	/// マルチロビー用キャラクター生成
	/// </summary>
	public Player PopJoinCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer)
	{
		// This uses the Portal style, like PopPotalLobbyCharacter, but with the join animation.
		return PopOutGameCharacter(unit, popPosition, popRotation, layer, AttachPlayerAnimationForJoin, CardModel.Param.JobStyleScene.Portal);
	}

	/// <summary>
	/// Pops the out game character.
	/// </summary>
	/// <returns>The out game character.</returns>
	/// <param name="unit">Unit.</param>
	/// <param name="popPosition">Pop position.</param>
	/// <param name="popRotation">Pop rotation.</param>
	/// <param name="layer">Layer.</param>
	/// <param name="setupAnime">Setup anime.</param>
	private Player PopOutGameCharacter(UnitModel.Param unit, Vector3 popPosition, Quaternion popRotation, int layer, Action<Player> setupAnime, CardModel.Param.JobStyleScene scene, bool isSetupParam = true)
	{
		// For the Gacha scene the raw unit.Card.modelId is used, and for every other scene
		// Card.GetModelId(). unit and unit.Card are dereferenced here, so they must be non-null
		// even though a null check follows later.
		int modelId;
		if (scene == CardModel.Param.JobStyleScene.Gacha)
		{
			modelId = unit.Card.modelId;
		}
		else
		{
			modelId = unit.Card.GetModelId();
		}
		UnityEngine.Object prefab = LoadPlayerPrefab(modelId, scene);

		if (prefab == null)
		{
			return null;
		}

		GameObject obj = Instantiate(prefab, popPosition, popRotation) as GameObject;
		Util.SetLayerInChildren(obj.transform, layer);
		// The parent setter keeps the world pose from Instantiate, and localScale is reset to one.
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		Player player = (Player)obj.AddComponent(typeof(Player));

		//シェーダーを割り当てる
		SetupShaderToChara(player);

		// Every caller in this file leaves isSetupParam true; with false, only the unit reference
		// would be stored and SetupParameterFromUnitModel would be skipped.
		if (isSetupParam)
		{
			player.SetupParameterFromUnitModel(unit);
		}
		else
		{
			player.unit = unit;
		}
		
		// The shadow is set up disabled and ShadowRoot is deactivated, so these characters show no
		// shadow.
		player.SetupShadow(0f, false, false);
		player.ShadowRoot.SetActive(false);
		player.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		player.jobStyleScene = scene;
		if (unit != null && unit.Card != null) {
			player.motionType = (int)unit.Card.motionType;
		}
		// Idle is played only after a setup callback has attached animations; with a null
		// callback, no motion starts.
		if (setupAnime != null)
		{
			setupAnime(player);
			player.PlayMotionIdle();
		}

		// 当たり判定は無視
		player.characterController.enabled = false;

		AddCharacter(player);

		return player;
	}

	/// <summary>
	/// 人型モンスタープレハブの生成
	/// </summary>
	/// <returns>The human prefab.</returns>
	/// <param name="enemy">Enemy.</param>
	/// <param name="modelId">Model identifier.</param>
	/// <param name="pos">Position.</param>
	/// <param name="rot">Rot.</param>
	GameObject PopHumanPrefab(InGameManager.Enemy enemy, int modelId, Vector3 pos, Quaternion rot, CardModel.Param.JobStyleScene scene)
	{
		// On a cache hit, the queued object is moved to the requested pose and reactivated, and
		// enemy and scene go unused. This queue is looked up by modelId.
		if (cachedHumanEnemies.ContainsKey(modelId) && cachedHumanEnemies[modelId].Count > 0)
		{
			GameObject obj = cachedHumanEnemies[modelId].Dequeue();
			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
			return obj;
		}
		
		// On a miss, the prefab path comes from the model id and scene style. The loaded asset is
		// instantiated without a null check, and Util.GetWithoutClone rewrites the name Unity
		// gives the instance.
		string path = CardModel.Param.GetModelPath(modelId, scene);
		GameObject go = Singleton<ResourceManager>.I.Load(path) as GameObject;
		GameObject ret = Instantiate(go, pos, rot) as GameObject;
		ret.name = Util.GetWithoutClone(ret.name);
		return ret;
	}

	/// <summary>
    /// [DEPRICATED] 亜人型のエネミー生成
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	/// <param name="popPosition">Pop position.</param>
	/// <param name="popRotation">Pop rotation.</param>
	public Character PopEnemyHumanCharacter(InGameManager.Enemy enemy, Vector3 popPosition, Quaternion popRotation)
	{
		// An unknown monster id returns null before any object is made.
		if (!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId))
		{
			return null;
		}

		MonsterTable.Data data = MonsterTable.Datas[(int)enemy.param.monsterId];
		int modelId = data.modelId;
		GameObject obj = PopHumanPrefab(enemy, modelId, popPosition, popRotation, CardModel.Param.JobStyleScene.InGame);

		// SetupHumanMonster returns the existing Player for a cached object, so a reused object is
		// not set up twice.
		Player player = SetupHumanMonster(enemy, obj);

		// TargetRotate is set so the character keeps facing the spawn rotation.
		player.TargetRotate = popRotation;
		AddCharacter(player);
		player.PlayMotionIdle();
		return player;
	}

	/// <summary>
	/// モンスターのキャッシュ化
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	public void PreCreateMonster(InGameManager.Enemy enemy, bool isSetup = true)
	{
		// There are three silent early exits: the monster is not a created model, it is not in
		// MonsterTable, or its prefab fails to load.
		int monsterId = (int)enemy.param.monsterId;

		//生成キャラでなければ生成しない
		if (!Monster.IsCreateModel(monsterId))
		{
			return;
		}

		if (!MonsterTable.Datas.ContainsKey(monsterId))
		{
			return;
		}

		int modelId = MonsterTable.Datas[monsterId].modelId;
		string path = AssetModel.Monster.GetAssetPath(modelId);
		UnityEngine.Object prefab = Singleton<ResourceManager>.I.Load(path);
		if (prefab == null)
		{
			return;
		}

		//追加パラメータのセットアップを必要としないなら抜ける
		if (!isSetup)
		{
			// With isSetup false, only the ResourceManager.Load call above has taken effect, and
			// no object is created.
			return;
		}

		GameObject go = Instantiate(prefab) as GameObject;
		go.name = Util.GetWithoutClone(go.name);
		// The Monster component is added and configured now, so a later pop through SetupMonster
		// returns it as is. The return value is not used here.
		Monster monster = SetupMonster(enemy, go);

		// Each call creates a new object and sets enemy.instanceId to that object's id;
		// PopMonsterPrefab looks up the queue by the current value.
		enemy.instanceId = go.GetInstanceID();
		if (!cachedEnemies.ContainsKey(enemy.instanceId))
		{
			cachedEnemies.Add(enemy.instanceId, new Queue<GameObject>());
		}
		// The object is deactivated before it is queued; PopMonsterPrefab reactivates it when
		// dequeued.
		go.SetActive(false);
		cachedEnemies[enemy.instanceId].Enqueue(go);
	}

	/// <summary>
	/// [DEPRICATED] 人型のモンスターのキャッシュ化
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	public void PreCreateHumanMonster(InGameManager.Enemy enemy)
	{
		int monsterId = (int)enemy.param.monsterId;
		// The monster id must be in MonsterTable.Datas; there is no ContainsKey guard, so the
		// dictionary indexer throws on an unknown id.
		int modelId = MonsterTable.Datas[monsterId].modelId;
		string path = CardModel.Param.GetModelPath(modelId, CardModel.Param.JobStyleScene.InGame);
		UnityEngine.Object prefab = Singleton<ResourceManager>.I.Load(path);
		if (prefab == null)
		{
			return;
		}

		GameObject go = Instantiate(prefab) as GameObject;
		go.name = Util.GetWithoutClone(go.name);
		SetupHumanMonster(enemy, go);

		// The object is queued in cachedHumanEnemies under the new object's instance id, and
		// enemy.instanceId is updated to match.
		enemy.instanceId = go.GetInstanceID();
		if (!cachedHumanEnemies.ContainsKey(enemy.instanceId))
		{
			cachedHumanEnemies.Add(enemy.instanceId, new Queue<GameObject>());
		}

		go.SetActive(false);
		cachedHumanEnemies[enemy.instanceId].Enqueue(go);
	}

	/// <summary>
	/// 自身のコピーを生成します。
	/// </summary>
	/// <returns>The friendship copy.</returns>
	/// <param name="owner">自分事生成したプレイヤー</param>
	public Player PopFriendshipPlayer(Player owner)
	{
		// ゴーストが発生しなければ抜ける
		if (owner == null || !owner.HasFriendshipCombo())
		{
			// Returns null when there is no owner or the owner has no friendship combo.
			return null;
		}

		//生成
		UnitModel.Param unit = owner.unit;
		// The ghost is created at the origin with identity rotation in the InGame style, then
		// reparented under FriendRootTransform.
		Player player = CreateGhost<FriendshipGhostPlayer>(unit.Card.GetModelId(), Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.InGame);
		player.hasShadow = false;
		player.myTransform.parent = FriendRootTransform;
		player.gameObject.name = "FriendshipGhost";
		// Both the root and its HitForOtherChara child move to the StageAndCharaHitOnly layer, and
		// the child is then deactivated.
		player.gameObject.layer = LayerMask.NameToLayer("StageAndCharaHitOnly");
		player.myTransform.FindChild("HitForOtherChara").gameObject.layer = LayerMask.NameToLayer("StageAndCharaHitOnly");
		player.myTransform.FindChild("HitForOtherChara").gameObject.SetActive(false);

		player.SetupParameterFromUnitModel(unit);
		// The team comes from InGameManager's user team, while coop mode and the owner link are
		// copied from the owner.
		player.TeamID = Singleton<InGameManager>.I.UserTeamId;
		player.motionType = (int)unit.Card.motionType;
		player.FriendshipOwner = owner;
		player.CoopMode = owner.CoopMode;
		player.HideWeapon();

		//不要部位を削除
		Transform child = player.myTransform.FindChild("head");
		if (child != null)
			Destroy(child.gameObject);
		child = player.myTransform.FindChild("body");
		if (child != null)
			Destroy(child.gameObject);
		child = player.myTransform.FindChild("body2");
		if (child != null)
			Destroy(child.gameObject);

		child = player.myTransform.FindChild("body_d");
		if (child != null)
			Destroy(child.gameObject);
		child = player.myTransform.FindChild("body_m");
		if (child != null)
			Destroy(child.gameObject);

		//アニメーション情報のセットアップ
		AddAnimationComponent(player);
		// The animation component must be added before AttachPlayerAnimationInGame, which receives
		// the ghost's own ComboNum set by SetupParameterFromUnitModel.
		AttachPlayerAnimationInGame(player, player.ComboNum);

		player.PlayMotionIdle();
		// The motion speed follows the ghost's attack speed rate, after idle has started.
		player.SetupMotionSpeed(player.AttackSpeedRate);

		//色彩の定義
		player.ToonRenderers.Clear();

		// A NopController is attached and the target mode is set to Ignore.
		player.gameObject.AddComponent<NopController>();
		player.SetTargetMode((int)ControllerBase.TargetMode.Ignore);

		return player;
	}

	/// <summary>
	/// 強襲モンスター生成
	/// </summary>
	/// <returns>The summons monster.</returns>
	/// <param name="enemy">Enemy.</param>
	public Monster PopSummonsMonster(Character owner, InGameManager.Enemy enemy, bool isHelper = false)
	{
		if (enemy == null)
		{
			return null;
		}

		// monsterId is kept as an XorInt and cast to int at each table lookup.
		XorInt monsterId = enemy.param.monsterId;

		if (!MonsterTable.Datas.ContainsKey((int)monsterId))
		{
			return null;
		}

		int modelId = MonsterTable.Datas[(int)monsterId].modelId;
		string monsterPrefabPath = AssetModel.Monster.GetAssetPath(modelId);
		// The loaded prefab is passed to Instantiate without a null check.
		GameObject monsterPrefab = Singleton<ResourceManager>.I.Load(monsterPrefabPath) as GameObject;

		//生成
		Vector3 ownerPos = (owner != null) ? owner.myTransform.position : Vector3.zero;
		GameObject obj = Instantiate(monsterPrefab, ownerPos, Quaternion.identity) as GameObject;
		// owner becomes SummonsOwner, and isHelper picks the helper component and helper AI path
		// inside SetupMonster.
		Monster monster = SetupMonster(enemy, obj, owner, isHelper);
		if (monster == null)
		{
			return null;
		}

		// Only the root object is put on the Friend layer; its children keep their layers.
		obj.layer = LayerMask.NameToLayer("Friend");
		//ステータスのセットアップ
		monster.stageEnemyData = enemy;
		monster.stageObjectType = StageObject.StageObjectType.Enemy;
		// These values overwrite those SetupMonster set; for example, TeamID from
		// enemy.data.teamId becomes 0.
		monster.GroupID = -1;
		monster.TeamID = 0;
		monster.IsNPC = true;
		// Owner "Hero" and monster object "Wolf(Clone)" give "Hero_Wolf" if GetWithoutClone drops
		// the suffix; with no owner, the name is "_Wolf".
		string name = "_" + Util.GetWithoutClone(monster.name);
		if (owner != null)
		{
			name = owner.name + name;
		}
		monster.name = name;
		// Sensor, HP bar and effects are set up and all abnormal statuses cleared before idle
		// starts and the monster is registered.
		monster.SetupSensorArea();
		monster.SetupHpBar();
		monster.SetupBlockTypeEffect();
		monster.SetupDefaultEffect();
		monster.RecoverAllAbnormalStatus();
		monster.PlayMotionIdle();
		AddCharacter(monster);

		return monster;
	}

	protected override void OnDestroy()
	{
		eyr = null;
		// Pooled monsters are destroyed before the base singleton teardown.
		DestroyAllReserveMonsters();
		base.OnDestroy();
	}
	
	/// <summary>
	/// ストックモンスターを総て破壊
	/// </summary>
	public void DestroyAllReserveMonsters()
	{
		// Each queue is drained and destroyed objects that compare equal to null are skipped. Both
		// dictionaries are cleared afterwards so no empty queues remain.
		foreach (var q in cachedEnemies.Values) 
		{
			while (q.Count > 0) 
			{
				var enemy =q.Dequeue();
				if (enemy != null)
				{
					Destroy(enemy);
				}
			}
		}

		foreach (var q in cachedHumanEnemies.Values) 
		{
			while (q.Count > 0) 
			{
				var enemy = q.Dequeue();
				if (enemy != null)
				{
					Destroy(enemy);
				}
			}
		}
		
		cachedEnemies.Clear();
		cachedHumanEnemies.Clear();
	}

	GameObject PopMonsterPrefab(InGameManager.Enemy enemy, int modelId, Vector3 pos, Quaternion rot)
	{
		GameObject retGameObject = null;
		// A hit uses the queue PreCreateMonster stored under enemy.instanceId; the pooled object
		// is moved to the requested pose and reactivated, and modelId goes unused.
		if (cachedEnemies.ContainsKey(enemy.instanceId) && cachedEnemies[enemy.instanceId].Count > 0)
		{
			retGameObject = cachedEnemies[enemy.instanceId].Dequeue();
			retGameObject.transform.position = pos;
			retGameObject.transform.rotation = rot;
			retGameObject.SetActive(true);
			return retGameObject;
		}

		string path = AssetModel.Monster.GetAssetPath(modelId);
		GameObject gameObject = Singleton<ResourceManager>.I.Load(path) as GameObject;
		if (gameObject == null)
		{
			// Returns null when the prefab fails to load.
			return retGameObject;
		}
		retGameObject = Instantiate(gameObject, pos, rot) as GameObject;
		retGameObject.name = Util.GetWithoutClone(retGameObject.name);
		return retGameObject;
	}
	/// <summary>
	/// 追従NPCパーツ割り当て.
	/// </summary>
	void SetupCharacterCoopAI(Character character)
	{
		// Does nothing when no valid CoopManager exists.
		if (!Singleton<CoopManager>.IsValid())
		{
			return;
		}
		Singleton<CoopManager>.I.SetCharacterAIControllerOnDemand(character);
	}

	Monster SetupMonster(InGameManager.Enemy enemy, GameObject obj, Character owner = null, bool isHelper = false)
	{
		//既に生成済みのオブジェクトだったら何もせず返す
		var existingMonsterComponent = obj.GetComponent<Monster>();
		if (existingMonsterComponent != null)
		{
			// A reused object skips all setup, so owner and isHelper are ignored; in coop, its AI
			// controller is applied again on each reuse.
			if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
			{
				SetupCharacterCoopAI(existingMonsterComponent);
			}
			return existingMonsterComponent;
		}

		Monster monster;
		if (!isHelper)
		{
			// isHelper chooses between the helper and the normal Monster component, and a null
			// component makes the method return null.
			monster = AddMonsterComponent(obj, (int)enemy.param.monsterId);
		}
		else
		{
			monster = AddHelperMonsterComponent(obj, (int)enemy.param.monsterId);
		}

		if (monster == null)
		{
			return null;
		}

		//値の取得
		QuestGenerateModel.Stage.EnemyParam param = enemy.param;
		// The monster id must be in MonsterTable; the callers in this file check ContainsKey
		// first.
		MonsterTable.Data data = MonsterTable.Datas[(int)param.monsterId];

		//パラメータのセットアップ
		monster.SetupParameterFromEnemyData(enemy);
		monster.IsTargetable = true;
		monster.MonsterId = (int)param.monsterId;
		monster.MonsterType = param.MonsterType;
		monster.ModelId = data.modelId;
		// For example, ModelId 1234567 gives ModelType 123456 % 1000 = 456 and ModelSubType 7.
		monster.ModelType = monster.ModelId / 10 % 1000;
		monster.ModelSubType = monster.ModelId % 10;
		monster.MonsterAi = (int)param.ai;
		monster.SummonsOwner = owner;
		// IsUsing and IsChatchable are always opposites, and IsUsing also decides between
		// FriendRootTransform and EnemyRootTransform below.
		monster.IsUsing = enemy.data.IsUsing();
		monster.IsChatchable = !enemy.data.IsUsing();
		SetupMonsterMotion(obj, monster.MonsterId, monster.ModelId, monster.IsUsing);

		//シェーダーを割り当てる
		SetupShaderToChara(monster);

		//消滅時にリストから外す処理のセットアップ
		monster.DepopCharacter = DePopCharacter;

		if (monster.IsUsing)
		{
			monster.myTransform.parent = FriendRootTransform;
		}
		else
		{
			monster.myTransform.parent = EnemyRootTransform;
		}

		// Whether to create AI starts from HasAI; for boss or used monsters in coop,
		// SetupBossCoopParameters decides instead.
		bool isCreateAi = monster.HasAI();

		// ボスなら追従は行動しない。
		if(enemy.data.IsBoss() || enemy.data.IsUsing()){
			// CoOpモードなら特殊な処理が必要
			if(Singleton<CoopManager>.I.IsCoop){
				isCreateAi = SetupBossCoopParameters(monster);
			}
		}

		// AI is attached only when allowed and param.ai is non-negative. An existing controller is
		// reused; the helper path comes from the MonsterAi number and the normal path from the
		// monster.
		if (isCreateAi && (int)param.ai >= 0)
		{
			EnemyAIController ai = monster.GetComponent<EnemyAIController>();
			if (ai == null)
			{
				ai = monster.gameObject.AddComponent<EnemyAIController>();
			}
			if (isHelper)
			{
				ai.SetupAIController(AssetModel.Monster.GetHelperMonsterAiAssetPath(monster.MonsterAi));
			}
			else
			{
				ai.SetupAIController(AssetModel.Monster.GetAiAssetPath(monster));
			}
		}
		
		// Scale, base data and team are applied last, followed by the special action skill ids.
		monster.SetupScale(param.scale);
		monster.baseData = enemy;
		monster.TeamID = enemy.data.teamId;
		monster.SetupMonsterSpecialActinSkillIds(); //Special action skill id

		return monster;
	}

	public Character PopEnemyMonsterCharacter(InGameManager.Enemy enemy, Vector3 popPosition, Quaternion popRotation)
	{
		if (!MonsterTable.Datas.ContainsKey((int)enemy.param.monsterId))
		{
			return null;
		}

		GameObject obj = null;
		MonsterTable.Data data = MonsterTable.Datas[(int)enemy.param.monsterId];
		int modelId = data.modelId;
		obj = PopMonsterPrefab(enemy, modelId, popPosition, popRotation);

		//設定したオブジェクトからキャラクターを作成
		Monster monster = SetupMonster(enemy, obj);

		// The monster faces the spawn rotation, is registered, then starts idle.
		monster.TargetRotate = popRotation;
		AddCharacter(monster);
		monster.PlayMotionIdle();
		return monster;
	}

	Player SetupHumanMonster(InGameManager.Enemy enemy, GameObject obj)
	{
		//既に生成済みのオブジェクトだったら何もせず返す
		Player player = obj.GetComponent<Player>();
		if (player != null)
		{
			// A cached object already holds its Player and is returned without any further setup.
			return player;
		}

		//値の取得
		QuestGenerateModel.Stage.EnemyParam param = enemy.param;

		//レイヤー再設定
		Util.SetLayerInChildren(obj.transform, "Monster");
		//コンポーネントの追加
		SetupPlayerCharacterController(obj);
		player = obj.AddComponent<Player>();

		//シェーダーを割り当てる
		SetupShaderToChara(player);

		player.IsTargetable = true;
		player.jobStyleScene = CardModel.Param.JobStyleScene.InGame;
		MonsterTable.Data data = MonsterTable.Datas[(int)param.monsterId];
		int modelId = data.modelId;
		// A unit and card are built from table data, with cardId set to the model id.
		player.unit = new UnitModel.Param();
		player.unit.Card = new CardModel.Param();
		player.unit.Card.cardId = modelId;
		player.unit.Card.styleId = data.styleId;
		player.unit.Card.level = (int)param.level;
		player.unit.Card.weaponClass = data.weaponClass;
		player.unit.Card.weaponSubId = data.weaponSubId;
		player.unit.Card.motionSubType = (int)data.motionSubType;
		player.unit.Card.extendData = data.cardExtendData;
		player.unit.Card.defaultData = data.defaultData;
		// The eighth digit from the right of cardId gives motionType: 123456789 / 10000000 = 12,
		// and 12 % 10 = 2.
		player.unit.Card.motionType = (XorInt)(player.unit.Card.cardId / 10000000 % 10);		
		player.motionType = (int)player.unit.Card.motionType;
		// Up to four skills map in order to asId1, asId2, asExtId1 and asExtId2; missing ones stay
		// unset, and entries beyond four are ignored.
		if (data.skills.Count > 0)
		{
			player.unit.Card.asId1 = data.skills[0];
		}
		if (data.skills.Count > 1)
		{
			player.unit.Card.asId2 = data.skills[1];
		}
		if (data.skills.Count > 2)
		{
			player.unit.Card.asExtId1 = data.skills[2];
		}
		if (data.skills.Count > 3)
		{
			player.unit.Card.asExtId2 = data.skills[3];
		}
		player.SetupParameterFromEnemyData(enemy);
		//Bossモンスターの場合は12番はキック　通常モンスター職は12がアップダウン
		int attakMotionType = 1;
		// Only this model id passes 0 rather than 1 to AttachPlayerAnimationInGame.
		if (modelId == 20600000)//ボスモンスター用
		{
			attakMotionType = 0;
		}

		AddAnimationComponent(player);
		AttachPlayerAnimationInGame(player, attakMotionType);

		//消滅時にリストから外す処理のセットアップ
		player.DepopCharacter = DePopCharacter;
		player.myTransform.parent = EnemyRootTransform;
		// baseScale takes only the x component of the local scale.
		player.baseScale = player.gameObject.transform.localScale.x;

		// With a non-negative ai, a new EnemyAIController is always added, and its path is built
		// from the equipped weapon type, so EquipWeapon must be non-null.
		if ((int)param.ai >= 0)
		{
			string path = string.Empty;
			EnemyAIController ai = player.gameObject.AddComponent<EnemyAIController>();
			path = AssetModel.Player.GetAiAssetPath((int)player.EquipWeapon.type, (int)enemy.param.ai);
			
			ai.SetupAIController(path);
		}

		player.baseData = enemy;
		player.TeamID = enemy.data.teamId;

		return player;
	}

	public Player PopVoteTournamentPlayer(CardModel.Param card)
	{
		// card.cardId is passed to CreatePlayer with the Inn style; a null result is returned
		// unchanged.
		var player = CreatePlayer(card.cardId, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.Inn);
		if (player != null)
		{
			// The object is named after cId, put on the Player layer and given a new unit wrapping
			// the card, with gravity and shadow turned off.
			player.gameObject.name = card.cId.ToString();
			player.gameObject.layer = LayerMask.NameToLayer ("Player");

			player.unit = new UnitModel.Param ();
			player.unit.Card = card;

			player.IsGravity = false;
			player.SetShadowVisible(false);
		}

		return player;
	}

	/// <summary>
	/// These empty handlers do nothing with the characters they receive.
	/// </summary>
	private static void OnAddCharacterNone(Character character)
	{
	}

	private static void OnChangeCharacterNone(Character prev, Character next)
	{
	}
}
