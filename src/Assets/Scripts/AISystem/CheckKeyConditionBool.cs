namespace AISystem
{
	using System;
	
	/// <summary>
	/// Checks a bool key condition of the target.
	/// 
	///    <param name="who">
	///    Target.
	///    </param>
	/// 
	///    <param name="key">
	///    Key.
	///    </param>
	/// 
	///    <param name="check">
	///    If true, ok, false not ok
	///    </param>
	/// 
	/// </summary>
	[Serializable]
	[Category("Misc")]
	public class CheckKeyConditionBool : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		public string key;
		public bool check = true;	// the value when the condition is established.
		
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
			// If the target has no Character, mTarget stays null and Validate returns false for
			// either value of check.
			if (target != null) {
				mTarget = target.GetComponent<Character>();
			}
		}
		
		public override bool Validate()
		{
			if (mTarget == null) {
				return false;
			}
			// With check false, the condition holds while the key is false.
			return mTarget.GetKeyConditionBool(key) == check;
		}
	}
}
