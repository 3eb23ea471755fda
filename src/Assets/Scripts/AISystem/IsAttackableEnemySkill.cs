/*
 * Checks whether the owner monster's controller allows the skill id that GetEnemySkillId gives for
 * actionSkillNo. isValid chooses whether allowed or not allowed passes.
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
	public class IsAttackableEnemySkill : BaseCondition
	{
		public int	actionSkillNo;
		
		private Character mTarget = null;
		
		public bool isValid = true;

		public IsAttackableEnemySkill() {
		}

		public override bool Validate()
		{
			Monster player = ((UnityEngine.Component)this.owner).gameObject.GetComponent<Monster>();
			
			// An owner that is not a monster fails whatever isValid is.
			if(null == player)
			{
				return false;
			}
			
			if( isValid )
			{
				return player.controller.IsEnableAction(true, player.GetEnemySkillId( actionSkillNo ) );
			}
			else
			{
				return !player.controller.IsEnableAction(true, player.GetEnemySkillId( actionSkillNo ) );
			}
		}
	}
}
