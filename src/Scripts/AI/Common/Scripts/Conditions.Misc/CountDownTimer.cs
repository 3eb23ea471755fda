/*
 * Returns whether the owner's timers contain the named key, compared with equals.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Misc")]
	public class IsExistCountDownTimer : BaseCondition
	{
		public string	valueName;
		public bool			equals;

		public override bool Validate()
		{
			return owner.timers.ContainsKey(valueName) == equals;
		}
	}
}
