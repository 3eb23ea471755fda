namespace AISystem
{
	using System;
	
	/// <summary>
	/// Checks the IsShoot flag of the target.
	/// 
	///    <param name="who">
	///    Target string.
	///    </param>
	/// 
	///    <param name="equals">
	///    Value the IsShoot flag must have.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsAttackableDefaultActionSkill : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		
		private Character mTarget = null;
		
		public bool equals = true;

		public override void OnEnter() 
		{
			// "Owner" or an empty name means the owner. Otherwise the named GameObjectParameter is
			// used.
			UnityEngine.GameObject target = (("Owner" == this.who) || (string.IsNullOrEmpty(this.who))? 
			                              ((UnityEngine.Component)this.owner).gameObject: 
			                              ((GameObjectParameter)this.owner.GetParameter(this.who)).Value);
			if (target != null) {
				this.mTarget = target.GetComponent<Character>();
			}
		}
		
		public override bool Validate()
		{
			if (mTarget != null) {
				// IsShoot is read on each call, so changes to it apply at once.
				return mTarget.IsShoot == equals;
			}
			// A missing Character counts as IsShoot false, so the condition holds when equals is
			// false.
			return !equals;
		}
	}
}
