/*
 * Holds one area's data in result. The raw int and string fields are turned into enums, flags and
 * Unity vectors by read-only properties. Per-difficulty progress lives in modeDataArray, and
 * OpenQuestMode, the clear-status checks and IsMultiAreaEvent all feed ClampDifficulty, which
 * picks the difficulty the area allows. IsMultiAreaEvent, IsMultiWarpAreaEvent and GetFirstArea
 * read the global GlobalDataManager singleton, so its current world and warp list must be set
 * before they are called. The static helpers build asset paths from a zero-padded area folder
 * name.
 */
using System;
using UnityEngine;

/// <summary>
/// エリア情報
/// </summary>
public class AreaModel : BaseModel 
{
	/// <summary> 報酬の種類 </summary>
	public enum RewardTypeIndex
	{
		/// <summary>
		/// Numbering starts at 1, so Gold is 2 and Soul is 9, and a stored 0 maps to no named
		/// member.
		/// </summary>
		Card = 1,	// カード
		Gold,		// ゴールド
		Eather,		// 体力
		Mate,		// 仲間
		Crystal,	// 魔法石
		Weapon,		// 武器
		Building,	// 建物
		Item,		// アイテム
		Soul,		// ソウル
	}

	/// <summary>
	/// 地域情報
	/// </summary>
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Values 0 to 4 are progress states and 10 to 12 are system states; the clear checks below
		/// rely on this numeric split.
		/// </summary>
		public enum Status{
			Lock = 0,		// ロック中
			New,			// 解放したばかりで未発見
			Normal,			// 発見済み
			Cleared,		// クリア済み
			HardCleared,	// ハードもクリア済み
			
			// システムエリアステータス
			Closed = 10,	// 未実装
			UpdateRequired,	// 新しいバージョンへのアップデートが必要です
			Reserved,		// 予約中
		}

		/// <summary>
		/// Hard is 1 and Nightmare jumps to 3, so Extra and Extreme become 4 and 5, and the value 2
		/// has no name.
		/// </summary>
		public enum Difficulty
		{
			Normal = 0,
			Hard,
			Nightmare = 3,
			Extra,		// 値は src/ から不明
			Extreme,	// 値は src/ から不明
		}

		public enum NextType
		{
			None = 0,
			Difficulty,
			Warp,
		}

		/// <summary>
		/// カメラ位置情報
		/// </summary>
		public class CameraInfo
		{
			public float posX;
			public float posY;
			public float posZ;
			public float rotX;
			public float rotY;
			public float rotZ;
			
			/// <summary>
			/// Each read builds a new Vector3 from the six float fields.
			/// </summary>
			public Vector3 pos { get { return new Vector3(posX, posY, posZ); } }
			public Vector3 rot { get { return new Vector3(rotX, rotY, rotZ); } }
		}

		/// <summary>
		/// 近い時の角度と遠い時の角度
		/// </summary>
		public class CameraAngle
		{

			public CameraInfo distantCamera;
			public CameraInfo nearCamera;
		}

		[Serializable]
		public class EventData
		{
			public int appear;
		}
		
		[Serializable]
		public class EventBalloonData
		{
			public float iconPosX;
			public float iconPosY;
			public string iconName = string.Empty;

			/// <summary>
			/// Builds a new Vector2 from the icon position on each read.
			/// </summary>
			public Vector2 GetPos { get { return new Vector2(iconPosX, iconPosY); } }
		}

		/// <summary>
		/// Raw server date shape. Only date is used, by endDateUTC; timezone_type and timezone are
		/// ignored there.
		/// </summary>
		[Serializable]
		public class WcatDateTime
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}
		
		// メインエリアの進捗情報
		[Serializable]
		public class AreaModeParam
		{
			public int mode;
			public int percent;
			public int enemyMinLevel;
			public int enemyMaxLevel;
			public PresentModel.Param compRewardData = new PresentModel.Param();
			
			/// <summary>
			/// True only when percent is exactly 100, so 99 or 101 both count as incomplete.
			/// </summary>
			public bool IsComplete()
			{
				return percent == 100;
			}
		
			/// <summary>
			/// Plain cast with no range check, so an unlisted mode such as 2 yields an unnamed
			/// Difficulty value.
			/// </summary>
			public Difficulty Mode { get { return (Difficulty)mode; } }
		}

		public int appear;
		public int areaId = -1;
		public EventData eventData;
		public EventBalloonData eventBalloon;
		public int chapterType;
		/// <summary>
		/// When eventData is present its appear value replaces the top-level appear field entirely,
		/// even if it is 0.
		/// </summary>
		public int Appear
		{
			get {
				if(eventData != null) {
					return eventData.appear;
				}
				else {
					return this.appear;
				}
			}
		}
		public string name = string.Empty;
		// Wcat通信用
		public string title { get { return name; } }
		public int posX;
		public int posY;
		public Vector2 Pos { get{ return new Vector2( posX, posY ); } }
		/// <summary>
		/// Size defaults to 1024 by 1024 when not supplied.
		/// </summary>
		public int sizeX = 1024; 
		public int sizeY = 1024; 
		public Vector2 Size { get{ return new Vector2( sizeX, sizeY ); } }
		public string eventIconName = string.Empty;
		public int eventIconPosX;
		public int eventIconPosY;
		public Vector2 eventIconPos { get { return new Vector2( eventIconPosX, eventIconPosY ); } }
		/// <summary>
		/// Defaults to 1, so HasEventBalloon is true unless the data sets another value.
		/// </summary>
		public int hasEventBalloon = 1;
		public CameraAngle cameraAngle;
		public int areaStatus;
		public Status AreaStatus { get { return (Status)areaStatus; } }
		/// <summary>
		/// True for raw status 3 up to 9, which covers Cleared and HardCleared. For example, Normal
		/// (2) gives false, and Closed (10) gives false even though it is numerically larger.
		/// </summary>
		public bool hasAreaCleard { get { return ( 3 <= (int)AreaStatus && (int)AreaStatus < (int)Status.Closed ); } }
		/// <summary>
		/// The same window starting at 4, so only HardCleared among named statuses passes; Cleared
		/// (3) gives false.
		/// </summary>
		public bool hardAreaCleard { get { return ( 4 <= (int)AreaStatus && (int)AreaStatus < (int)Status.Closed ); } }
		public bool IsAreaCloseStatus { get { return AreaStatus == Status.Closed || AreaStatus == Status.UpdateRequired; } }
		
		public int normalPercent = 0;
		public string normalRewardName;
		public int normalRewardType;
		public RewardTypeIndex NormalRewardType { get { return (RewardTypeIndex)normalRewardType; } }
		public int normalRewardId = 0;
		public int normalRewardNum = 0;
		
		public int hardPercent = 0;
		public string hardRewardName;
		public int hardRewardType;
		public RewardTypeIndex HardRewardType { get { return (RewardTypeIndex)hardRewardType; } }
		public int hardRewardId = 0;
		public int hardRewardNum = 0;		
		
		public int nightmarePercent = 0;
		public string nightmareRewardName;
		public int nightmareRewardType;
		public RewardTypeIndex NightmareRewardType { get { return (RewardTypeIndex)nightmareRewardType; } }
		public int nightmareRewardId = 0;
		public int nightmareRewardNum = 0;		
		
		public bool recommendUpdate;
		public int eventFlag;
		/// <summary>
		/// Any nonzero eventFlag counts as an event.
		/// </summary>
		public bool IsEvent { get { return eventFlag != 0; } }
		public bool HasEventBalloon { get { return hasEventBalloon == 1; } }
		public QuestListModel.Param questList = new QuestListModel.Param();

		public System.Collections.Generic.List<AreaModeParam> modeDataArray = new System.Collections.Generic.List<AreaModeParam>();
		/// <summary>
		/// Returns the highest mode in modeDataArray, starting from 0, so an empty list or only
		/// negative modes gives Normal. For example, modes [0, 1, 3] give Nightmare.
		/// </summary>
		public Difficulty OpenQuestMode
		{
			get {
				int result = 0;
				for(int i = 0; i < modeDataArray.Count; i++) {
					int mode = modeDataArray[i].mode;
					if(result < mode) {
						result = mode;
					}
				}
				return (Difficulty)result;
			}
		}

		/// <summary> 複数の難易度を持つかどうか </summary>
		public bool IsHaveModeChange { get { return modeDataArray.Count > 1; } }

		public int chapterFlag = 1;	// 無い場合に備え有効状態を初期値に
		/// <summary> 現在の章状態が有効かどうか </summary>
		public bool IsChapterEnabled { get { return chapterFlag == 1; } }	// 有効かどうか
		/// <summary> 協力ステージかどうか 複数のエリアで1つしクエストの配置があったりする特殊なエリアかどうか </summary>
		public bool IsMultiAreaEvent
		{
			// True for an event area that either points to another area through Appear, or is
			// pointed to by some area in the current world. This requires m_CurrentWorld.areas to
			// be available.
			get
			{
				return IsEvent && (Appear > 0 || Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(a =>
				{
					return a.Appear == areaId;
				}) != null);
			}
		}
		/// <summary> 協力ステージかどうか 複数のエリアで1つしクエストの配置があったりする特殊なエリアかどうか であり、ランタスティック時の報酬受取場所ワープポイントではないもの </summary>
		public bool IsMultiWarpAreaEvent
		{
			get
			{
				// True for an event area whenever the global warp button list has any entry.
				return IsEvent && Singleton<GlobalDataManager>.I.m_warpIdBtnList.Count > 0;
			}
		}
		/// <summary>
		/// Follows the Appear links until it reaches an area whose Appear is 0 or less. If a linked
		/// id is missing from the current world, it falls back to this area. For example, area 12
		/// with Appear 10 and area 10 with Appear 0 returns area 10.
		/// </summary>
		public AreaModel.Param GetFirstArea() {
			AreaModel.Param target = this;
			while( target.Appear > 0 ) {
				target = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(a => a.areaId == target.Appear);
				if(target == null) {
					return this;
				}
			}
			return target;
		}
		
		/// <summary>
		/// Takes the first entry whose mode matches and returns its percent, or 0 when no entry has
		/// that mode.
		/// </summary>
		public int GetAreaModeProgress(Difficulty difficulty)
		{
			AreaModeParam targetMode = null;
			for (int i = 0; i < this.modeDataArray.Count; i++) 
			{
				AreaModeParam tmpMode = this.modeDataArray[i];
				if (tmpMode.mode == (int)difficulty)
				{
					targetMode = tmpMode;
					break;
				}
			}
			if (targetMode == null) return 0;
			return targetMode.percent;
		}
		
		/// <summary>
		/// First caps the request at OpenQuestMode, then lowers it by clear status. For example, a
		/// Nightmare request with OpenQuestMode Hard becomes Hard, and then Normal if the area is
		/// not cleared. With OpenQuestMode Nightmare and status Cleared (3), hardAreaCleard fails
		/// and hasAreaCleard holds, giving Hard. Extra and Extreme pass the switch unchanged.
		/// </summary>
		public Difficulty ClampDifficulty(Difficulty testDifficulty)
		{
			Difficulty res = testDifficulty <= OpenQuestMode ? testDifficulty : OpenQuestMode;

			switch (res) {
			case Difficulty.Normal:
				break;

			case Difficulty.Hard:
				if (!(hasAreaCleard)) {
					res = Difficulty.Normal;
				}
				break;

			case Difficulty.Nightmare:
				if (!(hardAreaCleard)) {
					res = hasAreaCleard ? Difficulty.Hard : Difficulty.Normal;
				}
				break;
			}

			// For multi-area events the result is capped again at OpenQuestMode.
			if (IsMultiAreaEvent) {
				res = res > OpenQuestMode ? OpenQuestMode : res;
			}

			return res;
		}

		/// <summary>
		/// 全ての難易度の進捗が完了しているかどうか
		/// </summary>
		public bool IsNormalAreaComplete
		{
			get
			{
				// An area with no mode data is never reported complete.
				if (modeDataArray.Count <= 0)
				{
					return false;
				}
	
				for (int i = 0; i < modeDataArray.Count; i++)
				{
					if (modeDataArray[i].IsComplete() == false)
						return false;
				}
	
				return true;
			}
		}

		public string runeDriverChapterImg = string.Empty;
		public string runeDriverBannerImg = string.Empty;
		public string releaseSystemTxt = string.Empty;
		
		/// <summary>ルーン突破関連</summary>
		public string runeDriverBadgeImg = string.Empty;
		/// <summary>ルーン突破関連バッジテキスト</summary>
		public string runeDriverBadgeTxt = string.Empty;
		/// <summary>
		/// Keyed on the image name only; the badge text is not checked.
		/// </summary>
		public bool HasRuneDriverBadge { get { return !string.IsNullOrEmpty(this.runeDriverBadgeImg); } }

		public WcatDateTime endDate = new WcatDateTime();
		/// <summary>
		/// Missing endDate or an empty date yields DateTime.MaxValue, so such an area never looks
		/// expired. Otherwise DateTime.Parse reads the string with the current culture and throws
		/// FormatException on text it cannot read.
		/// </summary>
		public DateTime endDateUTC
		{
			get{
				if(endDate == null || string.IsNullOrEmpty(endDate.date)) {
					return DateTime.MaxValue;
				}

				return DateTime.Parse(endDate.date);
			}
		}
	}

	/// <summary>
	/// Pads the id to at least three digits and appends the suffix: 5 with "_a" gives "005_a", 1234
	/// gives "1234", and -5 gives "-005".
	/// </summary>
	public static string GetAreaFolderName(int areaId, string suffix) { return string.Format("{0:D3}{1}", areaId, suffix); }

	/// <summary>
	/// Every per-area helper below nests its file under "Area/" plus that folder name. The Common,
	/// Event, Exclusive, Reception and Location helpers use fixed folders instead.
	/// </summary>
	public static string GetImageBGPath(int areaId, string suffix) { return string.Format("Area/{0}/bg.png", GetAreaFolderName(areaId, suffix)); }
	public static string GetImageSeaDepthPath(int areaId, string suffix) { return string.Format("Area/{0}/SeaDepth.png", GetAreaFolderName(areaId, suffix)); }
	public static string GetImageSeaDepthPath(int areaId, string suffix, string difficulty) { return string.Format("Area/{0}/SeaDepth_{1}.png", GetAreaFolderName(areaId, suffix), difficulty); }
	public static string GetImageMapPath(int areaId, string suffix) { return string.Format("Area/{0}/map.png", GetAreaFolderName(areaId, suffix)); }
	public static string GetImageMapPath(int areaId, string suffix, string difficulty) { return string.Format("Area/{0}/map_{1}.png", GetAreaFolderName(areaId, suffix), difficulty); }
	public static string GetImageMapPathByName(int areaId, string suffix, string name) { return string.Format("Area/{0}/{1}.png", GetAreaFolderName(areaId, suffix), name); }
	public static string GetImageHolizonPath(int areaId, string suffix) { return string.Format("Area/{0}/horizon.png", GetAreaFolderName(areaId, suffix)); }
	public static string GetImageHolizonPath(int areaId, string suffix, string name) { return string.Format("Area/{0}/horizon_{1}.png", GetAreaFolderName(areaId, suffix), name); }
	public static string GetImageIconPath(int areaId, string suffix, string iconName) { return string.Format("Area/{0}/{1}.png", GetAreaFolderName(areaId, suffix), iconName); }
	public static string GetCommonImageAssetPath (string name) { return string.Format("Area/Common/{0}.png", name); }
	public static string GetEventImageAssetPath (string name) { return string.Format("Area/Event/{0}.png", name); }
	public static string GetExclusiveImageAssetPath (string name) { return string.Format("TexturesDL/Area/Exclusive/{0}.png", name); }

	public static string GetPrefabPath(int areaId, string suffix, string prefabName) { return string.Format("Area/{0}/{1}.prefab", GetAreaFolderName(areaId, suffix), prefabName); }
	public static string GetReceptionPrefabPath(string prefabName) { return string.Format("OutGame/Area/Reception/{0}.prefab", prefabName); }
	public static string GetAreaLocationAssetPath(string prefabName) { return string.Format("Location/Prefab/UI/UI_AreaLocation{0}.prefab", prefabName); }

	/// <summary>
	/// Created empty, so result is non-null before any data is filled in.
	/// </summary>
	public Param result = new Param();
}
