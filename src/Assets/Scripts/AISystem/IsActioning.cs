/*
 * Reports whether the target character is acting, which means its current state is a
 * CharacterStateAction and its acting mode is not None. value picks whether acting or not acting
 * passes.
 */
namespace AISystem
{
	using System;
	
	/// <summary>
	/// Checks whether the target is acting.
	/// 
	///    <param name="who">
	///    Target string.
	///    </param>
	///    
	///    <param name="value">
	///    Whether acting if true
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsActioning : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		
		private Character mTarget = null;
		
		public bool value = true;

		/// <summary>
		/// A who of "Owner" or empty means the owner itself. Any other name reads that GameObject
		/// parameter, and the target is resolved only once on entry.
		/// </summary>
		public override void OnEnter() 
		{
			UnityEngine.GameObject target = (("Owner" == who) || (string.IsNullOrEmpty(who))? 
			                              owner.gameObject: 
			                              ((GameObjectParameter)owner.GetParameter(who)).Value);
			if (target != null) {
				mTarget = target.GetComponent<Character>();
			}
		}
		
		public override bool Validate()
		{
			if (mTarget == null) {
				return false;
			}

			// Acting needs both parts to hold. The other branch is the exact negation, so either
			// part failing counts as not acting.
			if (value) {
				return (mTarget.StateContext.CurrentState as CharacterStateAction) != null 
					&& (mTarget.ActingAction != Character.ActingActionMode.None);
			}
			else {
				return (mTarget.StateContext.CurrentState as CharacterStateAction) == null 
					|| (mTarget.ActingAction == Character.ActingActionMode.None);
			}
		}
	}
}
