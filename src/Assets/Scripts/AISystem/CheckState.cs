namespace AISystem
{
	using System;
	
	/// <summary>
	/// Checks whether the target is in the given state.
	/// 
	///    <param name="who">
	///    Target string.
	///    </param>
	/// 
	///    <param name="state">
	///    Target state.
	///    </param>
	/// 
	///    <param name="equals">
	///    Target state and the current state match.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class CheckState : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		
		private Character mTarget = null;
		
		public Character.StateID state;
		public bool equals = true;

		public override void OnEnter() 
		{
			// "Owner" or an empty name means the owner. Otherwise the named GameObjectParameter is
			// used.
			UnityEngine.GameObject gameObject = ("Owner" == who || string.IsNullOrEmpty(who)? ((UnityEngine.Component) this.owner).gameObject: ((GameObjectParameter) this.owner.GetParameter(who)).Value);
			this.mTarget = gameObject != null ? gameObject.GetComponent<Character>() : null;
		}
		
		public override bool Validate()
		{
			// This returns false even when equals is false, so a missing target never counts as
			// "not in the state".
			if (this.mTarget == null || this.mTarget.StateContext == null) {
				return false;
			}

			// The enum is cast to int, so its values must match the IDs that GetID returns.
			bool ret = this.mTarget.StateContext.CurrentState.GetID() == (int) state;

			return equals? ret: !ret;
		}
	}
}
