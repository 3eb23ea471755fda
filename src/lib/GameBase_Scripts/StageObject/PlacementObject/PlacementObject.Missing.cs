using UnityEngine;

public partial class PlacementObject
{
	/// <summary>クエストデータのトークイベント名（無ければ null）</summary>
	protected string GetTalkEventName()
	{
		var data = this.baseData as InGameManager.PlacementObject;
		if (data == null || data.generateData == null || string.IsNullOrEmpty(data.generateData.talkEventName)) {
			return null;
		}
		return data.generateData.talkEventName;
	}
}
