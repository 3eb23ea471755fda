/*
 * Checks how much room the owner has to back away from a target, counting only colliders in
 * layerMask. OnEnter caches the target and both transforms. Validate casts a ray of length value
 * directly away from the target and returns true on no hit; otherwise it compares the hit distance
 * with value.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class EscapeDistanceLayerMask : BaseCondition
	{
		[StoreParameter(true,typeof(GameObjectParameter))]
		public string				target;

		public FloatComparer		comparer;
		/// <summary>
		/// Sets the layers the ray can hit; an empty mask hits nothing, so Validate then returns
		/// true whenever a target is set.
		/// </summary>
		public UnityEngine.LayerMask layerMask;
		public float				value = 1f;

		private UnityEngine.GameObject mTarget;
		private UnityEngine.Transform mTargetTransform;
		private UnityEngine.Transform mOwnTransform;
		
		public override void OnEnter(){

			mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
			if(mTarget != null)
			{
				mTargetTransform = mTarget.transform;
			}
			mOwnTransform = owner.transform;
		}
		
		public override bool Validate()
		{
			if(string.IsNullOrEmpty(target))
			{
				return false;
			}
			
			if(null == mTarget )
			{
				return false;
			}

			var escapePos = mOwnTransform.position - ( ( mTargetTransform.position - mOwnTransform.position ).normalized * value );
			
			var diff = escapePos - mOwnTransform.position;
			
			float dis = 0f;
			var ray = new UnityEngine.Ray( mOwnTransform.position, diff);
			
			UnityEngine.RaycastHit hit;
			if( UnityEngine.Physics.Raycast(ray, out hit , diff.magnitude, layerMask.value ) == true )
			{
				dis = UnityEngine.Vector3.Distance( hit.point, mOwnTransform.position );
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
