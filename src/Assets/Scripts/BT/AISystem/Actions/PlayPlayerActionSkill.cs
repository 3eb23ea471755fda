using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif

namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class PlayPlayerActionSkill : BaseAction
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter))]
		public string target;

		[StoreParameter(false, "Value", typeof(IntParameter))]
		public string actionSkillId;

		public int value;

		public override void OnEnter()
		{
			GameObject g = target == "Owner" || string.IsNullOrEmpty(target) ? gameObject : ((GameObjectParameter)owner.GetParameter(target)).Value;
			int id = actionSkillId == "Value" || string.IsNullOrEmpty(actionSkillId) ? value : ((IntParameter)owner.GetParameter(actionSkillId)).Value;
				
			Character c = g.GetComponent<Character>();
			if( c != null )
			{
				// アクションを行う
				Player p = c as Player;
				if( p != null )
				{
					SetCoolTime( id, p );
					p.PlaySkill( id, CharacterStateAction.SKILL_TYPE.NONE, true, true );
				}
			}
			Finish();
		}
		
		private void SetCoolTime(int actionSkillId, Player p)
		{
			// スロットに持っているで発動したスキルを探す
			int count = (int)PlayerActionSkill.SlotNo.MAX;
			for( int index = 0; index < count; ++index )
			{
				ActionSkillTable.Data d = p.GetActionSkillData( index, p.GetActionSkillStatusSlot(index) );
				if( d == null )
					continue;
				
				if( d.skillId != actionSkillId )
					continue;
				
				p.SetSkillCoolTime( index );
				break;
			}
		}
	}
}
