/*
 * Compares the stored int parameter with a constant using the chosen comparer. The parameter is
 * cached in OnEnter and its value is read on each Validate.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterInt : BaseCondition
	{
		[StoreParameter(true,typeof(IntParameter))]
		public string		parameterName;
		public IntComparer	comparer;
		public int			value = 0;
		
		private IntParameter mTarget;
		
		public override void OnEnter(){
			mTarget = (IntParameter)owner.GetParameter(parameterName);
		}
		
		public override bool Validate()
		{
			// Only Equal, NotEqual, Greater and Less are handled; any other comparer value falls
			// through to false.
			switch( comparer )
			{
			case IntComparer.Equal:		return mTarget.Value == value;
			case IntComparer.NotEqual:	return mTarget.Value != value;
			case IntComparer.Greater:	return mTarget.Value >  value;
			case IntComparer.Less:		return mTarget.Value <  value;
			}
			
			return false;
		}
	}
}
