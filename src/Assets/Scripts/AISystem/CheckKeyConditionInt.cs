namespace AISystem
{
	using System;
	
	/// <summary>
	/// Compares an int key condition of the target with a value.
	/// 
	///    <param name="who">
	///    Target.
	///    </param>
	/// 
	///    <param name="key">
	///    Key.
	///    </param>
	/// 
	///    <param name="value">
	///    Value.
	///    </param>
	/// 
	///    <param name="comparer">
	///    condition.
	///    </param>
	/// 
	/// </summary>
	[Serializable]
	[Category("Misc")]
	public class CheckKeyConditionInt : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		public string key;
		public int value;
		public IntComparer comparer;
		
		private Character mTarget = null;
		
		public override void OnEnter() 
		{
			UnityEngine.GameObject target = null;
			// "Owner" or an empty name means the owner itself. Any other name is read as a
			// GameObjectParameter.
			if (who == "Owner" || string.IsNullOrEmpty(who)) {
				target = owner.gameObject;
			}
			else {
				target = ((GameObjectParameter)owner.GetParameter(who)).Value;
			}
			if (target != null) {
				mTarget = target.GetComponent<Character>();
			}
		}
		
		public override bool Validate()
		{
			if (mTarget != null) {
				int targetValue = mTarget.GetKeyConditionInt(key);
				// Greater and Less are strict. For example, with value 3 and a key value of 3,
				// only Equal holds.
				switch(comparer)
				{
					case IntComparer.Equal:
						return targetValue == value;
						
					case IntComparer.NotEqual:
						return targetValue != value;
						
					case IntComparer.Greater:
						return targetValue > value;
						
					case IntComparer.Less:
						return targetValue < value;
				}
			}
			// This is also reached with no Character, or with a comparer not listed above.
			return false;
		}
	}
}
