/*
 * Groups the quests of one difficulty at one location and derives display state from them. That
 * state is a New or ClearedComplete status, counts of shown and cleared quests, the campaign icon
 * with the highest weight and the location name. The quest array and the count that includes
 * locked quests are fixed at construction, and each status call scans the array again.
 * EventCampaignBannerData separately holds a fixed array copy of a campaign banner list.
 */
using System.Linq;

namespace CoopPortal
{
    /// <summary>
    /// クエスト難易度データ
    /// </summary>
    public class DifficultModel : ModelBase
    {
        /// <summary>
        /// The portal controller passes this value when a talk result resets the difficulty
        /// selection.
        /// </summary>
        public const int DefaultDifficulty = -1;

        // その難易度のクエストリスト
        public QuestModel[] QuestList { get; private set; }

        // 属するクエスト場所のID
        public int LocationId { get; private set; }

        // クエスト難易度
        public int Difficulty { get; private set; }

        // このクエスト難易度のロック中を含むクエスト数
        public int IncludeLockQuestCount { get; private set; }

        // このクエスト難易度で表示されているクエスト数
        public int QuestCount
        {
            get { return QuestList.Length; }
        }

        // 会話クエストを除くクリア済みクエスト数
        public int ClearQuestCount
        {
            // Talk quests never count as cleared here, which matches GetStatus.
            get { return QuestList.Where(q => q.IsCleared() && !q.IsTalk).Count(); }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="locationId"></param>
        /// <param name="difficulty"></param>
        /// <param name="includeLockQuestCount"></param>
        /// <param name="questList"></param>
        public DifficultModel(ModelManager owner, int locationId, int difficulty, int includeLockQuestCount, QuestModel[] questList) : base(owner)
        {
            LocationId = locationId;
            Difficulty = difficulty;
            QuestList = questList;
            IncludeLockQuestCount = includeLockQuestCount;
        }

        /// <summary>
        /// @brief クエスト難易度が新規データか
        /// </summary>
        /// <returns>新規データならtrue</returns>
        public bool IsNew()
        {
            return GetStatus() == global::QuestModel.Param.Status.New;
        }

        /// <summary>
        /// @brief クエスト難易度がクリアされている状態か
        /// </summary>
        /// <returns>クリアされている状態ならtrue</returns>
        public bool IsCleared()
        {
            return GetStatus() == global::QuestModel.Param.Status.ClearedComplete;
        }

        /// <summary>
        /// クエスト状態の取得
        /// </summary>
        /// <returns>クエスト状態</returns>
        public global::QuestModel.Param.Status GetStatus()
        {
            global::QuestModel.Param.Status status = global::QuestModel.Param.Status.Normal;
            // New takes priority: one new quest marks the whole difficulty New even if the rest
            // are cleared.
            QuestModel[] newQuests = QuestList.Where(q => q.IsNewConsiderCache()).ToArray();
            QuestModel[] clearedQuests = QuestList.Where(q => q.IsCleared() && !q.IsTalk).ToArray();
            if (newQuests.Length > 0)
            {
                status = global::QuestModel.Param.Status.New;
            }
            else if (clearedQuests.Length == IncludeLockQuestCount && IncludeLockQuestCount != 0)
            {
                // ClearedComplete needs the cleared non-talk count to equal the count that
                // includes locked quests, and that count to be nonzero. Example:
                // IncludeLockQuestCount 4 with 3 quests listed and all of them cleared gives
                // Normal, since the locked quest is not in QuestList.
                status = global::QuestModel.Param.Status.ClearedComplete;
            }
            return status;
        }

        /// <summary>
        /// 一番表示優先度の高いアイコンを取得する
        /// </summary>
        /// <returns>The campaign icon prefab.</returns>
        public string GetCampaignIconName()
        {
            // Starts below zero, so any quest with weight 0 or more can be chosen, and ties keep
            // the earlier quest. Example: weights 2, 5, 5 choose the second quest. An empty list,
            // or one where every weight is below 0, gives string.Empty.
            int maxWeight = -1;
            QuestModel targetQuest = null;

            for (int i = 0; i < QuestList.Length; ++i)
            {
                QuestModel quest = QuestList[i];
                if (quest.CampaignIconWeight <= maxWeight)
                {
                    continue;
                }

                if (maxWeight < quest.CampaignIconWeight)
                {
                    maxWeight = quest.CampaignIconWeight;
                    targetQuest = quest;
                }
            }

            if (targetQuest == null)
            {
                return string.Empty;
            }
            return targetQuest.CampaignIconName;
        }

        /// <summary>
        /// ロケーション名の取得
        /// </summary>
        /// <returns>ロケーション名</returns>
        public string GetLocationName()
        {
            LocationModel locationModel = m_Owner.GetLocation(LocationId);
            // An unknown location id gives an empty name rather than null.
            return locationModel == null ? string.Empty : locationModel.Name;
        }

        /// <summary>
        /// questIdでクエストデータの取得
        /// </summary>
        /// <param name="questId">クエストId</param>
        public QuestModel GetQuest(int questId)
        {
            // First quest with this id, or null.
            QuestModel foundQuest = QuestList
                .Where(q => q.QuestId == questId)
                .FirstOrDefault()
                ;
			
            return foundQuest;
        }
    }

    public class EventCampaignBannerData
    {
        private CoopQuestModel.CoopCampaignBanner[] m_campaignBannerList;
        public EventCampaignBannerData(System.Collections.Generic.List<CoopQuestModel.CoopCampaignBanner> dataList)
        {
            // Copied into an array once, so later changes to dataList are not seen here.
            m_campaignBannerList = dataList.ToArray();
        }

        public CoopQuestModel.CoopCampaignBanner[] List
        {
            get { return m_campaignBannerList; }
        }

        public int Count
        {
            get
            {
                return m_campaignBannerList.Length;
            }
        }
    }
}
