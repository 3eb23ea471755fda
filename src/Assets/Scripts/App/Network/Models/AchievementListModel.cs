/*
 * Response of the achievement list request at URL, split into achievements not yet uploaded and
 * already uploaded; both lists start empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 実績一覧
public class AchievementListModel : BaseModel
{
	public static string URL = "ajax/achievement/list";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<AchievementModel.Param> notUploaded = new List<AchievementModel.Param>();
		public List<AchievementModel.Param> uploaded = new List<AchievementModel.Param>();
	}
}
