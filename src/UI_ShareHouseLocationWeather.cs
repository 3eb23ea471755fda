/*
 * Fills a share house location's situation panel with a weather icon, weak point icon,
 * description, character image and comment. It also lists the character image path for preloading,
 * and Open then loads that image.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ShareHouseLocationWeather : MonoBehaviour, ILocationSituationView
{
	[SerializeField]
	private UISprite m_weatherIcon;

	[SerializeField]
	private UISprite m_weakpointIcon;

	[SerializeField]
	private UILabel m_description;

	[SerializeField]
	private UITexture m_charaIcon;

	[SerializeField]
	private UILabel m_charaComment;

	private static readonly string[] WEATHER_ICON = new string[]
	{
		"sunny_icon",
		"rain_icon",
		"snow_icon"
	};

	void ILocationSituationView.CollectPreloadPath(LocationModel.Param location, LocationSituation situation, ref List<string> path)
	{
		path.Add(UI_ShareHouseLocationWeather.GetCharaIconPath(situation));
	}

	void ILocationSituationView.Open(LocationModel.Param location, LocationSituation situation)
	{
		// Situation type 1 maps to "sunny_icon", 2 to "rain_icon" and 3 to "snow_icon".
		int num = situation.type - 1;
		this.m_weatherIcon.spriteName = UI_ShareHouseLocationWeather.WEATHER_ICON[num];
		this.m_weakpointIcon.gameObject.SetActive(situation.weakPointType != 0);
		// The weak point sprite name is zero-padded to two digits, so 5 gives "att_05"; type 0
		// hides the icon, though the name is still set.
		this.m_weakpointIcon.spriteName = "att_" + situation.weakPointType.ToString("D2");
		this.m_description.text = situation.description;
		this.m_charaIcon.mainTexture = Singleton<ResourceManager>.I.Load<Texture>(UI_ShareHouseLocationWeather.GetCharaIconPath(situation));
		this.m_charaComment.text = situation.message;
	}

	private static string GetCharaIconPath(LocationSituation situation)
	{
		return "TexturesDL/Area/Event/ShareHouse/" + situation.messageAsset;
	}
}
