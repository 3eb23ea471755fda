/*
 * Parameter holding one serialized string, read and written through Value; it may be null.
 */
namespace AISystem
{
	/// <summary>
	/// string 値のAIパラメータ.
	/// </summary>
	public class StringParameter : BaseParameter
	{
		[UnityEngine.SerializeField]
		private string m_value;

		public string Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
