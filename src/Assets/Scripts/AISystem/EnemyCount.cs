/*
 * Counts the enemies that CharacterManager returns on every Validate call and compares that count
 * with value using comparer. The condition fails outright while the manager is not valid.
 */
namespace AISystem
{
	using System;

	[Serializable]
	[Category("Character")]
	public class EnemyCount : BaseCondition
	{
		public FloatComparer comparer;
		public float value;
		public bool isValid = true;
		
		public override bool Validate()
		{
			if (!Singleton<CharacterManager>.IsValid()) {
				return false;
			}
			int count = Singleton<CharacterManager>.I.GetEnemies(false).Count;
			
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
			// When isValid is false, the condition passes only when the count fails the
			// comparison.
			return isMatch == isValid;
		}
	}
}
