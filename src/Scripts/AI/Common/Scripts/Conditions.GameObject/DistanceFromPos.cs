/*
 * Compares the owner's scaled 3D distance to a stored Vector3 parameter with a threshold. Validate
 * re-reads the parameter on every call, so changes made after OnEnter are seen.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class DistanceFromPos : BaseCondition
	{
		[StoreParameter(true,typeof(Vector3Parameter))]
		public string			targetPos;
		public FloatComparer	comparer;
		[StoreParameter(true,typeof(FloatParameter))]
		public float			value = 0.0f;

		private UnityEngine.Vector3		mTargetPos;
		public UnityEngine.Vector3				scale = UnityEngine.Vector3.one;

		public override void OnEnter(){
			mTargetPos = ((Vector3Parameter)owner.GetParameter(targetPos)).Value;
		}

		public override bool Validate()
		{
			mTargetPos = ((Vector3Parameter)owner.GetParameter(targetPos)).Value;

			var ownerPos = owner.transform.position;
			ownerPos.Scale( scale );
			// Both points are scaled before measuring, so scale (1,0,1) gives a horizontal-only
			// distance; y is not zeroed here.
			mTargetPos.Scale( scale );

			var dis = UnityEngine.Vector3.Distance( ownerPos, mTargetPos );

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
