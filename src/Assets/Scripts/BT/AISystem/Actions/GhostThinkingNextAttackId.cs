using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Character")]
	public class GhostThinkingNextAttackId : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string outputIntParameter;
		
		[StoreParameter(true, typeof(IntParameter))]
		public string comboCountParamater;
		
		public override void OnEnter()
		{
			BaseParameter p0 = owner.GetParameter(outputIntParameter);
			if( p0 == null )
			{
				Finish();
				return;
			}
			BaseParameter p1 = owner.GetParameter(comboCountParamater);
			if( p1 == null )
			{
				Finish();
				return;
			}
			
			IntParameter p2 = p0 as IntParameter;
			
			if( p2 == null )
			{
				Finish();
				return;
			}
			
			IntParameter p3 = p1 as IntParameter;
			
			if( p3 == null )
			{
				Finish();
				return;
			}
			
			
			GameObject self = gameObject;
			Character c0  = self.GetComponent<Character>();
			
			if( c0 == null )
			{
				Finish();
				return;
			}
			
			Player p  = c0 as Player;
			
			if( p == null )
			{
				Finish();
				return;
			}
			
			// コンボ回数を進める
			p3.Value = (p3.Value + 1) % p.ComboNum;
			
			// 通常攻撃
			SetupNormalAttack( p2, p.GetNormalAttackSkillId(p3.Value) );
			
			Finish();
		}

		private void SetupNormalAttack( IntParameter param, int skillId)
		{
			param.Value = skillId;
		}
	}
}
