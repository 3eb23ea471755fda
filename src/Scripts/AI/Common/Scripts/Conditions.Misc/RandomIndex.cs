/*
 * True only when the owner's randomIndexs holds m_name and its stored index equals m_index.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Misc")]
	public class RandomIndex : BaseCondition
	{
		public string	m_name;
		public int		m_index;

		public override bool Validate()
		{
			return owner.randomIndexs.ContainsKey( m_name ) == true && owner.randomIndexs[m_name] == m_index;
		}
	}
}
