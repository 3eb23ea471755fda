/*
 * Reply for the world list call, holding each world's Param; the list is empty when omitted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ワールド一覧
public class WorldListModel : BaseModel
{
	public static string URL = "ajax/world/list";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<WorldModel.Param> worlds = new List<WorldModel.Param>();
	}
}
