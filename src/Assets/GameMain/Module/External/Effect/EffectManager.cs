/*
 * Loads a per-id effect lifetime table, gathers effect ids from enums, action tables, projectile
 * weapons and quest data, turns them into asset paths, and downloads or preloads those bundles
 * through ResourceManager. Awake must fill the enum id caches before either split-bundle loader
 * reads them. LoadRequest runs the lifetime load and then the split load, and IsReady turns true
 * only after both finish. Create takes an idle instance from a per-path queue or instantiates a
 * new one, and Destroy puts managed instances back on that queue. CleanUpQuestEffects unloads
 * every recorded bundle list and destroys the manager's children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UnityEngine;

using static Refer;

public partial class EffectManager : Singleton<EffectManager>
{	

	/// <summary>
	/// Indexed directly by effect id and filled from consecutive 4-byte floats. Create applies an
	/// entry only when the id is inside the array and the value is zero or more, so a negative
	/// entry leaves the prefab's own lifetime.
	/// </summary>
	private float[] lifeTimes = null;

	/// <summary>
	/// Keyed by the effect's asset path, with each queue holding idle instances. Destroy indexes
	/// this without checking the key, so the key must already exist; Create and PreCacheEffect add
	/// it on first use, and ClearEffectCache empties queues but keeps their keys.
	/// </summary>
	private Dictionary<string, Queue<EffectController>> m_CachedEffects = new Dictionary<string, Queue<EffectController>>();

	private bool lifeTimeLoaded = false;
	private bool splitBundleLoaded = false;
	/// <summary>
	/// Stays false if LoadDataAsync never succeeds or if LoadSplitBundleAsync exits early because
	/// ResourceManager is gone. LoadOutgameAsync sets neither flag.
	/// </summary>
	public bool IsReady{get {return lifeTimeLoaded && splitBundleLoaded;}}
	/// <summary>
	/// Built from canIgnoreEffects on the first low-memory check and reused after that.
	/// </summary>
	private List<int> canIgnoreEffectList = null;
	//キャッシュ容量削減用ゲームに影響の無いエフェクトのID
	static readonly int[] canIgnoreEffects = new int[]{ 2, 29, 112, 142, 278, 2126, 2570, 2571, 4019 };
	/// <summary>
	/// Returns true only when GlobalDataManager exists, low-memory mode is on and the id is in the
	/// list. For example, with low memory on, id 278 (OutGameEffect.GetGold) makes Create(int,
	/// Transform) return null and makes PreCacheEffect do nothing. Create(int, Vector3, Quaternion)
	/// does not call this check.
	/// </summary>
	private bool CanIgnoreEffect( int id )
	{
		if( !Singleton<GlobalDataManager>.IsValid() )
			return false;

		if( !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode )
			return false;

		if( null == canIgnoreEffectList )
		{
			canIgnoreEffectList = new List<int>();

			for( int i = 0 ; i < canIgnoreEffects.Length ; i++ )
				canIgnoreEffectList.Add( canIgnoreEffects[i] );
		}

		return canIgnoreEffectList.Contains( id );
	}

	int[] systemEffectIds = null;
	int[] outgameEffectIds = null;
	/// <summary>
	/// The null check makes repeated calls cheap, so the enum is read once per manager.
	/// </summary>
	void SetSystemEffectIdToCache()
	{
		if( systemEffectIds != null )
			return ;

		// GetValues lists every declared member, so members that share a value, such as Arrow and
		// MoveObjectArrow at 2572, appear twice. The loaders remove these later with Distinct.
		systemEffectIds = (int[])Enum.GetValues( typeof(EffectManager.Effect) );
	}

	void SetOutGameEffectIdToCache()
	{
		if( outgameEffectIds != null )
			return ;

		outgameEffectIds = (int[])Enum.GetValues( typeof(EffectManager.OutGameEffect) );
	}
	void SetEffectIdCache()
	{
		SetSystemEffectIdToCache();
		SetOutGameEffectIdToCache();
	}

	/// <summary>
	/// Destroys only idle pooled objects and leaves effects that are in use. Unity's overloaded
	/// null check skips controllers or objects that were already destroyed. Keys stay in the
	/// dictionary with empty queues, so a later Destroy can still enqueue.
	/// </summary>
	public void ClearEffectCache()
	{
		foreach(Queue<EffectController> cachedEffects in m_CachedEffects.Values)
		{
			while(cachedEffects.Count > 0)
			{
				EffectController effectController = cachedEffects.Dequeue();
				if(effectController == null)
					continue;
				GameObject effectObject = effectController.gameObject;
				if(effectObject == null)
					continue;
				GameObject.Destroy(effectObject);
			}
		}
	}

	protected override void Awake()
	{
		// The id caches are filled here, so LoadSplitBundleAsync and LoadOutgameSplitBundle can
		// loop over systemEffectIds and outgameEffectIds without a null check.
		base.Awake();
		{	SetEffectIdCache();	}
	}

	/// <summary>
	/// Has an effect only when asset bundles are off; in bundle mode it returns without loading
	/// anything.
	/// </summary>
	public void PriorLoad( int id )
	{
		if( !NetworkManager.UseAssetBundle )
		{
			string path = AssetModel.Effect.GetAssetPath( id );
			Singleton<ResourceManager>.I.Load( path );
		}
	}

	public bool IsLoadedData()
	{
		// Turns true only when the success branch of LoadDataAsync has parsed the table.
		return null != lifeTimes;
	}	
	public void LoadRequest()
	{	StartCoroutine( LoadDataAndSplit() );	}


	/// <summary>
	/// Both split loaders load each of these actions and add their effect ids to the download list.
	/// </summary>
	public static readonly string[] preloadActions ={
		"act_00000009",
		"act_00000010",
		"act_12000011",
		"act_12001011",
	};


	/// <summary>
	/// These path arrays record what was downloaded so that CleanUpQuestEffects can unload each set
	/// and then null it.
	/// </summary>
	string[] m_SplitEffects;
	string[] m_OutGameSplitEffects;
	string[] m_QuestEffects;

	/// <summary>
	/// Instances of these ids get a PoisonEffectController through CheckPoisonEffect.
	/// </summary>
	private static readonly int[] POISON_EFFECT_ID_LIST = new int[]{ 403, 850 };

	public IEnumerator LoadOutgameAsync()
	{
		// Skips reloading the lifetime table when an earlier call already parsed it.
		if( !IsLoadedData() )
			yield return StartCoroutine( LoadDataAsync() );

		// 先読みするアクションの表のバンドル (CharacterManager.LoadAction)
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( "Action", this, null, false ) );
		// Runs only after the Action bundle finishes, because it reads action tables through
		// LoadAction.
		yield return StartCoroutine( LoadOutgameSplitBundle() );

		yield return null;
	}
	IEnumerator LoadDataAndSplit()
	{
		yield return StartCoroutine( LoadDataAsync() );
		yield return StartCoroutine( LoadSplitBundleAsync() );
	}
	void LoadDataRequest()
	{	StartCoroutine( LoadDataAsync() );	}

	/// <summary>
	/// On failure it opens an OK dialog whose callback starts this load again through
	/// LoadDataRequest, so the loop repeats until the load succeeds. A null asset is reported as
	/// Error.Unknown, and any other failure is reported with the asset's own error code.
	/// </summary>
	public IEnumerator LoadDataAsync()
	{
		string path = AssetModel.Data.GetBytesAssetPath( "Effect" );
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( path, this, 
		delegate(AssetModel asset){
			if(asset == null || asset.Error != App.Network.Error.None || asset.asset == null)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK
					, (asset == null ? App.Network.Error.Unknown : asset.Error)
					, delegate(Dialog.Result s){
						LoadDataRequest();
					} 
				);
			}
			else
			{
				TextAsset ta = (TextAsset)asset.asset;
				using( Stream uMemStream = new MemoryStream(ta.bytes) )
				{
					using( BinaryReader uRead = new BinaryReader(uMemStream) )
					{
						int byteOfs = 0;
						int length = (int)uRead.BaseStream.Length;
						List<float> values = new List<float>();
						// Reads one float per 4 bytes until the offset reaches the stream length.
						// A 12-byte asset gives offsets 0, 4 and 8, which fill lifeTimes[0] to
						// lifeTimes[2].
						for( ;byteOfs<length; byteOfs+=(sizeof(float)) )
						{
							values.Add( uRead.ReadSingle() );
						}
						lifeTimes = new float[values.Count];
						values.CopyTo( lifeTimes );
					}
				}
				// Set only here, so a failed load leaves IsReady false until a retry succeeds.
				lifeTimeLoaded = true;
			}
		} 
		, true, false, true, false ));
	}

	/// <summary>
	/// Builds ids from system effects, map chip effects, the preload actions, the default actions
	/// when CharacterManager exists, and projectile weapons. It removes duplicates, maps the ids to
	/// paths, and downloads and preloads them through the shared helper.
	/// </summary>
	IEnumerator LoadSplitBundleAsync()
	{
		List<int> idList = new List<int>();

		for( int i = 0 ; i < systemEffectIds.Length ; i++ )
			idList.Add( systemEffectIds[i] );

		foreach( int ef in FieldModel.MAP_CHIP_ID_EFFECT_ID_MAP.Values )
			idList.Add( ef );

		foreach( var act in preloadActions )
		{
			ActionObjectTable action = Singleton<CharacterManager>.I.LoadAction(act) as ActionObjectTable;
			idList.AddRange( action.GetEffectIds() );
		}

			if( Singleton<CharacterManager>.IsValid() )
			{
				List<string> actNames = Singleton<CharacterManager>.I.GetDefaultAction();

				foreach( string name in actNames )
				{
					ActionObjectTable aot = Singleton<CharacterManager>.I.LoadAction( name ) as ActionObjectTable;
					if( null == aot )
						continue;

					idList.AddRange( aot.GetEffectIds() );
				}
			}

		// Enum.GetValues returns values sorted by unsigned magnitude, so reaching 63 ends the
		// loop. For example, BulletType 62 is processed, 63 stops the loop, and no larger value is
		// visited.
		foreach( int proWepId in Enum.GetValues( typeof(BulletType) ) )
		{
			if( proWepId == 63 )//みんなのチカラ(予備動作)はabの使用禁止
				break;
				
			GlobalDataManager.ProjectileWeapon weapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( proWepId );
			if( null != weapon )
			{
				List<int> effectIds = weapon.GetEffectIds();
				idList.AddRange( effectIds );
			}
			else if( Singleton<GlobalDataManager>.I.projectileWeapons.Count > 0 )
			{
			}
		}
		// Distinct keeps the first occurrence of each id in order, so an id added by several
		// sources leads to one path.
		int[] ids = idList.Distinct().ToArray();

		string[] paths = EffectIdsToBundles( ids );
		
		// Exiting here leaves splitBundleLoaded false, which keeps IsReady false.
		if( !Singleton<ResourceManager>.IsValid() )
			yield break;

		// Resetting to an empty array makes the helper's append hold exactly this run's paths.
		m_SplitEffects = new string[0];
		yield return StartCoroutine( _LoadSplitBundleAsyncFromPathList( paths, null ));
		splitBundleLoaded = true;
	}

	// アウトゲーム用...
	IEnumerator LoadOutgameSplitBundle()
	{
		// Follows the in-game loader but adds the OutGameEffect ids, leaves out map chip effects,
		// downloads without preloading, and records into m_OutGameSplitEffects instead of
		// m_SplitEffects.
		List<int> idList = new List<int>();

		for( int i = 0 ; i < outgameEffectIds.Length ; i++ )
			idList.Add( outgameEffectIds[i] );

		for( int i = 0 ; i < systemEffectIds.Length ; i++ )
			idList.Add( systemEffectIds[i] );

		foreach( var act in preloadActions )
		{
			ActionObjectTable action = Singleton<CharacterManager>.I.LoadAction(act) as ActionObjectTable;
			idList.AddRange( action.GetEffectIds() );
		}

			if( Singleton<CharacterManager>.IsValid() )
			{
				List<string> actNames = Singleton<CharacterManager>.I.GetDefaultAction();

				foreach( string name in actNames )
				{
					ActionObjectTable aot = Singleton<CharacterManager>.I.LoadAction( name ) as ActionObjectTable;
					if( null == aot )
						continue;

					idList.AddRange( aot.GetEffectIds() );
				}
			}

		foreach( int proWepId in Enum.GetValues( typeof(BulletType) ) )
		{
			if( proWepId == 63 )//みんなのチカラ(予備動作)はabの使用禁止
				break;
				
			GlobalDataManager.ProjectileWeapon weapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( proWepId );
			if( null != weapon )
			{
				List<int> effectIds = weapon.GetEffectIds();
				idList.AddRange( effectIds );
			}
			else if( Singleton<GlobalDataManager>.I.projectileWeapons.Count > 0 )
			{
			}
		}
		int[] ids = idList.Distinct().ToArray();

		string[] paths = EffectIdsToBundles( ids );
		
		if( !Singleton<ResourceManager>.IsValid() )
			yield break;

		// Uses 5 parallel downloads when GlobalDataManager is absent; otherwise it uses the
		// player's configured count.
		int paralleNum = ( !Singleton<GlobalDataManager>.IsValid() ) ? 5 : Singleton<GlobalDataManager>.I.m_Player.info.LoadEffectParalleNum;

		yield return StartCoroutine( Singleton<ResourceManager>.I.DownloadBundles( paths, this, paralleNum, false ) );
		// Assigned only after the download finishes, so an early exit leaves the previous value.
		m_OutGameSplitEffects = paths;
	}

	// external のアドレスをリストで渡すパターン
	public void LoadSplitBundleAsyncFromPathList( string[] pathList, Action onComplete )
	{	StartCoroutine( _LoadSplitBundleAsyncFromPathList(pathList,onComplete) );	}

	/// <summary>
	/// Waits for the download, then appends pathList to m_SplitEffects, treating null as empty. It
	/// then starts the preload without waiting for it and calls onComplete. Because calls add to
	/// the record, CleanUpQuestEffects unloads every batch added since the last reset.
	/// </summary>
	IEnumerator _LoadSplitBundleAsyncFromPathList( string[] pathList, Action onComplete )
	{
		int paralleNum = ( !Singleton<GlobalDataManager>.IsValid() ) ? 5 : Singleton<GlobalDataManager>.I.m_Player.info.LoadEffectParalleNum;

		// まず load しておくことで プレイヤーが move とか したときの影響は少なくしておく
		yield return StartCoroutine( Singleton<ResourceManager>.I.DownloadBundles( pathList, this, paralleNum, false) );

		List<string> temp = new List<string>();
		if(m_SplitEffects != null)
		{
			temp.AddRange(m_SplitEffects);
		}
		temp.AddRange(pathList);
		m_SplitEffects = temp.ToArray();

		// ここで preload しておく
		Singleton<ResourceManager>.I.PreloadBundleAsync( pathList, this );
		
		Util.SafeInvoke(onComplete);
	}

	// クエストのエフェクトをロード
	public IEnumerator LoadQuestEffectBundles( QuestGenerateModel.Param quest, List<UnitModel.Param> units )
	{
		// Running the full split load first also sets splitBundleLoaded, and it replaces
		// m_SplitEffects with the system set before the quest ids are gathered.
		yield return StartCoroutine(
			LoadSplitBundleAsync()
		);
		
		List<int> idList = new List<int>();

		foreach( GlobalDataManager.StageEnvironment env in Singleton<GlobalDataManager>.I.stageEnvironments )
		{
			// Zero or a negative value means the environment has no space effect.
			if( env.spaceEffectId > 0 ) 
				idList.Add( env.spaceEffectId );
		}

		// アクションスキル...ここにエフェクト置中のが進行上起動するのがいろいろ多い
		List<int> actionEffects = GetActionEffectIds( quest );
		idList.AddRange( actionEffects );


		// モンスター系
		List<int> monsterEffects = Monster.GetEffectIds( quest );
		idList.AddRange( monsterEffects );

		// 配置オブジェクト　碑石
		List<int> placementObjEffects = PlacementObject.GetEffectIds();
		idList.AddRange( placementObjEffects );
		
		// プレイヤー
		List<int> unitEffects = UnitModel.GetEffectIds( units );
		idList.AddRange( unitEffects );

		// 特殊攻撃(スキル演出
		List<int> specialAtkEffects = GetSpecialActionEffectIds( units );
		idList.AddRange( specialAtkEffects );

		// スペシャルアクション
		List<int> specialActionEffects = SpecialAction.GetAllEffectIds( units );
		idList.AddRange( specialActionEffects );


		// ゲームモード
		if( Singleton<InGameManager>.IsValid() )
		{
			// オールプレイアブル
			if( Singleton<InGameManager>.I.IsAllPlayableMode() )
			{
				idList.Add(8853);
			}

			// 領地戦
			if( Singleton<InGameManager>.I.IsDominationMode() )
			{
				idList.Add(12778);	// 現状 域外強制移動エフェクトのみ
			}

		}

		// 協力バトルレゾナンス
		if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.HasCoopResonance() )
		{
			int[] effectIds = Singleton<CoopManager>.I.GetCoopResonanceEffectList();
			// An empty list adds nothing.
			if( effectIds.Length > 0 )
				idList.AddRange( effectIds );
		}

		// スキル演出
		idList.AddRange( ActionSkillTable.GetEffectIdList() );


		// Units and sources often share ids, such as the shield ids from several sword or spear
		// users, so Distinct keeps a single download per effect.
		int[] ids = idList.Distinct().ToArray();
		string[] paths = EffectIdsToBundles( ids );
		
		if( !Singleton<ResourceManager>.IsValid() )
			yield break;

		// The parallel count is fixed at 5 here instead of being read from LoadEffectParalleNum.
		yield return StartCoroutine( Singleton<ResourceManager>.I.DownloadBundles( paths, this, 5, false ) );

		// The preload starts without being awaited, so m_QuestEffects is assigned while it may
		// still be running.
		Singleton<ResourceManager>.I.PreloadBundleAsync( paths, this );

		m_QuestEffects = paths;
	}

	/// <summary>
	/// Starts from AttackTable's quest list and appends each action skill's touch and condition
	/// effect ids, skipping a list that is null.
	/// </summary>
	List<int> GetActionEffectIds( QuestGenerateModel.Param quest )
	{
		List<int> effIds = AttackTable.GetEffectIds(quest);

		foreach( QuestGenerateModel.ActionSkill actSkill in quest.actionSkills )
		{
			List<int> touchEffectIds = actSkill.GetTouchEffectIds();
			if( null != touchEffectIds )
				effIds.AddRange( touchEffectIds );

			// 条件エフェクト
			List<int> conditionEffectIds = actSkill.GetConditionEffectId();
			if( null != conditionEffectIds )
				effIds.AddRange( conditionEffectIds );
		}

		return effIds;

	}

	/// <summary>
	/// Adds weapon-specific ids for each unit. Null units, units without style data and weapon
	/// types other than sword, rod, glove and spear add nothing. Sword adds shield ids only for a
	/// job that is both advanced and a style job. Spear always adds shield ids and picks the larger
	/// set for an advanced style job. Glove picks a single style-job id or the level 1 and 2 ids.
	/// </summary>
	List<int> GetSpecialActionEffectIds( List<UnitModel.Param> units )
	{
		List<int> specialEffIds = new List<int>();

		for( int i = 0 ; i < units.Count ; i++ )
		{
			UnitModel.Param m = units[i];
			if( null == m )
				continue;

			StyleTable.Data data = Util.GetStyleTableData( m.GetStyleId() );
			if( null == data )
				continue;

			Refer.WeaponType wepType = m.Card.WeaponType;

			switch( wepType )
			{

			case Refer.WeaponType.Sword :
				{
					if( m.Card.IsAdvancedJob && m.Card.IsStyleJob )
					{
						specialEffIds.AddRange( new List<int>() 
						{ 
							(int)EffectManager.InGameEffect.UpdateShield,
							(int)EffectManager.InGameEffect.ShieldBreak,
							(int)EffectManager.InGameEffect.Shield,
							Player.SwordGuardDisableEffectId,
							Player.SwordGuardDisableEndEffectId,
						} );
					}
				}
				break;

			case Refer.WeaponType.Rod :
				{
					// アタック変更の2 スペシャルアクション
					List<int> rodSpEffIds = GetRodSpecialActionEffectIds( data );
			                       specialEffIds.AddRange( rodSpEffIds );
				}
				break;

			case Refer.WeaponType.Glove :
				{
					if( m.Card.IsStyleJob )
					{	
						specialEffIds.Add(CharacterStatusMentalUpsage.GetStyleJobEffectId());
					}
					else
					{
						specialEffIds.AddRange( new List<int>(){
							CharacterStatusMentalUpsage.GetLevelEffectId(1),
							CharacterStatusMentalUpsage.GetLevelEffectId(2),
						});
					}					
				}
				break;

			case Refer.WeaponType.Spear :
				{
					// ガード変更
					if( m.Card.IsAdvancedJob && m.Card.IsStyleJob  )
					{
						specialEffIds.AddRange( new List<int>()	{
							(int)EffectManager.InGameEffect.UpdateShield,
							(int)EffectManager.InGameEffect.ShieldBreak,
							(int)EffectManager.InGameEffect.Shield2,
							(int)EffectManager.InGameEffect.JustGuardAreaEffect,
							Player.AdvLancerGuardLv1ShieldLevelBufEffectId,
							Player.AdvLancerGuardLv2ShieldLevelBufEffectId,
							Player.AdvLancerGuardShieldLv1EffectId,
							Player.AdvLancerGuardShieldLv2EffectId,
							Player.AdvLancerGuardShieldFieldEffectId,
							UI_InGameRejectBurstPhase.MAX_ACCUMULATION_PLAYER_EFFECT,
						} );
					}else 
					{	
						specialEffIds.AddRange( new List<int>(){ 
							(int)EffectManager.InGameEffect.UpdateShield,
							(int)EffectManager.InGameEffect.ShieldBreak,
							(int)EffectManager.InGameEffect.Shield2,
							(int)EffectManager.InGameEffect.ShieldLvBuff,	// ガード変更
							(int)EffectManager.InGameEffect.JustGuardAreaEffect,
						} );
					}
				}
				break;
			}
		}

		return specialEffIds;
	}

	/// <summary>
	/// Returns an empty list when the style data is null or the player's isRodSpecialAction2 flag
	/// is off. For each skill it follows the action skill, then its first attack id, then the first
	/// hit data, and uses a positive num2 as a base id. It adds four consecutive ids, so a num2 of
	/// 5000 adds 5000, 5001, 5002 and 5003.
	/// </summary>
	List<int> GetRodSpecialActionEffectIds( StyleTable.Data data )
	{
		List<int> specialEffects = new List<int>();

		if( null == data || !Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction2 )
			return specialEffects;

		for( int i = 0 ; i < data.skills.Count ; i++ )
		{
			StyleTable.Data.SkillList skill = data.skills[i];
			if( null == skill )
				continue;

			// 11:属性長押し 2:スペシャルアクション2
			ActionSkillTable.Data actionSkill = Util.GetActionSkillTableData( skill.skillId, 2, 11 );
			if( null == actionSkill )
				continue;

			// Skills whose first attack id is not in AttackTable are skipped rather than looked
			// up.
			if( !AttackTable.Datas.ContainsKey( actionSkill.attackIds[0] ))
				continue;

			AttackTable.Data tableData = AttackTable.Datas[ actionSkill.attackIds[0] ];
			if( null == tableData )
				continue;

			AttackTable.HitData hit = tableData.hitDatas[0];
			if( null == hit )
				continue;
		
			// A num2 of zero or less means the hit carries no effect base.
			if (hit.num2 <= 0)
				continue;

			specialEffects.Add (hit.num2);
			specialEffects.Add (hit.num2+1);
			specialEffects.Add (hit.num2+2);
			specialEffects.Add (hit.num2+3);			
		}
		return specialEffects;
	}

	/// <summary>
	/// Gives one path per id in the same order and does not remove duplicates, so callers run
	/// Distinct first.
	/// </summary>
	public static string[] EffectIdsToBundles( int[] ids )
	{
		List<string> ret = new List<string>();

		foreach( int id in ids )
		{
			ret.Add( AssetModel.Effect.GetAssetPath( id ) );
		}

		return ret.ToArray();
	}

	/// <summary>
	/// Members without an explicit value count on from the one before them. OrchestraBuff2 to
	/// OrchestraBuff5 become 2878 to 2881. EnhanceEnemyATKBreak becomes 17413, and the three
	/// members after it become 17414 to 17416. WarpStart and MikofireAreaExplosion share 459, so
	/// casting either one gives the same asset.
	/// </summary>
	public enum Effect
	{
		None = 0,
		FootStep = 2,
		Damage = 3,
		HitGreat = 4,
		NoHit = 9,
		HitExcellent = 10,
		Poison = 23,
		Sleep = 24,
		StatusStickiness = 25,
		SpeedUp = 26,
		SpeedDown = 27,
		Conversion = 28,
		SkillCam = 29,
		Provocation = 62,
		PlayerAppear = 63,
		Dead = 111,
		ItemGet = 112,
		BeeInfest = 117,
		SpawnAgaveVine = 136,
		Steam = 140,
		Bomb = 141,
		SpawnEnemy = 142,
		CounterIdle = 194,
		BreakRock = 226,
		Burning = 231,
		Darkness = 232,
		Targetting = 236,
		Critical = 241,
		BreakWood = 255,
		BreakBarrel = 264,
		BreakPot = 265,
		FreezeTap = 281,
		Love = 286,
		StarComplete = 287,
		AtkUp = 292,
		DamageDown = 293,
		CanSkill = 295,
		Death = 296,
		StatusFreeze = 400,
		Shock = 401,
		StickinessTap = 407,
		BreakTridacna = 424,
		CanonShot = 454,
		WarpPoint = 458,
		WarpStart = 459,
		WarpEnd = 460,
		Regen = 463,
		SpRegen = 511,
		RockOn = 466,
		Rocket = 467,
		BreakSakadaru = 480,
		AttackDrain = 505,
		Smart = 506,
		DamageCut = 507,
		ElementDamageUp = 509,
		TimeExtension = 600,
		SkillBan = 636,
		TimeAttackGrade = 713,
		TimeAttackGradeA = 714,
		ElementUpWater = 814,
		ElementUpFire = 815,
		ElementUpThunder = 816,
		SpPoison = 833,
		AttackSpeedUp = 874,
		ElementUpLight = 1127,
		ElementUpDark = 1128,
		JustDodge = 1173,
		AtkDown = 1175,
		DefDown = 1176,
		AttackSpeedDown = 1178,
		SpOrbIdle = 1491,
		SpOrbRecovered = 1496,
		DebuffSpeedDown = 1495,
		DamageBarrier = 1493,
		ElementFloorSpeedUp = 1497,
		ElementFloorSpeedDown = 1498,
		HealUp = 1494,
		ForceTarget = 1509,
		ForceTarget2 = 2830,
		Charging = 1598,
		Charge = 1599,
		ChargePhase0 = 1600,
		ChargePhase1 = 1601,
		ChargePhase2 = 1602,
		ChargePhase3 = 4791,
		AtkUpTimes = 1620,
		SpawnBreakableObj1 = 1657,
		SpawnBreakableObj2 = 1658,
		SpawnBreakableObj3 = 1659,
		ChargeBestTime = 1722,
		BreakKokubankeshi = 1736,
		DecoyDamage = 1821,
		BreakRule1 = 1811,
		RuleNoSkill = 1813,
		RuleNoRolling = 1814,
		RuleNoChange = 1815,
		BreakRule2 = 1860,
		FlyStep = 2126,
		SandSmoke = 2570,
		FireWorks = 2571,
		Arrow = 2572,
		SkillAtkUpTimes = 2611,
		ChargeActionAttack0 = 2568,
		ChargeActionAttack1 = 2613,
		ChargeActionAttack2 = 2569,
		ChargeActionAttack3 = 4792,
		AlwaysHitAttackWarning = 2623,
		BulletDropPoint = 2626,
		CannonSmoke = 2753,
		MoveObjectArrow = 2572,
		OrchestraBuff1 = 2877,
		OrchestraBuff2,
		OrchestraBuff3,
		OrchestraBuff4,
		OrchestraBuff5,
		EnemyTubeGreen = 2573,
		EnemyTubeOrange = 2574,
		RecoverCapsuleIdle = 2575,
		RecoverCapsule = 2576,
		Resurrection = 3012,
		Resurrection_Invoke = 3013,
		EnemyRecover = 2577,
		EnemyEnhanceAtk = 2578,
		EnemyEnhanceDef = 2579,
		PuzzleSwitchSkillAtk = 3132,
		BadStatusBarrier = 3151,
		SnowBall = 3152,
		DarkTeacherRoulett = 1833,
		ShadowCloneFunnelDestroy = 3080,
		MentalConcentration = 3283,
		FookShotHit = 3530,
		Confusion = 3325,
		SpReceive = 3582,
		StatusDevilFreeze = 3601,
		StatusDevilFreezeDamage = 3602,
		StatusSpCutTimes = 3589,
		MentalUpsage = 3664,
		JustGurd = 4172,
		CatchGuard = 4181,
		ChocolateCovered = 4156,
		HpSpControl = 4564,
		Pursuit = 4537,
		DebuffAllElementDown = 4746,
		ChangeOrbRelease = 5059,
		ChargeOrbChanger = 5058,
		ChargeOrbHuman = 5301,
		Dash = 5870,
		DoubleSwordPursuit = 5882,
		FireWallBreakRed = 6016,
		FireWallBreakBlue = 6017,
		DebuffWeakBlockDown = 10469,
		ChargeRodPhase2 = 11942,		
		JetCannonTrajectory = 17410,
		JetCannonTrajectoryRider = 17411,
		JetCannonLand = 17412,
		MikofireAreaExplosion = 459,	// フィールド弾消去の爆発 (Character.GetDeleteFieldBulletEffect の既定値)
		EnhanceEnemyATKBreak = JetCannonLand + 1,	// 敵強化(攻撃)の筒の破壊 // 値は src/ から不明
		EnhanceEnemyDEFBreak,						// 敵強化(防御)の筒の破壊 // 値は src/ から不明
		Hit_Volcano,								// ボルボロのヒット // 値は src/ から不明
		Hit_LittleFire,								// リトルほのおのヒット // 値は src/ から不明
	}

	/// <summary>
	/// These ids are not part of the system id cache. They reach a download list only through
	/// GetSpecialActionEffectIds, for sword and spear users.
	/// </summary>
	public enum InGameEffect
	{
		UpdateShield = 1308,
		ShieldBreak = 1309,
		Shield = 1334,
		Shield2 = 4173,
		ShieldLvBuff = 4180,
		JustGuardAreaEffect = 6166,
	}

	/// <summary>
	/// These ids are collected only by LoadOutgameSplitBundle. GetGold (278) and GetSoul (4019) are
	/// also in canIgnoreEffects, so in low-memory mode Create returns null for them.
	/// </summary>
	public enum OutGameEffect
	{
		DestroyObstruct = 12,
		CompleteBuilding = 65,
		SetBuilding = 66,
		GetGold = 278,
		LoveUp = 288,
		LevelUp = 291,
		GetSoul = 4019,
		PortalRoomInGrade2 = 6563,
		PortalRoomInGrade3 = 6564,
		PortalRoomInGrade4 = 6494,
		PortalRoomRing2 = 6565,
		PortalRoomRing3 = 6566,
		PortalRoomRing4 = 6567,
		TownGetJewel = 12171,
		EquipmentSet_ReleaseExBoard = 16745,
	}

	public EffectController Create( EffectManager.Effect effect, Transform parent )
	{
		return Create((int)effect, parent);
	}

	public EffectController Create( EffectManager.OutGameEffect effect, Transform parent )
	{
		if( !Singleton<OutGameManager>.IsValid() )
		{
		}

		return Create((int)effect, parent);
	}

	/// <summary>
	/// Creates the effect at the parent's world position and rotation, reparents it, and stores the
	/// resulting local scale, rotation and position on the controller. A pooled instance is placed
	/// at the prefab's own position plus the parent's position, so its world position includes that
	/// prefab offset.
	/// </summary>
	public EffectController Create( int id, Transform parent )
	{
		if( CanIgnoreEffect( id ) )
			return null;

		EffectController effectController = this.Create( id, parent.position, parent.rotation ) ;
		if( effectController == null )
			return null;

		// Setting Transform.parent keeps the world pose, so the local values read next are
		// relative to the new parent.
		effectController.myTransform.parent 	= parent;
		effectController.LocalScale = effectController.myTransform.localScale;
		effectController.LocalRotation = effectController.myTransform.localRotation;
		effectController.LocalPosition  = effectController.myTransform.localPosition;

		// An id at or beyond the table length gets no override. For example, a 300-entry table
		// leaves id 4019 unchanged.
		if( lifeTimes != null && id < lifeTimes.Length )
		{
			if(lifeTimes[id] >= 0)
			{
				effectController.SetLifeTime(lifeTimes[id]);
			}
		}

		return effectController;
	}

	public EffectController Create( EffectManager.Effect effect, Vector3 pos, Quaternion rot )
	{
		return Create( (int)effect, pos, rot );
	}

	public EffectController Create( EffectManager.Effect effect, Vector3 pos )
	{
		return Create( (int)effect, pos, Quaternion.identity );
	}

	/// <summary>
	/// Without asset bundles it loads by path through ResourceManager. With bundles it asks for the
	/// asset model right away and returns null when none is available, so callers must handle a
	/// null result.
	/// </summary>
	private UnityEngine.Object LoadEffect( int id )
	{
		UnityEngine.Object ret = null;
		if(!NetworkManager.UseAssetBundle)
		{
			string path = AssetModel.Effect.GetAssetPath( id );
			ret = Singleton<ResourceManager>.I.Load( path );
		}
		else
		{
			string path = AssetModel.Effect.GetAssetPath(id);
			AssetModel asset = Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);
			if(asset == null)
			{
				return null;
			}
			ret = asset.asset;
		}
		return ret;
	}

	private void CheckPoisonEffect( int id, GameObject effect )
	{
		for( int i = 0 ; i < POISON_EFFECT_ID_LIST.Length ; i++ )
		{
			if( id == POISON_EFFECT_ID_LIST[i] )
			{
				// The check keeps a prefab that already has the component from getting a second
				// one.
				if( effect.GetComponent< PoisonEffectController >() == null )
				effect.AddComponent< PoisonEffectController >();
				return ;
			}
		}
	}

	/// <summary>
	/// Instantiates num instances up front and puts each on the queue for its asset path, which is
	/// the key Create dequeues from. If num is zero or less, or the asset fails to load, nothing is
	/// created.
	/// </summary>
	public void PreCacheEffect(int id, int num)
	{
		if( CanIgnoreEffect( id ) )
			return;

		UnityEngine.Object asset = LoadEffect( id );
		if( asset == null )
			return;
		
		Transform parent = this.transform;
		string path = AssetModel.Effect.GetAssetPath( id );
		
		for(int i = 0; i < num;i++)
		{
			GameObject effect = (GameObject)UnityEngine.Object.Instantiate(asset);
			EffectController effectController = effect.GetComponent< EffectController >();
			if( effectController == null )
				effectController = effect.AddComponent< EffectController >();
			
			CheckPoisonEffect( id, effect );

			effectController.Key 			= path;
			effectController.originalPos	 	= ((GameObject)asset).transform.position;
			effectController.originalRotation 	= ((GameObject)asset).transform.rotation;
			effectController.IsAutoDestroy  	= true;
			effectController.Id 				= id;
			effectController.isManaged			= true;
			effectController.isApplyLossyScale	= false;
			if(m_CachedEffects.ContainsKey(path))
			{
				m_CachedEffects[path].Enqueue(effectController);
			}
			else
			{
				Queue<EffectController> temp = new Queue<EffectController>();
				temp.Enqueue(effectController);
				m_CachedEffects.Add(path, temp);
			}
			effectController.PrepareCaching();
			effectController.Parent				= parent;
		}
	}

	/// <summary>
	/// Takes an idle pooled instance for the asset path when one is queued; otherwise it loads and
	/// instantiates the prefab. A missing asset returns null without creating anything.
	/// </summary>
	public EffectController Create( int id, Vector3 pos, Quaternion rot )
	{
		string key = AssetModel.Effect.GetAssetPath( id );
		EffectController effectController = null;

		if(m_CachedEffects.ContainsKey(key) && m_CachedEffects[key].Count > 0)
		{
			effectController = m_CachedEffects[key].Dequeue();
		}

		// あったら再生
		if( effectController != null )
		{
			// The offset is added to the prefab's stored position. A prefab at (0,1,0) created at
			// (5,0,0) ends up at (5,1,0), and the rotation is the prefab rotation multiplied by
			// rot.
			effectController.transform.position		= (effectController.originalPos) + pos;
			effectController.transform.rotation		= (effectController.originalRotation) * rot;
			effectController.isApplyLossyScale		= false;
			effectController.PlayDefault();
		}
		// なかったら生成
		else
		{
			UnityEngine.Object asset = LoadEffect( id );

			GameObject effect;
			if( asset != null )
			{
				effect = (GameObject)UnityEngine.Object.Instantiate(asset, ((GameObject)asset).transform.position + pos , ((GameObject)asset).transform.rotation * rot);
				CheckPoisonEffect( id, effect );
			}
			else
			{
				return null;
			}

			effectController = effect.GetComponent< EffectController >();
			if( effectController == null )
				effectController = effect.AddComponent< EffectController >();

			if( effectController == null )
			{
				UnityEngine.Object.Destroy( effect.gameObject );
				return null;
			}

			effectController.Key 				= key;
			effectController.originalPos	 	= ((GameObject)asset).transform.position;
			effectController.originalRotation 	= ((GameObject)asset).transform.rotation;
			effectController.IsAutoDestroy  	= true;
			effectController.IsDestroyed		= false;
			effectController.Id 				= id;
			effectController.isManaged			= true;
			
			// キューになければ作る
			if( !m_CachedEffects.ContainsKey( key ) )
			{
				Queue<EffectController> queue = new Queue<EffectController>();
				m_CachedEffects.Add( key, queue );
			}
		}

		// オートで切り離し
		effectController.Parent				= this.transform;

		return effectController;
	}

	public EffectController Create( EffectManager.Effect effect )
	{
		return Create( (int)effect );
	}
	
	public EffectController Create( int id )
	{
		return Create( id, Vector3.zero, Quaternion.identity );
	}

	public EffectController Create( EffectGeneralModel.Param effectInfo )
	{
		return Create(effectInfo.effectId, effectInfo.Position, effectInfo.rotation);
	}
	
	/// <summary>
	/// GetComponentsInChildren is called without includeInactive, so only active objects are
	/// searched. The first match in hierarchy order is returned, or null if none matches.
	/// </summary>
	public EffectController SearchEffect( int id )
	{
		EffectController [] effects = this.GetComponentsInChildren< EffectController >();
		foreach (EffectController effect in effects)
		{
			if (effect.Id == id)
			{
				return effect;
			}
		}
		return null;
	}

	/// <summary>
	/// When the controller is managed and useCache is true, an effect already marked IsDestroyed is
	/// left alone; otherwise it is prepared and queued under its Key. Unmanaged controllers, or
	/// calls with useCache false, destroy the GameObject instead. A null argument is ignored.
	/// </summary>
	public void Destroy( EffectController ef, bool useCache = true)
	{
		// 無視
		if( ef == null )
			return;

		if(ef.isManaged && useCache != false)
		{
			if(ef.IsDestroyed)
				return;
			ef.PrepareCaching();			
			m_CachedEffects[ef.Key].Enqueue(ef);
		}
		else
		{
			UnityEngine.Object.Destroy(ef.gameObject);
		}
		
		ef = null;
	}

	public void DestroyAll()
	{
	}

	/// <summary>
	/// Unloads each recorded path set and nulls it, so a second call skips those sets.
	/// </summary>
	public void CleanUpQuestEffects()
	{
		if(m_SplitEffects != null)
		{
			Singleton<ResourceManager>.I.Unload( new List<string>(m_SplitEffects), this);
			m_SplitEffects = null;
		}

		if( m_OutGameSplitEffects != null )
		{
			Singleton<ResourceManager>.I.Unload( new List<string>(m_OutGameSplitEffects), this );
			m_OutGameSplitEffects = null;
		}

		if(m_QuestEffects != null)
		{
			Singleton<ResourceManager>.I.Unload( new List<string>(m_QuestEffects), this );
			m_QuestEffects = null;
		}
		
		// Destroys every child of the singleton instance, including pooled instances. Unity
		// carries out Object.Destroy at the end of the frame, so the children still exist for the
		// rest of this frame.
		foreach( Transform child in Singleton<EffectManager>.I.transform ) 
		{
			UnityEngine.Object.Destroy( child.gameObject );
		}
	}
}
