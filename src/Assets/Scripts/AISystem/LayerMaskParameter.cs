/*
 * Parameter holding one serialized LayerMask, read and written through Value without any checks.
 */
namespace AISystem
{
	/// <summary>
	/// UnityEngine.LayerMask 値のAIパラメータ.
	/// </summary>
	public class LayerMaskParameter : BaseParameter
	{
		[UnityEngine.SerializeField]
		private UnityEngine.LayerMask m_value;

		public UnityEngine.LayerMask Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
