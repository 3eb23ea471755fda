/*
 * True once the current racing lap exceeds the lap total, for example lap 4 of 3.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Quest")]
	public class CheckLapFinish : BaseCondition
	{
		public override void OnEnter()
		{
		}
		
		public override bool Validate()
		{
			return InGameManager.I.RacingLap > InGameManager.I.RacingLapTotal;
		}
	}
}
