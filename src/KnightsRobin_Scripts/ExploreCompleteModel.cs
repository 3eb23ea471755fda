/*
 * Describes the response to completing an exploration: a reward summary plus the updated cards,
 * weapons, items, explores, status and fragments. Also defines the send shape, which carries dn
 * and a cancel flag.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 探索の　結果 (受注)
/// </summary>
public class ExploreCompleteModel : BaseModel
{
	/// <summary>
	/// Members take the values 0, 1 and 2 in declaration order.
	/// </summary>
	public enum Rank
	{
		/// <summary>
		/// 失敗
		/// </summary>
		Fail,
		/// <summary>
		/// 成功
		/// </summary>
		Success,	
		/// <summary>
		/// 大成功
		/// </summary>
		GrateSuccess,		
	}
	
	[Serializable]
	public class ExploreReward
	{
		public int rank;
		public int getMoney;
		public int getSoul;

		public List<int> getItems = new List<int>();

		/// <summary>
		/// string
		/// </summary>
		public List<string> getCards = new List<string>();

		/// <summary>
		/// string
		/// </summary>
		public List<string> getWeapons = new List<string>();

		public List<int> getOrnaments = new List<int>();

		public int questId;
		public int isQuest;
		/// <summary>
		/// Both conditions must hold: isQuest 1 with questId 0 still reports no quest.
		/// </summary>
		public bool HasQuest { get{ return isQuest == 1 && questId > 0; } }

		public int questEnvType;
		public ExploreCutScene.EnvType QuestEnvType
		{
			get
			{
				// Values not defined in EnvType fall back to plain instead of being cast to an
				// unnamed enum value.
				if (Enum.IsDefined(typeof(ExploreCutScene.EnvType), questEnvType)) {
					return (ExploreCutScene.EnvType)questEnvType;
				}
				
				return ExploreCutScene.EnvType.plain;
			}
		}
	}
	
	/// <summary>
	/// レスポンス
	/// </summary>
	public class Param
	{
		/// <summary>
		/// Every list and nested object starts as an empty instance rather than null.
		/// </summary>
		public ExploreReward retReward = new ExploreReward();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public AdvancedJobItemModel.Param advancedJobItemInfo = new AdvancedJobItemModel.Param();
		public List<QuestCompleteModel.UserCard> userCards = new List<QuestCompleteModel.UserCard>();
		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<ExBoardModel.Param> fragments = new List<ExBoardModel.Param>();
	}
	
	public static string URL = "ajax/explore/complete";
		
	public Param result = new Param();
}

/// <summary>
/// 探索　受注　送りつける
/// </summary>
public class ExploreCompleteSendParam
{
	public int dn;
	
	public int cancel;
}
