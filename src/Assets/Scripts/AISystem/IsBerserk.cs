/*
 * Checks whether the target character holds a berserker weapon, with equals choosing which result
 * passes. The target is resolved from who, or is the owner, on entry and again on every Validate
 * call.
 */
using System;

namespace AISystem
{
	/// <summary>
	/// 狂化かどうかチェックする
	/// 
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsBerserk: BaseCondition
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
			// Resolving again on each call keeps mTarget current if the parameter's object
			// changes. If the new lookup finds no Character, the earlier target stays in place.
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
			
			// A StageObject that is not a Character counts as not berserk, so it passes only when
			// equals is false.
			Character targetChara = this.mTarget as Character;
			if( targetChara != null) {
				ret = targetChara.IsHoldingWeaponBerserker();
			}
			return ret == equals;
		}
	}
}
