/*
 * Supplies a Monster owner with defence values and monster table data that may come from another
 * enemy entry of the current stage. Awake installs the default Filter and CreateDefence delegates,
 * so Setup(owner, clusterId) must run after Awake. That Setup searches the stage's enemy list for
 * the first entry the Filter accepts. When that entry's monster id differs from the owner's, the
 * defence and data are built from its table row. Without an InGameManager, a stage, an enemy list
 * or a match, or when the monster id is the same, the owner's own defence and data are kept.
 */
using UnityEngine;

public class DefenceDataParam : MonoBehaviour
{
	// Dataにセットされる場合は先に初期化しておきたいので応急処置
	[SerializeField]
	private int _key;
	[SerializeField]
	private int _clusterId;
	[SerializeField]
	private MonsterTable.Data _monsterData;
	[SerializeField]
	private StageObject.Defence _defence = new StageObject.Defence();

	// SET/GET
	public Monster Owner { get; set; }
	public int Key { get { return _key; } set { _key = value; } }
	public int ClusterId { get { return _clusterId; } set { _clusterId = value; } }
	public StageObject.Defence Defence { get { return _defence; } protected set { _defence = value; } }
	public MonsterTable.Data MonsterData { get { return _monsterData; } }
	public FilterDelegate Filter { private get; set; }
	public CreateDefenceDataDelegate CreateDefence { private get; set; }

	public void Awake()
	{
		// Both delegates can be replaced from outside; assigning others after Awake changes which
		// stage entry is matched and how its defence is built.
		this.Filter = FilterClusterId;
		this.CreateDefence = CreateDefenceData;
	}

	public void Setup( Monster owner, int clusterId )
	{
		this.Owner = owner;
		this.ClusterId = clusterId;
		// GetDefence and GetMonsterData each repeat the same stage search, so they end on the same
		// entry only while Filter and the stage list stay unchanged between the two calls.
		this.Defence = GetDefence();
		this._monsterData = GetMonsterData();
	}

	/// <summary>
	/// This overload takes the defence as given and leaves ClusterId and MonsterData untouched.
	/// </summary>
	public void Setup( Monster owner, StageObject.Defence defence )
	{
		this.Owner = owner;
		this.Defence = defence;
	}



	private StageObject.Defence GetDefence()
	{
		StageObject.Defence defence = this.Owner.defence;

		// InGameManagerが存在してなかったら初期値をセット
		if( !Singleton<InGameManager>.IsValid() )
			return defence;

		InGameManager.Stage stage = Singleton<InGameManager>.I.GetCurrentStageData();
		if( stage == null || stage.enemies == null )
			return defence;

		// 同グループのIndexを探す
		InGameManager.Enemy enemy = stage.enemies.Find( e => this.Filter( e ) );

		// 見つからなかったら初期値設定
		if( enemy == null )
			return defence;

		// 同じだったら作らない
		if( enemy.param.monsterId == this.Owner.MonsterId )
			return defence;

		// Reached only when a different monster id was found; MonsterTable.Datas is indexed
		// directly by that id.
		MonsterTable.Data monsterData = MonsterTable.Datas[enemy.param.monsterId];

		defence = this.CreateDefence( monsterData, enemy );

		return defence;
	}

	private MonsterTable.Data GetMonsterData()
	{
		MonsterTable.Data data = this.Owner.GetMonsterData();

		// InGameManagerが存在してなかったら初期値をセット
		if( !Singleton<InGameManager>.IsValid() )
			return data;

		InGameManager.Stage stage = Singleton<InGameManager>.I.GetCurrentStageData();
		if( stage == null || stage.enemies == null )
			return data;

		// 同グループのIndexを探す
		InGameManager.Enemy enemy = stage.enemies.Find( e => this.Filter( e ) );

		// 見つからなかったら初期値設定
		if( enemy == null )
			return data;

		// 同じだったら作らない
		if( enemy.param.monsterId == this.Owner.MonsterId )
			return data;

		return MonsterTable.Datas[enemy.param.monsterId];
	}



	public delegate bool FilterDelegate( InGameManager.Enemy enemy );

	public bool FilterClusterId( InGameManager.Enemy enemy )
	{
		if( enemy.data.group != this.Owner.stageEnemyData.data.group )
			return false;

		// The offset is relative to the owner's own stage entry: an owner with clusterId 10 and
		// ClusterId 2 accepts only same-group entries with clusterId 12.
		if( enemy.data.clusterId != this.Owner.stageEnemyData.data.clusterId + this.ClusterId )
			return false;

		return true;
	}

	public delegate StageObject.Defence CreateDefenceDataDelegate( MonsterTable.Data monsterData, InGameManager.Enemy enemyData );

	public StageObject.Defence CreateDefenceData( MonsterTable.Data monsterData, InGameManager.Enemy enemyData )
	{
		return Character.CreateDefenceParam( this.Owner, monsterData, enemyData );
	}
}
