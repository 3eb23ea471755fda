/*
 * Builds a hate sync packet with the owning Character's HateMap and stage object id, or returns
 * null when the owner is not a Character.
 */
using UnityEngine;

public class SyncHateEventEmitter : CoopEventEmitter
{
	protected override Coop_Model_Base CreateCoopEvent ()
	{
		var character = this.owner as Character;
		if (character == null)
			return null;

		var model = new Coop_Model_Hate ();
		model.HateMap = character.HateMap;
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId (character);
		return model;
	}
}
