/*
 * Checks whether the owner monster's enemy skill exists in ActionSkillTable and whether the
 * controller allows it now. The skill is picked by a number read from an int parameter once on
 * entry.
 */
using System;

namespace AISystem
{
	/// <summary>
	/// 指定の敵スキルが有効で使用できる状態かどうかを返す
	/// 
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsActiveAndAttackableEnemySkill : BaseCondition
	{
		[StoreParameter(true, typeof(IntParameter) )]
		public string  actionSkillNoParameter;
		
		
		private int	actionSkillNo;

		public bool	isValid = true;

		public override void OnEnter() {
			actionSkillNo		= ((IntParameter)owner.GetParameter( actionSkillNoParameter )).Value;
		}


		public override bool Validate()
		{
			Monster mon = ((UnityEngine.Component)this.owner).gameObject.GetComponent<Monster>();
			if( mon == null )
			{
				return false;
			}
			
			int _skillId = mon.GetEnemySkillId( actionSkillNo );
			
			// A skill id missing from the table, or mapped to null, fails even when isValid is
			// false.
			if( !ActionSkillTable.Datas.ContainsKey( _skillId ) )
			{
				return false;
			}
			
			if( ActionSkillTable.Datas[ _skillId ] == null )
			{
				return false;
			}
			
			return mon.controller.IsEnableAction(true, _skillId) == isValid; 
		}
	}
}
