/*
 * Float range whose GetRandom returns UnityEngine.Random.Range(min, max); for example, 1 and 3
 * give a value from 1 to 3 inclusive.
 */
namespace AISystem
{
	/// <summary>
	/// 最小値〜最大値の範囲. GetRandom でその範囲の乱数を返す.
	/// </summary>
	[System.Serializable]
	public class MinMax
	{
		public float min;
		public float max;

		public MinMax(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		public float GetRandom()
		{
			return UnityEngine.Random.Range(min, max);
		}
	}
}
