/*
 * OnEnter picks a random delay from seconds; Validate turns true once game time passes that
 * deadline.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Misc")]
	public class ExitTime : BaseCondition
	{
		[MinMax(0f,50f)]
		public MinMax	seconds;
		private float	exitTime;

		public override void OnEnter()
		{
			exitTime = UnityEngine.Time.time + seconds.GetRandom();
		}

		public override bool Validate()
		{
			return UnityEngine.Time.time > exitTime;
		}
	}
}
