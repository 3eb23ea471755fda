/*
 * Returns whether the null state of the stored GameObject parameter matches equals; a missing
 * parameter yields false regardless of equals.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class IsNull : BaseCondition
	{
		[StoreParameter(true,typeof(GameObjectParameter))]
		public string			target;
		public bool				equals;

		public override bool Validate()
		{
			var op = (GameObjectParameter)owner.GetParameter( target );
			if( null == op )
			{
				return false;
			}
			return ( op.Value == null ) == equals;
		}
	}
}
