using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using NodeCanvas.Editor;
#endif

using AISystem.Actions;

namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class PlayableAIThinkingNextAttackId : FriendThinkingNextAttackId
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string comboCountParamater;

		protected IntParameter intParam;
		
		public override void OnEnter()
		{
			BaseParameter p0 = owner.GetParameter(outputIntParameter);
			
			if( p0 == null )
			{
				Finish();
				return;
			}
			
			intParam = p0 as IntParameter;
			
			if( intParam == null )
			{
				Finish();
				return;
			}
			
			Player p = GetOwnerPlayer();
			if( p == null )
			{
				Finish();
				return;
			}
			
			List<ActionSkill> skills = GetEnableActionSkillList( p );

			ActionSkill skill = GetNextActionSkill( skills );
			if( skill != null && CanAttackActionSkill( p, skill ) )
			{
				// 攻撃
				SetupSkill( intParam, ActionSkillTable.Datas[skill.id].skillId );
				Finish();
				return;

			}
			else
			{
				SetupNormalAttack( intParam, p.GetNormalAttackSkillId( GetComboNum( p ) ));
			}
			
			Finish();
			return;
		}
		
		protected Player GetOwnerPlayer()
		{
			GameObject self = gameObject;
			Character c0  = self.GetComponent<Character>();
			
			if( c0 == null )
				return null;
			
			Player p  = c0 as Player;
			
			if( p == null )
				return null;
			
			return p;
		}
		
		protected virtual List<ActionSkill> GetEnableActionSkillList(Player p)
		{
			// 持ちスキル数分行う
			int myActionSkillId1 = 0;
			int myActionSkillId2 = 0;
			if( p.unit != null && p.unit.Card != null)
			{
				myActionSkillId1 = (int)p.unit.Card.asId1;
				myActionSkillId2 = (int)p.unit.Card.asId2;
			}
			List<ActionSkill> actionSkills = new List<ActionSkill>();
			
			// リーダースキルチェック
			if( IsSkillEnable( p, myActionSkillId1, (int)PlayerActionSkill.SlotNo.LEADER ) )
			{
				ActionSkill actionSkill = new ActionSkill();
				actionSkill.id = myActionSkillId1;
				actionSkill.player = p;
				actionSkills.Add(actionSkill);
			}
			
			// 汎用スキルチェック
			if( IsSkillEnable( p, myActionSkillId2, (int)PlayerActionSkill.SlotNo.UNIT ) )
			{
				ActionSkill actionSkill = new ActionSkill();
				actionSkill.id = myActionSkillId2;
				actionSkill.player = p;
				actionSkills.Add(actionSkill);
			}
			
			return actionSkills;
		}
		
		protected ActionSkill GetNextActionSkill( List<ActionSkill> skills )
		{
			if( skills.Count == 1 )
			{
				skills[0].CalcScore();
				if( skills[0].IsNeedUse() )
				{
					return skills[0];
				}
			}
			else
			{
				foreach (var actionSkill in skills)
				{
					actionSkill.CalcScore();
				}
				skills.Sort(delegate (ActionSkill a, ActionSkill b) {
					return b.score - a.score;
				});
				foreach (var actionSkill in skills)
				{
					if( actionSkill.IsNeedUse() )
					{
						return actionSkill;
					}
				}
			}
			
			return null;
		}
		
		protected bool CanAttackActionSkill(Player player, ActionSkill skill)
		{
			if( skill == null )
				return false;
			
			// アクションスキルデータチェック
			if( !ActionSkillTable.Datas.ContainsKey(skill.id) )
				return false;
			
			float healRate = 0f;
			float attackRate = 0f;
			
			if( player.controller is PlayableAIController )
			{
				var controller = player.controller as PlayableAIController;
				healRate = controller.CurrentAIInfo.skillHealRate;
				attackRate = controller.CurrentAIInfo.skillAttackRate;
			}
			else if( player.controller is FriendAIController )
			{
				healRate = FriendAIController.friendAIInfo.skillHealRate;
				attackRate = FriendAIController.friendAIInfo.skillAttackRate;
			}
			else
			{
				return false;
			}

			// 使用時間せず 通常のアクションスキルの発動率に変更
			ActionSkillTable.Data asData = ActionSkillTable.Datas[skill.id];
			if( asData.category == Refer.ActionSkillCategory.Heal )
				return UnityEngine.Random.Range(0f, 1f) <= healRate;
			
			return UnityEngine.Random.Range(0f, 1f) <= attackRate;
		}

		protected override int GetComboNum(Player p)
		{
			BaseParameter param = owner.GetParameter(comboCountParamater);
			if( param == null )
				return 0;
			
			IntParameter intParam = param as IntParameter;
			
			if( intParam == null )
				return 0;
			
			// コンボ回数を進める
			intParam.Value = (intParam.Value + 1) % p.ComboNum;
			
			return intParam.Value;
		}
		
		protected override void SetupSkill( IntParameter param, int skillId )
		{
			param.Value = skillId;
			
			// コンボ回数のリセット
			BaseParameter cp = owner.GetParameter(comboCountParamater);
			if( cp == null )
				return;
			
			IntParameter intParam = cp as IntParameter;
			
			if( intParam == null )
				return;
			
			intParam.Value = 0;
		}
	}
}
