/*
 * Checks whether the target character is running a skill that
 * InGameUtility.IsActionSkillIgnoreAllUnit accepts. The target is resolved once on entry from who,
 * or is the owner.
 */
namespace AISystem
{
	using System;
	
	
	
	/// <summary>
	/// 指定キャラクターがアクションスキルを使用中かどうかを返す
	/// 
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsActioningActionSkill : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		
		private Character mTarget = null;
		
		public bool isActing = true;
		public IsActioningActionSkill(){}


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
			
			// A target that is not acting, or not in a CharacterStateAction, counts as not using
			// such a skill, so only isActing false passes.
			if (mTarget.ActingAction == Character.ActingActionMode.None) {
				return !isActing;
			}
			
			CharacterStateAction actingAction = mTarget.StateContext.CurrentState as CharacterStateAction;
			if( actingAction == null )
			{
				return !isActing;
			}
			
			// The skill id comes from the current action state, so the check follows whatever
			// skill is running now.
			bool result = InGameUtility.IsActionSkillIgnoreAllUnit( actingAction.SkillId );
			if( isActing )
			{
				return result;
			}
			else
			{
				return !result;
			}
		}
	}
}
