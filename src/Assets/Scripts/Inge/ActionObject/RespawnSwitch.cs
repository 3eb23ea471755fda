/*
 * On activation, destroys all enemies, asks the stage to respawn enemies for this switch's
 * objectId, then re-runs its own trigger entry.
 */
using UnityEngine;

public class RespawnSwitch : PressSwitch {

	protected override void SwitchReaction(bool valid){
	
		if(valid)
		{
			if(CharacterManager.IsValid()){
				CharacterManager.I.DestroyAllEnemy();
			}
			Singleton<StageManager>.I.SetReSpawnEnemiesOnSwitch(objectId);
			OnTriggerEnter(collider);
		}
		base.SwitchReaction(valid);
	}
}
