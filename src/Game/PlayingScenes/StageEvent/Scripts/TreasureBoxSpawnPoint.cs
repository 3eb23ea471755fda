/*
 * Spawn point that places a treasure box from in-game data at its own transform and stamps it with
 * this point's treasureId and the data. CreateSaveData saves that treasureId.
 */
using UnityEngine;

/// <summary>
/// 宝箱出現ポイント
/// </summary>
public class TreasureBoxSpawnPoint : StageEvent
{
	[System.Serializable]
	public class SaveData : StageEvent.SaveData
	{
		public int treasureId = -1;
	}
	
	// 宝箱ＩＤ(0〜)
	public int treasureId = -1;
	
	public SaveData CreateSaveData()
	{
		SaveData data	= new SaveData();
		data.SetParam(this);
		data.treasureId	= this.treasureId;
		return data;
	}

	/// <summary>
	/// 宝箱を出現させる
	/// </summary>
	/// <param name="data">宝箱データ</param>
	public TreasureBox PopTreasureBox(InGameManager.TreasureBox data)
	{
		TreasureBox treasureBox = null;
		
		// A rarity outside 0 to 2 is rejected unless an explicit objectId is given.
		if (data.data.rarity < 0 || 2 < data.data.rarity)
		{
			if (data.data.objectId != 0)
			{
				return null;
			}
		}
		
		// Rarity maps to placement id rarity + 1 (0 gives 1, 2 gives 3); a nonzero objectId
		// overrides it.
		int objID = data.data.rarity + 1;

		if (data.data.objectId != 0){

			objID = data.data.objectId;
		}

		treasureBox	= (TreasureBox)Singleton<StageManager>.I.PopPlacementObject(
			objID,
			this.myTransform.position,
			this.myTransform.rotation,
			this.myTransform.localScale,
			this.EventID,
			-1,
			false,
			this.myTransform.parent);
		
		if(treasureBox == null) {
			return null;
		}
		
		treasureBox.treasureId = this.treasureId;
		treasureBox.inGameTreasureBox = data;
		
		return treasureBox;
	}
}
