/*
 * Compares the number of players returned by the character manager's alive-user-player search with
 * value, recounting on every Validate. Comparer values that are not handled give false.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Quest")]
	public class CheckAlivePlayerNum : BaseCondition
	{
		public IntComparer		comparer;
		public int				value = 0;
		
		public override void OnEnter()
		{
		}
		
		public override bool Validate()
		{
			var size = CharacterManager.I.SearchAliveUserPlayers().Count;
			
			switch( comparer )
			{
			case IntComparer.Equal:		return size == value;
			case IntComparer.NotEqual:	return size != value;
			case IntComparer.Greater:	return size > value;
			case IntComparer.Less:		return size < value;
			}
			return false;
		}
	}
}
