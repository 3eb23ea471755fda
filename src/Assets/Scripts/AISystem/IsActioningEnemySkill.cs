/*
 * Checks whether the owner monster is running the skill id that GetEnemySkillId gives for
 * actionSkillNo. The Monster component is fetched on every Validate call.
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
	public class IsActioningEnemySkill : BaseCondition
	{
		public int	actionSkillNo;
		
		private Character mTarget = null;
		
		public bool isActing = true;
		public IsActioningEnemySkill(){}


		public override bool Validate()
		{
			Monster player = ((UnityEngine.Component)this.owner).gameObject.GetComponent<Monster>();
			if( null == player )
			{
				return false;
			}
			// A monster that is not acting, or not in an action state, passes only when isActing
			// is false. An owner that is not a monster always fails.
			if (player.ActingAction == Character.ActingActionMode.None) {
				// 攻撃中じゃない
				return !isActing;
			}
			
			CharacterStateAction actingAction = player.StateContext.CurrentState as CharacterStateAction;
			if( actingAction == null ) {
				return !isActing;
			}
			
			int _skillId = player.GetEnemySkillId( actionSkillNo );
			if( isActing )
			{
				return actingAction.SkillId == _skillId;
			}
			else
			{
				return actingAction.SkillId != _skillId;
			}
		}
	}
}
