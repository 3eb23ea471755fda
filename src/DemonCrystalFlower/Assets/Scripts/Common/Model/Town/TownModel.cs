/*
 * Describes the town screen data received from ajax/city/info and derives views of it. These views
 * cover which placed buildings belong to a floor, which are still being built or have finished,
 * which prefab data file and which ship or sky models the current floor needs, and whether a
 * build-time campaign is active now. Each BuiltBuildingInfo carries a single integer status that
 * encodes both its floor and its construction stage, so the filters, GetBasement, GetRoomNo and
 * EqualsGalleryStatus must all read that encoding the same way. TownMoveModel and TownRotateModel
 * carry the request and result shapes for moving and rotating placed buildings.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// タウンデータ取得用クラス
/// </summary>
public class TownModel : BaseModel
{
    /// <summary>
    /// city/info
    /// </summary>
    [Serializable]
    public class Param
    {		
        /// <summary>シップモデル変更フラグ</summary>
        public int shipVariation = 0;
        /// <summary>
        /// True only when shipVariation is exactly 1; the default 0 and any other value read as
        /// false.
        /// </summary>
        public bool IsVariation { get { return this.shipVariation == 1; } }
		
        /// <summary>背景テーマ</summary>
        public int shipThemeOrder = 0;

        public int shipThemeOrderForButton = 0;

        // シップモデル名
        public string shipModel;

        // 空モデル名
        public string skyModel;

        // 再生すべきBGM
        public string bgmName;

        // 建築家の数
        public int carpenterNum = 0; 

        // 建築家の通常時の値段
        public int crystalForCarpenter = 0;

        // 復興エリアID
        public int regionId = 0;

        // 1:フレンド作成可、0：無理
        public int enableFriendCity = 0;

        // 0:不許可、1:可
        public int enableShopList = 0;

        /// <summary>建築時間短縮率(リストで返ってくるものもキャンペーン情報を元に作られる固定値)</summary>
        public float campaignBoostRate;

        public float carpenterBoostRate = 0.25f;

        /// <summary>建築時間を短短させるキャンペーン中か</summary>
        public bool boostCampaignFlag = false;

        /// <summary>建築時間短縮オキャンペーン開始日</summary>
        public string campaignStartDate = string.Empty;

        /// <summary>建築時間短縮キャンペーン終了日</summary>
        public string campaignEndDate = string.Empty;

        public int multipleKeepLimit = 10;

        // 街ミッション可能か
        public int hasTownMission;

        /// <summary>街ミッションを今までに開いてないフラグ</summary>
        public int hasTownMissionNew = 0;
        /// <summary>街ミッションをまだ解除していないフラグ</summary>
        public int hasTownMissionClear = 0;

        // 街ミッションのアクセストークン
        public string townMissionAccessToken = string.Empty;

        // 街ミッションクリアの有効期限
        public WcatDateTime townMissionClearExpire = new WcatDateTime();

        // 街ミッション新規の有効期限
        public WcatDateTime townMissionNewExpire = new WcatDateTime();

        /// <summary>探索場所をオープンした（後半）</summary>
        public bool isExploreOpen = false;

        // 探索場所の地名チュートリアル終えたか
        public bool exploreTutorial = false;

        // 宝物庫オープン
        public bool museumOpen = false;

        // チュートリアル終了
        public bool museumTutorial = false;

        public int basement;

        // 宝物庫チュートリアル
        public bool basementTutorial = false;

        public int enableUnion;

        public List<int> openTradeBuildingIds = new List<int>();

        public List<string> regionModels = new List<string>();

        public int isOpenUnion;

        public int unionOpenLv;

        public bool exploreNoticeFlg;

        //ビンゴ情報
        public List<BingoInfoModel.SheetInfo> bingoInfo;

        public int roomNo;

        public bool isGalleryLevelOpen;

        public bool isOpenShopTradeListAll;

        public int townCarpenterModelId;

        public bool allBuildingReflect;

        // 絆解放情報
        public AdvancedJobItemModel.Param advancedJobItemInfo;

        /// <summary>町の住民</summary>
        public List<WalkCardInfo> walkCardArr = new List<WalkCardInfo>();

        /// <summary>建築済の建物</summary>
        public List<BuiltBuildingInfo> userCityBuildingArr = new List<BuiltBuildingInfo>();

        /// <summary>倉庫に置いてある素材</summary>
        public List<KeepInfo> keepList = new List<KeepInfo>();

        /// <summary>合成で使う素材</summary>
        public List<MaterialInfo> materialList = new List<MaterialInfo>();

        /// <summary>合成で使うコスト</summary>
        public int buildNum = DefaultMultiBuildingNum;

        /// <summary>フッターボタンのデータ</summary>
        public BaseModel.FooterData footerData = new BaseModel.FooterData();

        /// <summary>
        /// Upper bound, inclusive, for the gallery room numbers that EqualsGalleryStatus tries;
        /// with the default 4, rooms 0 through 4 are checked.
        /// </summary>
        public int roomMaxNo = 4;

        public BaseModel.ItemShopBanner itemShopBannerData = null;

        public string shortenTicketHelpUrl = string.Empty;

        public string extendDataFile;

        //メタリックシェーダを有効にするかどうか
        public bool enableMetalicShader = true;

        /// <summary>
        /// An explicit extendDataFile wins and is returned under Town/Prefabs/ unchanged, with no
        /// extension added. Otherwise the name is built from two choices. Floor gives
        /// town_exd_floor, and every other basement value, Gallery included, gives
        /// town_exd_basement. A shipThemeOrder of None adds _day, and any other value adds _night.
        /// For example, basement 1 with shipThemeOrder 1 yields
        /// Town/Prefabs/town_exd_basement_night.json.
        /// </summary>
        public string GetExtendDataPath()
        {
            if (!string.IsNullOrEmpty(extendDataFile))
            {
                return "Town/Prefabs/" + extendDataFile;
            }

            var filename = string.Empty;
            if (basement == (int)BasementType.Floor)
            {
                filename = "town_exd_floor";
            }
            else
            {
                filename = "town_exd_basement";
            }

            if (shipThemeOrder == (int)ShipThemeOrderType.None)
            {
                filename += "_day";
            }
            else
            {
                filename += "_night";
            }

            return "Town/Prefabs/" + filename + ".json";
        }


        public class WcatDateTime
        {
            public string date;
            public int timezone_type;
            public string timezone;
        }

        /// <summary>
        /// BuiltBuildingInfoを基礎情報順に取り出す
        /// </summary>
        public List<BuiltBuildingInfo> GetBuiltBuilding(int basement)
        {
            // A gallery building must be in this Param's own roomNo: its construction status is 30
            // + roomNo*2 and its built status is 31 + roomNo*2. So roomNo 2 keeps only statuses 34
            // and 35, and buildings in other gallery rooms are left out.
            if (basement == (int)BasementType.Gallery)
            {
                int constructInGallery = 30 + this.roomNo * 2;
                int builtInGallery = 31 + this.roomNo * 2;
                return this.userCityBuildingArr.FindAll(o =>
                {
                    return o.status != 2 &&
                           o.status / 10 >= basement &&
                           (o.status == constructInGallery || o.status == builtInGallery);
                });
            }

            // For the other floors, the tens digit of status selects the floor: 0 and 1 divide to
            // 0 (Floor), and 10 and 11 divide to 1 (Basement). Status 2 is dropped in both
            // branches even though 2/10 is 0. The parameter hides the basement field, so the
            // caller's value decides here, not the Param's current floor.
            return this.userCityBuildingArr.FindAll(o =>
            {
                return o.status != 2 && o.status / 10 == basement;
            });
        }

        /// <summary>
        /// 建築中(建築完了中も含む)の建物を取得
        /// </summary>
        public IEnumerable<BuiltBuildingInfo> GetAllConstructBuilding()
        {
            // Matches statuses 0 and 10 plus a gallery construction status for any room up to
            // roomMaxNo. Completion is judged later by time rather than by status, so buildings
            // whose timer has already run out still appear here. GetAllConstructCompletedBuilding
            // and ExistsConstructCompletedBuilding separate those out with
            // IsConstructionCompleted.
            return this.userCityBuildingArr.FindAll(b =>
                ((b.status == 0
              || b.status == 10)
              || EqualsGalleryStatus(BuiltBuildingModel.Status.ConstructInGallery, b.status))
              && b.status != 2);
        }
        /// <summary>
        /// 建築中(建築完了中)の建物を取得
        /// </summary>
        public IEnumerable<BuiltBuildingInfo> GetAllConstructCompletedBuilding()
        {
            // As an iterator, this runs only when enumerated. The list is rebuilt and each timer
            // is compared with DateTime.Now at that moment, not when the method was called.
            foreach (var bInfo in GetAllConstructBuilding())
            {
                if (bInfo.IsConstructionCompleted())
                {
                    yield return bInfo;
                }
            }
        }

        /// <summary>
        /// 建築済の建物を取得
        /// </summary>
        public IEnumerable<BuiltBuildingInfo> GetAllBuiltBuilding()
        {
            // Same shape as the construction filter, but for the built statuses 1 and 11 and the
            // gallery built statuses.
            return this.userCityBuildingArr.FindAll(b =>
                ((b.status == 1
                  || b.status == 11)
                  || EqualsGalleryStatus(BuiltBuildingModel.Status.BuiltInGallery, b.status))
                  && b.status != 2);
        }

        /// <summary>
        /// Tests infoStatus against the numeric value of modelStatus plus an even offset 2*roomNo,
        /// for roomNo 0 through roomMaxNo inclusive. With roomMaxNo 4 that gives five candidates,
        /// from base through base+8; anything above the last room returns false.
        /// </summary>
        private bool EqualsGalleryStatus(BuiltBuildingModel.Status modelStatus, int infoStatus)
        {
            for (int roomNo = 0; roomNo <= this.roomMaxNo; roomNo++)
            {
                if (infoStatus == (int)modelStatus + roomNo * 2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 建築完了が建物があるかどうか
        /// </summary>
        public bool ExistsConstructCompletedBuilding()
        {
            // Same test as GetAllConstructCompletedBuilding, but returns at the first finished
            // building, so a yes/no answer does not walk the whole list.
            foreach (BuiltBuildingInfo info in GetAllConstructBuilding())
            {
                if (info.IsConstructionCompleted())
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Maps 0 and 1 to Floor, and 10 and 11 to Basement; every other value, including 2 and
        /// negative numbers, is reported as Gallery.
        /// </summary>
        public int GetBasement(int status)
        {
            if (status == 0 ||
                status == 1)
            {
                return (int)BasementType.Floor;
            }
            else if (status == 10 ||
                     status == 11)
            {
                return (int)BasementType.Basement;
            }
            else
            {
                return (int)BasementType.Gallery;
            }
        }

        /// <summary>
        /// Inverts the gallery encoding: 34 gives (34-30)/2 = 2, and 35 gives (35-31)/2 = 2. A
        /// non-gallery status returns 0, the same as room 0, so this value alone cannot tell them
        /// apart.
        /// </summary>
        public int GetRoomNo(int status)
        {
            if (BuiltBuildingModel.IsConstructInGallery(status, this.roomMaxNo))
            {
                return (status - 30) / 2;
            }
            else if (BuiltBuildingModel.IsBuiltInGallery(status, this.roomMaxNo))
            {
                return (status - 31) / 2;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// ShipModelを必要とするかどうか
        /// </summary>
        public bool NeedShipModel()
        {
            // Only Floor and Basement need the ship model; MuseumPortal, Gallery and any unlisted
            // value do not.
            switch(this.basement)
            {
                case (int) BasementType.Floor:
                    return true;
                case (int) BasementType.Basement:
                    return true;
                case (int) BasementType.MuseumPortal:
                    return false;
                case (int)BasementType.Gallery:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// SkyModelを必要とするかどうか
        /// </summary>
        public bool NeedSkyModel()
        {
            // Floor, MuseumPortal and Gallery need the sky model, while Basement and unlisted
            // values do not, so Floor is the only floor that needs both models.
            switch (this.basement)
            {
                case (int)BasementType.Floor:
                    return true;
                case (int)BasementType.Basement:
                    return false;
                case (int)BasementType.MuseumPortal:
                    return true;
                case (int)BasementType.Gallery:
                    return true;
                default:
                    return false;
            }
        }



        /// <summary>
        /// 建築キャンペーンかどうかチェック
        /// </summary>
        public bool IsCampaignBoost()
        {
            // If either date is missing, the campaign counts as off, whatever boostCampaignFlag
            // says.
            if (string.IsNullOrEmpty(this.campaignStartDate) || string.IsNullOrEmpty(this.campaignEndDate))
            {
                return false;
            }

            // Both bounds are inclusive and compared with local DateTime.Now. DateTime.Parse
            // throws on text it cannot read, so a malformed date raises an exception instead of
            // returning false. The flag is tested last, so both dates are parsed even when it is
            // false.
            if (System.DateTime.Now >= System.DateTime.Parse(this.campaignStartDate) &&
                System.DateTime.Now <= System.DateTime.Parse(this.campaignEndDate) && this.boostCampaignFlag)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// 建築済みの建物情報
    /// </summary>
    public class BuiltBuildingInfo
    {
        /// <summary>
        /// updatedTime starts at creation time and is the point from which IsConstructionCompleted
        /// counts elapsed time against buildRestTime. Copy overwrites it with the source's value.
        /// </summary>
        public BuiltBuildingInfo()
        {
            this.updatedTime = System.DateTime.Now;
        }

        public int ubId;

        public int bId;

        public int bLevel;

        public int posX;

        public int posZ;

        public int status;

        public int rotation;

        public List<ChangeModel> models = new List<ChangeModel>();

        public string buildRestTime;

        public string spendTime;

        /// <summary>
        /// 建築家を使った数
        /// </summary>
        public int useCarpenterNum;

        public int currentModelNo;

        public int sTicketUseCount;

        public System.DateTime updatedTime;

        public WebviewButton webviewButton;

        public void ResetUseTicketCount()
        {
            this.sTicketUseCount = 0;
        }

        /// <summary>
        /// Copies identity, position, status, timers, ticket count and webview button from info.
        /// rotation, models and currentModelNo keep this instance's values. The webviewButton
        /// object is shared by reference rather than duplicated.
        /// </summary>
        public void Copy(BuiltBuildingInfo info)
        {
            this.ubId = info.ubId;
            this.bId = info.bId;
            this.bLevel = info.bLevel;
            this.posX = info.posX;
            this.posZ = info.posZ;
            this.status = info.status;

            this.buildRestTime = info.buildRestTime;
            this.spendTime = info.spendTime;
            this.useCarpenterNum = info.useCarpenterNum;
            this.updatedTime = info.updatedTime;
            this.sTicketUseCount = info.sTicketUseCount;
            this.webviewButton = info.webviewButton;
        }

        /// <summary>
        /// buildRestTime is read with TimeSpan.Parse as the time that was left when updatedTime was
        /// taken; the time elapsed since then is subtracted, and zero or less means done. For
        /// example, "00:10:00" with four minutes elapsed leaves six minutes and returns false;
        /// after ten minutes it returns true. A null or unreadable buildRestTime throws.
        /// </summary>
        public bool IsConstructionCompleted()
        {
            TimeSpan leftTime = TimeSpan.Parse(this.buildRestTime);
            TimeSpan diffTime = new TimeSpan(System.DateTime.Now.Ticks - this.updatedTime.Ticks);
            long leftTicks = (leftTime - diffTime).Ticks;
            return leftTicks <= 0;
        }

        public class WebviewButton
        {
            public string url;
        }
    }

    /// <summary>
    /// 変更するモデルの情報
    /// </summary>
    public class ChangeModel
    {
        public int modelChangeNo;
        public string modelId;
        public List<int> themeTimeIds;
    }

    public enum BasementType
    {
        Floor = 0,
        Basement = 1,
        MuseumPortal = 2,
        Gallery = 3, // ギャラリールーム
        
        Max,
        Unknown = -1,
        BasementEntrance = 5, // 値は src/ から不明 (basement 番号は % 4 で Basement)
    }

    /// <summary>
    /// 背景テーマの種類
    /// </summary>
    public enum ShipThemeOrderType
    {
        None = 0,//無
        Night = 1,//夜
        Max,
        Unknown = -1,
    }

    /// <summary>
    /// 倉庫に置かれている素材の情報
    /// </summary>
    public class KeepInfo
    {
        public int bId;
        public int bLevel;
        public int num;

        // ユーザーが獲得した順に0始まりで付与される。素材の表示順に影響
        public int sortId;
    }

    /// <summary>
    /// 合成で消費する素材の情報
    /// </summary>
    public class MaterialInfo
    {
        public int bId;
        public int num;
    }

    /// <summary>
    /// 街に徘徊している騎士の情報
    /// </summary>
    public class WalkCardInfo
    {
        /// <summary>
        /// The ID is stored as text. UcId runs ulong.Parse on every get, so non-numeric or negative
        /// text throws; the setter writes the decimal form back.
        /// </summary>
        public string ucId = (0).ToString();
        public ulong UcId
        {
            get { return ulong.Parse(this.ucId); }
            set { this.ucId = value.ToString(); }
        }

        public int greetFlag;
        public CardModel.Param card;
        public List<EvolveData> evolveDataList;
    }

    /// <summary>
    /// 親愛度進化用データ
    /// </summary>
    public class EvolveData
    {
        public bool can = false;

        public List<EvoluCosts> costs = new List<EvoluCosts>();
    }

    public class EvoluCosts
    {
        public int iId;
        public string name;
        public int num;
    }

    /// <summary>
    /// 街の情報
    /// </summary>
    public class RequestFriendTownInfo
    {
        public static string path = "ajax/city/friendinfo";

        public int friendUserId;
    }

    /// <summary>
    /// 建物の合成に使われる素材
    /// </summary>
    public class ComposeMaterial
    {
        int bId; // 建物ID

        int num; // 数

        public ComposeMaterial()
        {
        }
    }

    /// <summary>
    /// 建物の合成に使われるアイテム
    /// </summary>
    public class ComposeItem
    {
        int bId; // アイテムId
        int num; // アイテム数

        public ComposeItem()
        {
        }
    }

    /// <summary>
    /// ギャラリーのテーマ更新用送信データ
    /// </summary>
    public class ChangeTheme
    {
        public int roomNo;
        public int shipThemeOrder = -1;
        public int basement = -1;
    }

    public static string path = "ajax/city/info";
	
    /// <summary>
    /// Seeds Param.buildNum for each new Param. Because it is a static, non-readonly field,
    /// changing it affects only Params created afterwards.
    /// </summary>
    public static int DefaultMultiBuildingNum = 10;

    public TownModel.Param result = new TownModel.Param();

    // 進化データリストから 対象のカードの次の段階に進化できるフラグと進化に必要な素材をリストアップして情報として取得する
    public static List<EvoluCosts> GetNextEvolveCost( CardModel.Param card , WalkCardInfo info )
    {
        // A missing card or info returns null, the same result as "cannot evolve", so callers
        // cannot tell these cases apart.
        if( null == info || null == card )
        {
            return null;
        }

        // evolveStep is used as an index into evolveDataList; when the list has no entry for that
        // step, the method returns null. For example, evolveStep 2 needs at least three entries.
        if( info.evolveDataList.Count <= (int)card.evolveStep )
        {
            return null; // 無いことはないはずだが・・・
        }

        // Cards accepted by IsFriendEvolForBeginFiveStar use the first entry whatever their step.
        // If that entry cannot evolve, control falls through to the step-indexed lookup below.
        if( CardModel.IsFriendEvolForBeginFiveStar( card ) )
        {
            var firstEvole = info.evolveDataList[0];
            if ( firstEvole.can )
            {
                return firstEvole.costs;
            }
        }

        // On the normal path the entry at evolveStep decides. Its costs list is returned as is, so
        // callers get the same list instance that info holds.
        var evolveData = info.evolveDataList[ (int)card.evolveStep ];
        if( !evolveData.can )
        {
            return null; // 進化できないので素材の計算もなし
        }

        return evolveData.costs;
    }   
}

/// <summary>
/// 街の建物を移動
/// </summary>
public class TownMoveModel : BaseModel
{
    public class Param
    {
        public int buildingRestNum = 0;
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();
        public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
        public List<CardModel.Param> cards = new List<CardModel.Param>();
        public TownModel.BuiltBuildingInfo buildingInfo = new TownModel.BuiltBuildingInfo();
    }
    /// <summary>
    /// リクエスト用データクラス
    /// </summary>
    public class RequestMoveBuilding
    {
        public static string path = "ajax/city/move";

        //UbId
        public int ubId;
        //x位置
        public int posX;
        //z位置
        public int posZ;
        //消費する建築資材の数
        public int num;
        
        public int bId = -1;
        public int bLevel = -1;
        public int basement;
        public int roomNo;
    }

    public TownMoveModel.Param result = new Param();
}


public class TownRotateModel : BaseModel
{
    public class Param
    {
        public int success = 0;
    }

    /// <summary>
    /// リクエスト用データクラス
    /// </summary>
    public class Request
    {
        public static string path = "ajax/city/setrotation";

        //回転させるUbIdリスト
        public List<int> ubId = new List<int>();
        // 回転角リスト
        public List<int> rotation = new List<int>();
        
    }

    public TownRotateModel.Param result = new TownRotateModel.Param();
}
