/*
 * Parameter holding one serialized int; GetInt reads it and returns 0 when it is missing.
 */
namespace AISystem
{
	/// <summary>
	/// int 値のAIパラメータ.
	/// </summary>
	public class IntParameter : BaseParameter
	{
		[UnityEngine.SerializeField]
		private int m_value;

		public int Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
