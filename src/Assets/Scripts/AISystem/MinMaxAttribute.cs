/*
 * PropertyAttribute storing the fixed min and max limits given to a MinMax field.
 */
namespace AISystem
{
	/// <summary>
	/// MinMax フィールドの設定できる範囲（エディタ表示用）.
	/// </summary>
	public class MinMaxAttribute : UnityEngine.PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public MinMaxAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
