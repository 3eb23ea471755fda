/*
 * Describes the talk-read response: result holds a mission status, a present count, an optional
 * reward and a view-mode code. The code is stored as an int and exposed through the ResultViewMode
 * property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 協力クエストの会話既読
public class CoopTalkReadModel : BaseModel
{
	public static string URL = "ajax/coop/talkread";

	public Param result = new Param();

	public enum ResultViewMode
	{
		None,
		SelectLocation,
		SelectDiffcult,
		SelectQuest,
	}

	public class CoopTalkReadPostParameter
	{
		public int qid;
	}

	[Serializable]
	public class Param
	{
		public BaseModel.MissionStatus missionStatus;
		public int presentNum;
		/// <summary>
		/// A plain cast: codes 0 to 3 map to the named modes in declaration order.
		/// </summary>
		public CoopTalkReadModel.ResultViewMode ResultViewMode { get { return (CoopTalkReadModel.ResultViewMode)resultViewMode; } }
		public int resultViewMode;
		public QuestCompleteModel.SubMissionReward.ClearIds.Info reward;
	}
}
