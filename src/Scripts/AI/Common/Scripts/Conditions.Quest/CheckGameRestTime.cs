/*
 * Compares the quest's remaining game time with a threshold chosen in OnEnter. The threshold is
 * fixValue when Value is empty or "FixValue"; otherwise it is the named float parameter's value at
 * that moment.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Quest")]
	public class CheckGameRestTime : BaseCondition
	{
		[StoreParameter(false,"FixValue",typeof(FloatParameter))]
		public string			Value;
		public float			fixValue;
		public FloatComparer	comparer;
		
		private float mValue;
		
		public override void OnEnter()
		{
			mValue = ( Value == "FixValue" || string.IsNullOrEmpty( Value ) == true)? fixValue : ((FloatParameter)owner.GetParameter(Value)).Value;
		}
		
		public override bool Validate()
		{
			// The time is read fresh on each call, while the threshold keeps the value captured in
			// OnEnter.
			var time = InGameManager.I.QuestGameRestTime;
			
			switch( comparer )
			{
			case FloatComparer.Greater:		return time > mValue;
			case FloatComparer.Less:		return time < mValue;
			case FloatComparer.GreaterEqual:return time >= mValue;
			case FloatComparer.LessEqual:	return time <= mValue;
			}
			return false;
		}
	}
}
