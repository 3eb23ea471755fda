/*
 * Counts the enemies CharacterManager returns, keeping only those whose stage enemy data matches
 * every filter field set to zero or more. It compares that count with value using comparer and
 * checks the result against isValid.
 */
namespace AISystem
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	[Serializable]
	[Category("Character")]
	public class EnemyCountParam : BaseCondition
	{
		public FloatComparer comparer;
		public float value;
		public bool isValid = true;
		/// <summary>
		/// A negative value turns its filter off, so with all five filters at -1 every enemy is
		/// counted.
		/// </summary>
		public int spawnId = -1;
		public int group = -1;
		public int smonId = -1;
		public int appear = -1;
		public int clusterId = -1;
		
		public override bool Validate()
		{
			if (!Singleton<CharacterManager>.IsValid()) {
				return false;
			}
			List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);
			
		    // Example: spawnId 3 and group -1 keep only enemies whose spawnId is 3, whatever their
		    // group, smonId, appear or clusterId.
		    List<Character> result = enemies.FindAll((o) => {
				return (this.spawnId < 0 || o.stageEnemyData.data.spawnId == spawnId) && 
				(this.group < 0 || o.stageEnemyData.data.group == group) && 
				(this.smonId < 0 || o.stageEnemyData.data.smonId == smonId) && 
				(this.appear < 0 || o.stageEnemyData.data.appear == appear) && 
				(this.clusterId < 0 || o.stageEnemyData.data.clusterId == clusterId);
          });
			
			int count = result.Count();
			bool isMatch = false;
			switch(comparer)
			{
				case FloatComparer.Greater:
					isMatch = value < count;
					break;
				case FloatComparer.GreaterEqual:
					isMatch = value <= count;
					break;
	
				case FloatComparer.Less:
					isMatch = count < value;
					break;
				case FloatComparer.LessEqual:
					isMatch = count <= value;
					break;
			}
			return isMatch == isValid;
		}
	}
}
