/*
 * Models the series event list and its UI assets. Param is the reply: an atlas name, a title,
 * WebView pages and event entries. Its GetAssetPaths gathers everything to load before display:
 * the atlas, an appear SE, then each event's texture and optional difficulty art.
 * ListEntryButtonInfo does the same for the entry button. SaveData records what the player has
 * seen per list, and IsItemViewed matches a link type and id against it.
 */
using UnityEngine;

/// <summary>
/// シリーズイベント情報.
/// </summary>
public partial class SeriesEventModel : BaseModel
{
    /// <summary>
    /// 要求アドレス.
    /// </summary>
    public const string URL = "ajax/package-event/list";
    /// <summary>
    /// MenuUIのPrefabパス.
    /// </summary>
    public const string UI_PREFAB_PATH_MENU = "UI/Prefabs/SeriesEvent/UI_SeriesEventMenu";
    /// <summary>
    /// WebView形式のリストアイテムのPrefabパス.
    /// </summary>
    public const string UI_PREFAB_PATH_ITEM_WEBVIEW = "UI/Prefabs/SeriesEvent/UI_SeriesEventMenuItemWebView";
    /// <summary>
    /// EventSelect形式のリストアイテムのPrefabパス.
    /// </summary>
    public const string UI_PREFAB_PATH_ITEM_EVENT = "UI/Prefabs/SeriesEvent/UI_SeriesEventMenuItemEvent";
    /// <summary>
    /// メニュー画面部分のFlameテクスチャ名.
    /// </summary>
    public const string TEXTUER_NAME_MENU_FLAME = "mflame";
    /// <summary>
    /// WebView形式部分のFlameテクスチャ名.
    /// </summary>
    public const string TEXTURE_NAME_WEBVIEW_FLAME = "wflame";
    /// <summary>
    /// EventSelect形式部分のFlameテクスチャ名.
    /// </summary>
    public const string TEXTURE_NAME_EVENT_FLAME = "eflame";
    /// <summary>
    /// メニュー画面部分の上部テクスチャ名.
    /// </summary>
    public const string TEXTUER_NAME_MENU_TITLE = "mtitle";
    /// <summary>
    /// メニュー画面のタイトル部分テクスチャ名.
    /// </summary>
    public const string TEXTUER_NAME_MENU_TITLE_TEXT = "mtitle_text";

    /// <summary>
    /// SEアセット名(ボタン出現).
    /// </summary>
    public const string SE_NAME_BUTTON_FIRST_APPEAR = "dl_serieseventbtn";
    /// <summary>
    /// SEアセット名(リスト項目出現).
    /// </summary>
    public const string SE_NAME_LIST_ITEM_FIRST_APPEAR = "dl_serieseventitem";

    /// <summary>
    /// Filled from the reply; it starts as an empty Param.
    /// </summary>
    public Param result = new Param();    //受信用.
    //送信用.
    public class SendParam
    {
        // リストID.
        public int listId;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public SendParam(int _listId)
        {
            // The only constructor, so a list id is always given.
            listId = _listId;
        }
    }
    //---------------------------

    /// <summary>
    /// 結果パラメータ.
    /// </summary>
    public class Param
    {
        // シリーズイベントリストID.
        public int id;
        // AtlasのPrefab名.
        public string atlasName;
        // タイトル.
        public string title;

        //WebViewページの情報リスト.
        public System.Collections.Generic.List<WebViewInfo> newsUrlList = new System.Collections.Generic.List<WebViewInfo>();
        //配信期間後に表示させたいイベントリスト.
        public System.Collections.Generic.List<EventInfo> eventList = new System.Collections.Generic.List<EventInfo>();

        // Atlasのアセットパスを取得.
        public string GetAtlasPath()
        {
            // For atlasName "abc" this gives "OutGame/SeriesEvent/Atlas/abc.prefab".
            return "OutGame/SeriesEvent/Atlas/" + atlasName + ".prefab";
        }

        /// <summary>
        /// 事前に読み込まなければならない依存アセットのパスリストを返す.
        /// </summary>
        public System.Collections.Generic.List<string> GetAssetPaths()
        {
            // Order is fixed: atlas first, then the list-item appear SE, then each event's paths
            // in list order. No duplicates are removed, so two events with the same texture add it
            // twice.
            var result = new System.Collections.Generic.List<string>();

            //Atlasパス追加.
            result.Add(this.GetAtlasPath());
            //面出現時の再生待ちSE追加.
            result.Add(AssetModel.Sound.GetAssetPath(SE_NAME_LIST_ITEM_FIRST_APPEAR));

            // With no events only the two leading paths are returned.
            for (int i = 0; i < eventList.Count; i++)
            {
                //リストアイテム表示に必要なアセット追加.
                result.AddRange(eventList[i].GetAssetPaths());
            }

            return result;
        }
    }

    //シリーズイベント用のWebView情報.
    public class WebViewInfo : IInfo
    {
        // URL.
        public string url;
        // 画面名.
        public string title;
    }

    //シリーズイベントのEventSelectのページ情報.
    public class EventInfo : IInfo
    {
        /// <summary>
        /// Numbered from 1; linkType is stored as an int, so compare it against these cast values.
        /// </summary>
        public enum LinkType
        {
            EVENT_LIST = 1,    // イベントリスト（リスト選択部分）
            AREA = 2,    // エリア
            RUNE_MEMORY = 3     // ルーン記憶編成
        }

        // 条件達成前に表示させたいテクスチャ名.
        public string textureName;
        // 条件達成度：1-100.
        public int progress;
        // モード：NORMAL/, CAMPAIGN, EVENT/, TIMEATTACK, WISHセットはMODE/FAIRY/.
        public int mode;
        // イベント難易度表示名UI.
        public string modeAssetName;
        // リンク先のEventType.
        public int linkType;
        // リンク先リストID（エリアID、クエストリソースID）.
        public int linkId;
        // 中央にエフェクト表示が必要かどうか.
        public int firstEffect;

        /// <summary>
        /// 事前に読み込まなければならない依存アセットのパスリストを返す.
        /// </summary>
        public System.Collections.Generic.List<string> GetAssetPaths()
        {
            var result = new System.Collections.Generic.List<string>();

            result.Add(this.GetTexturePath());
            // The texture path is always added; the difficulty art only when modeAssetName is set,
            // so each event adds one or two paths.
            if (!string.IsNullOrEmpty(this.modeAssetName))
            {
                result.Add(this.GetDifficultyInfoTitlePath());
            }
            return result;
        }

        //遷移先テクスチャのパスを取得.
        public string GetTexturePath()
        {
            // For textureName "ev1" this gives "OutGame/SeriesEvent/Texture/ev1.png".
            return "OutGame/SeriesEvent/Texture/" + this.textureName + ".png";
        }

        //難易度情報テクスチャのパスを取得.
        public string GetDifficultyInfoTitlePath()
        {
            return EventDifficultyInfo.GetAssetPath(this.modeAssetName);
        }

        // 中央にエフェクト表示が必要かどうか
        public bool IsNeedFirstEffect()
        {
            // Only 1 turns the effect on.
            return this.firstEffect == 1;
        }
    }

    //シリーズイベントの入口ボタン情報.
    public class ListEntryButtonInfo
    {
        // 大元のリストID.
        public int listId;
        // ボタンID.
        public int id;
        // ボタンを表示させたいアトラスPrefab名.
        public string assetName;
        //遷移先のURL.
        public string url;

        //ボタンのアセットパスを取得.
        public string GetButtonAssetPath()
        {
            // For assetName "btn" this gives "OutGame/SeriesEvent/EntryButton/btn.prefab".
            return "OutGame/SeriesEvent/EntryButton/" + assetName + ".prefab";
        }

        /// <summary>
        /// 事前に読み込まなければならない依存アセットのパスリストを返す.
        /// </summary>
        public System.Collections.Generic.List<string> GetAssetPaths()
        {
            // Always returns two paths: the button prefab, then the first-appear SE.
            var result = new System.Collections.Generic.List<string>();

            result.Add(this.GetButtonAssetPath());
            //初回表示SE追加
            result.Add(AssetModel.Sound.GetAssetPath(SE_NAME_BUTTON_FIRST_APPEAR));

            return result;
        }
    }

    // シリーズイベントの保存情報
    public class SaveData
    {
        // シリーズイベントリスト
        public int listId;
        // 最後に表示されたボタンID
        public int lastViewedButtonId;
        // 通知表示済みかどうか
        public bool isFirstNotificationViewed;
        // 閲覧済みリンク情報リスト
        public System.Collections.Generic.List<LinkItemData> viewedLinkItems = new System.Collections.Generic.List<LinkItemData>();

        /// <summary>
        /// Leaves listId and lastViewedButtonId at 0, the flag false and the viewed list empty.
        /// </summary>
        public SaveData()
        {
        }

        /// <summary>
        /// Starts with the notification not yet viewed and no viewed links.
        /// </summary>
        public SaveData(int _listId, int _buttonId)
        {
            listId = _listId;
            lastViewedButtonId = _buttonId;
            isFirstNotificationViewed = false;
        }

        /// <summary>
        /// Linear scan needing both linkType and linkId to match; an empty list returns false. For
        /// example, a stored (2, 10) matches IsItemViewed(2, 10) but not (1, 10).
        /// </summary>
        public bool IsItemViewed(int type, int id)
        {
            for( int i = 0; i < viewedLinkItems.Count; i++ )
            {
                if( viewedLinkItems[i].linkType == type && viewedLinkItems[i].linkId == id )
                {
                    return true;
                }
            }

            return false;
        }

        // 閲覧済みリンク情報
        public class LinkItemData
        {
            // 種類
            public int linkType;
            // ID
            public int linkId;

            public LinkItemData()
            {
            }

            /// <summary>
            /// Pairs a link type with an id; IsItemViewed compares both fields.
            /// </summary>
            public LinkItemData(int _linkType, int _linkId)
            {
                linkType = _linkType;
                linkId = _linkId;
            }
        }
    }
}
