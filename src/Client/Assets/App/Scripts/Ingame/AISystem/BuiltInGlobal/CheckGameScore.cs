/*
 * Compares the quest's live game score from InGameManager against a threshold as an AI condition.
 * OnEnter resolves the threshold once and caches it in mValue. Validate then compares the current
 * score with that cached value using the chosen comparer, so OnEnter must run first or the
 * comparison is against 0.
 */
namespace AISystem
{
	/// <summary>
	/// クエストのゲームスコアを指定値と比較するチェック
	/// </summary>
	[System.Serializable]
	[Category("Quest")]
	public class CheckGameScore : BaseCondition
	{
		#region 変数宣言
		[StoreParameter(
				false,
				"FixValue",
				new[] { typeof(FloatParameter) })]
		public string Value;
		public float fixValue;

		public FloatComparer comparer;

		private float mValue = 0f;
		#endregion


		public CheckGameScore()
		{
		}


		public override void OnEnter()
		{
			// A Value of "FixValue" or an empty Value selects the inline fixValue. Any other
			// string is a parameter name on the owner, and that parameter must be a FloatParameter
			// or the cast fails.
			this.mValue = (this.Value == "FixValue" || string.IsNullOrEmpty(this.Value)) ?
					this.fixValue :
					((FloatParameter)this.owner.GetParameter(this.Value)).Value;
		}


		public override bool Validate()
		{
			switch (this.comparer)
			{
				case FloatComparer.Greater: return Singleton<InGameManager>.I.QuestGameScore > this.mValue;
				case FloatComparer.Less: return Singleton<InGameManager>.I.QuestGameScore < this.mValue;
				case FloatComparer.GreaterEqual: return Singleton<InGameManager>.I.QuestGameScore >= this.mValue;
				case FloatComparer.LessEqual: return Singleton<InGameManager>.I.QuestGameScore <= this.mValue;
				default: break;
			}
			// Any comparer value other than the four handled above makes the condition fail.
			return false;
		}
	}
}
