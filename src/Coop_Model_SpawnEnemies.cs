/*
 * Sends a set of enemies as indexes into the current stage's enemy list, with a parallel hp list,
 * plus a key and stage object ids. The setter maps enemies to indexes and the getter maps them
 * back, so both peers' stage lists must line up.
 */
using System.Collections.Generic;
using System.Linq;

public class Coop_Model_SpawnEnemies : Coop_Model_Base {
    public Coop_Model_SpawnEnemies()
	{
		packet_type = PACKET_TYPE.SPAWN_ENEMIES;
	}
	public int k;
	public int Key  { get {return k;} set{k = value;}}
	private bool shp;
	public bool IsSyncHp  { get {return shp;} set{shp = value;}}

	public List<int> eis = new List<int>();
	public List<int> ehp = new List<int>();
	public List<InGameManager.Enemy> Enemies
	{
		get
		{
			var enemies = new List<InGameManager.Enemy>();
			foreach(var info in eis.Select((v, i) => new {v, i}))
			{
				// Indexes past the end of the stage list are skipped, and the hp at that position
				// goes unused.
				if(Singleton<StageManager>.I.CurrentStage.enemies.Count <= info.v)
					continue;
				var e = Singleton<StageManager>.I.CurrentStage.enemies[info.v];
				// For appear values 6 and 8, a new Enemy copy is built and marked as item-dropped.
				// Other entries are the shared stage objects, and their hp is overwritten in
				// place.
				if ( e.data.appear == 6 || e.data.appear == 8 ){
					var e2 = new InGameManager.Enemy( e.param, e.data );
					e2.isItemDroped = true;
					if( ehp.Count > info.i ){ e2.questData.hp = ehp[ info.i ]; }
					enemies.Add( e2 );
				} else {
					if( ehp.Count > info.i ){ e.questData.hp = ehp[ info.i ]; }
					enemies.Add(e);
				}
			}
			return enemies;
		}
		set
		{
			ehp.Clear();
			eis.Clear();
			foreach(var enemy in value)
			{
				var index = Singleton<StageManager>.I.CurrentStage.enemies.FindIndex( (o)=>{ return o.data == enemy.data && o.param == enemy.param; } );
				if ( index == -1 )
					continue;
				// Unmatched enemies are skipped above, so ehp and eis stay the same length. Hp
				// comes from the passed enemy only when IsSyncHp is true, so IsSyncHp must be set
				// before Enemies is assigned.
				ehp.Add( IsSyncHp ? enemy.questData.hp : Singleton<StageManager>.I.CurrentStage.enemies[ index ].questData.hp );
				eis.Add(index);
			}
		}
	}

    public int[] ids;
	public int[] StageObjectIds  { get {return ids;} set{ids = value;}}
}
