/*
 * Event board response: its quests, rewards, user status, board name, reset cost, the user's rank
 * and text for the screen. The list request and the seed-reset request both read this same result
 * shape, which is why both URLs live here.
 */
using System;
using System.Collections.Generic;

public class EventBoardListModel : BaseModel
{
	[Serializable]
	public class Param
	{
		[Serializable]
		public class Reward
		{
			public int type;

			public int id;

			public int num;

			public int rate;

			/// <summary>
			/// Raw per-reward value as received, kept as an int rather than converted to a bool.
			/// </summary>
			public int ignoreBoost;

			public int questId;

			public Refer.ItemType Type
			{
				get
				{
					// Casts the raw type number to Refer.ItemType without checking the range, so
					// an unknown number passes through as an undefined enum value.
					return (Refer.ItemType)this.type;
				}
			}
		}

		[Serializable]
		public class EventBoardText
		{
			public string needMoneyError;

			public string needEventMoneyName;

			public string beforeResetSeed;

			public string afterResetSeed;
		}

		public class EventBoardQuestParam : QuestModel.Param
		{
			/// <summary>
			/// Adds bounty-hunter data to the normal quest fields.
			/// </summary>
			public int bountyHunterMonsterId;

			public string bountyHunterRewardText;
		}

		public List<EventBoardListModel.Param.EventBoardQuestParam> quests = new List<EventBoardListModel.Param.EventBoardQuestParam>();

		public List<EventBoardListModel.Param.Reward> rewards = new List<EventBoardListModel.Param.Reward>();

		public UserStatusModel.Param userStatus = new UserStatusModel.Param();

		public string boardName = string.Empty;

		public int resetMoney;

		public int userEventBoardRank;

		public EventBoardListModel.Param.EventBoardText eventBoardText = new EventBoardListModel.Param.EventBoardText();
	}

	public static string GET_LIST_URL = "ajax/event-board/list";

	public static string RESET_LIST_URL = "ajax/event-board/reset-seed";

	public EventBoardListModel.Param result = new EventBoardListModel.Param();
}
