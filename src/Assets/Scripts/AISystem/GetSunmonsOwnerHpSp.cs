/*
 * Finds the player stored in the owner's "SummonsOwner" parameter on entry. Each Validate tests
 * that player's HP and SP, each against its own comparer and threshold, and joins the two results
 * with And or or. IsMeetConitions runs both tests, comparing either raw values or a ratio against
 * a percentage.
 */
namespace AISystem
{
	using System;

	
	/// <summary>
	/// Checks the HP and SP of the player who summoned the owner.
	/// 
	///    <param name="hpComparer">
	///    Condition comparer.
	///    </param>
	/// 
	///    <param name="hpValue">
	///    Value.
	///    </param>
	/// 
	///    <param name="hpValueType">
	///    HPの判定方法を指定する（絶対値または割合)
	///    </param>
	///   
	///    <param name="logicGateType">
	///    and and or.
	///    </param>
	///   
	///    <param name="spComparer">
	///    Condition comparer.
	///    </param>
	/// 
	///    <param name="spValue">
	///    Value.
	///    </param>
	/// 
	///    <param name="spValueType">
	///    SPの判定方法を指定する（絶対値または割合）
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class GetSunmonsOwnerHpSp : BaseCondition
	{
		public FloatComparer hpComparer;
		public ValueType hpValueType;
		public float hpValue;
		
		public LogicGateType logicGateType;
		
		public FloatComparer spComparer;
		public ValueType spValueType;
		public float spValue;

		/// <summary>
		/// This stays null when the parameter holds no object or the object has no Player
		/// component, and Validate then always fails.
		/// </summary>
		private Player mTarget = null;
		
		
		public override void OnEnter() 
		{
			UnityEngine.GameObject target = ((GameObjectParameter)this.owner.GetParameter("SummonsOwner")).Value;
			if (target != null) {
				mTarget = target.GetComponent<Player>();
			}
		}
		
		public override bool Validate()
		{
			if (mTarget != null) {
				bool isHPConditionMeet = false;
				bool isSPConditionMeet = false;
				
				isHPConditionMeet = this.IsMeetConitions(hpValueType, hpComparer, mTarget.Hp, mTarget.MaxHp, hpValue);
				// SP and max SP are cast to int before the test, so any fractional part is
				// dropped.
				isSPConditionMeet = this.IsMeetConitions(spValueType, spComparer, (int)mTarget.Sp, (int)mTarget.MaxSp, spValue);
				
				// A logic gate other than And or or makes Validate fail.
				switch (logicGateType)
				{
					case 	LogicGateType.And :
						return isHPConditionMeet && isSPConditionMeet;
					
					case 	LogicGateType.@or :
						return isHPConditionMeet || isSPConditionMeet;
				}
			}
			return false;
		}
		
		private bool IsMeetConitions(ValueType type, FloatComparer comparer, int targetValue, int targetMaxValue, float conditionValue)
		{
			float targetCompareValue = targetValue;
			float conditionCompareValue = conditionValue;
			
			// Any type other than Value means a percentage. Example: HP 30 of MaxHp 120 gives
			// 0.25, and a conditionValue of 25 also gives 0.25, so GreaterEqual passes and Greater
			// fails.
			if (type != ValueType.Value) {
				targetCompareValue = Convert.ToSingle(targetValue) / Convert.ToSingle(targetMaxValue);
				conditionCompareValue = conditionValue / 100.0f;
			}
			
			switch(comparer)
			{
				case FloatComparer.Greater:
					return targetCompareValue > conditionCompareValue;
					
				case FloatComparer.Less:
					return targetCompareValue < conditionCompareValue;
					
				case FloatComparer.GreaterEqual:
					return targetCompareValue >= conditionCompareValue;

				case FloatComparer.LessEqual:
					return targetCompareValue <= conditionCompareValue;
			}
			return false;
		}
	}
}
