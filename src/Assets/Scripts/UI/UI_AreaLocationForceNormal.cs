using System;

using UnityEngine;

/// <summary>
/// メニュー状態でもオープン状態で表示.
/// 　（アルカナカタログのショップ特別対応）
/// </summary>
public class UI_AreaLocationForceNormal : UI_AreaLocation
{
	/// <summary>
	/// Open.
	/// </summary>
	/// <param name="location">F location.</param>
	/// <param name="status">F status.</param>
	/// <param name="isCompletedAndSubMissionComplete"> is completed and sub mission complete.</param>
	/// <param name="isSecret">F is secret.</param>
	/// <param name="tex">F tex.</param>
	/// <param name="cam">F cam.</param>
	/// <param name="iconScale">F icon scale.</param>
	/// <param name="onButton">F on button.</param>
	/// <param name="mapinfo">F mapinfo.</param>
	public override void Open(LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex, Camera cam, float iconScale, Action<UI_AreaLocation> onButton, UI_Area.MapInfo mapinfo)
	{
		// 表示状態をノーマルにする.
		base.Open(location, QuestModel.Param.Status.Normal, isCompletedAndSubMissionComplete, isSecret, tex, cam, iconScale, onButton, mapinfo);
	}
}
