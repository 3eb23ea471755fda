/*
 * Counts living characters with a TargetId above zero, taken from both the enemy list and the
 * general character list, and compares that count with value. Each Validate builds the list
 * afresh.
 */
using System.Collections.Generic;

namespace AISystem
{
	[System.Serializable]
	[Category("Quest")]
	public class CheckActiveDefenceTargetNum : BaseCondition
	{
		public IntComparer	comparer;
		public int			value = 0;
		
		public override void OnEnter()
		{
		}
		
		public override bool Validate()
		{
            var activeTargetList = new List<Character>();
			
			{
				var enemies = CharacterManager.I.GetEnemies( false );
				foreach( var e in enemies )
				{
					var character = e;
					if( character == null )continue;
					if( character.IsDead() ) continue;
					
					var monster = character;
					if( null == monster ) continue;
					
					// A positive TargetId marks the character as counted; characters with zero or
					// negative TargetId are skipped.
					if( monster.TargetId > 0 )
					{
						activeTargetList.Add( monster );
					}
				}
			}
			
			{
				var enemies = CharacterManager.I.GetCharas();
				foreach( var e in enemies )
				{
					var character = e;
					if( character == null )continue;
					if( character.IsDead() ) continue;
					
					var monster = character;
					if( null == monster ) continue;
					
					if( monster.TargetId > 0 )
					{
						activeTargetList.Add( monster );
					}
				}
			}
			
			// For example, two qualifying enemies and one qualifying character give size 3, which
			// passes Greater with value 2.
			var size = activeTargetList.Count;
			
			switch( comparer )
			{
			case IntComparer.Equal:		return size == value;
			case IntComparer.NotEqual:	return size != value;
			case IntComparer.Greater:	return size > value;
			case IntComparer.Less:		return size < value;
			}
			return false;
		}
	}
}
