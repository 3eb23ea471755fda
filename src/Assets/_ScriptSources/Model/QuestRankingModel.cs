/*
 * Carries the quest ranking exchange: SendParam holds the quest value and stage clear times sent
 * to the endpoint, and Param holds the player's rank and time, the ranking rows with their cards,
 * and the asset names used for display.
 */
using UnityEngine;

public class QuestRankingModel : BaseModel {
    [System.Serializable]
    public class Param
    {
        public int rank;
        public int time;
        public int isNewRecord;
        public RankingInfo[] ranking;
        public string camAsset;
        public string[] bgAssetList;
        public string logoAsset;
        public string listTitleAsset = string.Empty;
        /// <summary>
        /// Returns null when no title asset is set; otherwise builds a prefab path, e.g. "abc"
        /// becomes "Logo/Prefabs/Tournament/abc.prefab".
        /// </summary>
        public string GetListTitleAsset()
        {
            if (string.IsNullOrEmpty(listTitleAsset))
            {
                return null;
            }
            return "Logo/Prefabs/Tournament/" + listTitleAsset + ".prefab";
        }
    }
    public Param result = new Param();

    [System.Serializable]
    public class SendParam
    {
        public string qt;
        public int[] stageClearTimes;
    }

    [System.Serializable]
    public class RankingInfo : FriendInfo
    {
        public int time;
        public int rank;
        public CardModel.Param[] cards;
    }

    public static string addres = "ajax/quest/ranking";
}
