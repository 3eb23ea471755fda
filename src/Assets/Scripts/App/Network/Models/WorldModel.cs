/*
 * Builds texture paths for the rune driver screens and holds one world's reply: its areas, plus
 * the id and worldId fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ワールド情報
public class WorldModel : BaseModel
{
	public static string GetImageAreaBadgePath(string name) { return string.Format("TexturesDL/RuneDriver/Badge/{0}.png", name); }
	public static string GetImageAreaBannerPath(string name) { return string.Format("TexturesDL/RuneDriver/Banner/{0}.png", name); }
	public static string GetImageAreaChapterPath(string name) { return string.Format("TexturesDL/RuneDriver/Chapter/{0}.png", name); }
	/// <summary>
	/// For areaId 3 this gives TexturesDL/RuneDriver/Area/3.png; the other helpers put the given
	/// name in its Badge, Banner or Chapter folder.
	/// </summary>
	public static string GetImageAreaPath(int areaId) { return string.Format("TexturesDL/RuneDriver/Area/{0}.png", areaId); }
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();
		public int id;
		public int worldId;
	}
}
