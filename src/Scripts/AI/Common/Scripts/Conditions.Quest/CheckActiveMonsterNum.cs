/*
 * Counts living enemy Monsters whose MonsterId equals monsterId and compares that count with
 * value.
 */
using System.Collections.Generic;

namespace AISystem
{
	[System.Serializable]
	[Category("Quest")]
	public class CheckActiveMonsterNum : BaseCondition
	{
		public IntComparer	comparer;
		public int			value = 0;
		public int			monsterId = 0;
		public bool			useOwnerDiffNo = false;
		
		public override void OnEnter()
		{
		}
		
		public override bool Validate()
		{
            var monsters = new List<Monster>();

			var m = owner.gameObject.GetComponent<Character>() as Monster;
			// With useOwnerDiffNo set, the lowest bit of the owner's MonsterId is ORed into
			// monsterId; an owner with MonsterId 101 turns monsterId 100 into 101.
			if( null != m && true == useOwnerDiffNo )
			{
				var diff = m.MonsterId & 1;
				// This writes the field itself, so the bit stays set on later calls.
				monsterId |= diff;
			}
            var enemies = CharacterManager.I.GetEnemies( false ) as List<Character>;
			foreach( var e in enemies )
			{
				if( e.IsDead() ) continue;
				
				// Enemies that are not Monsters are skipped.
				var monster = e as Monster;
				if( null == monster ) continue;
				
				if( monster.MonsterId == monsterId )
				{
					monsters.Add( monster );
				}
			}
			
			var size = monsters.Count;
			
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
