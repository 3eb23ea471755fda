namespace AISystem
{
	using System;
	
	/// <summary>
	/// Compares the damage count of the target with a value.
	/// 
	///    <param name="who">
	///    Target string.
	///    </param>
	/// 
	///    <param name="comparer">
	///    Condition comparer.
	///    </param>
	/// 
	///    <param name="value">
	///    Value.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class GetDamageNum : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		
		/// <summary>
		/// Condition comparer.
		/// </summary>
		public IntComparer comparer;
		
		private Character mTarget = null;
		
		public ValueType valueType;
		public int value;

		public override void OnEnter() 
		{
			// "Owner" or an empty name means the owner. Otherwise the named GameObjectParameter is
			// used.
			UnityEngine.GameObject target = (("Owner" == who) || (string.IsNullOrEmpty(who))? 
			                              ((UnityEngine.Component)this.owner).gameObject: 
			                              ((GameObjectParameter)this.owner.GetParameter(who)).Value);
			if (target != null) {
				mTarget = target.GetComponent<Character>();
			}
		}
		
		public override bool Validate()
		{
			if (mTarget != null) {
				// Greater and Less are strict. For example, with value 3 and DamageNum 3, only
				// Equal holds.
				switch(comparer)
				{
				case IntComparer.Equal:
					return mTarget.DamageNum == value;
				case IntComparer.NotEqual:
					return mTarget.DamageNum != value;
				case IntComparer.Greater:
					return mTarget.DamageNum > value;
				case IntComparer.Less:
					return mTarget.DamageNum < value;
				}
			}
			// This is reached when no Character was found, or with a comparer not listed above.
			return false;
		}
	}
}
