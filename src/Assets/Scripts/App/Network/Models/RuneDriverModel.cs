/*
 * Reply for the area list call: the areas, plus the ids in nextWorldId and prevWorldId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ルーンドライバー（エリア一覧）
public class RuneDriverModel : BaseModel
{
	public static string URL = "ajax/area/list";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();
		public int nextWorldId;
		public int prevWorldId;
	}
}
