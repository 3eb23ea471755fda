/*
 * Compares the owner's horizontal distance to the closest living, non-stealthed player with a
 * threshold. Validate walks the in-game manager's players, keeps the smallest scaled XZ distance,
 * then applies the comparer. It returns false when the manager is invalid or no player qualifies.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class DistanceFromPlayer : BaseCondition
	{
		public FloatComparer	comparer;
		public float			value = 0.0f;
		public UnityEngine.Vector3			scale = UnityEngine.Vector3.one;

		public override bool Validate()
		{
			if( Singleton<InGameManager>.IsValid() == false ) return false;
			UnityEngine.GameObject player = null;
			var dis = 0f;
			for( var i = 0; i < Singleton<InGameManager>.I.players.Length; ++i )
			{
				var p = Singleton<InGameManager>.I.players[i];
				if( null == p     ) continue;
				if( p.IsDead()    ) continue;
				if( p.IsStealth() ) continue;

				var playerPos = p.transform.position;
				// Scaling happens before y is zeroed, so the y part of scale has no effect; scale
				// (2,1,1) doubles only x differences.
				playerPos.Scale( scale );
				playerPos.y = 0.0f;

				var ownerPos = owner.transform.position;
				ownerPos.Scale( scale );
				ownerPos.y = 0.0f;

				var dd = UnityEngine.Vector3.Distance( playerPos, ownerPos );
				if( player == null || dis >= dd )
				{
					dis = dd;
					player = p.gameObject;
				}
			}

			if( player != null )
			{
				switch( comparer )
				{
				case FloatComparer.Greater:		return dis > value;
				case FloatComparer.Less:		return dis < value;
				case FloatComparer.GreaterEqual:return dis >= value;
				case FloatComparer.LessEqual:	return dis <= value;
				}
			}
			return false;
		}
	}
}
