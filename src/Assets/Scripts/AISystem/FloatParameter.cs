/*
 * Parameter holding one serialized float, read and written through Value.
 */
namespace AISystem
{
	/// <summary>
	/// float 値のAIパラメータ.
	/// </summary>
	public class FloatParameter : BaseParameter
	{
		[UnityEngine.SerializeField]
		private float m_value;

		public float Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
