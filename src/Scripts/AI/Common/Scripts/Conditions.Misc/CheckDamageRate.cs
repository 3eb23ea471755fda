/*
 * Checks a stored damage amount, taken as a share of a character's MaxHp, against a percentage
 * threshold. OnEnter picks the character: the owner when who is empty or "Owner", otherwise the
 * stored GameObject parameter. Validate reads the DamageValue entry from the owner's randomValues.
 * It returns false when that entry or the character is missing.
 */
namespace AISystem
{
	[System.Serializable]
	[Category("Misc")]
	public class CheckDamageRate : BaseCondition
	{
		[StoreParameter(false,"Owner",typeof(GameObjectParameter))]
		public string who;
		public FloatComparer	comparer;
		public float			value = 0.0f;
		private Character mTarget = null;
		private string valueName = "DamageValue";

		public override void OnEnter ()
		{
			UnityEngine.GameObject targetObj = (who == "Owner" || string.IsNullOrEmpty(who) == true)? owner.gameObject :((GameObjectParameter)owner.GetParameter(who)).Value;
			if(targetObj != null)
			{
				mTarget = targetObj.GetComponent<Character>();
			}
		}

		public override bool Validate()
		{
			if(owner.randomValues == null) return false;
			if(mTarget == null) return false;

			if( owner.randomValues.ContainsKey(valueName)== true )
			{
				switch( comparer )
				{
				// Here value is a percentage: 500 damage on a target with 2000 MaxHp gives 0.25,
				// which passes Greater with value 20 (0.2).
				case FloatComparer.Greater:		return (float)owner.randomValues[valueName] / mTarget.MaxHp > ((float)value/100f);
				case FloatComparer.Less:		return (float)owner.randomValues[valueName] / mTarget.MaxHp < ((float)value/100f);
				case FloatComparer.GreaterEqual:return (float)owner.randomValues[valueName] / mTarget.MaxHp >= ((float)value/100f);
				case FloatComparer.LessEqual:	return (float)owner.randomValues[valueName] / mTarget.MaxHp <= ((float)value/100f);
				}
			}

			return false;
		}
	}
}
