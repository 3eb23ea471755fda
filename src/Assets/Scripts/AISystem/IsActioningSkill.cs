/*
 * Checks whether the target character is running the skill with a given id. The target is resolved
 * once on entry, and the id is read on every Validate call.
 */
using System;

namespace AISystem
{	
	/// <summary>
	/// 指定キャラクターが攻撃中かどうかを返す
	/// 
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsActioningSkill : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;

		[StoreParameter(false, "Value", typeof(IntParameter) )]
		public string actionSkillId;
		public int value;
		
		private Character mTarget = null;
		
		public bool isActing = true;
		public IsActioningSkill(){}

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
			
			// A target that is not acting, or not in a CharacterStateAction, counts as not running
			// the skill, so only isActing false passes.
			if (mTarget.ActingAction == Character.ActingActionMode.None) {
				// 攻撃中じゃない
				return !isActing;
			}
			
			CharacterStateAction actingAction = mTarget.StateContext.CurrentState as CharacterStateAction;
			if( actingAction == null )
			{
				return !isActing;
			}
			
			// An empty or "Value" actionSkillId uses the literal value. Any other name reads that
			// int parameter, so the compared id can change between calls.
			int skillId = ("Value" == actionSkillId || string.IsNullOrEmpty(actionSkillId)? 
				value: 
				((IntParameter)owner.GetParameter(actionSkillId)).Value);
			
			if( isActing )
			{
				return actingAction.SkillId == skillId;
			}
			else
			{
				return actingAction.SkillId != skillId;
			}
		}
	}
}
