/*
 * Parameter holding one serialized bool; SetBool on the runtime controller writes it on the
 * per-character copy.
 */
namespace AISystem
{
	/// <summary>
	/// bool 値のAIパラメータ.
	/// </summary>
	public class BoolParameter : BaseParameter
	{
		[UnityEngine.SerializeField]
		private bool m_value;

		public bool Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
