/*
 * Checks whether the target's stage enemy data marks it as a boss, with equals choosing which
 * result passes. The target is resolved from who, or is the owner, on entry and again on each
 * Validate.
 */
using System;

namespace AISystem
{
	/// <summary>
	/// ボスかどうかチェックする
	/// 
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsBoss: BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string	who;
		
		private StageObject mTarget = null;
		
		public bool	equals=false;

		public override void OnEnter() 
		{
			UnityEngine.GameObject target = (("Owner" == who) || (string.IsNullOrEmpty(who))? 
				((UnityEngine.Component)this.owner).gameObject: 
				((GameObjectParameter)this.owner.GetParameter(who)).Value);
			if (target != null) {
				Character character = target.GetComponent<Character>();
				if (null != character) {
					this.mTarget = character.GetComponent<StageObject>();
				}
			}
		}
		
		public override bool Validate()
		{
			// If this lookup finds no Character, mTarget keeps the target found on entry or by an
			// earlier call.
			UnityEngine.GameObject target = (("Owner" == this.who) || (string.IsNullOrEmpty(this.who))? 
				((UnityEngine.Component)this.owner).gameObject: 
				((GameObjectParameter)this.owner.GetParameter(this.who)).Value);
			if (target != null) {
				Character character = target.GetComponent<Character>();
				if (null != character) {
					this.mTarget = character.GetComponent<StageObject>();
				}
			}
			
			if (null == this.mTarget) {
				return false;
			}
			
			bool ret=false;
			
			Character targetChara = this.mTarget as Character;
			// A target with no stage enemy data, or with null data, counts as not a boss, so it
			// passes only when equals is false, the default.
			if(             targetChara != null
			&&    targetChara.stageEnemyData != null
			&&    targetChara.stageEnemyData.data != null)
			{
				ret = targetChara.stageEnemyData.data.IsBoss();
			}
			return ret == equals;
		}
	}
}
