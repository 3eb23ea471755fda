/*
 * Compares the stage's current time with a threshold set up in OnEnter, returning false while no
 * valid stage manager exists.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Quest")]
	public class CheckPlayingStageTime : BaseCondition
	{
		[StoreParameter(false,"FixValue",typeof(FloatParameter))]
		public string			Value;
		public float			fixValue;
		public FloatComparer	comparer;
		
		private float mValue;
		private bool isFixValue = false;
		
		public override void OnEnter()
		{
			// An empty Value or "FixValue" selects fixValue; otherwise the named float parameter
			// is read once here.
			isFixValue = ( Value == "FixValue" || string.IsNullOrEmpty( Value ) == true);
			mValue = ( isFixValue == true )? fixValue : ((FloatParameter)owner.GetParameter(Value)).Value;
		}

		public override bool Validate()
		{
			if( StageManager.IsValid() == false )
			{
				return false;
			}

			var time = StageManager.I.GetNowTime();
			var value = mValue;
			// In parameter mode, a positive StageRemainingTime replaces the parameter value; a
			// remaining time of 30 makes the threshold 30.
			if( isFixValue == false && StageManager.I.StageRemainingTime > 0 )
			{
				value = StageManager.I.StageRemainingTime;
			}
			
			switch( comparer )
			{
			case FloatComparer.Greater:		return time > value;
			case FloatComparer.Less:		return time < value;
			case FloatComparer.GreaterEqual:return time >= value;
			case FloatComparer.LessEqual:	return time <= value;
			}
			return false;
		}
	}
}
