/*
 * Parameter holding one serialized GameObject reference, read and written through Value; it may be
 * null.
 */
namespace AISystem
{
	/// <summary>
	/// UnityEngine.GameObject 値のAIパラメータ.
	/// </summary>
	public class GameObjectParameter : BaseParameter
	{
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_value;

		public UnityEngine.GameObject Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
	}
}
