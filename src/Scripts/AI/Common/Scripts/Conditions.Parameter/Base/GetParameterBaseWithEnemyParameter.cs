/*
 * Looks up a typed value from the owner's Monster component by enemyParameterKeyName, falling back
 * to default(T) (false or 0) when it is missing. The value is then passed to an overridable check,
 * which returns false here.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Base")]
	public class GetParameterBaseWithEnemyParameter : BaseCondition
	{
		public string enemyParameterKeyName;

		protected bool CheckParameter<T>()
		{
			var m = owner.gameObject.GetComponent<Monster>();

			var result = default(T);
			if( null != m && m.IsParameter<T>(enemyParameterKeyName) == true )
			{
				result = m.GetParameter<T>( enemyParameterKeyName );
			}
			return CheckParameter( result );
		}

		protected virtual bool CheckParameter( object value )
		{
			return false;
		}
	}
}
