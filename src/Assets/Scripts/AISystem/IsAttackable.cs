/*
 * Checks whether the target's controller allows the given skill right now. Both the target and the
 * skill id are resolved once on entry.
 */
using System;

namespace AISystem
{
	/// <summary>
	/// 指定キャラクターにスキルを使用できる状態かどうかを返す
	/// 
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsAttackable : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;

		[StoreParameter(false, "Value", typeof(IntParameter) )]
		public string actionSkillId;
		public int value;
		
		private Character mTarget = null;
		
		public bool isValid = true;
		
		private int skillId = -1;
		
		public IsAttackable(){}
		
		public override void OnEnter() 
		{
			UnityEngine.GameObject target = (("Owner" == who) || (string.IsNullOrEmpty(who))? 
				owner.gameObject: 
				((GameObjectParameter)owner.GetParameter(who)).Value);
			
			this.mTarget = (null == target)? null: target.GetComponent<Character>();
			// An empty or "Value" actionSkillId takes the literal value; any other name reads that
			// int parameter. Changes to the parameter after entry are not seen.
			this.skillId = ("Value" == actionSkillId || string.IsNullOrEmpty(actionSkillId)? 
				value: 
				((IntParameter)owner.GetParameter(actionSkillId)).Value);
		}
		
		public override bool Validate()
		{
			// A missing target or a missing controller passes only when isValid is false.
			if(null == this.mTarget)
			{
				return !isValid;
			}
			
			if(null == this.mTarget.controller)
			{
				return !isValid;
			}
			
			if( isValid )
			{
				return this.mTarget.controller.IsEnableAction(true, this.skillId);
			}
			else
			{
				return !mTarget.controller.IsEnableAction(true, this.skillId);
			}
		}
	}
}
