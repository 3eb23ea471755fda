/*
 * Base for the response models. It holds the error code and message, optional fields the server
 * may send with a response, and nested data types shared by responses. Apply copies those optional
 * fields into the GlobalDataManager singleton, but only those whose value differs from its unset
 * default, so a field that is absent leaves the global state unchanged. Derived models can
 * override SkipResponse, RequireHash and HashKey; the base returns false, false and an empty
 * string.
 */
using System;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public class BaseModel {

    // エラーコード
    public int error = 0;
    /// <summary>
    /// An empty message means none was sent, and ExistsErrorMsg treats null the same way.
    /// </summary>
    public string errorMsg = String.Empty;

    //指定したら更新(未対応WEBから反映してるので記載する)
    public int tutorial = -1;

    // アセットの最新バージョン
    public List<AssetVersionInfo> assetVersion = null;

    /// <summary>
    /// Apply copies this only when it is above 0, so 0 or a negative value can never overwrite the
    /// global setting. loadStartupParallelNum follows the same rule.
    /// </summary>
    public int byteShowPopup = 0;

    // アセットローディングの並列数
    public int loadStartupParallelNum = 0;

    //進捗リセット情報
    public AreaResetInfoModel.Param areaReset;
    //サーバ時刻
    public string serverDate;

    //ログ送信間隔
    public int sendLogInterval = -1;

    // ログ送信ターゲットデータ
    public List<int> sendLogTargets = null;

    /// <summary>
    /// Casts the stored int to and from the Error enum. C# allows a code with no matching enum
    /// member, so unknown codes still round-trip.
    /// </summary>
    public Error Error {
        get { return (Error)error; }
        set { error = (int)value; }
    }
    public string ErrorMsg {
        get { return errorMsg; }
    }

    public bool ExistsErrorMsg {
        get {
            return !string.IsNullOrEmpty(errorMsg);
        }
    }

    /// <summary>
    /// エラー判定は別のチェックに任せたい場合はtrueを返してください
    /// </summary>
    public virtual bool SkipResponse {
        get { return false; }
    }

    /// <summary>
    /// データ受信時、ハッシュチェックを行っていいならtrue
    /// </summary>
    public virtual bool RequireHash {
        get { return false; }
    }

    /// <summary>
    /// ハッシュキー(SecretKey) (対象は勝手に含まれます)
    /// </summary>
    public virtual string HashKey {
        get { return string.Empty; }
    }


    /// <summary>
    /// 受信データから中身を反映する（直接変数に代入できるものをグローバルに転写する為の関数です）
    /// </summary>
    public void Apply() {
        {
            // -1 means unset. Step 0 is a real value and is applied.
            if (tutorial >= 0) {
                Singleton<GlobalDataManager>.I.m_Tutorial.step = this.tutorial;
            }
        }

        // アセットバージョン情報の体裁を整えて上書き
        {
            if (this.assetVersion != null) {
                // A null list means the response carried no version data.
                Singleton<GlobalDataManager>.I.UpdateAssetVersionInfos(this.assetVersion);
            }
        }

        // ダウンロード待受表示
        if (byteShowPopup > 0) {
            Singleton<GlobalDataManager>.I.m_byteShowPopup = byteShowPopup;
        }

        // アセットローディングの並列数
        if (loadStartupParallelNum > 0) {
            Singleton<GlobalDataManager>.I.m_loadStartupParallelNum = loadStartupParallelNum;
        }

        // 進捗リセットアイテム処理結果
        {
            if (areaReset != null) {
                Singleton<GlobalDataManager>.I.m_AreaResetInfo = areaReset;
            }
        }

        //サーバ情報
        {
            // A null or empty date string is skipped, so the server time changes only when a date
            // is sent.
            if (string.IsNullOrEmpty(serverDate) == false) {
                Singleton<GlobalDataManager>.I.SetServerTime(serverDate);
            }
        }

        //ログ送信間隔
        {
            // Unlike byteShowPopup, the check is >= 0 here, so an interval of 0 is applied. Only
            // the -1 default is skipped.
            if (sendLogInterval >= 0) {
                Singleton<GlobalDataManager>.I.sendLogInterval = sendLogInterval;
            }
        }

        // ログ送信ターゲット
        {
            if (sendLogTargets != null) {
                // The reference is assigned, so the global state holds this same list instance.
                Singleton<GlobalDataManager>.I.sendLogTargets = sendLogTargets;
            }
        }
    }

    [Serializable]
    public class AssetVersionInfo {
        public string name = string.Empty;
        public int version;
        public int size;
    }

    public class TipsGroup {
        public int grpId;
        public int weight;

        public List<TipsInfo> list;

        public class TipsInfo {
            public int id;
            public string txt;
            public string assets;
            public int delay;
        }
    }

    public class FooterBanner {
        public int icon_type;
        public int buttonNo;  // 遷移先指定
        public string image;

        //相対Path
        public string GetImagePath() {
            // Null or empty gives an empty string rather than the bare folder path.
            if (string.IsNullOrEmpty(image)) {
                return string.Empty;
            }
            return "TexturesDL/FooterBanner/" + image;
        }
    }

    public class FooterData {
        public bool IsEnableTicketGachaButton {
            get {
                // Only exactly 1 counts as enabled; any other value, such as 2, reads as false.
                // The other four flags follow the same rule.
                return ticketGachaButton == 1;
            }
        }
        public bool IsEnableRevivalGachaButton {
            get {
                return revivalGachaButton == 1;
            }
        }
        public bool IsEnableBasementTownButton {
            get {
                return basement == 1;
            }
        }
        public bool IsBasementTutorialComplete {
            get {
                return basementTutorialComplete == 1;
            }
        }
        public bool isEnablePromotionRevival {
            get {
                return isPromotionRevival == 1;
            }
        }
        public int ticketGachaButton;   //0:非表示 1:表示 チケットガチャボタン
        public int revivalGachaButton;  //0:非表示 1:表示 復刻ガチャボタン
        public int basement;            //0:非表示 1:表示 ベースメントタウンアイコン
        public string presentUrl;       // プレゼントボックスアイコン
        public int basementTutorialComplete;    // 1:ベースメントタウンへの遷移条件をクリアした、0:クリアしてない
        public List<FooterBanner> footerBannerData = new List<FooterBanner>();
        public List<FooterBanner> footerSubBannerData = new List<FooterBanner>();
        public int isPromotionRevival;
    }

    public class ItemShopBanner {
        public string image;
        public string startDateTime;
        public string endDateTime;

        /// <summary>
        /// バナー画像のパスを取得
        /// </summary>
        public static string GetImagePath(string name) {
            // This is static and builds the path from its argument, so it does not read the image
            // field.
            return "Shop/Banner/" + name + ".png";
        }
    }

    public class MonsterBookData {
        public bool hasReward;       // サーバー報酬フラグ
        public bool hasNewInfo;      // 新着情報フラグ

        /// <summary>
        /// 報酬フラグ・新着情報フラグ
        /// </summary>
        public bool HasUpdateInfo {
            // True if either flag is set.
            get { return hasReward || hasNewInfo; }
        }
    }

    // 集会所専用の運営で管理している状態の情報
    public class MissionStatus {
        public int hasTownMission = 0;
        public int hasTownMissionNew = 0;
        public int hasTownMissionClear = 0;
        public string townMissionAccessToken = String.Empty;
        public WcatDateTime townMissionClearExpire = new WcatDateTime();
        public WcatDateTime townMissionNewExpire = new WcatDateTime();

        public MissionStatus() {}

        /// <summary>
        /// The two date objects are stored by reference, not copied.
        /// </summary>
        public MissionStatus(int hasMission, int hasNew, int hasClear, string token, WcatDateTime clearExpiredAt, WcatDateTime newExpiredAt) {
            hasTownMission = hasMission;
            hasTownMissionNew = hasNew;
            hasTownMissionClear = hasClear;
            townMissionAccessToken = token;
            townMissionClearExpire = clearExpiredAt;
            townMissionNewExpire = newExpiredAt;
        }
    }

    // 運営で使われる日付
    public class WcatDateTime {
        public string date;
        public int timezone_type;
        public string timezone;
    }
}
