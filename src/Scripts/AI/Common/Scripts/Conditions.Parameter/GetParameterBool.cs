/*
 * OnEnter caches the stored bool parameter object; Validate reads its Value on every call and
 * returns whether it equals check.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterBool : BaseCondition
	{
		[StoreParameter(true,typeof(BoolParameter))]
		public string		parameterName;
		public bool			check = false;

		private BoolParameter mTarget;
		
		public override void OnEnter(){
			mTarget = (BoolParameter)owner.GetParameter(parameterName);
		}
		
		public override bool Validate()
		{
			return mTarget.Value == check;
		}
	}
}
