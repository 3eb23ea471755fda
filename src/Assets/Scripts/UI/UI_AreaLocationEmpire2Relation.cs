using System;

/// <summary>
/// 定期更新されるロケーション.
/// </summary>
public class UI_AreaLocationEmpire2Relation : UI_AreaLocation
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
	public override void Open(LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, UnityEngine.Texture2D tex, UnityEngine.Camera cam, float iconScale, Action<UI_AreaLocation> onButton, UI_Area.MapInfo mapinfo)
	{
		// ベース.
		base.Open(location, status, isCompletedAndSubMissionComplete, isSecret, tex, cam, iconScale, onButton, mapinfo);
		// 番外.
		m_uiNewIcon.gameObject.SetActive(CheckUpdate(location));
		// Overrides the base New icon. Here it shows whenever the saved step is behind the current
		// status.
		m_uiNewIcon.transform.localPosition = GetNewIconPos(LocationParam, m_UITexture);
	}
	/// <summary>
	/// Ons the button.
	/// </summary>
	/// <param name="buttonObj">F button object.</param>
	protected override void OnButton(UnityEngine.GameObject buttonObj)
	{
		// The base handler runs first, so the callback fires before the icon is hidden and the
		// step saved.
		base.OnButton(buttonObj);
		// New非表示.
		m_uiNewIcon.gameObject.SetActive(false);
		// タップしたのでステップを更新.
		if (CheckUpdate(LocationParam))
		{
			var key = GetPrefsKey(LocationParam.locationId);
			// Saving the current status keeps the icon hidden until the status rises.
			CryptoPrefs.SetInt(key, LocationParam.dialogInfo.imgInfo.status);
		}
	}
	/// <summary>
	/// @brief 更新されているか調べる.
	/// </summary>
	/// <returns><c>true</c>, if update was checked, <c>false</c> otherwise.</returns>
	/// <param name="location">F location.</param>
	static private bool CheckUpdate(LocationModel.Param location)
	{
		// Defaults to -1 when nothing is saved, so any status of 0 or more counts as updated on
		// first view.
		int step = CryptoPrefs.GetInt(GetPrefsKey(location.locationId), -1);
		return location.dialogInfo.imgInfo.status > step;
	}
	/// <summary>
	/// @brief 参照キーを取得.
	/// </summary>
	/// <returns>The prefs key.</returns>
	static private string GetPrefsKey(int locationId)
	{
		// One key per location, for example "location.12.step".
		return string.Format("location.{0}.step", locationId);
	}
}
