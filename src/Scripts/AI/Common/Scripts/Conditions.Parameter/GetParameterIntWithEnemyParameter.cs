/*
 * Compares the owner's Monster int parameter with value using the comparer. A missing parameter or
 * Monster counts as 0, so Equal passes when value is 0.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Parameter")]
	public class GetParameterIntWithEnemyParameter : GetParameterBaseWithEnemyParameter
	{
		public int value;
		public IntComparer comparer;

		public override bool Validate()
		{
			return this.CheckParameter<int>();
		}

		protected override bool CheckParameter(object value)
		{
			var p = (int)value;
			var v = this.value;
			
			switch( comparer )
			{
			case IntComparer.Equal:		return p == v;
			case IntComparer.NotEqual:	return p != v;
			case IntComparer.Less:		return p <  v;
			case IntComparer.Greater:	return p >  v;
			}
			
			return false;
		}
	}
}
