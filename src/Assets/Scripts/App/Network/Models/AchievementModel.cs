/*
 * Wraps one achievement entry, identified only by its string id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 実績情報
public class AchievementModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public string id;	// 端末の実績サービスでの実績ID
	}
}
