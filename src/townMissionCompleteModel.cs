/*
 * Result after completing missions: refreshed user status, counts, paging, the mission list,
 * per-category counts and challenge-clear data. The advanced job item and roulette rewards default
 * to null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownMissionCompleteModel : BaseModel {
	public static string URL = "ajax/citymission/complete";

	public class Param {
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();	// ユーザー情報
		public int completeTownMissionNum = 0;	// クリアしたクエスト
		public int userTownMissionNum = 0;
		public int pageNumMax = 0;
		public List<TownMissionModel.Param> userTownMissions = new List<TownMissionModel.Param>(); // ユーザー街クエスト一覧
		public List<TownMissionListModel.Param.CategorizedData> userTownCategorizedData = new List<TownMissionListModel.Param.CategorizedData>(); // カテゴリーデータ
		public int isEnableGetAll = 0;			// クエストの請け取り状態
		public int isQuestChallengeClear = 0;	// クエストがクリアできたかどうか
		public string clearQuestChallengeId;	// クリアしたチャレンジのID
		public string questChallengeClearText = string.Empty;	// チャレンジクリア時の演出文言
		public QuestCompleteModel.ResultAdvancedJobItem advancedJobItemRewards = null; // 上級職アイテム報酬情報
		public RouletteModel.Param rouletteReward = null; //報酬として獲得したルーレットの情報

		/// <summary>
		/// Alias returning the same list instance as userTownMissions, so edits through either name
		/// reach one list.
		/// </summary>
		public System.Collections.Generic.List<TownMissionModel.Param> townMissions {	// 以下、誤記対策
			get { return userTownMissions; }
		}

		/// <summary>
		/// Any positive isQuestChallengeClear counts as unlocked, while 0 or a negative value does
		/// not.
		/// </summary>
		public bool IsUnlocked { 
			get { 
				return isQuestChallengeClear > 0;
			} 
		}

		/** 新上級職アイテムを獲得したかどうか */
		public bool HasAdvancedJobItem ()
		{
			// False when no rewards object exists; otherwise true only when the rewards are not
			// empty.
			return advancedJobItemRewards != null && !advancedJobItemRewards.IsEmpty;
		}
	}
	public Param result = new Param();
}
