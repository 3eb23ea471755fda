/*
 * Spawns enemies that belong to the owner monster's cluster and places them. Setup resets the
 * spawn points and enemy entries. SetTransform then adds spawn points, and SetPopEnemyData
 * collects the stage's clustered entries in the owner's group whose cluster id is the owner's plus
 * ClusterId. PopEnemy runs only outside co-op or for the room owner: it picks entries that still
 * have room, spawns them through StageManager grouped by spawn id, positions each, adds hate,
 * tries to parent it to the owner and broadcasts the result. _enemies caches the living spawned
 * enemies and is emptied every LateUpdate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PopEnemyParam : MonoBehaviour
{
	// Dataにセットされる場合は先に初期化しておきたいので応急処置
	[SerializeField]
	private int _key;
	[SerializeField]
	private int _clusterId;
	[SerializeField]
	private int _oncePopCount;
	[SerializeField]
	private bool _isSyncOwnerHp;
	/// <summary>
	/// Not serialized, unlike the fields around it; only SetIgnoreCheckLayer changes it.
	/// </summary>
	private bool _isIgnoreCheckLayer;
	// Dataにセットされる場合は先に初期化しておきたいので応急処置
	[SerializeField]
	private List<Transform> _transforms = new List<Transform>();
	[SerializeField]
	private List<InGameManager.Enemy> _datas = new List<InGameManager.Enemy>();
	/// <summary>
	/// Per-frame cache filled by GetPopEnemy and cleared in LateUpdate.
	/// </summary>
	private List<Character> _enemies = new List<Character>();
	private bool m_isAffectSpawnPointRotate = false;

	// SET/GET
	public Monster Owner { get; set; }
	public int Key { get { return _key; } set { _key = value; } }
	public int ClusterId { get { return _clusterId; } set { _clusterId = value; } }

	public int OncePopCount { get { return _oncePopCount; } set { _oncePopCount = value; } }

	public FilterDelegate Filter { protected get; set; }

	public void Awake()
	{
		this.Filter = FilterPopEnemyData;
	}

	/// <summary>
	/// Cluster Idをセットすることで敵の判定をしやすくする
	/// </summary>
	public void Setup( Monster owner, int clusterId )
	{
		this.Owner = owner;
		this.ClusterId = clusterId;

		// Both lists are emptied here, so spawn points and entries must be added after Setup.
		this._transforms.Clear();
		this._datas.Clear();
	}

	/// <summary>
	/// 出現位置をセットする
	/// </summary>
	public void SetTransform( string transformName )
	{
		Transform transform = this.Owner.SearchTransform( transformName, false );

		this.SetTransform( transform );
	}
	public void SetTransform( Transform transform )
	{
		// A spawn point already in the list is ignored.
		if( this._transforms.Contains( transform ) )
			return;

		this._transforms.Add( transform );

		// Each new spawn point raises OncePopCount to the point count, so three points give 3;
		// ClearTransform does not lower it.
		this.OncePopCount = this._transforms.Count; // NOTE: 出現位置が増えたら増やす
	}

	/// <summary>
	/// 出現位置をクリアする
	/// </summary>
	public void ClearTransform()
	{
		this._transforms.Clear();
	}

	/// <summary>
	/// 親モンスターのHPを同期するかどうか設定する
	/// </summary>
	public void SetSyncOwnerHp( bool isSync )
	{
		this._isSyncOwnerHp = isSync;
	}

	public void SetIgnoreCheckLayer( bool ignore )
	{
		this._isIgnoreCheckLayer = ignore;
	}

	public void SetAffectSpawnPointRotate(bool isAffect)
	{
		m_isAffectSpawnPointRotate = isAffect;
	}

	/// <summary>
	/// 敵のデータをセットする
	/// </summary>
	public void SetPopEnemyData()
	{
		if( !Singleton<InGameManager>.IsValid() )
			return;

		if( !Singleton<InGameManager>.I.stages.ContainsKey( Singleton<InGameManager>.I.currentStageId ) )
			return;

		InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];

		if( stage == null )
			return;

		// Entries are appended to _datas; only Setup empties it.
		this._datas.AddRange( stage.enemies.FindAll( o => this.Filter( o ) ) );
	}

	/// <summary>
	/// 出現する敵をフィルタ
	/// </summary>
	private bool FilterPopEnemyData( InGameManager.Enemy enemyData )
	{
		if( enemyData == null )
			return false;

		if( enemyData.data.group != this.Owner.stageEnemyData.data.group )
			return false;

		// Only entries that appear as part of a cluster are accepted.
		if( enemyData.data.appear != StageEnemyTable.Appear.Clusterd )
			return false;

		if( enemyData.data.clusterId != this.Owner.stageEnemyData.data.clusterId + this.ClusterId )
			return false;

		return true;
	}

	public List<Character> GetPopEnemy()
	{
		// A non-empty cache is reused within the frame; an empty one triggers a fresh scan on
		// every call.
		if( 0 < this._enemies.Count )
			return this._enemies;

		// Characters are matched through the same Filter as stage entries, using each one's
		// stageEnemyData, and dead ones are left out.
		this._enemies = Singleton<CharacterManager>.I.GetEnemies(false).FindAll( chara => ( chara!=null && ! chara.IsDead() && this.Filter( chara.stageEnemyData ) ) );

		return this._enemies;
	}

	public List<Character> GetPopEnemyFromCache( bool isAlive = false )
	{
		// With isAlive false, dead characters in the cache are counted too.
		return Singleton<CharacterManager>.I.cacheCharacters.FindAll( chara => (chara != null) && (!isAlive || !chara.IsDead()) && this.Filter( chara.stageEnemyData ) );
	}

	public int GetPopedEnemyCount( bool isClearCache = false )
	{
		if( isClearCache )
		{
			this._enemies.Clear();
		}
		return this.GetPopEnemy().Count;
	}

	public int GetPopEnemyCountMax()
	{
		int popMax = 0;
		for( int i = 0; i < this._datas.Count; ++i )
		{
			InGameManager.Enemy data = this._datas[i];

			// val1 is read as each entry's total count: entries with 3 and 2 give 5.
			popMax += data.data.val1;
		}

		return popMax;
	}
	public int GetPopEnemyCountMaxClamp( int popCount )
	{
		// 撃破数を管理!
		int leftMax = GetPopEnemyCountMax() - GetPopedEnemyCount();
		// Example: a maximum of 5 with 2 living spawned enemies leaves 3, so a request for 4
		// returns 3 and a request for 2 returns 2; the result is negative when more are alive than
		// the maximum.
		return ( popCount >= leftMax ) ? leftMax : popCount;
	}

	public void LateUpdate()
	{
		// Clearing after every frame makes the next GetPopEnemy rescan the CharacterManager.
		this._enemies.Clear();
	}

	private InGameManager.Enemy[] GetPopEnemyDatas()
	{
		List<Character> enemies = this.GetPopEnemy();

		List<InGameManager.Enemy> popEnemies = new List<InGameManager.Enemy>();

		foreach( var data in this._datas )
		{
			// val1 is the entry's total, and val2 is the most it adds per call.
			int popTotal = data.data.val1;
			int popOnce = data.data.val2;
			int popedCount = enemies.FindAll( enemy => 
			{
				if( enemy == null )
					return false;

				if( enemy.stageEnemyData.data.id != data.data.id )
					return false;

				if( enemy.IsDead() )
					return false;

				return true;
			} ).Count;

			// Example: val1 3 with 1 alive leaves 2; with val2 4, the entry is added min(4, 2) = 2
			// times.
			int popDiff = Mathf.Max( 0, popTotal - popedCount );
			if( popDiff == 0 )
				continue;

			for( int i = 0; i < Mathf.Min( popOnce, popDiff ); ++i )
			{
				popEnemies.Add( data );
			}
		}

		// Ordering by fresh random Guids shuffles the candidates before OncePopCount of them are
		// taken.
		return popEnemies.OrderBy( i => Guid.NewGuid() ).Take( this.OncePopCount ).ToArray();
	}

	public List<Character> PopEnemy( Transform trans = null, int randomPosX = 0, int randomPosZ = 0, int popEffectId = 0 )
	{
		List<Character> popedEnemies = new List<Character>(4);

		// 協力プレイ無効 or ルームオーナー
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// A co-op client that is not the room owner spawns nothing and gets an empty list.
		bool isSyncMine = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if( isCoop && ! isSyncMine )
			return popedEnemies;

		InGameManager.Enemy[] popEnemies = this.GetPopEnemyDatas();
		Dictionary<int, List<InGameManager.Enemy>> popGroup = new Dictionary<int, List<InGameManager.Enemy>>();

		for( int i = 0; i < popEnemies.Length; ++i )
		{
			// 同じ出現位置番号に出現しないよーにする
			InGameManager.Enemy popEnemy = new InGameManager.Enemy( popEnemies[i] );
			// A new Enemy is built from each chosen entry, and the flags below are set on it.
			popEnemy.isItemDroped = true;
			if( this._isSyncOwnerHp )
			{
				// With HP sync on, the spawn starts with the owner's current HP.
				popEnemy.questData.hp = this.Owner.Hp;
			}

			// Entries are grouped by spawn id so each group goes to StageManager in a single
			// SpawnEnemies call.
			if( ! popGroup.ContainsKey( popEnemy.data.spawnId ) )
			{
				popGroup.Add( popEnemy.data.spawnId, new List<InGameManager.Enemy>() );
			}

			popGroup[popEnemy.data.spawnId].Add( popEnemy );
		}

		// 出現させる!
		foreach( var p in popGroup )
		{
			int[] spawned = Singleton<StageManager>.I.SpawnEnemies( p, false, this._isSyncOwnerHp );

			if( spawned == null )
				continue;

			for( int i = 0; i < spawned.Length; ++i )
			{
				int objectId = spawned[i];

				Character targetChara = Singleton<StageManager>.I.GetStageObject( objectId ) as Character;

				if( targetChara == null )
					continue;

				// 出現した敵のリストを登録
				this.GetPopEnemy().Add( targetChara );
				// Adding to the cache lets later calls in the same frame count this enemy without
				// a rescan.
				popedEnemies.Add( targetChara );

				// Positioning has three cases. An explicit trans places the enemy at its position,
				// at height 0.1, with the owner's rotation and no layer checks. A random range
				// offsets it around the i-th spawn point or, without one, around the owner.
				// Otherwise it goes to the i-th spawn point.
				Transform popTrans = trans;

				// 出現する座標を補正するかどうか
				if( popTrans == null )
				{
					if( randomPosX != 0 || randomPosZ != 0 )
					{
						bool baseIsMonster = true;
						Transform popTransform = null;
						// i counts within one spawn group, so the spawn point index restarts for
						// each group.
						if( 0 <= i && i < this._transforms.Count )
						{
							popTransform = this._transforms[ i ];
							baseIsMonster = false;
						}

						// baseIsMonster turns on the raycast against the Monster layer only when
						// the offset is taken around the owner.
						this.SetPopEnemyPosition( targetChara, this.GetRandomPopPosition( randomPosX, randomPosZ, popTransform ), this.Owner.myTransform.rotation, false, baseIsMonster );
					}
					else
					{
						if( 0 <= i && i < this._transforms.Count )
						{
							popTrans = this._transforms[i];
						}
						this.SetPopEnemyPosition( targetChara, popTrans, this._isIgnoreCheckLayer, m_isAffectSpawnPointRotate );
					}
				}
				else
				{
					Vector3 transPosition = popTrans.position;
					transPosition.y = 0.1f;

					this.SetPopEnemyPosition( targetChara, transPosition, this.Owner.myTransform.rotation, true );
				}

				if( targetChara is Monster )
				{
					Monster popedMonster = targetChara as Monster;
					// popTrans can still be null here when no spawn point was used.
					popedMonster.OnPopedEnemyAtPosition( popTrans );
				}

				// Spawned enemies are given hate toward the owner's current target.
				if( Owner.TargetObject != null )	targetChara.AddHate( Owner.TargetObject, 0, 1.0f );

				// 親子関係に出来たなら
				bool success = this.TrySetParentMonster( targetChara, popTrans, popEffectId );

				// 親子関係に出来なかったら、ワープさせなきゃいけないのでコマンド飛ばす
				if( ! success && CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner() )
				{
					// Without a parent link the enemy has to be moved on the other clients, so its
					// position and rotation go out in an effect packet.
					Coop_Model_Effect packet = new Coop_Model_Effect();
					packet.dest_object_id	= 1001;
					if( popEffectId > 0 )	packet.EffectId = popEffectId;
					packet.Position	= targetChara.myTransform.position;
					packet.Euler	= targetChara.myTransform.eulerAngles;

					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Effect>( packet );
				}
			}
		}

		return popedEnemies;
	}

	/// <summary>
	/// 親をすり抜ける問題を軽減させるコード
	/// </summary>
	private void SetPopEnemyPosition( Character enemy, Transform transform, bool isIgnoreCheckLayer = false, bool isAffectSpawnPointRotate = false )
	{
		// With no transform, the enemy keeps its position and no position packet is sent.
		if( transform == null )
			return;

		Vector3 position = transform.position;
		position.y = 0.1f;

		// Rotation follows the spawn point only when SetAffectSpawnPointRotate was turned on;
		// otherwise the owner's rotation is used.
		Quaternion rotation = (!isAffectSpawnPointRotate) ? this.Owner.myTransform.rotation : transform.rotation;

		this.SetPopEnemyPosition( enemy, position, rotation, isIgnoreCheckLayer );
	}

	private void SetPopEnemyPosition( Character enemy, Vector3 position, Quaternion rotation, bool isIgnoreCheckLayer = false, bool isCheckMonsterLayer = false )
	{
		Vector3 adjustedPosition = position;

		// Layer調整
		if( ! isIgnoreCheckLayer )
		{
			if( enemy.characterController != null )
			{
				// CorrectPosition adjusts the point relative to the owner before the Monster-layer
				// test.
				adjustedPosition = CharacterUtility.CorrectPosition( adjustedPosition, this.Owner.myTransform.position, enemy );

				if( isCheckMonsterLayer )
				{
					// 親から子への方向
					Vector3 heading = adjustedPosition - this.Owner.myTransform.position;
					float groundY = heading.y;

					// MonsterLayerを対象にする
					LayerMask mask = ( 1 << LayerMask.NameToLayer( "Monster" ) );

					// 親から子へのRayでテスト
					this.Owner.characterController.enabled = false; // enemyが来るかもしれないのでcontrollerを切る
					// The ray's vertical component is replaced with the controller center's
					// height; the original height difference, kept in groundY, is restored after a
					// hit.
					heading.y = this.Owner.characterController.center.y;
					Ray ray = new Ray( this.Owner.myTransform.position, heading );

					RaycastHit hit = new RaycastHit();
					if( Physics.Raycast( ray, out hit, heading.magnitude, mask ) )
					{
						heading.y = groundY;

						var padding = enemy.characterController.radius * 2.0f + 0.1f; // モンスターが壁にめりこまないようにRayのサイズに合わせるようにする
						// Example: a controller radius of 0.5 gives a padding of 1.1, so the enemy
						// is placed 1.1 back along the heading from the hit point, and never below
						// height 0.
						adjustedPosition = hit.point - heading.normalized * padding;
						adjustedPosition.y = Mathf.Max( 0.0f, adjustedPosition.y );
					}
					this.Owner.characterController.enabled = true;
				}
			}

			LayerMask layerMask = 0;
			// The & 31 keeps the shift within an int's 32 bits; a missing layer name gives -1,
			// which becomes 31.
			layerMask |= ( 1 << ( LayerMask.NameToLayer( "Stage" ) & 31 ) );
			layerMask |= ( 1 << ( LayerMask.NameToLayer( "StageCharaHit" ) & 31 ) );


			// If any of the five rays (down, forward, back, right, left) misses Stage and
			// StageCharaHit geometry, the point counts as outside the stage and the enemy stays
			// where it is.
			if( ! Physics.Raycast( new Ray( adjustedPosition, Vector3.down ), Mathf.Infinity, layerMask ) ||
				! Physics.Raycast( new Ray( adjustedPosition, Vector3.forward ), Mathf.Infinity, layerMask ) ||
				! Physics.Raycast( new Ray( adjustedPosition, Vector3.back ), Mathf.Infinity, layerMask ) ||
				! Physics.Raycast( new Ray( adjustedPosition, Vector3.right ), Mathf.Infinity, layerMask ) ||
				! Physics.Raycast( new Ray( adjustedPosition, Vector3.left ), Mathf.Infinity, layerMask ) )
			{
				adjustedPosition = enemy.myTransform.position;
			}
		}

		enemy.myTransform.position = adjustedPosition;
		enemy.myTransform.rotation = rotation;

		// 同期
		if( CoopManager.IsSynchronize )
		{
			Coop_Model_Position packet = new Coop_Model_Position();
			packet.position = enemy.myTransform.position;
			// Only the y angle of the rotation is sent.
			packet.direction = enemy.myTransform.rotation.eulerAngles.y;
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( enemy );
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>( packet );
		}
	}

	/// <summary>
	/// Returns false for characters that are not a Monster; a packet is broadcast only when
	/// parenting succeeded and co-op sync is on.
	/// </summary>
	private bool TrySetParentMonster( Character chara, Transform t, int popEffectId = 0)
	{
		Monster m = chara as Monster;
		if( m == null )
			return false;

		// 親子関係を構築
		bool success = m.SetParentMonster( this.Owner, t );

		// 親子関係が構築された場合、同期する
		if( success && CoopManager.IsSynchronize )
		{
			// ルームオーナーなら送るし、ルームオーナーじゃなかったら送らず設定をここで終了
			Coop_Model_SetParentMonster packet = new Coop_Model_SetParentMonster();
			packet.ParentMonsterObjectId		= Singleton<StageManager>.I.GetStageObjectId( this.Owner );
			// An empty transform name is sent when no transform was given.
			packet.ParentMonsterTransformName	= (t != null) ? t.name : String.Empty;
			if( popEffectId > 0 )
			{
				packet.PopEffectId = popEffectId;
			}
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( chara );
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SetParentMonster>( packet );
		}

		return success;
	}

	public void GetPopEnemyCallBack(Action<Character> callBack)
	{
		List<Character> popedEnemy = GetPopEnemy();
		for(int i = 0; i < popedEnemy.Count; i++)
		{
			callBack(popedEnemy[i]);
		}
	}
	public List<Character> PopEnemyRandomPosition(int rangeX, int rangeZ, int effectId)
	{
		int startValue = rangeX;
		return PopEnemy(null, startValue, rangeZ,effectId);
	}
	
	private Vector3 GetRandomPopPosition(int rangeX, int rangeZ, Transform basePos)
	{
		Vector3 position = Vector3.zero;

		if( basePos != null )
			position = basePos.position;

		// Height is the owner's height, but at least 0.1.
		position.y = Mathf.Max( this.Owner.myTransform.position.y, 0.1f );

		// Without a base transform the offset starts at the owner's radius, truncated to int, so
		// enemies appear outside it. A radius of 3 and a rangeX of 8 give an x offset of 3 to 7
		// either way, since the int Range excludes its maximum.
		int adjust = ( basePos != null ) ? 0 : (int)this.Owner.GetRadius();

		// 出現場所はランダム
		int randSignX = UnityEngine.Random.Range( 1, 3 ) % 2 == 1 ? 1 : -1;
		int randSignZ = UnityEngine.Random.Range( 1, 3 ) % 2 == 1 ? 1 : -1;
		position.x += UnityEngine.Random.Range( adjust, rangeX ) * randSignX;
		position.z += UnityEngine.Random.Range ( adjust, rangeZ ) * randSignZ;

		return position;
	}

	public delegate bool FilterDelegate( InGameManager.Enemy enemyData );
}
