namespace AISystem
{
	using System;
	
	/// <summary>
	/// Checks whether the target has a bad status.
	/// 
	///    <param name="who">
	///    Target string.
	///    </param>
	/// 
	///    <param name="equals">
	///    If true, valid when the target has a bad status. If false, valid when it has none.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsBadStatus : BaseCondition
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
			if (null != this.mTarget) {
				// HaveBadStatus is read on each call, so the result follows status changes at
				// once.
				bool ret = this.mTarget.HaveBadStatus();
				return equals? ret: !ret;
			}
			// A missing target returns false for both settings of equals, unlike
			// IsAttackableDefaultActionSkill.
			return false;
		}
	}
}
