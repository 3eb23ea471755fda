/*
 * Result shape for the mission list: counts, paging, log state, int flags for existing, new and
 * cleared missions, their expiry times, an access token, recommended daily chain data, the mission
 * list and per-category counts. Expiry times keep the date string, timezone type and timezone
 * unparsed. recommendDailyInfo has no initializer, so it is null unless set.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownMissionListModel : BaseModel {
	public static string URL = "ajax/citymission/list";

	public class Param {
		public int userTownMissionNum = 0;							// ユーザーが受注しクリアしていない返上していないクエスト数
		public int pageNumMax = 0;
		public bool isLog = false;									// ログタブに移動したかどうか
		public string logWarn = string.Empty;
		public int hasTownMission = 0;								// 挑戦中、攻略可能クエストがあるかどうか
		public int hasTownMissionNew = 0;							// 新規クエストがあるかどうか
		public int hasTownMissionClear = 0;							// クリア済み、未報酬のクエストがあるかどうか
		public WcatDateTime townMissionClearExpire = new WcatDateTime ();	// クエストのクリアの掲示期限
		public WcatDateTime townMissionNewExpire = new WcatDateTime ();		// 新規クエストの有効期限
		public string townMissionAccessToken = string.Empty;
		public RecommendDailyInfo recommendDailyInfo;							// 推奨デイリーのチェイン表示に必要な情報
		public int isEnableGetAll = 0;								// 全部受け取りボタンが押下可能な条件を満たしているか
		public int isQuestChallengeClear = 0;							// クリアしたクエストがあるかどうか
		public string questChallengeClearText = string.Empty;					// チャレンジクリア時の演出文言
		public string notification = string.Empty;
		public List<TownMissionModel.Param> userTownMissions = new List<TownMissionModel.Param>(); // ユーザー街クエスト一覧
		public List<CategorizedData> userTownCategorizedData = new List<CategorizedData>(); // カテゴリーデータ

		/// <summary>
		/// Alias over userTownMissions; both names reach the same list instance.
		/// </summary>
		public List<TownMissionModel.Param> townMissions {					// 以下、誤記対策
			get { return userTownMissions; }
		}

		/// <summary>
		/// True for any positive isQuestChallengeClear value, false for 0 or a negative one.
		/// </summary>
		public bool IsUnlocked { 
			get { 
				return isQuestChallengeClear > 0;
			} 
		}

		/// <summary>
		/// web apiの日時の構造体。
		/// </summary>
		public class WcatDateTime {
			public string date;
			public int timezone_type;
			public string timezone;
		}
		
		/// <summary>
		/// 推奨デイリーチェイン関連データ
		/// </summary>
		public class RecommendDailyInfo {
			/// <summary>
			/// targetLocations and linkList have no initializer and stay null unless set, so check
			/// them before iterating.
			/// </summary>
			public string[] targetLocations; // 進行中のデイリーチェインのロケーションID達
			public List<LinkList> linkList; // 受注すべきデイリーチェインのリンクリスト
			public class LinkList
			{
				public int linkType; // 依頼のタイプ
				public List<string> linkValues; // 依頼の値
			}
		}
		

		/** カテゴリーの種類。 */
		public enum Category {
			All    = 0,		// すべて
			Daily  = 1,		// 毎日
			Event  = 2,		// イベント
			Normal = 3,		// ノーマル
		}

		/// <summary>
		/// カテゴリ毎の数を示すデータクラス
		/// </summary>
		public class CategorizedData {
			public int num = 0;         // カテゴリの総数
			public int newNum = 0;      // カテゴリ内の新規クエストの件数
			public int clearNum = 0;    // カテゴリ内の報酬未獲得の件数
			public int beginnerNum = 0; // カテゴリ内の初級クエストの件数
		}
	}
	public Param result = new Param();
}
