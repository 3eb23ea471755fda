/*
 * Wraps one coop mission as a location for the portal UI, with an optional parent/child hierarchy
 * and its difficulties sorted hardest first. Whether the mission is an event mission is fixed at
 * construction. The event-only accessors cast to the event mission type only when that flag is
 * set, and otherwise return an empty string, zero, null or Vector2.zero. Status, quest lists and
 * ids are derived from the difficulty models, while raid boss and monthly boss data come from the
 * owner's shared event model and are matched to this location by location id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CoopPortal;

namespace CoopPortal
{
	public class LocationModel : ModelBase
	{
		public const int DefaultLocationId = -1;

		/// <summary>
		/// Filled only through SetParent on each child. A location with children derives its status
		/// from them instead of from its own difficulties.
		/// </summary>
		public List<LocationModel> Children = new List<LocationModel>();
		
		// コード上では"event"は利用できないキーワードのため変える
		// 分けて処理を書きたいわけではないので簡易的な条件としている
		private bool m_IsEventLocation = false ;
		public bool IsEventLocation { get { return m_IsEventLocation; } }

		private DifficultModel[] m_DifficultList;
		public DifficultModel[] DifficultList { get { return m_DifficultList; } }
		
		public string BannerImageName { get { return LocationData.bannerImg ;} }
		public string BannerImagePath { get { return AreaModel.GetEventImageAssetPath(this.BannerImageName); } }

		public string EventLimmitTimeInfo{
			get { return this.IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).limitTimeInfo : string.Empty ;}
		}

		// ブースト
		public int HasBoostCampaign{
			get { return this.IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).hasBoostCampaign : 0 ;}
		}

		// 紹介ページリンク
		public string HelpURL {
			get {return IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).newsUrl : string.Empty;}
		}
		public string HelpIconName { get{ return IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).newsUrlIcon : string.Empty;} }
		public Vector2 HelpOffset { get{ 
			return IsEventLocation ?
				new Vector2 (((CoopQuestModel.EventMission)LocationData).newsPosX, ((CoopQuestModel.EventMission)LocationData).newsPosY) :
				Vector2.zero;
		} }

		// イベント用のロケーション 背景画像
		public List<string> LocationBGPaths { 
			get { return IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).GetImageAssetPaths () : null; }
		}
		
		public string LocationPrefabPath {
			get {return IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).GetPrefabAssetPath () : string.Empty;}
		}
		

		// イベント内容(イベントID、イベント開催状況、特設バナーのパス)を持っている
		public EventModel Event {get{ return m_Owner.Event ;}}

		public string DifficultCampaignStampPath {
			get {return IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).campaignDifficultStampPath : string.Empty;}
		}
		public global::LocationModel.EventStatusParam EventResourceData{
			get{ return IsEventLocation ? ((CoopQuestModel.EventMission) LocationData).eventStatus : null ;}
		}
		public global::LocationModel.EventTradeShop EventTradeShop{
			get { return IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).eventTradeShop : null ;}
		}
		public global::LocationModel.PassiveItemInfo PassiveItemInfo{
			get { return IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).passiveItemInfo : null ;}
		}

		public string CampaignStampName {get { return 
				IsEventLocation ? ((CoopQuestModel.EventMission)LocationData).campaignDifficultStampName : string.Empty; } }
		public string NoOffsetCampaignStampPath { get { return 
				string.IsNullOrEmpty(CampaignStampName) ? string.Empty : CoopQuestModel.EventMission.GetNoOffsetCampaignStampPath(CampaignStampName); } }

		public LocationModel(ModelManager owner, CoopQuestModel.Mission locationData, DifficultModel[] difficults)
		: base(owner)
		{
			LocationData = locationData;
			// Decided once from the runtime type of the mission; the event-only accessors rely on
			// this flag before casting.
			m_IsEventLocation = locationData is CoopQuestModel.EventMission;
			m_DifficultList = SortDifficultList(difficults);
		}
	
		public string Name { get { return LocationData.name ;} }
		
		public bool IsLocked { get { return LocationData.IsLocked ;} }
		public string LockedMessage { get { return LocationData.lockDescription ;} }
		
	    public CoopQuestModel.Mission LocationData{ get; private set; }

		public int CategoryId { get { return LocationData.category;} }

		// 追加イベントボタン情報(イベント固有)
		public List<AdditionalEventButtonInfo>EventButtonInfo { get { return LocationData.eventButtonInfo; } }



		public LocationModel Parent { get; private set; }
		
		/// <summary>
		/// Links both directions at once. The Children list does not check for duplicates, so
		/// calling this twice with the same parent adds this location twice.
		/// </summary>
		public void SetParent(LocationModel parent)
		{
			this.Parent = parent;
			parent.Children.Add(this);
		}
		
		/// <summary>
		/// Copies the input into a new list, so the caller's array keeps its order. The comparer b
		/// minus a orders by descending Difficulty; for example, 1,3,2 becomes 3,2,1.
		/// </summary>
		private DifficultModel[] SortDifficultList(DifficultModel[] difficults)
		{
			List<DifficultModel> difficultyList = new List<DifficultModel>(difficults);
			difficultyList.Sort((DifficultModel a, DifficultModel b) =>
			{
				return b.Difficulty - a.Difficulty;
			});
			return difficultyList.ToArray();
		}

		/// <summary>
		/// Returns New when this location is unlocked and has a new difficulty, otherwise
		/// ClearedComplete when every difficulty is cleared, otherwise Normal. For a parent,
		/// newness counts only unlocked children, and clearing covers all the children's
		/// difficulties together. For example, children holding cleared, cleared and uncleared
		/// difficulties give Normal. With no difficulties at all, isAllCleared is false, so the
		/// result is never ClearedComplete.
		/// </summary>
		public global::QuestModel.Param.Status GetStatus()
		{
			global::QuestModel.Param.Status status = global::QuestModel.Param.Status.Normal;

			bool isNewExist;
			bool isAllCleared;
			if( Children.Count > 0 )
			{
				// エリア解放通知済みかチェック
				isNewExist = Children.Any((c) => { return ! c.IsLocked && c.DifficultList.Any((d) => { return d.IsNew(); }); });
				List<DifficultModel> difficultyList =Children.SelectMany((c) => { return c.DifficultList; }).ToList();
				isAllCleared = (difficultyList.Count > 0) && difficultyList.All((d) => { return d.IsCleared(); });
			}
			else
			{
				// エリア解放通知済みかチェック
				isNewExist = m_DifficultList.Any((d) => { return d.IsNew(); });
				// 遊べる難易度が全てクリアしているかチェック
				isAllCleared = (m_DifficultList.Length > 0) && m_DifficultList.All((d) => { return d.IsCleared(); });
			}

			if (isNewExist && !IsLocked)
			{
				status = global::QuestModel.Param.Status.New;
			}
			else if (isAllCleared)
			{
				status = global::QuestModel.Param.Status.ClearedComplete;
			}
			return status;
		}

		public string GetHelpIconImagePath() { 
			if (!IsEventLocation) { return string.Empty; }
			if (string.IsNullOrEmpty(HelpIconName)) { return string.Empty; }
			return global::LocationModel.Param.GetNewsIconImagePath(HelpIconName);
		}


		/// <summary>
		/// Concatenates quest ids difficulty by difficulty in the sorted, hardest-first order; ids
		/// repeated across difficulties are kept.
		/// </summary>
		public int[] GetQuestIdList()
		{
			List<int> result = new List<int>();
			for (int i = 0; i < m_DifficultList.Length; i++)
			{
				result.AddRange(m_DifficultList[i].QuestList.Select((QuestModel q) => { return q.QuestId; }).ToArray());
			}
			return result.ToArray();
		}
		
		
		// isIgnoreTalk：会話イベントを含めるかどうか

		public QuestModel[] GetQuestList(bool isIgnoreTalk)
		{
			List<QuestModel> resultAll = new List<QuestModel>();
			for (int i = 0; i < m_DifficultList.Length; i++)
			{
				// 会話イベントは除去して返す
				QuestModel[] result =
					m_DifficultList[i].QuestList
									.Where((QuestModel q) => {return ! q.IsTalk || ! isIgnoreTalk;})
									.ToArray();
				resultAll.AddRange(result);
			}
			return resultAll.ToArray();
		}

		//  ロケーションに従属するRaidBossデータが存在しているかどうか
		public EventRaidBossData GetRaidBossData() {
			if (!m_Owner.Event.HasRaidBoss) {
				return null;
			}
			EventRaidBossData raidBossData = m_Owner.Event.RaidBoss;
			// 返却用の情報のチェック
			if (!raidBossData.IsValidData()) {
				return null;
			}
			if (raidBossData.Data.locationId != LocationData.locationId) {
				return null;
			}
			return raidBossData;
		}

		/// <summary>
		/// Same matching as the raid boss: null unless the shared monthly boss has a record whose
		/// location id equals this mission's.
		/// </summary>
		public Assets.App.Scripts.UI.Coop.Model.EventMonthlyBossData GetMonthlyBossData(){
			var monthlyBoss = m_Owner.Event.MonthlyBoss;
			if(monthlyBoss == null || monthlyBoss.Data == null){
				return null;
			}

			return monthlyBoss.Data.locationId == LocationData.locationId ? monthlyBoss : null;
		}

		// イベントリソース更新
		public void UpdateEventStatusData(global::LocationModel.EventStatusParam updatedEventStatus) {
			if (IsEventLocation) {
				var evMision = (CoopQuestModel.EventMission)LocationData;
				if (evMision != null) {
					evMision.eventStatus = updatedEventStatus;
				}
			}
		}

		/// <summary>
		/// Copies only the id, name, banner image and limit time text; for a non-event location the
		/// limit time text is empty.
		/// </summary>
		public LocationEventModel.Param ToGlobalEventLocationModel() {
			LocationEventModel.Param locationEvent = new LocationEventModel.Param();
			locationEvent.locationId = this.LocationData.locationId;
			locationEvent.name = this.Name;
			locationEvent.bannerImg = this.BannerImageName;
			locationEvent.limitTimeInfo = this.EventLimmitTimeInfo;
			return locationEvent;
		}
		public global::LocationModel.Param ToGlobalLocationModel() {
			global::LocationModel.Param data = new global::LocationModel.Param();
			data.locationId = LocationData.locationId;
			data.name = Name ;
			return data ;
		}

		// 指定された難易度に当てはまる情報を取得
		public DifficultModel GetDifficultModel(int diffuculty) {
			var model = this.DifficultList
									.Where(d => d.Difficulty == diffuculty)
									.FirstOrDefault();
			return model;
		}

		/// <summary>
		/// Builds a plain, non-event mission that carries just the id, name and game type, so the
		/// event-only accessors of the result return their empty values.
		/// </summary>
		public static LocationModel CreateFromGlobalData( ModelManager owner, global::LocationModel.Param data, DifficultModel[] difficults, CoopManager.GameType gameType ){
			CoopQuestModel.Mission _new = new CoopQuestModel.Mission();
			_new.locationId = data.locationId;
			_new.name = data.name;
			_new.gt = (int)gameType;
			
			LocationModel retVal = new LocationModel(owner, _new, difficults);
			return retVal;
		}
	}
}
