/*
 * Draws a location whose sprite shows a wall level and whose cannon objects show a count, both
 * taken from the location's "wall" and "cannon" values or passed in by callers through
 * UpdateDisplay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_AreaLocationShingeki : UI_AreaLocation
{
	[SerializeField]
	private List<GameObject> cannons = new List<GameObject>(17);

	private string[] wallSpriteNames = new string[]
	{
		"wall3",
		"wall2",
		"wall1"
	};

	public override void Open(LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex, Camera cam, float iconScale, Action<UI_AreaLocation> onButton, UI_Area.MapInfo mapinfo)
	{
		// The base always gets Normal status and no texture, whatever the caller passes.
		base.Open(location, QuestModel.Param.Status.Normal, isCompletedAndSubMissionComplete, isSecret, null, cam, iconScale, onButton, mapinfo);
	}

	public void UpdateDisplay(int wall_type, int cannon_num)
	{
		// Wall type 1 picks "wall3" and 3 picks "wall1"; any other value, such as the -1 default,
		// keeps the current sprite.
		int num = wall_type - 1;
		if (0 <= num && num < this.wallSpriteNames.Length)
		{
			this.m_UISprite.spriteName = this.wallSpriteNames[num];
		}
		// Cannons before index cannon_num are shown and the rest hidden; for example 2 shows
		// entries 0 and 1, while 0 or -1 hides them all.
		foreach (var cannon in this.cannons.Select((GameObject v, int i) => new
		{
			v,
			i
		}))
		{
			cannon.v.SetActive(cannon.i < cannon_num);
		}
	}

	protected override void SetupSprite()
	{
		if (this.LocationParam == null)
		{
			return;
		}
		int wallType = this.LocationParam.locationDialogParam.baseInfo.GetInt("wall", -1);
		int cannonNum = this.LocationParam.locationDialogParam.baseInfo.GetInt("cannon", -1);
		this.UpdateDisplay(wallType, cannonNum);
	}
}
