/*
 * Checks the equipped weapon type of a player target against weaponType, with comparer choosing
 * equal or not equal. OnEnter finds the target from who, and uses the owner when who is "Owner" or
 * empty.
 */
namespace AISystem
{
	using System;
	
	
	[Serializable]
	[Category("Character")]
	public class EquipWeapon : BaseCondition
	{
		[StoreParameter(false, "Owner", typeof(GameObjectParameter) )]
		public string who;
		
		private Character mTarget = null;
		
		public EnumComparer comparer;
		public Refer.WeaponType weaponType;

		public override void OnEnter() 
		{
			UnityEngine.GameObject target = ("Owner" == who || string.IsNullOrEmpty(who))? owner.gameObject : ((GameObjectParameter) owner.GetParameter(who)).Value;
			if (target != null) {
				mTarget = target.GetComponent<Character>();
			}
		}
		
		/// <summary>
		/// Validate repeats the lookup while no Character has been found, so a target that appears
		/// after entry is still picked up.
		/// </summary>
		public override bool Validate()
		{
			if (mTarget == null) {
				UnityEngine.GameObject target = ("Owner" == who || string.IsNullOrEmpty(who))? owner.gameObject : ((GameObjectParameter) owner.GetParameter(who)).Value;
				if (target != null) {
					mTarget = target.GetComponent<Character>();
				}
			}
			
			// A target that is not a Player, or that has no equipped weapon, fails whatever
			// comparer is set.
			Player player = mTarget as Player;
			if( player == null ) 
			{
				return false;
			}
			
			if( player.EquipWeapon == null )  return false;
			
			switch(comparer)
			{
				case EnumComparer.Equal:
					return player.EquipWeapon.type == this.weaponType;
					
				case EnumComparer.NotEqual:
					return player.EquipWeapon.type != this.weaponType;
			}
			
			return false;
		}
	}
}
