/*
 * Response of the area talk list at URL: a background image plus, for each difficulty mode, a list
 * of talks, each with a script name and a title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// エリアの会話一覧
public class AreaTalkModel : BaseModel
{
	// 難易度ごとの会話一覧
	public class TalkDataMode
	{
		public int mode;
		public List<TalkData> talkDataArray = new List<TalkData>();
	}
	public static string URL = "ajax/area/talklist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public string bgImg;
		public List<AreaTalkModel.TalkDataMode> talkDataModeArray = new List<AreaTalkModel.TalkDataMode>();
	}

	public class TalkData
	{
		public string scriptName;
		public string title;
	}
}
