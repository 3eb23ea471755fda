using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ステージ管理マネージャー
/// 通常ステージの生成ロジックなどはここ
/// </summary>
public partial class StageManager : Singleton<StageManager> {

	#region メソッド

	/// <summary>
	/// ステージ情報をロードする
	/// </summary>
	/// <returns>The async stage data.</returns>
	public IEnumerator LoadAsyncStageData(System.Action onComplete = null)
	{
		QuestGenerateModel.Param questData = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;

#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.BeginSample(System.String.Format("LoadAsyncStageData"));
#endif
		// 全員で同期をとる場合はクライアントが状態（クライアントステータスのコードを送信する
		bool isCoopSync = CoopManager.IsSynchronize;

		if(isCoopSync){
			CoopManager.I.SetLocalClientStatus(CoopManager.ClientStatus.SETTING_MONSTER, true);
		}

		ResourceManager rm = ResourceManager.I;

#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.BeginSample(System.String.Format("LoadAsyncStageData 1"));
#endif
		// 以前のマップのアセットアンロード
		rm.Unload(m_ResourcePaths, this);
		m_ResourcePaths.Clear();

		Map = null;
		stageMapChipIndexes.Clear();
		List<int> monsterIds = new List<int>();

		for (int i = 0; i < questData.monsters.Count; ++i)
		{
			QuestGenerateModel.Monster m = questData.monsters[i];

			if (m.id / 10000000 % 10 == 3)
			{
				yield return StartCoroutine(CharacterManager.I.LoadMotionsEnemyHuman(m.id));
			}
			else if (Monster.IsCreateModel(m.id))
			{
				if (Monster.IsAnimationModel(m.id, m.modelId))
				{
					if (monsterIds.IndexOf(m.id) == -1)
					{
						monsterIds.Add(m.id);
					}
				}
			}
		}
		// モンスターのモーションをロード
		yield return StartCoroutine(GlobalDataManager.I.LoadMonsterMotions(monsterIds));

		if(isCoopSync){
			CoopManager.I.SetLocalClientStatus(CoopManager.ClientStatus.SETTING_MAP, true);
		}

		// モンスターデータのロード
		yield return StartCoroutine(LoadAsyncMonsters(questData.stageDatas));
#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.EndSample();
#endif

#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.BeginSample(System.String.Format("LoadAsyncStageData 2"));
#endif
		// 追加読込データのロード
		yield return StartCoroutine(LoadAsyncMonsterExtendData(questData.stageDatas));

		yield return StartCoroutine(LoadAsyncMonsterAnimations(questData.stageDatas));

		// モンスターアドバイスのサウンドをプリロード
		if (new List<QuestGenerateModel.Monster>(questData.monsters).Exists((QuestGenerateModel.Monster monster) => { return monster.adviceInfo.Count > 0; }))
		{
			string path = AssetModel.Sound.GetAssetPath("dl_monster_advice_pop");
			yield return StartCoroutine(ResourceManager.I.LoadAsync(path, this, null, true, false, true, false));
		}

#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.EndSample();
#endif

#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.BeginSample(System.String.Format("LoadAsyncStageData 3"));
#endif
		List<int> loadChips = new List<int>();
		List<string> loadMapModels = new List<string>();
		List<int> loadObjs = new List<int>();
		List<int> loadItems = new List<int>();
		List<int> loadWeapons = new List<int>();
		List<int> loadOrnaments = new List<int>();
		List<int> loadPassiveItems = new List<int>();
		List<int> loadSpItems = new List<int>();

		// マップ読み込み
		foreach (KeyValuePair<int, InGameManager.Stage> stage in InGameManager.I.stages)
		{
			Map = InGameManager.I.StageMaps[stage.Value.data.mapId];

			List<int> chips = null;

			if (Map.MapChipID != 0)
			{
				chips = LoadStageMap(Map.MapChipID);
			}
			else if (!string.IsNullOrEmpty(Map.StageName))
			{
				loadMapModels.Add(Map.StageName);
			}
			else
			{
				chips = LoadStageMap(Map.MapChipID);
			}

			if (chips != null)
			{
				for (int i = 0; i < chips.Count; ++i)
				{
					int chip = chips[i];

					if (loadChips.IndexOf(chip) == -1)
					{
						loadChips.Add(chip);
					}
				}
			}

			for (int i = 0, imax = Map.Objects.Count; i < imax; ++i)
			{
				PlacementObject.SaveData obj = Map.Objects[i];
				int id = int.Parse(obj.name.Substring(4, 8));

				if (loadObjs.IndexOf(id) == -1)
				{
					loadObjs.Add(id);
				}
			}

			for (int i = 0, imax = Map.Doors.Count; i < imax; ++i)
			{
				Door.SaveData door = Map.Doors[i];
				int id = int.Parse(door.name.Substring(4, 8));

				if (loadObjs.IndexOf(id) == -1)
				{
					loadObjs.Add(id);
				}
			}

			//武器をロード
			List<int> ids = stage.Value.data.DropWeaponIds();

			for (int i = 0; i < ids.Count; ++i)
			{
				int id = ids[i];

				if (loadWeapons.IndexOf(id) == -1)
				{
					loadWeapons.Add(id);
				}
			}

			ids = stage.Value.data.DropItemIds();

			for (int i = 0; i < ids.Count; ++i)
			{
				int id = ids[i];
				if(!loadItems.Contains(id))
				{
					loadItems.Add(id);
				}
			}

			ids = stage.Value.data.DropPassiveItemIds();

			for (int i = 0; i < ids.Count; ++i)
			{
				int id = ids[i];

				if (!loadPassiveItems.Contains(id))
				{
					loadPassiveItems.Add(id);
				}
			}

			ids = stage.Value.data.DropOrnamentIds();

			for (int i = 0; i < ids.Count; ++i)
			{
				int id = ids[i];

				if (!loadOrnaments.Contains(id))
				{
					loadOrnaments.Add(id);
				}
			}

			ids = stage.Value.data.DropSpItemIds();

			for (int i = 0; i < ids.Count; ++i)
			{
				int id = ids[i];

				if (!loadSpItems.Contains(id))
				{
					loadSpItems.Add(id);
				}
			}

			for (int i = 0; i < stage.Value.data.stageEnemyParams.Count; ++i)
			{
				QuestGenerateModel.Stage.EnemyParam enemy = stage.Value.data.stageEnemyParams[i];

				if (enemy.monsterId / 10000000 % 10 != 3)
				{
					continue;
				}
				int wid = (int)enemy.weaponId;

				if (wid == 0)
				{
					QuestGenerateModel.Monster baseMonster = null;

					for (int j = 0; j < questData.monsters.Count; ++j)
					{
						QuestGenerateModel.Monster m = questData.monsters[j];

						if (m.id == enemy.monsterId)
						{
							baseMonster = m;
							break;
						}
					}

					if (baseMonster != null)
					{
						Refer.WeaponType weaponType = (Refer.WeaponType)baseMonster.weaponClass;

						wid = WeaponModel.GetDefaultWeapon(weaponType).wId;
					}
				}
				if (loadWeapons.IndexOf(wid) == -1)
				{
					loadWeapons.Add(wid);
				}
			}
		}

		if (loadChips.Count > 0)
		{
			yield return StartCoroutine(LoadAsyncMapChipCommon(loadChips));

			yield return StartCoroutine(LoadAsyncMapChip(loadChips));

			KeepChips(loadChips);
		}

		if (loadMapModels.Count > 0)
		{
			yield return StartCoroutine(LoadAsyncMapModel(loadMapModels));
		}
#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.EndSample();
#endif

#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.BeginSample(System.String.Format("LoadAsyncStageData 4"));
#endif
		if(isCoopSync){
			CoopManager.I.SetLocalClientStatus(CoopManager.ClientStatus.SETTING_OBJECT, true);
		}

		yield return StartCoroutine(LoadAsyncWeapons(loadWeapons));
		yield return StartCoroutine(LoadAsyncItems( loadItems ));
		yield return StartCoroutine(LoadAsyncPassiveItems( loadPassiveItems ));
		yield return StartCoroutine(LoadAsyncOrnaments( loadOrnaments ));
		yield return StartCoroutine(LoadAsyncSpItems( loadSpItems ));

		// アタックテーブル
		foreach (AttackTable.Data data in AttackTable.Datas.Values)
		{
			for (int i = 0; i < data.hitDatas.Count; ++i)
			{
				AttackTable.HitData hit = data.hitDatas[i];

				if (string.IsNullOrEmpty(hit.placementObjectId))
				{
					continue;
				}
				int id = int.Parse(hit.placementObjectId.Substring(4, 8));

				if (loadObjs.IndexOf(id) == -1)
				{
					loadObjs.Add(id);
				}
			}
		}

		// 配置物のロード
		int count = 0;

		for (int i = 0, imax = GlobalDataManager.I.placementObjectDatas[0].Length; i < imax; ++i)
		{
			GlobalDataManager.PlacementObjectData obj = GlobalDataManager.I.placementObjectDatas[0][i];

			if (obj != null)
			{
				loadObjs.Add(count);
			}
			++count;
		}

		// ステージの配置データを読み込む (宝箱のみ)
		for (int i = 0; i < questData.stageDatas.Count; ++i)
		{
			QuestGenerateModel.Stage stg = questData.stageDatas[i];

			for (int j = 0; j < stg.stageTreasures.Count; ++j)
			{
				QuestGenerateModel.Stage.TreasureBox tgb = stg.stageTreasures[j];

				if (tgb.objectId == 0)
				{
					continue;
				}
				if (loadObjs.IndexOf(tgb.objectId) == -1)
				{
					loadObjs.Add(tgb.objectId);
				}
			}
		}
		yield return StartCoroutine(LoadAsyncStagePlacementObject(loadObjs));
#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.EndSample();
#endif
#if ENABLE_PROFILER
		UnityEngine.Profiling.Profiler.EndSample();
#endif
		if (onComplete != null)
		{
			onComplete.Invoke();
		}
	}

	/// <summary>
	/// マップチップを保持する
	/// </summary>
	public void KeepChips(List<int> chipIds)
	{
	}

	/// <summary>
	/// ステージマップのマップチップ一覧を読み込む
	/// </summary>
	public static List<int> LoadStageMap(int stagemapId)
	{
		TextAsset asset = ResourceManager.I.Load(AssetModel.FieldTable.GetAssetPath(stagemapId)) as TextAsset;

		if (asset == null)
		{
			return null;
		}
		string text = asset.text;
		int width = 0;
		int height = 0;

		return global::FieldModel.ParseMapChipData(text, out width, out height);
	}

	/// <summary>
	/// マップチップ共通アセットのロード
	/// </summary>
	private IEnumerator LoadAsyncMapChipCommon(List<int> mapChipIndexes)
	{
		if (!NetworkManager.UseAssetBundle)
		{
			yield break;
		}
		Dictionary<int, int> indexes = new Dictionary<int, int>();

		foreach (int mapChipIndex in mapChipIndexes)
		{
			int index = mapChipIndex / 10000;
			indexes[index] = index;
		}

		List<string> paths = new List<string>();

		foreach (KeyValuePair<int, int> index in indexes)
		{
			string p = AssetModel.MapChip.GetCommonAssetName(index.Value);

			if (!paths.Contains(p))
			{
				paths.Add(p);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, false, false, true, false));

		foreach (string path in paths)
		{
			AssetModel asset = ResourceManager.I.GetAssetModel(path);

			if (asset.assetBundle != null)
			{
				asset.assetBundle.LoadAll();
			}
		}
		Shader.WarmupAllShaders();
	}

	/// <summary>
	/// マップチップのロード
	/// </summary>
	private IEnumerator LoadAsyncMapChip(List<int> mapchipIndexs)
	{
		List<string> paths = new List<string>();

		foreach (int mapchipIndex in mapchipIndexs)
		{
			string path = AssetModel.MapChip.GetPrefabAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapChip.GetAttributeTextureAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapChip.GetMiniMapTextureAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapChip.GetMiniMapLineTextureAssetPath(mapchipIndex);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.DownloadBundles(paths.ToArray(), this, 10, false));
	}

	/// <summary>
	/// マップモデルのロード
	/// </summary>
	private IEnumerator LoadAsyncMapModel(List<string> mapModelNames)
	{
		List<string> paths = new List<string>();

		foreach (string mapModelName in mapModelNames)
		{
			string path = AssetModel.MapModel.GetPrefabAssetPath(mapModelName);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapModel.GetAttributeTextureAssetPath(mapModelName);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapModel.GetMiniMapTextureAssetPath(mapModelName);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
			path = AssetModel.MapModel.GetMiniMapLineTextureAssetPath(mapModelName);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// 武器のロード
	/// </summary>
	private IEnumerator LoadAsyncWeapons(List<int> weapons)
	{
		List<string> paths = new List<string>();

		foreach (int w in weapons)
		{
			string path = WeaponModel.GetModelPath(w, false);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}

			Refer.WeaponType wtype = (Refer.WeaponType)(w / 10000);

			if (wtype == Refer.WeaponType.DoubleSword)
			{
				path = WeaponModel.GetModelPath(w, true);
				if (!paths.Contains(path))
				{
					paths.Add(path);
				}
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// アイテムのロード
	/// </summary>
	private IEnumerator LoadAsyncItems(List<int> items)
	{
		List<string> paths = new List<string>();

		foreach (int i in items)
		{
			string path = ItemModel.GetModelPath(i);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// パッシブアイテムのロード
	/// </summary>
	private IEnumerator LoadAsyncPassiveItems(List<int> passiveItems)
	{
		List<string> paths = new List<string>();

		foreach (int i in passiveItems)
		{
			string path = PassiveItemModel.GetModelPath(i);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// 装飾品のロード
	/// </summary>
	private IEnumerator LoadAsyncOrnaments(List<int> ornaments)
	{
		List<string> paths = new List<string>();

		foreach (int o in ornaments)
		{
			string path = BuildingModel.BuildingInfo.GetModelPath("deco_" + o.ToString("0000"));
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// SPアイテムのロード
	/// </summary>
	private IEnumerator LoadAsyncSpItems(List<int> spItems)
	{
		List<string> paths = new List<string>();

		foreach (int i in spItems)
		{
			string path = ItemModel.GetSpItemModelPath(i);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// 配置物のロード
	/// </summary>
	private IEnumerator LoadAsyncStagePlacementObject(List<int> placementIndexs)
	{
		List<string> paths = new List<string>();

		foreach (int id in placementIndexs)
		{
			string path = AssetModel.PlacementObject.GetPrefabAssetPath(id);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// モンスターのロード
	/// </summary>
	private IEnumerator LoadAsyncMonsters(List<QuestGenerateModel.Stage> stages)
	{
		List<string> paths = new List<string>();

		foreach (QuestGenerateModel.Stage stage in stages)
		{
			foreach (QuestGenerateModel.Stage.EnemyParam enemy in stage.stageEnemyParams)
			{
				if (enemy.IsHuman)
				{
					int modelId = MonsterTable.Datas[(int)enemy.monsterId].modelId;

					string modelPath = CardModel.Param.GetModelPath(modelId, CardModel.Param.JobStyleScene.InGame);
					if (!paths.Contains(modelPath))
					{
						paths.Add(modelPath);
						paths.AddRange(SoundManager.GetAssetVoicePaths(modelId));
					}

					if ((int)enemy.ai >= 0)
					{
						int weaponType;

						if ((int)enemy.weaponId == 0)
						{
							int weaponClass = MonsterTable.Datas[(int)enemy.monsterId].weaponClass;
							WeaponModel.Param param = WeaponModel.GetDefaultWeapon((Refer.WeaponType)weaponClass);
							weaponType = (int)param.WeaponType;
						}
						else
						{
							weaponType = InGameUtility.GetWeaponType((int)enemy.weaponId);
						}

						string aiPath = AssetModel.Player.GetAiAssetPath(weaponType, (int)enemy.ai);
						if (!paths.Contains(aiPath))
						{
							paths.Add(aiPath);
						}
					}
				}
				else
				{
					if (!Monster.IsCreateModel((int)enemy.monsterId))
					{
						continue;
					}
					int modelId = MonsterTable.Datas[(int)enemy.monsterId].modelId;

					string modelPath = AssetModel.Monster.GetAssetPath(modelId);
					if (!paths.Contains(modelPath))
					{
						paths.Add(modelPath);
					}

					string aiPath = AssetModel.Monster.GetAiAssetPath((int)enemy.monsterId, (int)enemy.ai);
					if (!paths.Contains(aiPath))
					{
						paths.Add(aiPath);
					}
				}

				int defEffect = (int)enemy.defEffectId;

				if (defEffect > 0)
				{
					string effectPath = AssetModel.Effect.GetAssetPath(defEffect);
					if (!paths.Contains(effectPath))
					{
						paths.Add(effectPath);
					}
				}
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// モンスターの追加読込データのロード
	/// </summary>
	private IEnumerator LoadAsyncMonsterExtendData(List<QuestGenerateModel.Stage> stages)
	{
		List<string> paths = new List<string>();

		foreach (QuestGenerateModel.Stage stage in stages)
		{
			foreach (QuestGenerateModel.Stage.EnemyParam enemyParam in stage.stageEnemyParams)
			{
				if (enemyParam.IsHuman)
				{
					continue;
				}
				if (!Monster.IsCreateModel((int)enemyParam.monsterId))
				{
					continue;
				}

				List<string> exPaths = Monster.GetPreLoadExtendDataPaths(enemyParam, stage);

				if (exPaths != null)
				{
					foreach (string path in exPaths)
					{
						if (!paths.Contains(path))
						{
							paths.Add(path);
						}
					}
				}
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// モンスターのアニメーションのロード
	/// </summary>
	private IEnumerator LoadAsyncMonsterAnimations(List<QuestGenerateModel.Stage> stages)
	{
		List<string> paths = new List<string>();

		foreach (QuestGenerateModel.Stage stage in stages)
		{
			foreach (QuestGenerateModel.Stage.EnemyParam enemy in stage.stageEnemyParams)
			{
				if (enemy.IsHuman)
				{
					continue;
				}
				int monsterId = (int)enemy.monsterId;

				if (!Monster.IsCreateModel(monsterId))
				{
					continue;
				}
				if (MonsterTable.Datas != null && MonsterTable.Datas.ContainsKey(monsterId) && !Monster.IsAnimationModel(monsterId, MonsterTable.Datas[monsterId].modelId))
				{
					continue;
				}
				if (!GlobalDataManager.I.monsterMotions.ContainsKey(monsterId))
				{
					continue;
				}

				int modelId = monsterId;

				if (MonsterTable.Datas != null && MonsterTable.Datas.ContainsKey(monsterId))
				{
					modelId = MonsterTable.Datas[monsterId].modelId;
				}

				foreach (string name in GlobalDataManager.I.monsterMotions[monsterId])
				{
					string path = AssetModel.Monster.GetMotionAssetPath(modelId, "anm_" + name);
					if (!paths.Contains(path))
					{
						paths.Add(path);
					}
				}
			}
		}
		m_ResourcePaths.AddRange(paths);
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	/// <summary>
	/// トリガー属性(エフェクト)使用するタイプの可変エフェクトかどうか
	/// </summary>
	public static bool IsUseVal1SpawnTrigger(Refer.SpawnTrigger trigger)
	{
		switch (trigger)
		{
		case Refer.SpawnTrigger.EventTouch:
		case Refer.SpawnTrigger.EnemyGroupCrush:
		case Refer.SpawnTrigger.TimeElapsed:
		case Refer.SpawnTrigger.TimeElapsedRevival:
		case Refer.SpawnTrigger.PuzzleSwitchBeta:
		case Refer.SpawnTrigger.PuzzleSwitchGamma:
		case Refer.SpawnTrigger.SpecificSwitch:
		case Refer.SpawnTrigger.EnemyGroupCrushAndTime:
		case Refer.SpawnTrigger.StageEnemyDestroyRevival:
			return true;

		default:
			return false;
		}
	}

	/// <summary>
	/// トリガー属性(サウンド)使用するタイプの可変サウンドかどうか
	/// </summary>
	public static bool IsUseVal2SpawnTrigger(Refer.SpawnTrigger trigger)
	{
		switch (trigger)
		{
		case Refer.SpawnTrigger.TimeElapsedRevival:
		case Refer.SpawnTrigger.PuzzleSwitchBeta:
		case Refer.SpawnTrigger.PuzzleSwitchGamma:
		case Refer.SpawnTrigger.EnemyGroupCrushAndTime:
		case Refer.SpawnTrigger.StageEnemyDestroyRevival:
			return true;

		default:
			return false;
		}
	}

	/// <summary>
	/// 出現している敵か
	/// </summary>
	/// <param name="pop">ポップデータ</param>
	/// <returns>出現している敵か</returns>
	private bool IsPopEnemy(InGameManager.Enemy pop)
	{
		switch ((Refer.SpawnTrigger)pop.data.appear)
		{
		case Refer.SpawnTrigger.TimeElapsedRevival:
		case Refer.SpawnTrigger.StageEnemyDestroyRevival:
			if (pop.isPopComplete == true)
			{
				if (pop.deadTime >= 0.0f)
				{
					float t = InGameManager.I.playingTimer - pop.deadTime;

					if (t > pop.data.val2)
					{
						if (pop.questData.hp <= 0)
						{
							pop.questData.hp = pop.questData.maxHp;
							pop.isDeathRecorded = false;
						}
						return true;
					}
				}
			}
			break;
		}

		if (pop.questData.hp <= 0)
		{
			return false;
		}

		if (pop.isPopComplete == true)
		{
			return false;
		}

		return this.IsPop(pop);
	}

	#endregion
}
