using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif

namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class PlayActionSkill : BaseAction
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
				c.Skill( id );
			}
			Finish();
		}
	}
}
