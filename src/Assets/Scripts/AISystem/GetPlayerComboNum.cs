namespace AISystem
{
	using System;
	
	/// <summary>
	/// Compares the current combo count of the owner player with a value.
	/// 
	///    <param name="comparer">
	///    Condition comparer.
	///    </param>
	/// 
	///    <param name="comboNum">
	///    対象のプレイヤーの現時点のコンボ数と比較する値。
	///    "Value"か未入力の場合、value値と比較する。
	///    </param>
	/// 
	///    <param name="value">
	///    Value.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class GetPlayerComboNum : BaseCondition
	{
		/// <summary>
		/// Condition comparer.
		/// </summary>
		public FloatComparer comparer;
		
		[StoreParameter(false, "Value", typeof(IntParameter) )]
		public string comboNum;
		
		private Player player = null;
		public int value;
		
		public override void OnEnter()
		{
			// Only the owner is checked. An owner that is not a Player leaves player null, so
			// every call returns false.
			UnityEngine.GameObject targetGameObject = ((UnityEngine.Component) this.owner).gameObject;
			if (null != targetGameObject) {
				Character targetCharacter = targetGameObject.GetComponent<Character>();
				if (null != targetCharacter) {
					this.player = targetCharacter as Player;
				}
			}
		}
		
		public override bool Validate()
		{
			if (null == this.player) {
				return false;
			}
			
			// "Value" or an empty name uses the value field. Any other name reads that
			// IntParameter on each call, so changes to it apply at once.
			int checkComboNum = ("Value" != this.comboNum && !string.IsNullOrEmpty(this.comboNum)? 
				((IntParameter) this.owner.GetParameter(this.comboNum)).Value:
				this.value);
			
			switch(this.comparer)
			{
				case FloatComparer.Greater:
					// The comparison is against the owner's current combo count. For example,
					// ComboNum 5 with a checkComboNum of 5 passes GreaterEqual and LessEqual, but
					// not Greater or Less.
					return this.player.ComboNum > checkComboNum;
					
				case FloatComparer.Less:
					return this.player.ComboNum < checkComboNum;
					
				case FloatComparer.GreaterEqual:
					return this.player.ComboNum >= checkComboNum;

				case FloatComparer.LessEqual:
					return this.player.ComboNum <= checkComboNum;
			}
			// This is reached with a comparer not listed above.
			return false;
		}
	}
}
