/*
 * Parameter holding one serialized Vector3, read and written through Value without any checks.
 */
namespace AISystem
{
	/// <summary>
	/// UnityEngine.Vector3 値のAIパラメータ.
	/// </summary>
	public class Vector3Parameter : BaseParameter
	{
		[UnityEngine.SerializeField]
		private UnityEngine.Vector3 m_value;

		public UnityEngine.Vector3 Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
