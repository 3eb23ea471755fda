/*
 * Models the talk-read call and its reply. The reply carries one reward or a list of them, newly
 * shown quest ids, and 0/1 flags telling the caller what to reload. SpecialBehaviorData merges
 * returned cards and weapons into the player's stock lists in GlobalDataManager and hands deck
 * data to the player object. result starts as an empty Param, so fields read before a reply hold
 * defaults.
 */
using System;
using System.Collections.Generic;

public partial class TalkReadModel : BaseModel
{
    #region - クラスープロパティ -

    // 受信クラス
    [Serializable]
    public class Param
    {
        // クリア報酬
        public QuestCompleteModel.SubMissionReward.ClearIds.Info reward = new QuestCompleteModel.SubMissionReward.ClearIds.Info();

        public QuestCompleteModel.SubMissionReward.ClearIds.Info[] rewards;

        public QuestCompleteModel.RewardInfo rewardDetails;

        // かくれてない追加クエストリスト
        public List<int> nextQuestIds = new List<int>();

        public int presentNum;

        //クエストリスト更新（0:変化なし, 1:変化あり）
        public int eveListReloadFlg;

        //エリアリロード
        public int areaReloadFlg;
        
        //同族ステータスリロード
        public int eveStatusReload;
        /// <summary>
        /// Each flag below is true only for the value 1; 0 or any other value means no reload.
        /// </summary>
        public bool IsNeedEventQuestReload { get { return eveListReloadFlg == 1; } }

        public bool IsNeedAreaReload { get { return areaReloadFlg == 1; } }
        public bool IsEventStatusReload { get { return eveStatusReload == 1; } }

        /// <summary>
        /// True when the single reward has a nonzero rewardType or the rewards array has entries.
        /// For example, a null reward and an empty array give false.
        /// </summary>
        public bool ExistsReward()
        {
            return (reward != null && reward.rewardType != 0) || (rewards != null && rewards.Length > 0);
        }

        // 特定の動きで特定のデータが返ってくる範囲を受け取る
        public SpecialBehaviorData specialBehaviorData;

        /// <summary>
        /// Starts as a fresh instance, so it is not null before a reply.
        /// </summary>
        public BaseModel.MissionStatus missionStatus = new MissionStatus();
    }

    public class SpecialBehaviorData
    {
        public List<CardModel.Param> userCards;

        public List<WeaponModel.Param> userWeapons;

        public List<DeckModel.Param> decks;

        /// <summary>
        /// Runs weapons, then cards, then decks; each step works on its own data.
        /// </summary>
        public void UpdateUserStockInfos()
        {
            UpdateStockWeapons();
            UpdateStockCards();
            UpdateDeckInfo();
        }

        /// <summary>
        /// Merges returned cards by UcId: each stock entry with a matching UcId is replaced (the
        /// inner loop does not stop at the first match), and an unmatched card is appended. Does
        /// nothing when either list is null.
        /// </summary>
        public void UpdateStockCards()
        {
            if (userCards != null)
            {
                var stockCards = GlobalDataManager.I.m_Player.stockCards;

                if (stockCards != null)
                {
                    // The count is taken before appending, so cards added in this call are never
                    // compared against later entries; two returned cards with the same new UcId
                    // are both appended.
                    var beforeCount = stockCards.Count;

                    for (var i = 0; i < userCards.Count; ++i)
                    {
                        var isMatch = false;

                        for (var u = 0; u < beforeCount; ++u)
                        {
                            if (stockCards[u].UcId == userCards[i].UcId)
                            {
                                stockCards[u] = userCards[i];
                                isMatch = true;
                            }
                        }

                        if (!isMatch)
                        {
                            // 所持カードに新しく追加
                            stockCards.Add(userCards[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same merge by UwId for weapons, but the loop reads the live Count, so a weapon appended
        /// earlier in this call can be matched and replaced by a later entry with the same UwId.
        /// </summary>
        public void UpdateStockWeapons()
        {
            if (userWeapons != null)
            {
                var stockWeapon = GlobalDataManager.I.m_Player.stockWeapons;

                if (stockWeapon != null)
                {
                    for (var i = 0; i < userWeapons.Count; ++i)
                    {
                        var isMatch = false;

                        for (var u = 0; u < stockWeapon.Count; ++u)
                        {
                            if (stockWeapon[u].UwId == userWeapons[i].UwId)
                            {
                                stockWeapon[u] = userWeapons[i];
                                isMatch = true;
                            }
                        }

                        if (!isMatch)
                        {
                            // 所持武器に新しく追加
                            stockWeapon.Add(userWeapons[i]);
                        }
                    }
                }
            }
        }

        public void UpdateDeckInfo()
        {
            // Passes decks as they came, even when null; the player object handles it.
            GlobalDataManager.I.m_Player.UpdateDeckUnitInfo(decks);
        }
    }

    #endregion - クラスープロパティ -

    #region - API -

    public static string addres = "ajax/quest/talkread";

    #endregion - API -

    public class RequestSendForm
    {
        public int qid; //quest_s_id.

        public int baType;
        public int hard;
    }

    /// <summary>
    /// Filled from the reply; it starts as an empty Param.
    /// </summary>
    public Param result = new Param();    //受信用.
}
