using System;
using System.Collections.Generic;
using UnityEngine;

// エリアの会話一覧
public class AreaTalkModel : BaseModel
{
	public static string URL = "ajax/area/talklist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public string bgImg;
		public List<AreaTalkModel.TalkData> talkDataModeArray = new List<AreaTalkModel.TalkData>();
	}

	public class TalkData
	{
		public string scriptName;
		public string title;
	}
}
