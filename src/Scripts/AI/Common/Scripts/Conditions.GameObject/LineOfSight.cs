/*
 * Tests whether the owner can see a target, returning equals when it can and !equals otherwise.
 * The target counts as seen when it lies within half of angle from forward and the first mask hit
 * on the offset linecast is the target's own transform. A null target is re-fetched and counts as
 * unseen.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class LineOfSight : BaseCondition
	{
		[StoreParameter(true,typeof(GameObjectParameter))]
		public string				target;
		public float				angle	= 0;
		public UnityEngine.LayerMask mask;
		public UnityEngine.Vector3 offset;
		public bool					equals;

		private UnityEngine.GameObject mTarget;

		public override void OnEnter(){

			mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
		}

		public override bool Validate()
		{
			var result = true;
			if(mTarget == null)
			{
				mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
				return !equals;
			}
			{
				var targetAngle =  UnityEngine.Vector3.Angle( mTarget.transform.position - owner.transform.position, owner.transform.forward );
				UnityEngine.RaycastHit hit;
				// For example, angle 90 accepts targets up to 45 degrees off forward.
				if( UnityEngine.Mathf.Abs( targetAngle ) < angle * 0.5f &&
					UnityEngine.Physics.Linecast( owner.transform.position + offset, mTarget.transform.position + offset , out hit, mask ) == true &&
					hit.transform == mTarget.transform )
				{
					return equals == result;
				}
			}
			return !equals;
		}
	}
}
