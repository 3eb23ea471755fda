/*
 * Keeps the co-op portal's model state as a Unity component and tells bound views about changes
 * through ModelEventBase objects. StartPortal builds the collider, portal, user and filter models
 * and must run before the calls that use them; Update then ticks the portal, room and user models
 * each frame. RequestCoopQuestData fetches the quest list, and UpdateCoopQuestData rebuilds the
 * location, difficulty and quest models from it, restoring the earlier selection by id. The
 * selection methods keep location, difficulty and quest consistent and can mirror them into
 * GlobalDataManager.
 */
using System.Collections.Generic;
using System.Linq;
using App.Network;
using UnityEngine;
using Assets.App.Scripts.UI.Coop.Model;

namespace CoopPortal
{
	public class ModelManager : MonoBehaviour
	{
		/// <summary>
		/// Needs StartPortal to have run, since m_FrontalCollider is created there and stays null
		/// until then.
		/// </summary>
		public void SetFrontalCollider( bool isActive )
		{
			m_FrontalCollider.SetActive( isActive );
		}
		/// <summary>
		/// Unity calls this every frame. Each model is ticked only when it exists, which covers
		/// frames before StartPortal and any time without a room.
		/// </summary>
		void Update()
		{
			// モデル更新
			if (m_PortalModel != null)
			{
				m_PortalModel.Update();
			}
			if (m_Room != null)
			{
				m_Room.Update();
			}
			if (m_User != null)
			{
				m_User.Update();
			}
			
			// デバッグ用
			DebugUpdate();
		}
		
		// <summary>
		// インスタンス生成済みか
		// </summary>
		public bool HasLocation{ get{ return m_LocationList.Count > 0; } }

		public bool HasQuest{ get{ return m_QuestList.Count > 0; } }

		// <summary>
		// ロケーションを選択しているか
		// </summary>
		public bool HasSelectLocation{ get{ return m_CurrentSelectLocation != null; } }
		
		// <summary>
		// 難易度を選択しているか
		// </summary>
		public bool HasSelectDifficult{ get{ return m_CurrentSelectDifficulty != null; } }
		
		// <summary>
		// クエストを選択しているか
		// </summary>
		public bool HasSelectQuest{ get{ return m_CurrentSelectQuest != null; } }

		public bool HasRoom{ get{ return m_Room != null; } }
		
		/// <summary>
		/// m_PublicRoomList starts as an empty array, so this is true from the start and false only
		/// after SetPublicRoomList is given null.
		/// </summary>
		public bool HasPublicRoomList{ get{ return m_PublicRoomList != null; } }
		
		public bool IsInitialized{ get{ return m_Initialized; } }

		public PortalModel Portal{ get{ return m_PortalModel; } }
		public LocationModel[] LocationList{ get{ return m_LocationList.ToArray(); } }
		public QuestModel[] QuestList{ get{ return m_QuestList.ToArray(); } }
		public LocationModel CurrentLocation{ get{ return m_CurrentSelectLocation; } }
		public DifficultModel CurrentDifficult{ get{ return m_CurrentSelectDifficulty; } }
		public QuestModel CurrentQuest{ get{ return m_CurrentSelectQuest; } }
		public UserModel User{ get{ return m_User; } }
		public RoomModel Room{ get{ return m_Room; } }
		public PublicRoomModel[] PublicRoomList{ get{ return m_PublicRoomList; } }
		public RoomFilterModel RoomFilter{ get{ return m_RoomFilter; } }
		public SceneChangeListener SceneChangeListener{ get{ return m_SceneChangeListener; } }
		public EventModel Event{ get{ return m_EventData; } }
		public ConfigModel Config{ get{ return m_Config; } }
		public LocationCategoryData[] CategoryDataList{ get{ return m_CategoryDataList; } }
		public int CurrentLocationCategory{ get{ return m_CurrentSelectLocationListCategoryId; } }
		
		// <summary>
		// ポータルの開始
		// <param name="listener">シーン変更の受信</param>
		// </summary>
		public void StartPortal( SceneChangeListener listener )
		{
			//ローカル定義
			{
				// The collider, portal and filter models built here are used without null checks
				// by SetFrontalCollider, TryInitializeInvite and UpdateCoopQuestData, so this must
				// run before those.
				m_FrontalCollider = PortalFrontalCollider.Create();
				
				m_SceneChangeListener = listener;
				
				m_PortalModel = new PortalModel( this );
				m_PortalModel.Start();
				
				m_User = new UserModel( this );
				m_RoomFilter = new RoomFilterModel( this );
				
				// A positive stored category is consumed once: it becomes the current category and
				// the stored value is reset to 0, so a second StartPortal won't apply it again.
				// Zero or below keeps the current value.
				if( Singleton<GlobalDataManager>.I.LocationListCategory > 0 )
				{
					m_CurrentSelectLocationListCategoryId = Singleton<GlobalDataManager>.I.LocationListCategory;
					Singleton<GlobalDataManager>.I.LocationListCategory = 0;
				}
			}
		}


		/// <summary>
		/// Multicast delegate that Bind builds up with +=. This class never removes handlers, so
		/// binding the same handler twice makes it run twice for each event.
		/// </summary>
		private OnRecvModelEvent m_Reciver = null;

		public void Bind( OnRecvModelEvent reciver )
		{
			m_Reciver += reciver;
		}

		/// <summary>
		/// When nothing has been bound, the event is dropped and SaveDebugEventList is skipped too.
		/// Otherwise every bound handler gets the same event object.
		/// </summary>
		public void SendEventToView( ModelEventBase ev )
		{
			if( m_Reciver != null )
			{
				SaveDebugEventList( ev );
				m_Reciver( ev );
			}
		}
		
		// <summary>
		// PortalViewの開始の準備が済んだ通知
		// </summary>
		public void SetInitialized()
		{
			m_Initialized = true;
		}
		
		public void RequestCoopQuestData( System.Action< bool,CoopQuestModel.Param > onComplete )
		{
			CoopQuestModelSendParam sendParam = new CoopQuestModelSendParam();
			// The request runs as a coroutine on this component. A null response or any error
			// opens a Yes/No dialog showing the error, or Error.None when the response itself is
			// null. Yes repeats the whole request with the same onComplete, and No reports (false,
			// null). On success the lists are rebuilt before onComplete gets (true, result).
			StartCoroutine( 
				Singleton<NetworkManager>.I.RequestCoroutine<CoopQuestModelSendParam,CoopQuestModel>(
					"ajax/coop2/questlist",
					sendParam, ( coopQuestData ) => {
						if( coopQuestData == null || coopQuestData.Error != Error.None )
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog( 
								Dialog.Type.YesNo, coopQuestData != null ? coopQuestData.Error : Error.None, ( Dialog.Result sel ) =>  {
									if( sel == Dialog.Result.Yes ){
										RequestCoopQuestData( onComplete );
									}else{
										Util.SafeInvoke( onComplete, false, null );
									}
								}
							);
						}
						else
						{
							UpdateCoopQuestData( coopQuestData.result );
							Util.SafeInvoke( onComplete, true, coopQuestData.result );
						}
					}, string.Empty
				)
			);
		}

		/// <summary>
		/// Rebuilds every portal list from a server response while keeping the selection. The
		/// selection is saved as ids because the rebuild replaces all model objects; each id is
		/// then looked up again in the new lists. A null response returns before anything changes.
		/// </summary>
		public void UpdateCoopQuestData( CoopQuestModel.Param coopQuestModel )
		{
			if( coopQuestModel == null ){
				return;
			}

			// -1 marks no selection. Example: with location 10, difficulty 2 and quest 300
			// selected, location 10 is re-selected if it still exists. Difficulty 2 is restored
			// only if a location was found, since SetSelectDifficulty(int) needs one. Quest 300 is
			// restored if its id is still listed.
			int oldLocationId = HasSelectLocation ? CurrentLocation.LocationData.locationId : -1;
			int oldDifficult = HasSelectDifficult ? CurrentDifficult.Difficulty : -1;
			int oldQuestId = HasSelectQuest ? CurrentQuest.QuestId : -1;

			//初期化
			m_CurrentSelectLocation 	= null;
			m_CurrentSelectDifficulty 	= null;
			m_CurrentSelectQuest 		= null;
			
			ClearCoopModels();

			m_EventData = new EventModel( this, coopQuestModel );
			
			// Requires categoryDataList to be non-null, unlike the quest and mission lists, which
			// ParseCoopQuestList checks.
			m_CategoryDataList = coopQuestModel.categoryDataList.ToArray();

			
			// The fields themselves are the out arguments, so they point at new lists as soon as
			// ParseCoopQuestList starts.
			ParseCoopQuestList( coopQuestModel, out m_LocationList, out m_QuestList, out m_DifficultyList );
			
			if( oldLocationId != -1 ){
				SetSelectLocation( oldLocationId );
			}
			if( oldDifficult != -1 ){
				SetSelectDifficulty( oldDifficult );
			}
			if( oldQuestId != -1 ){
				SetSelectQuest( oldQuestId );
			}

			m_Config = new ConfigModel( this,
										coopQuestModel.enableOnlineMatch,
										coopQuestModel.changeChara,
										coopQuestModel.publishListOpen,
										coopQuestModel.publishListCount,
										coopQuestModel.stampNum,
										coopQuestModel.roomAssetPath );	//コンフィグの生成
			SendEventToView( new ChangeConfigEvent( m_Config ) );						//Configの反映


			m_RoomFilter.CheckAndResetChacedFilter();

			Singleton<GlobalDataManager>.I.SetNewBingoInfo( coopQuestModel.bingoInfo );

			Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem( coopQuestModel.advancedJobItemInfo );
			
			// The town mission token and both expiry dates are copied to the player status and
			// saved only for a non-empty token; an empty one leaves the stored values alone.
			if( coopQuestModel.townMissionAccessToken.Length >= 1 )
			{
				Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken 		= coopQuestModel.townMissionAccessToken;
				Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date 	= coopQuestModel.townMissionClearExpire.date;
				Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date 	= coopQuestModel.townMissionNewExpire.date;
				Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
			}
		}
		
		
		// <summary>
		// CoopQuestModelの追加
		// <param name="coopQuestModel">Serverから送られてきたクエストデータ</param>
		// <param name="outLocationList">ロケーションのリスト</param>
		// <param name="outQuestList">クエストのリスト</param>
		// <param name="outDifficultList">難易度のリスト</param>
		// </summary>
		public void ParseCoopQuestList( CoopQuestModel.Param coopQuestModel, 
										out List< LocationModel > outLocationList,
										out List< QuestModel > outQuestList, 
										out List< DifficultModel > outDifficultList )
		{
			// Builds new lists in three passes: quests first, then one location with its
			// difficulties for each normal mission and each event mission, then parent links. A
			// location's difficulties are the distinct Difficulty values of its quests, in
			// first-seen order. Example: quests at (loc 5, diff 1), (5, 2), (5, 1) and (6, 1) give
			// location 5 difficulty 1 with two quests and difficulty 2 with one. A location with
			// no quests gets no difficulties.
			outLocationList 	= new List<LocationModel>();
			outDifficultList	= new List<DifficultModel>();
			outQuestList 		= new List<QuestModel>();

			//	CoopQuestModelにあるのは、CoopQuestModel.Questのリスト
			if( coopQuestModel.coopQuests != null )
			{
				for( int i = 0; i < coopQuestModel.coopQuests.Count; i++ )
				{
					CoopQuestModel.Quest questData = coopQuestModel.coopQuests[i];
					string iconName = coopQuestModel.GetCampaignIconName( questData.campaignIconId );
					outQuestList.Add( new QuestModel( this, iconName, questData ) );
				}
			}

			//	ロケーションリストの解析
			if( coopQuestModel.coopLists != null )
			{
				for( int i = 0; i < coopQuestModel.coopLists.Count; i++ )
				{
					CoopQuestModel.Mission location = coopQuestModel.coopLists[ i ];
					List < DifficultModel > tmpDifficult = new List<DifficultModel>();

					//	Questリストから対象クエストを収集する
					List< int > difficultQuestList = new List<int>( outQuestList.Count );
					for( int j = 0; j < outQuestList.Count; j++ )
					{
						QuestModel quest = outQuestList[ j ];
						if( difficultQuestList.Contains( quest.Difficulty )){
							continue;
						}
						if( quest.LocationId != location.locationId ){
							continue;
						}
						difficultQuestList.Add( quest.Difficulty );
					}
					
					//	対象クエスト内にある難易度リストを精査し、指定Locationのそれを収集する
					//	Location.cooplistに難易度の概念がない以上、ここで生成するしかない
					for( int j = 0; j < difficultQuestList.Count; j++ )
					{
						int difficulty = difficultQuestList[ j ];
						// The playing count comes from the mission data through
						// GetTotalQuestNumInDifficulty, not from the quests array built next.
						int playingNumInMission = location.GetTotalQuestNumInDifficulty( difficulty );
						QuestModel[] quests = outQuestList.Where( o =>{
							return ( o.LocationId == location.locationId && o.Difficulty == difficulty );
						}).ToArray();
						tmpDifficult.Add( new DifficultModel( this, location.locationId, difficulty, playingNumInMission, quests ) );
					}
					
					// locationに収集した難易度リストを代入する
					outLocationList.Add( new LocationModel( this, location, tmpDifficult.ToArray() ) );
					
					//	全ロケーションの難易度リストに、指定ロケーションの難易度リストを登録する
					outDifficultList.AddRange( tmpDifficult );
				}
			}
			// Event missions go through the same steps after the normal ones. If both lists held
			// one locationId, there would be two LocationModels, and GetLocation would return the
			// normal one.
			if( coopQuestModel.coopEventLists != null )
			{
				for( int i = 0; i < coopQuestModel.coopEventLists.Count; i++ )
				{
					CoopQuestModel.EventMission location = coopQuestModel.coopEventLists[ i ];
					List < DifficultModel > tmpDifficult = new List<DifficultModel>();
					
					//	Questリストから対象クエストを収集する
					List< int > difficultQuestList = new List<int>( m_QuestList.Count );
					for( int j = 0; j < outQuestList.Count; j++ )
					{
						QuestModel quest = outQuestList[ j ];
						if( difficultQuestList.Contains( quest.Difficulty )){
							continue;
						}
						if( quest.LocationId != location.locationId ){
							continue;
						}
						difficultQuestList.Add( quest.Difficulty );
					}
					
					//	対象クエスト内にある難易度リストを精査し、指定Locationのそれを収集する
					//	Location.cooplistに難易度の概念がない以上、ここで生成するしかない
					for( int j = 0; j < difficultQuestList.Count; j++ )
					{
						int difficulty = difficultQuestList[ j ];
						int playingNumInMission = location.GetTotalQuestNumInDifficulty( difficulty );
						QuestModel[] quests = outQuestList.Where( o =>{
							return ( o.LocationId == location.locationId && o.Difficulty == difficulty );
						}).ToArray();
						tmpDifficult.Add( new DifficultModel( this, location.locationId, difficulty, playingNumInMission, quests ) );
					}
					
					// locationに収集した難易度リストを代入する
					outLocationList.Add( new LocationModel( this, location, tmpDifficult.ToArray() ) );
					
					//	全ロケーションの難易度リストに、指定ロケーションの難易度リストを登録する
					outDifficultList.AddRange( tmpDifficult );
				}
			}
			
			{
				//	データが出そろったところで、
				//	親子関係を解析する
				foreach( LocationModel loc in outLocationList ){
					// Runs once both passes are done, so a child can be a normal or an event
					// location. Each location whose id appears in a parent's childLocationIdList
					// gets SetParent with that parent.
					if( loc.LocationData.HasChild == false ){ continue; }
					var childList =  outLocationList.Where( c => loc.LocationData.childLocationIdList.Contains( c.LocationData.locationId ) ).ToList();
					foreach( LocationModel child in childList ){
						child.SetParent( loc );
					}
				}
			}
		}
		
		
		// <summary>
		// 募集停止からの復帰用、
		// クエストデータとロケーションデータを新規に登録する
		// 両方存在していない可能性があるので
		// </summary>
		public void CreateAndSetQuestIfNeed( CoopQuestModel.Mission locationData, CoopQuestModel.Quest questData )
		{
			//	個々のパターンは、Event/通常で違うので、
			//	ベースとしてここからデータを取り出してくる
			QuestModel quest = GetQuest( questData.questId );
			
			// Existing models are reused. Any model built here is not added to m_QuestList,
			// m_DifficultyList or m_LocationList, so GetQuest, GetDifficulty and GetLocation still
			// can't find it after it is selected.
			if( quest == null )
			{
				quest = new QuestModel( this, string.Empty, questData );
			}
			
			DifficultModel difficult = GetDifficulty( locationData.locationId, quest.Difficulty );
			if( difficult == null )
			{
				// A new difficulty starts with a playing count of 0 and holds only this quest. An
				// existing location found below keeps its own difficulty array without it.
				difficult = new DifficultModel( this, locationData.locationId, quest.Difficulty, 0, new QuestModel[]{ quest } );
			}

			LocationModel location = GetLocation( locationData.locationId );
			if( location == null )
			{
				location = new LocationModel( this, locationData, new DifficultModel[]{ difficult } );
			}
			
			SetSelectLocation( location, true );
			SetSelectDifficulty( difficult );
			SetSelectQuest( quest, true );
		}
		
		/// <summary>
		/// Works like the overload above, but builds missing models from global LocationModel.Param
		/// and QuestModel.Param data. It passes false, so GlobalDataManager's current location and
		/// quest are left as they are.
		/// </summary>
		public void CreateAndSetQuestIfNeed( global::LocationModel.Param locationData, global::QuestModel.Param questData, CoopManager.GameType gameType )
		{
			//	個々のパターンは、Event/通常で違うので、
			//	ベースとしてここからデータを取り出してくる
			QuestModel quest = GetQuest( questData.questId );
			
			if( quest == null )
			{
				quest = QuestModel.CreateFromGlobalData( this, questData );
			}
			
			DifficultModel difficult = GetDifficulty( locationData.locationId, quest.Difficulty );
			if( difficult == null )
			{
				// A new difficulty here uses 0 as its difficulty value rather than
				// quest.Difficulty.
				difficult = new DifficultModel( this, locationData.locationId, 0, 0, new QuestModel[]{ quest } );
			}

			LocationModel location = GetLocation( locationData.locationId );
			if( location == null )
			{
				location = LocationModel.CreateFromGlobalData( this, locationData, new DifficultModel[]{ difficult },gameType );
			}
			
			SetSelectLocation( location, false );
			SetSelectDifficulty( difficult );
			SetSelectQuest( quest, false );
		}
		
		
		// <summary>
		// 選択カテゴリの変更
		// UI側でキャッシュしておいて見せているような、余計な気を回させない
		// </summary>
		public void SetSelectLocationListCategory( int categoryId )
		{
			// ChangeLocationListEvent is sent only when the id changes, so repeated calls with the
			// same category send nothing.
			if( m_CurrentSelectLocationListCategoryId != categoryId )
			{
				m_CurrentSelectLocationListCategoryId = categoryId;
				SendEventToView( new ChangeLocationListEvent( this.LocationList, Event, CategoryDataList, CurrentLocationCategory ) );
			}
		}
		/// <summary>
		/// An unknown id selects null, which clears the location and, by default, the global
		/// current location.
		/// </summary>
		public void SetSelectLocation( int locationId, bool isUpdateGlobal = true )
		{
			SetSelectLocation( GetLocation( locationId ), isUpdateGlobal );
		}
		
		public void SetSelectLocation( LocationModel location, bool isUpdateGlobal )
		{
			m_CurrentSelectLocation = location;
			
			if( location == null )
			{
				if( isUpdateGlobal )
				{
					Singleton<GlobalDataManager>.I.m_CurrentLocation = null;
				}
				return;
			}
			
			//選択ロケーションに月替りボスがあった場合は、相方も選択しないといけない
			//当然、難易度も固定的に選ばないといけない
			EventMonthlyBossData monbuData = location.GetMonthlyBossData();
			// A location with monthly boss data selects its first difficulty and that difficulty's
			// first quest at once, so both arrays must be non-empty. The quest goes to
			// GlobalDataManager before the location does below.
			if( monbuData != null )
			{
				SetSelectDifficulty( location.DifficultList[ 0 ] );
				SetSelectQuest( m_CurrentSelectDifficulty.QuestList[ 0 ], isUpdateGlobal );
			}
			
			Singleton<CoopManager>.I.OnMissionSelected( location.LocationData );
			
			// <summary>
			// 包含するGlobalDataが変わるので、新規に登録する
			// </summary>
			if( isUpdateGlobal )
			{
				// Cleared first, then set to a new global model built from the selection; event
				// locations use the event variant.
				Singleton<GlobalDataManager>.I.m_CurrentLocation = null;
				if( m_CurrentSelectLocation.IsEventLocation )
				{
					Singleton<GlobalDataManager>.I.m_CurrentLocation = m_CurrentSelectLocation.ToGlobalEventLocationModel();
				}else{
					Singleton<GlobalDataManager>.I.m_CurrentLocation = m_CurrentSelectLocation.ToGlobalLocationModel();
				}
			}
		}
		
		public LocationModel GetLocation( int locationId )
		{
			for( int i = 0; i < m_LocationList.Count; i++ ){
				CoopQuestModel.Mission loc = m_LocationList[ i ].LocationData;
				if( locationId != loc.locationId ){
					continue;
				}
				return m_LocationList[ i ];
			}
			return null;
		}
		
		public void SetSelectDifficulty( int difficulty )
		{
			// Without a selected location this does nothing and the previous difficulty stays.
			// With one, an unknown difficulty value selects null.
			if( CurrentLocation == null ){
				return ;
			}
			int locationId = CurrentLocation.LocationData.locationId;
			
			SetSelectDifficulty( GetDifficulty( locationId, difficulty ) );
		}
		
		/// <summary>
		/// Uses the quest's own location rather than the current one, so the difficulty may belong
		/// to a location that isn't selected.
		/// </summary>
		public void SetSelectDifficultyFromQuestId( int questId )
		{
			QuestModel quest = GetQuest( questId );
			if( quest == null ){
				return ;
			}

			SetSelectDifficulty( GetDifficulty( quest.LocationId, quest.Difficulty ) );
		}
		
		public void SetSelectDifficulty( DifficultModel difficulty )
		{			
			m_CurrentSelectDifficulty = difficulty;
		}
		
		private DifficultModel GetDifficulty( int locationId, int difficulty )
		{
			// Both keys must match because difficulty values repeat across locations: difficulty 1
			// of location 5 and difficulty 1 of location 6 are separate models.
			for( int i = 0; i < m_DifficultyList.Count; i++ ){
				DifficultModel diff = m_DifficultyList[ i ];
				if( diff.LocationId != locationId ){
					continue;
				}
				if( diff.Difficulty != difficulty ){
					continue;
				}
				return diff;
			}
			return null;
		}
		
		public void SetSelectQuest( int questId, bool isUpdateGlobal = true )
		{
			SetSelectQuest( GetQuest( questId ), isUpdateGlobal );
		}
		
		public void SetSelectQuest( QuestModel quest, bool isUpdateGlobal )
		{
			m_CurrentSelectQuest = quest;
			
            // Clearing the quest in a monthly boss location also clears difficulty and location,
            // matching how SetSelectLocation fills both in for such locations. The nested call
            // ends because SetSelectLocation returns early for null.
            if (quest == null && m_CurrentSelectLocation != null && m_CurrentSelectLocation.GetMonthlyBossData() != null)
            {
                SetSelectDifficulty((DifficultModel)null);
                SetSelectLocation((LocationModel)null, isUpdateGlobal);
            }

			// 包含するGlobalDataが変わるので、新規に登録する
			if( isUpdateGlobal == false ){
				return;
			}

			if( m_CurrentSelectQuest != null )
			{
				Singleton<GlobalDataManager>.I.m_CurrentQuest = m_CurrentSelectQuest.ToGlobalQuest();
			}
			else
			{
				// With no quest, the global current quest becomes a new empty Param, not null.
				Singleton<GlobalDataManager>.I.m_CurrentQuest = new global::QuestModel.Param();
			}
			Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
		}

		public void SetSelectTalkQuest( int questId )
		{
			// Leaves the selection unchanged and only notifies the view, passing the quest's
			// IsNew() result as the event's IsNeedNotifyServer. An unknown id sends nothing.
			QuestModel quest = GetQuest( questId );
			if( quest == null ){
				return ;
			}
			
			SendEventToView( new SelectTalkQuestEvent( quest.QuestId, quest.TalkEventName, quest.IsNew() ) );
		} 
		
		public void RefreshQuestListView()
		{
			SendEventToView( new RefreshQuestListViewEvent( m_CurrentSelectDifficulty ) );
		}

		public QuestModel GetQuest( int questId )
		{
			for( int i = 0; i < m_QuestList.Count; i++ ){
				QuestModel quest = m_QuestList[ i ];
				if( quest.QuestId == questId ){
					return quest;
				}
			}
			
			return null;
		}
		
		private void ClearCoopModels()
		{
			m_QuestList.Clear();
			m_DifficultyList.Clear();
			m_LocationList.Clear();
		}
		//-----ロケーション選択↑

		//-----ルーム↓

		public void CreateRoom( OnlineMode mode )
		{
			m_Room = new RoomModel( this, mode );
		}
		
		public void ClearRoom()
		{
			m_Room = null;
		}

		public bool TryInitializeRetryQuest()
		{
			// The stored id is read and then cleared before it is checked, so it is used at most
			// once whether or not the quest can be set. A value of 0 or below means none.
			int retryQuestId = Singleton<GlobalDataManager>.I.CoopRetryQuestId;
			
			ClearRetryQuest();
			
			if( retryQuestId <= 0 ){
				return false;
			}
			
			return TrySetQuest( retryQuestId );
		}

		public void ClearRetryQuest()
		{
			Singleton<GlobalDataManager>.I.CoopRetryQuestId = -1;
		}
		
		public bool TryInitializeStartQuest()
		{
			int startQuestId = Singleton<GlobalDataManager>.I.CoopStartQuestId;
			ClearStartQuest();
			
			if( startQuestId <= 0 ){
				return false;
			}

			return TrySetQuest( startQuestId );
		}
		
		public void ClearStartQuest()
		{
			Singleton<GlobalDataManager>.I.CoopStartQuestId = -1;
		}

		public bool TryInitializeStartDifficult()
		{
			int startDifficultQuestId = Singleton<GlobalDataManager>.I.CoopStartDifficultFromQuestId;
			ClearStartDifficult();
			
			if( startDifficultQuestId <= 0 ){
				return false;
			}
			
			// true selects only the location and difficulty from the quest, leaving the quest
			// unselected.
			return TrySetQuest( startDifficultQuestId, true );
		}
		
		public void ClearStartDifficult()
		{
			Singleton<GlobalDataManager>.I.CoopStartDifficultFromQuestId = -1;
		}
		
		/// <summary>
		/// Fails without changing the selection when the quest, its location or its difficulty is
		/// missing, or when the location is locked. Example: quest 300 at location 5, difficulty 2
		/// selects location 5, then difficulty 2 of it, then quest 300, each through overloads that
		/// update GlobalDataManager.
		/// </summary>
		public bool TrySetQuest( int questId, bool selectDifficult = false )
		{
			QuestModel quest = GetQuest( questId );
			if( quest == null ){
				return false;
			}
			
			LocationModel locationModel = GetLocation( quest.LocationId );
			if( locationModel == null ){
				return false;
			}
			
			if( locationModel.IsLocked ){
				return false;
			}
			
			DifficultModel difficult = GetDifficulty( locationModel.LocationData.locationId, quest.Difficulty );
			if( difficult == null ){
				return false;
			}
		
			SetSelectLocation( locationModel.LocationData.locationId );
			SetSelectDifficulty( difficult.Difficulty );
			if( selectDifficult == false ){
				SetSelectQuest( quest.QuestId );
			}
			return true;
		}
		
		public bool TryInitializeDirectLocation()
		{
			// One-shot like the retry id. On success it also sets the list category straight to
			// the location's, without the ChangeLocationListEvent that
			// SetSelectLocationListCategory would send.
			int directLocationId = Singleton<GlobalDataManager>.I.CoopLocationId;
			
			ClearDirectLocation();
			
			if( directLocationId <= 0 ){
				return false;
			}
			
			LocationModel location = GetLocation( directLocationId );
			if( location == null ){
				return false;
			}

			SetSelectLocation( location.LocationData.locationId );
			
			m_CurrentSelectLocationListCategoryId = location.CategoryId;
			
			return true;
		}
		
		public void ClearDirectLocation()
		{
			Singleton<GlobalDataManager>.I.CoopLocationId = -1;
		}
		
		// <summary>
		// マルチ初期化 URLから
		// </summary>
		public bool TryInitializeInvite()
		{
			// Fails when the invite is not valid, the tutorial state keeps the portal disabled, or
			// the code is empty; otherwise the portal model gets the code and Invite join mode.
			if( Singleton<GlobalDataManager>.I.IsValidInviteToMulti() == false ){
				return false;
			}
			
			//	協力HELPのチュートリアル中に外部から飛んでくる可能性はあると思うが、
			//	ココハフテンイデアルノデ、ハネテオク
			if( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() == false ){
				return false;
			}
			
			string code = Singleton<GlobalDataManager>.I.GetInviteToMultiCode();
			if( string.IsNullOrEmpty( code ) ){
				return false;
			}
			
			m_PortalModel.SetInviteCode( code );
			m_PortalModel.SelectJoinMode( PortalModel.JoinMode.Invite );
			
			return true;
		}

		// <summary>
		// リマッチ初期化
		// </summary>
		public bool TryInitializeRematch()
		{
			if( Singleton<GlobalDataManager>.I.HasCoopRematchInviteCode == false ) 
			{
				return false;
			}

			// Ownership is read before ClearRematchInviteCode resets it, and the code is read
			// before it is cleared; moving the clear earlier would lose both.
			if( Singleton<CoopManager>.I.IsRematchOwner )
			{
				Portal.SelectJoinMode( PortalModel.JoinMode.RematchHost );
			}
			else
			{
				Portal.SelectJoinMode( PortalModel.JoinMode.RematchGuest );
			}
			
			m_PortalModel.SetInviteCode( Singleton<GlobalDataManager>.I.CoopRematchInviteCode );
			
			ClearRematchInviteCode();

			return true;
		}

		public void ClearRematchInviteCode()
		{
			Singleton<CoopManager>.I.ClearRematchOwner();
			Singleton<GlobalDataManager>.I.ClearCoopRematchInviteCode();
		}

		// <summary>
		// ルーム検索リストの設定
		// </summary>
		public void SetPublicRoomList( PublicRoomModel[] roomList )
		{
			m_PublicRoomList = roomList;
            SendEventToView(new ChangePublicRoomListEvent(roomList, this.RoomFilter));
        }
		
		// <summary>
		// デッキ編成要求
		// デッキ編成の制限解除からGotoDeckEditの声がかかる
		// 共通IDとかは使っているやつを「すぐに」ロードするので、
		// ちょっと変なシーケンスを組む
		// </summary>
		public void RequestDeckEditForRestrict()
		{
			m_PortalModel.RequestDeckEdit();
		}

		// <summary>
		// クエスト表示モードの切り替え
		// </summary>
		public void OnChangeQuestViewMode()
		{
			if( m_CurrentQuestViewMode == UI_QuestListItem.ViewMode.Name )
			{
				m_CurrentQuestViewMode = UI_QuestListItem.ViewMode.RewardInfo;
			}
			else
			{
				m_CurrentQuestViewMode = UI_QuestListItem.ViewMode.Name;
			}
			
			SendEventToView( new ChangeQuestViewModeEvent( m_CurrentQuestViewMode ) );
		}
		
#region 	モデル破棄
		/// <summary>
		/// Unity calls this when the component is destroyed. The collider exists only if
		/// StartPortal ran, and only the room present at that moment is torn down.
		/// </summary>
		private void OnDestroy()
		{
			if( m_FrontalCollider != null )
			{
				m_FrontalCollider.Destroy();
			}
			if( HasRoom )
			{
				Room.OnDestroy();
			}
		}
#endregion
		
		
#region Debug

		/// <summary>
		/// These stay null until StartPortal, UpdateCoopQuestData, CreateRoom or the selection
		/// methods set them, which is why Update and the Has properties test for null.
		/// </summary>
		private PortalFrontalCollider	m_FrontalCollider;
		private SceneChangeListener		m_SceneChangeListener;
		private PortalModel				m_PortalModel;
		private ConfigModel				m_Config;
		private LocationModel			m_CurrentSelectLocation;
		private DifficultModel			m_CurrentSelectDifficulty;
		private QuestModel				m_CurrentSelectQuest;
		private UserModel				m_User;
		private RoomModel				m_Room;
		private RoomFilterModel			m_RoomFilter;
		private EventModel				m_EventData;
		private LocationCategoryData[]	m_CategoryDataList;

		private List< LocationModel >	m_LocationList 	= new List<LocationModel>();
		private List< DifficultModel >	m_DifficultyList = new List<DifficultModel>();
		private List< QuestModel >		m_QuestList 	= new List<QuestModel>();
		private PublicRoomModel[] 		m_PublicRoomList = new PublicRoomModel[ 0 ];

		private bool 			m_Initialized					= false;
		private int				m_CurrentSelectLocationListCategoryId	= 1;
		private UI_QuestListItem.ViewMode	m_CurrentQuestViewMode	= UI_QuestListItem.ViewMode.Name;
		
		public void DebugUpdate()
		{
		}
		private void SaveDebugEventList( ModelEventBase ev )
		{
		}
#endregion

	}
}
