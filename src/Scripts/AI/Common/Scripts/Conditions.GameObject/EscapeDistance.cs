/*
 * Checks how much room the owner has to back away from a target. OnEnter caches the target.
 * Validate casts a ray of length value directly away from it and returns true when nothing is hit;
 * otherwise it compares the hit distance with value.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class EscapeDistance : BaseCondition
	{
		[StoreParameter(true,typeof(GameObjectParameter))]
		public string				target;

		public FloatComparer		comparer;
		public float				value = 1f;

		private UnityEngine.GameObject mTarget;
		
		public override void OnEnter(){

			mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
		}
		
		public override bool Validate()
		{
            if (string.IsNullOrEmpty(target))
            {
                return false;
            }

            if(null == mTarget )
			{
				return false;
			}
			// Steps value units opposite the target: with the owner at the origin, target at
			// (0,0,5) and value 2, escapePos is (0,0,-2).
			var escapePos = owner.transform.position - ( ( mTarget.transform.position - owner.transform.position ).normalized * value );
			
			var diff = escapePos - owner.transform.position;
			
			float dis = 0f;
			var ray = new UnityEngine.Ray( owner.transform.position, diff);
			
			UnityEngine.RaycastHit hit;
			if( UnityEngine.Physics.Raycast(ray, out hit , diff.magnitude ) == true )
			{
				dis = UnityEngine.Vector3.Distance( hit.point, owner.transform.position );
			}
			else
			{
				return true ;
			}
			
			switch( comparer )
			{
			case FloatComparer.Greater:		return dis > value;
			case FloatComparer.Less:		return dis < value;
			case FloatComparer.GreaterEqual:return dis >= value;
			case FloatComparer.LessEqual:	return dis <= value;
			}
			return false;
		}
	}
}
