/*
 * Gathers every bullet prefab id a quest may need, downloads and preloads the matching asset
 * bundles, and then creates bullet objects from them. The ids come from character actions, a fixed
 * preload list, monsters, attack and action-skill tables, each unit's weapon, and objects placed
 * on stages. Weapon records are looked up through a small cache that fills lazily from the global
 * data list. The download and preload register this manager as owner, so LoadWeaponBullets must
 * run before CreateBullet when asset bundles are used, and Unload releases everything it owns and
 * empties the cache.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 飛び道具管理クラス
/// </summary>
public class ProjectileWeaponManager : Singleton<ProjectileWeaponManager>
{
	/// <summary>
	/// Weapons already found in the global list; it grows by one entry per distinct id found, and
	/// only Unload empties it.
	/// </summary>
	private List<GlobalDataManager.ProjectileWeapon> cachedProjectileWeapons = new List<GlobalDataManager.ProjectileWeapon>(30);
	/// <summary>
	/// Bullet ids collected for every quest, whatever its content; each one is resolved through
	/// GetProjectileWeapon.
	/// </summary>
	private int[] preloadBulletIds = new int[]{ 49, 397, 77, 221, 463 };

	// 飛び道具データ取得
	public GlobalDataManager.ProjectileWeapon GetProjectileWeapon(int bulletId)
	{
		// キャッシュ上あるかを優先
		for (int i = 0;i < cachedProjectileWeapons.Count;i++) {
			GlobalDataManager.ProjectileWeapon projectileWeapon  = cachedProjectileWeapons[i];
			if (projectileWeapon.burretId == bulletId) return projectileWeapon;
		}

		// On a cache miss the global list is scanned, and the first entry with a matching id is
		// cached and returned, so a later entry with the same id is never used.
		List<GlobalDataManager.ProjectileWeapon> projectileWeapons = Singleton<GlobalDataManager>.I.projectileWeapons;
		for (int i = 0;i < projectileWeapons.Count;i++ ){
			GlobalDataManager.ProjectileWeapon projectileWeapon  = projectileWeapons[i];
			if(projectileWeapon.burretId == bulletId) {
				cachedProjectileWeapons.Add( projectileWeapon );
				return projectileWeapon;
			}
		}

		return null; // エラー
	}

	//飛び道具（弾）のロード
	public IEnumerator LoadWeaponBullets(QuestGenerateModel.Param quest,List<UnitModel.Param> units)
	{
		// The id list is not deduplicated, so one path can appear several times; negative ids are
		// dropped here and never become paths.
		List<int> idList = GetWeaponBulletPrefabIds(quest,units);
		List<string> pathList = new List<string>(idList.Count);
		for (int i = 0; i < idList.Count; i++)
		{
			int id = idList[i];
			if (id < 0) continue;
			pathList.Add(AssetModel.WeaponBullet.GetAssetPath(idList[i]));
		}
		// The download is awaited with at most 5 in the queue and no retry, and only then is the
		// preload started, which is not awaited.
		string [] paths = pathList.ToArray();
			
		// パスの指定したアセットのダウンロード
		yield return StartCoroutine(Singleton<ResourceManager>.I.DownloadBundles(paths, this, /* _QueMax_ */5, /* _retry_ */false));
		//先読み
		Singleton<ResourceManager>.I.PreloadBundleAsync(paths, this);
	}

	//飛び道具（弾）のプレハブIDの列挙
	public List<int>  GetWeaponBulletPrefabIds(QuestGenerateModel.Param quest,List<UnitModel.Param> units)
	{
		// Ids are appended source by source in the order below, and duplicates across sources are
		// kept.
		List<int> bulletIds = new List<int>();

		if(Singleton<CharacterManager>.IsValid())
		{
			List<string> defaultActions = Singleton<CharacterManager>.I.GetDefaultAction();
			foreach (string action in defaultActions) {
				ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(action) as ActionObjectTable;
				if( null != table) {
				    bulletIds.AddRange(table.GetBulletPrefabIds());
				}
			}
		}

		foreach (string action in EffectManager.preloadActions) {
			ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(action) as ActionObjectTable;
			bulletIds.AddRange(table.GetBulletPrefabIds());
		}
		// GetBulletPrefabIds on a weapon appends its ids straight into the list that is passed in.
		foreach(int id in preloadBulletIds){
			GlobalDataManager.ProjectileWeapon pw  = GetProjectileWeapon(id);
			pw.GetBulletPrefabIds(bulletIds);
		}
		

		// Each of the remaining sources returns a new list that is appended whole.
		List<int> monsterBulletIds = Monster.GetWeaponPrefabIds( quest );
		bulletIds.AddRange( monsterBulletIds );

		List<int> attackBulletIds = AttackTable.GetWeaponBulletPrefabIds(quest);
		bulletIds.AddRange(attackBulletIds);

		List<int> actionSkillIds =  GetActionSkillWeaponBulletPrefabIds(quest);
		bulletIds.AddRange(actionSkillIds);

		List<int> unitSkillIds = GetUnitBulletPrefabIds(units);
		bulletIds.AddRange(unitSkillIds);

		List<int> stageIds = GetStagePrefabIds();
		bulletIds.AddRange(stageIds);

		return bulletIds;
	}

	// ActionSkillから飛ばす飛び道具を取得
	private List<int>  GetActionSkillWeaponBulletPrefabIds(QuestGenerateModel.Param quest)
	{
		List<int> retIds = new List<int>();

		List<QuestGenerateModel.ActionSkill> actionSkills =  quest.actionSkills;
		for (int i = 0; i < actionSkills.Count ;i++)
		{
			QuestGenerateModel.ActionSkill actionSkill = actionSkills[i];
			// Each action skill appends its touch-weapon bullet ids into the shared result list.
			actionSkill.GetTouchWeaponBulletPrefabIds( retIds );
		}
		return retIds;
	}

	/// <summary>
	/// For each non-null unit, a Rod weapon adds its special-action bullets, an Orb weapon adds the
	/// charge-shot bullet for its level, and any other weapon type adds nothing.
	/// </summary>
	private List<int>  GetUnitBulletPrefabIds(List<UnitModel.Param> units)
	{
		List<int> retIds = new List<int>();

		for(int i = 0;i < units.Count;i++) {
			UnitModel.Param unit = units[i];
			if( unit == null) continue;
			CardModel.Param card = unit.Card;
			// The style data is fetched for every unit, but only the Rod branch uses it.
			StyleTable.Data styleTableData = Util.GetStyleTableData(unit.GetStyleId());
			switch(card.WeaponType) {
			case Refer.WeaponType.Rod:
				{ // RodSpecialAction
					if (styleTableData != null) {
						List<int> skillIds = GetRodSpecialActionPrefabIds(styleTableData);
						retIds.AddRange(skillIds);
					}
					break;
				}
			case Refer.WeaponType.Orb:
				{
					int overdriveLevel = card.GetWeaponSubType(1);
					// The charge-shot bullet id is read from the card defaults, using the value
					// from weapon sub type 1 as the level.
					int burretId = card.GetDefaultData(Refer.DefaultSettingOther.SkillChargeShotBulletId,overdriveLevel);
					GlobalDataManager.ProjectileWeapon projectileWeapon = GetProjectileWeapon(burretId);
					projectileWeapon.GetBulletPrefabIds(retIds);
					break;
				}
			default: break;
			}
		}

		return retIds;
	}

	private List<int>  GetRodSpecialActionPrefabIds(StyleTable.Data data)
	{
		var result = new List<int>();
		
		if(data == null) return result;

		// Rod special actions add nothing unless the player's isRodSpecialAction2 flag is set.
		if( !Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction2 )
		{
			return result;
		}

		for (int i = 0; i < data.skills.Count ; i++)
		{
			StyleTable.Data.SkillList  skillList = data.skills[i];
			if(skillList == null) continue;
			ActionSkillTable.Data actionSkill  = 	Util.GetActionSkillTableData(skillList.skillId , 2 , 11);//ロッド固定で考えてOK
			// Only the skill's first attack id is used, and it must exist in AttackTable.Datas
			// before its action table is loaded.
			if(actionSkill != null &&  AttackTable.Datas .ContainsKey( actionSkill.attackIds[0] )) {
				AttackTable.Data attackData = AttackTable.Datas[ actionSkill.attackIds[0] ];
				if(attackData != null) {
					ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(attackData.actionId) as ActionObjectTable ;
					if(table != null){
						result.AddRange(table.GetBulletPrefabIds());
					}
				}
			}
		}

		return result;
	}

	// ステージ用オブジェクトから飛ばす飛び道具を取得
	private List<int> GetStagePrefabIds()
	{
		List<int> retIds = new List<int>();

		if(!Singleton<InGameManager>.IsValid()) return retIds;

		var stages = Singleton<InGameManager>.I.stages;
		foreach(InGameManager.Stage stage in stages.Values) {
			List<InGameManager.PlacementObject> placementObjectList = stage.placementObjects;
			for(int i = 0 ; i < placementObjectList.Count ; i++) {
				InGameManager.PlacementObject pct = placementObjectList[i];
				int typeId = pct.mapData.GetTypeId();

				// 下4桁がtypeId
				int doorType = typeId / 10000;
				// Example: typeId 30012 gives doorType 3 and dataId 12, and dataId then indexes
				// the data array for that door type.
				int dataId = typeId % 10000;

				GlobalDataManager.PlacementObjectData[] datas = Singleton<GlobalDataManager>.I.placementObjectDatas[doorType];
				// Ids past the end of the array are skipped rather than read.
				if(dataId >= datas.Length) continue;
				GlobalDataManager.PlacementObjectData data = datas[dataId];

				if(data == null) {
					continue;
				}

				// MountableBallista asks the placed object for its ids, the other four scripts
				// each add one fixed weapon's bullets, and any other script adds nothing.
				switch(data.script) {
				case "MountableBallista":
					retIds.AddRange(MountableBallista.GetBulletPrefabIds(pct));
					break;
				case "DeathFlower":
					{
						GlobalDataManager.ProjectileWeapon projectileWeapon = GetProjectileWeapon(4);
						projectileWeapon.GetBulletPrefabIds( retIds );
					}
					break;
				case "WindGod":
					{
						GlobalDataManager.ProjectileWeapon projectileWeapon = GetProjectileWeapon(18);
						projectileWeapon.GetBulletPrefabIds( retIds );
					}
					break;																	
				case "RotateCannon":
					{
						GlobalDataManager.ProjectileWeapon projectileWeapon = GetProjectileWeapon(34);
						projectileWeapon.GetBulletPrefabIds( retIds );
					}
					break;
				case "RocketLauncher":
					{
						GlobalDataManager.ProjectileWeapon projectileWeapon = GetProjectileWeapon(35);
						projectileWeapon.GetBulletPrefabIds( retIds );
					}
					break;
				}

			}
		}

		return retIds;
	}

	// 弾の生成
	public UnityEngine.GameObject CreateBullet(int prefabId, UnityEngine.Vector3 startPos, UnityEngine.Quaternion startDirection)
	{
		UnityEngine.Object res = null;
		string path = AssetModel.WeaponBullet.GetAssetPath(prefabId);

		// Without asset bundles the prefab is loaded directly by path.
		if(!NetworkManager.UseAssetBundle)
		{
			res = ResourceManager.I.Load(path);
		}
		else
		{
			// アセットモデルを取得
			AssetModel assetModel = ResourceManager.I.GetAssetModelImmediate(path, this);		// すでにロードしているはず

			// With asset bundles only an already loaded model is taken, so a bullet whose bundle
			// was not fetched by LoadWeaponBullets yields null here.
			if(assetModel != null) {
				res = assetModel.asset;
			}
		}

		if(res == null) {
			return null;
		}
		
		// The cast gives null if the loaded asset is not a GameObject.
		return UnityEngine.Object.Instantiate(res, startPos, startDirection) as UnityEngine.GameObject;
	}

	/// <summary>
	/// クリーンアップ
	/// </summary>
	public void Unload()
	{
		// Clearing the cache makes later lookups read the global list again.
		cachedProjectileWeapons.Clear();	
		// リソースは消す
		Singleton<ResourceManager>.I.Unload(this);
	}
}
