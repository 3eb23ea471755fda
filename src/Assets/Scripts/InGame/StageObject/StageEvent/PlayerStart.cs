/*
 * Stage event type with a serializable SaveData that adds no fields of its own to
 * StageEvent.SaveData.
 */
using UnityEngine;

public class PlayerStart : StageEvent 
{
	public PlayerStart(){}

	[System.Serializable]
	public class SaveData : StageEvent.SaveData {
		public SaveData() {}
	}
}
