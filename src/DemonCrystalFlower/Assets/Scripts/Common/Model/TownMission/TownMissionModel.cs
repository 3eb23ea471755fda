/*
 * Holds town mission entries as received and turns a mission's link into navigation. Param exposes
 * its integer flags as booleans, and, through RewardType, reads reward details out of the
 * comma-separated val string. The field positions differ by reward type, and the fallback is -1 or
 * an empty string (1 for WeaponClass and AdvancedJobItemId) when the type does not match or a
 * field is absent. ChangeSceneByMission takes a link type and its string values, writes the
 * choices into GlobalDataManager's shared state, and in each branch does so before calling
 * SceneManager.ChangeOutGame. ShareHouseData carries the extra talk details for share-house
 * missions and answers its two read flags as booleans.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 街一覧お知らせのjson取得用クラス
/// </summary>
public class TownMissionModel : BaseModel
{
	public TownMissionModel.Param result = new TownMissionModel.Param();

	/// <summary>
	/// All reward accessors below decode the same val string, and type decides which position means
	/// what. For the results to make sense, val and type must describe the same reward.
	/// </summary>
	public class Param : IPresentItemInfo {
		//進捗率
		public float progression = 0f;

		//種別
		public int type = 0;

		//クリアフラグ 0：クリア前、1：クリア後、2：達成前
		public int isCleared = 0;

		//達成フラグ 0：未達成、1：達成済み
		public int isAchieved = 0;
		
		//新着フラグ出力 0：なし、1：あり
		public int isNew = 0;

		//ロックフラグ 0：なし、1：あり
		public int isLocked = 0;

		//ミッション一覧に「ビギナー」マークをつけるフラグ
		public int beginnerFlag;
		
		//ビンゴのマス
		public bool isBingoMission;

		// リンクのタイプ
		public int linkType;

		// それ以外のリンクタイプ
		public int linkType2;

		/// <summary>
		/// DetailOnly (-1) makes HasDetail true but HasLink false, and None makes both false.
		/// ChangeSceneByMission has no case for either, so neither navigates anywhere.
		/// </summary>
		public enum LinkType
		{
			DetailOnly = -1,
			None = 0,
			Area = 1,  	//area
			Town = 2,  	//Town
			Inn = 3,    // inn
			Portal = 4, // portal
			Gacha = 5,  // gacha
			Explore = 6, // explore
			Friend = 7, // friend
			URL = 8,	// URL
			RuneDriver = 9, // ルーンドライブ
		}

		public enum LinkInnType 
		{ 
			None = 0,
			Party = 1, //編成(騎士団)
			Weapon = 2, //相棒
		}

		public enum LinkPortalType 
		{ 
			None = 0,
			Location = 1, // クエスト選択
			Quest = 2, // クエスト難易度
		}


		//ミッションID
		public string id = (0).ToString();

		//リンク先のデータ
		public List<string> linkVals = new List<string>();

		//UI表示用リンク先説明文
		public string linkText = string.Empty;

		// 2つめのリンク先のデータ
		public List<string> linkVals2 = new List<string>();

		// UI表示用2つめのリンク先説明文
		public string linkText2 = string.Empty;

		//報酬名
		public string rewardName = string.Empty;

		//報酬文
		public string rewardText = string.Empty;

		//報酬画像
		public string rewardImage = string.Empty;

		//ミッション名
		public string name = string.Empty;

		//ミッションステータス
		public string status = string.Empty;

		//有効期間情報
		public string timeInfo = string.Empty;

		// 付加情報
		public string val = (0).ToString();

		// 協力シェアハウスの事細かなデータ
		public ShareHouseData sharehouseData = null;

		/// <summary>
		/// Parses id with ulong.Parse on every read. The default "0" gives 0, and non-numeric text
		/// throws.
		/// </summary>
		public ulong Id
		{
			get { return ulong.Parse(this.id); }
			set { this.id = value.ToString(); }
		}

		/// <summary>
		/// RewardType and PresentType are two views of the same type field, so setting RewardType
		/// also changes PresentType.
		/// </summary>
		public PresentModel.Param.TypeIndex RewardType {
			get { return (PresentModel.Param.TypeIndex)this.type; }
			set { this.type = (int)value; }
		}

		public PresentModel.Param.TypeIndex PresentType {
			get {
				return (PresentModel.Param.TypeIndex)this.type;
			}
		}

		public bool HasShareHouseData
		{
			get { return null != this.sharehouseData; }
		}


		/// <summary>
		/// HasDetail accepts any nonzero linkType, including -1, while HasLink below requires
		/// linkType above zero.
		/// </summary>
		public bool HasDetail
		{
			get { return 0 != this.linkType; }
		}

		public bool HasLink
		{
			get { return 0 < this.linkType; }
		}

		//進捗率の取得
		public float Progression
		{
			get { return this.progression; }
		}

		//クリアフラグの取得
		public bool IsCleared
		{
			// The getter is true only for 1, so a stored 2 reads as not cleared; the setter writes
			// only 0 or 1.
			get { return this.isCleared == 1; }
			set { this.isCleared = value ? 1 : 0; }
		}

		//達成フラグの取得
		public bool IsAchieved
		{
			get { return this.isAchieved == 1; }
			set { this.isAchieved = value ? 1 : 0; }
		}

		//新着フラグの取得
		public bool IsNew
		{
			get { return this.isNew == 1; }
			set { this.isNew = value ? 1 : 0; }
		}

		//ロックフラグの取得
		public bool IsLocked
		{
			get { return this.isLocked == 1; }
			set { this.isLocked = value ? 1 : 0; }
		}

		//ビギナーフラグの取得
		public bool IsBeginner
		{
			get { return this.beginnerFlag == 1;}
			set { this.beginnerFlag =  value ? 1 : 0; }
		}

		public int Num
		{
			get
			{
				// Delegates to PresentModelUtil.GetNum with the reward type and the raw val text.
				return PresentModelUtil.GetNum( this.RewardType, this.val );
			}
		}

		public int Rarity {
		    get {
                // For Card, the second comma field is the rarity; for Weapon, Accessory and
                // ExBoard, it is the third field; for Emblem, the whole val is read as one number.
                // Other types and unreadable text give -1. For example, a card val of "1001,5,2,3"
                // gives Rarity 5.
                var typeindex = RewardType;
                switch( typeindex )
		        {
                    case PresentModel.Param.TypeIndex.Card:
                        {
                            var parts = this.val.Split( ',' );
                            var rarity = 0;
		                    if (int.TryParse(parts[1], out rarity)) {
		                        return rarity;
                            }
                        }
                        break;
		            case PresentModel.Param.TypeIndex.Weapon:
		            case PresentModel.Param.TypeIndex.Accessory:
		            case PresentModel.Param.TypeIndex.ExBoard:
		                {
		                    var parts = this.val.Split( ',' );
		                    var rarity = 0;
		                    if (int.TryParse(parts[2], out rarity)) {
		                        return rarity;
		                    }
		                }
		                break;
		            case PresentModel.Param.TypeIndex.Emblem:
		                {
		                    var param  = 0;
                            if( int.TryParse( this.val, out param ) )
                                return param;
                        }
                        break;
		        }
		        return -1;
		    }
		}

		/// <summary>
		/// Reads the third field of a Card val only when there are more than two fields. Using
		/// "1001,5,2,3" this gives 2; otherwise the result is -1.
		/// </summary>
		public virtual int Element {
		    get {
                var typeindex = RewardType;
                switch( typeindex )
		        {
                    case PresentModel.Param.TypeIndex.Card:
                        {
                            var parts = this.val.Split( ',' );
                            var param  = 0 ;
                            if ( parts.Length > 2 && int.TryParse( parts[2], out param ) )
                                return param;
                        }
                        break;
		        }
		        return -1;
		    }
		}

		/// <summary>
		/// Reads the fourth field of a Card val, so "1001,5,2,3" gives 3. When the field is absent
		/// or the type is not Card, the fallback is 1, not -1.
		/// </summary>
		public virtual int WeaponClass {
		    get {
                var typeindex = RewardType;
                switch( typeindex )
		        {
                    case PresentModel.Param.TypeIndex.Card:
                        {
                            var parts = this.val.Split( ',' );
		                    var param = 0;
		                    if (parts.Length > 3 && int.TryParse(parts[3], out param)) {
		                        return param;
                            }
                        }
                        break;
		        }
		        return 1;
		    }
		}

            /// <summary>
            /// Card ID is the first field, so "1001,5,2,3" gives 1001. wId, iId, aId, fId and sId
            /// follow the same pattern for their own reward types. For any one reward type, at most
            /// one of these reads val, and the rest return -1.
            /// </summary>
            public int cId
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Card:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( int.TryParse( parts[0], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }
            
            public int wId
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Weapon:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( int.TryParse( parts[0], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }
            
            public int iId
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Item:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( int.TryParse( parts[0], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }
            
            public int aId
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Accessory:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( int.TryParse( parts[0], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }

		    public int fId
		    {
		        get
		        {
                    var typeindex = RewardType;
                    switch( typeindex )
		            {
		                case PresentModel.Param.TypeIndex.ExBoard:
		                    {
		                        var parts = this.val.Split( ',' );
		                        var param  = 0 ;
		                        if ( int.TryParse( parts[0], out param ) )
		                            return param;
		                    }
		                    break;
		            }
		            return -1;
		        }
		    }

		    public int sId
		    {
		        get
		        {
                    var typeindex = RewardType;
                    switch( typeindex )
		            {
		                case PresentModel.Param.TypeIndex.Stamp:
		                    {
		                        var parts = this.val.Split( ',' );
		                        var param  = 0 ;
		                        if ( int.TryParse( parts[0], out param ) )
		                            return param;
		                    }
		                    break;
		            }
		            return -1;
            }
		    }

            /// <summary>
            /// Returns the second field as raw text for Building rewards, or an empty string when
            /// it is absent or the type differs.
            /// </summary>
            public string buildingModelId
		    {
                get
                {
                    var typeindex = this.RewardType;
		            switch( typeindex )
		            {
                        case PresentModel.Param.TypeIndex.Building:
                            {
                                var parts = this.val.Split( ',' );
                                if (parts.Length > 1)
                                    return parts[1];
                            }
		                    break;
		            }
		            return string.Empty;
		        }
		    }

            /// <summary>
            /// For ExBoard, the second field is the model ID, the first is fId and the third is the
            /// rarity. For example, "7,m01,4" gives fId 7, model "m01" and Rarity 4.
            /// </summary>
            public string exboardModelId
            {
                get
                {
                    var typeindex = this.RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.ExBoard:
                            {
                                var parts = this.val.Split( ',' );
                                if (parts.Length > 1)
                                    return parts[1];
                            }
                            break;
                    }
                    return string.Empty;
                }
            }
            
            /// <summary>
            /// For Weapon, the second field is the level. For example, "12,30,4" gives wId 12,
            /// Level 30 and Rarity 4.
            /// </summary>
            public int Level
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Weapon:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( 1 < parts.Length && int.TryParse( parts[1], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }
            
            /// <summary>
            /// Item val positions are: first iId, third ItemViewType and fourth ItemCategoryGroup.
            /// No accessor here reads the second field.
            /// </summary>
            public int ItemViewType
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Item:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( 2 < parts.Length && int.TryParse( parts[2], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }
            
            public int ItemCategoryGroup
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Item:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( 3 < parts.Length && int.TryParse( parts[3], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }
            
            /// <summary>
            /// For Building, the third and fourth fields are the footprint. For example,
            /// "40,b01,2,3" gives model "b01", BuildingSizeX 2 and BuildingSizeY 3.
            /// </summary>
            public int BuildingSizeX
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Building:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( 2 < parts.Length && int.TryParse( parts[2], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }
            
            public int BuildingSizeY
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Building:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( 3 < parts.Length && int.TryParse( parts[3], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return -1;
                }
            }

            /// <summary>
            /// Stamp val positions are: first sId, second image name and third stamp name; a
            /// missing position gives an empty string.
            /// </summary>
            public string StampImg
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Stamp:
                            {
                                var parts = this.val.Split( ',' );
                                if ( 1 < parts.Length )
                                    return parts[1];
                            }
                            break;
                    }
                    return string.Empty;
                }
            }
            
            public string StampName
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.Stamp:
                            {
                                var parts = this.val.Split( ',' );
                                if ( 2 < parts.Length )
                                    return parts[2];
                            }
                            break;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Reads the first field only when val has at least two fields; otherwise, and for any
            /// other reward type, it returns 1.
            /// </summary>
            public int AdvancedJobItemId
            {
                get
                {
                    var typeindex = RewardType;
                    switch( typeindex )
                    {
                        case PresentModel.Param.TypeIndex.AdvancedJobItem:
                            {
                                var parts = this.val.Split( ',' );
                                var param  = 0 ;
                                if ( 1 < parts.Length && int.TryParse( parts[0], out param ) )
                                    return param;
                            }
                            break;
                    }
                    return 1 ; // カレドン金剛石
                }
            }

            /// <summary>
            /// An empty rewardImage returns an empty string rather than a path, so callers can test
            /// for "no image" before loading.
            /// </summary>
            public string GetRewardImagePath()
            {
                if ( !string.IsNullOrEmpty( this.rewardImage ) )
                    return TownMissionModel.GetRewardImagePath( this.rewardImage );
                return string.Empty;
            }

            public string GetConfirmImagePath()
            {
                if ( !string.IsNullOrEmpty( this.rewardImage ) )
                    return TownMissionModel.GetConfirmImagePath( this.rewardImage );
                return string.Empty;
            }
        }

        /// <summary>
        /// The name is inserted as is. For example, "abc" gives
        /// TexturesDL/Icon/MissionReward/abc.png, and the confirm version below gives abc_l.png.
        /// </summary>
        public static string GetRewardImagePath( string name )
        {
            return string.Format( "TexturesDL/Icon/MissionReward/{0}.png", name );
        }

        public static string GetConfirmImagePath( string name )
        {
            return string.Format( "TexturesDL/Icon/MissionReward/{0}_l.png", name );
        }

        // 付加情報を使用したミッションのシーン遷移
	    public static void ChangeSceneByMission( int linkType, List<string> linkVals, int missionId )
	    {
            // The integer is cast without any range check. Values with no case, including None and
            // DetailOnly, fall through and do nothing. Town, Gacha, Explore and Friend ignore
            // linkVals.
            switch( ( Param.LinkType )linkType )
	        {
	            case Param.LinkType.Area:
	                // Area values are positional: index 0 is the area ID, 1 the quest difficulty
	                // and 2 the location ID; further entries are ignored. Processing in order
	                // ensures m_ChangeAreaId is set from index 0 before index 2 tests it. For
	                // example, ["0","2","5"] skips the area check, stores area 0 and difficulty 2,
	                // and then treats location 5 as an event location.
	                for( var i = 0; i < linkVals.Count; ++i )
	                {
	                    switch(i)
	                    {
	                        case 0:
	                            // int.Parse throws on empty or non-numeric text, here and in every
	                            // other linkVals parse in this method.
	                            var areaId = int.Parse( linkVals[i] );
                                // areaIdがちゃんと入っていればチェックを挟む
                                if( 0 < areaId )
                                {
                                    var enable = true ;
                                    // The area is looked up in the current world's list; an area
                                    // that is not there counts as unavailable.
                                    var area = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find( worldarea => worldarea.areaId == areaId );

                                    // エリアがあれば解放判定
                                    if ( null == area )
                                    {
                                        enable = false;
                                    }
                                    else
                                    {
                                        // A locked event area is marked by areaStatus 10, and a
                                        // locked normal area by 0.
                                        if( area.IsEvent ) // イベントエリアは特殊判定
                                        {
                                            // 未解放は見れない
                                            if( area.areaStatus == 10 )
                                            {
                                                enable = false;
                                            }
                                        }
                                        else // 通常エリア
                                        {
                                            // リリース前で未解放はIDがない
                                            if( area.areaStatus == 0 )
                                            {
                                                enable = false;
                                            }
                                        }
                                    }

	                                    // When the area is unavailable, the method opens the Area
	                                    // scene and returns from the whole method. The difficulty
	                                    // and location entries are then not applied, and
	                                    // m_ChangeAreaId keeps its previous value.
	                                    if( !enable )
	                                    {
	                                        // カテゴリ選択から
	                                        SceneManager.ChangeOutGame( OutGameManager.Scene.Area );

	                                        // 終了
	                                        return;
	                                    }
                                }

	                            // Stored even when it is 0 or negative; the location step below
	                            // reads 0 as its event signal.
	                            Singleton<GlobalDataManager>.I.m_ChangeAreaId = areaId;
	                            break;
	                        case 1:
	                        	Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue = int.Parse( linkVals[i] );
	                            break;
	                        case 2:
	                            var locationId = int.Parse( linkVals[i] );
	                            Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = locationId;
	                            Singleton<GlobalDataManager>.I.forceOpenLocation = true;

	                            // ここはオプションだがイベントの場合は調べる、かつイベント画面からの遷移の場合は　m_ChangeAreaId　== 0にしていること
	                            if( 0 == Singleton<GlobalDataManager>.I.m_ChangeAreaId )
	                            {
	                                Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = true;
	                                Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Find( eventloc => eventloc.locationId == locationId );

	                                if( null != Singleton<GlobalDataManager>.I.m_CurrentLocation )
	                                {
	                                    Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = true;
	                                    Singleton<GlobalDataManager>.I.LocationListCategory = Singleton<GlobalDataManager>.I.m_CurrentLocation.category;
	                                }

	                                // 記録
	                                Singleton<OutGameManager>.I.userActionLog.eventList.SetReferer( EventListActionLogModel.eRefererType.Mission, missionId );
	                            }
	                            break;
	                    }
	                }

	                // Reached after the loop, even when linkVals is empty, so the Area scene opens
	                // with whatever area state is already set.
	                SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
	                break;
	            case Param.LinkType.Town:
	                SceneManager.ChangeOutGame( OutGameManager.Scene.Town );
	                break;
	            case Param.LinkType.Inn:

	                // The first value picks which inn flag to raise; None or an unknown value
	                // raises neither. These flags are only set to true here, never cleared.
	                if( 0 < linkVals.Count )
	                {
	                    var type = (Param.LinkInnType)int.Parse( linkVals[0] );
	                    switch( type )
	                    {
	                        case Param.LinkInnType.Party :
	                            Singleton<GlobalDataManager>.I.isInnOpenEdit = true;
	                            break;
	                        case Param.LinkInnType.Weapon :
	                            Singleton<GlobalDataManager>.I.isInnWeapon = true;
	                            break;
	                    }
	                }

	                SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
	                break;
	            case Param.LinkType.Portal :
	                
	                if( 0 < linkVals.Count )
	                {
	                    var type = (Param.LinkPortalType)int.Parse( linkVals[0] );
                        // A type of zero or below selects category 2, and anything else selects 1.
                        // A second value is then used only for the Location or Quest types.
                        Singleton<GlobalDataManager>.I.LocationListCategory = ( type <= 0 ) ? 2 : 1 ;
	                    
	                    if( 1 < linkVals.Count )
	                    {
                            switch( type )
                            {
                                case Param.LinkPortalType.Location:
                                    Singleton<GlobalDataManager>.I.CoopLocationId = int.Parse( linkVals[1] );
                                    break;
                                case Param.LinkPortalType.Quest:
                                    Singleton<GlobalDataManager>.I.CoopRetryQuestId = int.Parse( linkVals[1] );
                                    break;
                            }
                        }
                    }

	                SceneManager.ChangeOutGame( OutGameManager.Scene.Portal );
	                break;
	            case Param.LinkType.Gacha :
	                
	                SceneManager.ChangeOutGame( OutGameManager.Scene.Gacha );
	                break;
	            case Param.LinkType.Explore :
	                
	                SceneManager.ChangeOutGame( OutGameManager.Scene.Explore );
	                break;
	            case Param.LinkType.Friend :
	                
	                SceneManager.ChangeOutGame( OutGameManager.Scene.Friend );
	                break;
	            case Param.LinkType.URL:
	                // A URL link with no value does nothing, not even a scene change.
	                if( 0 >= linkVals.Count )
	                    break;

	                var url = linkVals[0];
	                // The raw value passes through GlobalDataManager.GetNotificationUrl, and the
	                // callback closes the town mission menu when the notification reports back.
	                Singleton<NotificationManager>.I.Open( GlobalDataManager.GetNotificationUrl( url ), (msg) =>
                    {
	                        Singleton<OutGameManager>.I.Menu.CloseTownMission();
                    } );
	                break;
	            case Param.LinkType.RuneDriver:
	                // The area is chosen in three steps. The default is the last area; if the
	                // current area is an event area, postAreaId is used instead; a non-empty first
	                // value overrides both. For example, ["12"] always gives 12.
	                var nextAreaId = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId;
	                if( null != Singleton<GlobalDataManager>.I.m_CurrentArea && Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent )
	                {
	                    nextAreaId = Singleton<GlobalDataManager>.I.m_CommonSaveData.postAreaId;
	                }
	                // 引数にエリアIDがあれば
	                if( 0 < linkVals.Count && !string.IsNullOrEmpty( linkVals[0] ) )
	                {
	                    nextAreaId = int.Parse( linkVals[0] );
	                }

                    // 次のエリアIDをセットする
	                Singleton<GlobalDataManager>.I.nextNormalAreaId = nextAreaId;
	                SceneManager.ChangeOutGame( OutGameManager.Scene.RuneDriver );
	                break;
	        }
	    }

	    public class ShareHouseData
	    {
            /*
             メール画面の上に出る「キャラ画像」「タイトル」「リプレイにあるテキスト」
             対象の受け取ったキャラクターの名前
            */
            public string charaName;

            /*
             メール画面の上に出る「キャラ画像」「タイトル」「リプレイにあるテキスト」
             対象の受け取ったキャラクターの画像パス
            */
            public string charaImg;

            /*
             テキストアセットのファイル名
            */
            public string msgAssetName;

            // 最初のセリフをファイル開く前に既読にしていいものか
            public int beforeRead;

            // 最後のセリフをファイルを開いた後に既読にしていいものか。
            public int afterRead;


            public string comment;

	        /// <summary>
	        /// Only 1 counts as true, here and in IsAfterRead; any other stored value reads as
	        /// false.
	        /// </summary>
	        public bool IsBeforeRead
	        {
	            get { return this.beforeRead == 1; }
	        }

	        public bool IsAfterRead
	        {
	            get { return this.afterRead == 1; }
	        }
	    }
}
