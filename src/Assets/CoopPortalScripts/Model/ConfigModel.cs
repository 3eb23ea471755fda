/*
 * Holds settings passed in once at construction: random match, character change in restricted
 * quests, the followed player room search switch and count, the stamp count and a room asset path.
 * Nothing in the class changes them afterwards.
 */
using System;
using UnityEngine;

namespace CoopPortal
{
    /// <summary>
    /// 設定関連
    /// 変更可能なコンフィグは別クラスをつくり使用してください。【all_player_config】と共通化させたりとかはダメです！
    /// </summary>
    public class ConfigModel : ModelBase
    {
        bool m_IsEnableRandomMatch = false;
        bool m_IsChangeCharaInRestrictedQuest = false;                  // 拘束クエストでキャラ変更可能か

        // 通常ユーザー設定
        bool m_IsEnableFollowerRoomSerch = false;                       // フォロー中のオンラインプレイヤーを表示するか
        int m_FollowerRoomSerchCount = -1;                              // フォロー中のオンラインプレイヤーを表示する際に利用。
        int m_StampCount = -1;
        string m_RoomAssetPath = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConfigModel(ModelManager owner, bool isEnableOnlineMatch, bool isChangeChara, bool isPublishListOpen, int publishListCount, int stampCount, string roomAssetPath) : base(owner)
        {
            m_IsEnableRandomMatch = isEnableOnlineMatch;
            m_IsChangeCharaInRestrictedQuest = isChangeChara;
            m_IsEnableFollowerRoomSerch = isPublishListOpen;
            m_FollowerRoomSerchCount = publishListCount;
            m_StampCount = stampCount;
            m_RoomAssetPath = roomAssetPath;
        }

        public bool IsEnableRandomMatch
        {
            get { return m_IsEnableRandomMatch; }
        }

        public bool IsChangeCharaInRestrictedQuest
        {
            get { return m_IsChangeCharaInRestrictedQuest; }
        }

        public bool IsEnableFollowerRoomSerch
        {
            get { return m_IsEnableFollowerRoomSerch; }
        }

        public int FollowerRoomSerchCount
        {
            get { return m_FollowerRoomSerchCount; }
        }

        public int StampCount
        {
            get { return m_StampCount; }
        }

        /// <summary>
        /// False for both a null and an empty path, so check this before reading RoomAssetPath.
        /// </summary>
        public bool HasRoomAssetPath
        {
            get { return !String.IsNullOrEmpty(m_RoomAssetPath); }
        }

        public string RoomAssetPath
        {
            get { return m_RoomAssetPath; }
        }
    }
}
