/*
 * Compares two stored int parameters with the chosen comparer. Both are read only in OnEnter, so
 * Validate tests the snapshot taken then; for example, p1 3 and p2 5 pass Less even if either
 * parameter changes later.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterIntWithParameter : BaseCondition
	{
		[StoreParameter(true,typeof(IntParameter))]
		public string		parameterName1;
		[StoreParameter(true,typeof(IntParameter))]
		public string		parameterName2;
		public IntComparer	comparer;

		private int p1;
		private int p2;
		
		public override void OnEnter(){
			p1 = owner.GetInt( parameterName1 );
			p2 = owner.GetInt( parameterName2 );
		}
		
		public override bool Validate()
		{
			switch( comparer )
			{
			case IntComparer.Equal:		return p1 == p2;
			case IntComparer.NotEqual:	return p1 != p2;
			case IntComparer.Greater:	return p1 >  p2;
			case IntComparer.Less:		return p1 <  p2;
			}
			
			return false;
		}
	}
}
