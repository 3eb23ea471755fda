/*
 * Compares the owner's horizontal distance from its stage spawn point with a threshold, working in
 * squared units. OnAwake resolves the spawn point for characters that have stage enemy data. Until
 * one is found, Validate retries the lookup and returns false.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class DistanceFromSpawnPos : BaseCondition
	{
		public FloatComparer	comparer;
		public float			value = 0.0f;
		/// <summary>
		/// Holds value squared once a spawn point is known; value 3 becomes 9, which is compared
		/// against sqrMagnitude.
		/// </summary>
		private float valuePow2 = 0.0f;

		private EnemySpawnPoint spawn = null;
		private Character myself;

		public override void OnAwake()
		{
			myself = owner.gameObject.GetComponent<Character>();

			spawn = null;
			if( myself.stageEnemyData != null )	//ストーリーで出現している敵だけ
			{
				spawn = StageManager.I.GetEnemySpawnPoint(myself.stageEnemyData.spawnPointId );
				if( null != spawn)
				{
					valuePow2 = value * value;
				}
			}
		}
		public override bool Validate()
		{
			if( null != spawn )
			{
				var diff = owner.transform.position - spawn.transform.position;
				// Ignoring height keeps the check planar.
				diff.y = 0f;
				var sqrDis = diff.sqrMagnitude;

				switch( comparer )
				{
				case FloatComparer.Greater:		return sqrDis > valuePow2;
				case FloatComparer.Less:		return sqrDis < valuePow2;
				case FloatComparer.GreaterEqual:return sqrDis >= valuePow2;
				case FloatComparer.LessEqual:	return sqrDis <= valuePow2;
				}
			}
			else if( myself.stageEnemyData != null )
			{
				//出現済み前の場合あるので、取れるようならvalueを2乗しておく
                spawn = StageManager.I.GetEnemySpawnPoint(myself.stageEnemyData.spawnPointId);
				if( null != spawn )
				{
					valuePow2 = value * value;
				}
			}
			return false;
		}
	}
}
