namespace AISystem
{
	using System;
	
	/// <summary>
	/// Compares the HP of the target with a value.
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
	/// 
	///    <param name="valueType">
	///    You specify how to determine the HP.(absolute or a percentage)
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class GetHP : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		
		/// <summary>
		/// Condition comparer.
		/// </summary>
		public FloatComparer comparer;
		
		private Character mTarget = null;
		
		public ValueType valueType;
		public float value;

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
				// In Value mode, the raw Hp is compared with value. Any other valueType reads
				// value as a percentage of MaxHp.
				if (ValueType.Value == valueType) {
					switch(comparer)
					{
						case FloatComparer.Greater:
							return mTarget.Hp > value;
							
						case FloatComparer.Less:
							return mTarget.Hp < value;
							
						case FloatComparer.GreaterEqual:
							return mTarget.Hp >= value;

						case FloatComparer.LessEqual:
							return mTarget.Hp <= value;
					}
				}
				else {
					switch(comparer)
					{
						case FloatComparer.Greater:
							// Both sides are cast to float, so the ratio does not truncate to 0.
							// For example, Hp 250 of MaxHp 1000 gives 0.25. A value of 30 gives
							// 0.30, so Less holds.
							return ((float)mTarget.Hp / (float)mTarget.MaxHp) > ((float)this.value / 100f);
							
						case FloatComparer.Less:
							return ((float)mTarget.Hp / (float)mTarget.MaxHp) < ((float)this.value / 100f);
							
						case FloatComparer.GreaterEqual:
							return ((float)mTarget.Hp / (float)mTarget.MaxHp) >= ((float)this.value / 100f);
							
						case FloatComparer.LessEqual:
							return ((float)mTarget.Hp / (float)mTarget.MaxHp) <= ((float)this.value / 100f);
					}
				}
			}
			// This is reached with no Character, or with a comparer not listed above.
			return false;
		}
	}
}
