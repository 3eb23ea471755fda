/*
 * Holds the endpoint paths and the request and response shapes for continuing a quest. The URL
 * properties choose the path from the current mode, testing coop before infinite dungeon before
 * plain quest, and the response Param carries the crystal count and the continue tokens.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestContinueModel : BaseModel
{
	public static string URL_ALL
	{
		get
		{
			// Coop takes precedence, so a coop session in an infinite dungeon still uses the coop
			// path.
			if (CoopManager.I.IsCoop)
			{
				return "ajax/coop/continueall";
			}
			else if (InGameManager.I.IsInfinite)
			{
				return "ajax/dungeon/continueall";
			}
			else
			{
				return "ajax/quest/continueall";
			}

		}
	}

	public static string URL_ONE
	{
		get
		{
			if (CoopManager.I.IsCoop)
			{
				return "ajax/coop2/continueone";
			}
			else if (InGameManager.I.IsInfinite)
			{
				return "ajax/dungeon/continueone";
			}
			else
			{
				return "ajax/quest/continueone";
			}
		}
	}

	public static string URL_ROD	{	get { return "ajax/coop2/raise";		}	}

	[System.Serializable]
	public class Param
	{
		public int crystal;
		public string ct = string.Empty;
		public List<QuestGenerateModel.UserContinueToken> userContinueTokens = new List<QuestGenerateModel.UserContinueToken>();
	}

	public Param result = new Param();
}

public class QuestContinueSendParam
{
	public int nowCrystal;
	public string qt = string.Empty;
	public string ct = string.Empty;
	/// <summary>
	/// -1 is the default target id and gameType until the caller sets them.
	/// </summary>
	public int targetUserId = -1;
	public string targetCt = string.Empty;
	public int gameType = -1;
}

public class QuestActionContinueSendParam
{
	public string qt = string.Empty;
	public string ct = string.Empty;
	public List<int> targetUserIds = new List<int>();
	public List<string> targetCts = new List<string>();
	public int gameType = -1;
}
