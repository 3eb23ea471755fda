using System.Collections.Generic;
using System;

/// <summary>
/// ダンジョン退却情報
/// </summary>
public class InfiniteRetireModel : BaseModel
{
    /// <summary>
    /// 通信先アドレス
    /// </summary>
    public static string URL = "ajax/dungeon/retire";

    /// <summary>
    /// モデルデータ
    /// </summary>
    public Param result = new Param();
    /// <summary>
    /// result is pre-created, and every list and nested object in it starts non-null.
    /// </summary>
    public class Param
    {
        public RewardInfo retReward = new RewardInfo();

        //　以下セットアップ処理対応
        public List<CardModel.Param> cards = new List<CardModel.Param>();                // 更新後のカード
        public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();          // 更新後の武器
        public List<ItemModel.Param> items = new List<ItemModel.Param>();                  // 更新後のアイテム
        public List<QuestCompleteModel.UserCard> userCards = new List<QuestCompleteModel.UserCard>();          // 更新後のユーザーカード
        public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();    // 更新後の探索先
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();         // キャラ
        public List<ExBoardModel.Param> fragments = new List<ExBoardModel.Param>();    // 錬成素材
    }

    /// <summary>
    /// 報酬情報
    /// </summary>
    [System.Serializable]
    public class RewardInfo
    {
        /// <summary>
        /// 獲得したお金
        /// </summary>
        public int getMoney;
        /// <summary>
        /// 獲得した魂
        /// </summary>
        public int getSoul;
        /// <summary>
        /// ランク
        /// </summary>
        public int rank;
        /// <summary>
        /// クエストID
        /// </summary>
        public int questId;
        /// <summary>
        /// クエストをクリアしたかどうかのフラグ
        /// </summary>
        public int isQuest;
        /// <summary>
        /// 獲得したクエスト種別ID
        /// </summary>
        public int questEnvType;
        /// <summary>
        /// ドロップしたアイテム
        /// </summary>
        public List<int> getItems = new List<int>();
        /// <summary>
        /// 仲間になった仲間、ヘルプ者の呪印
        /// </summary>
        public List<string> getCards = new List<string>();
        /// <summary>
        /// ドロップした武器
        /// </summary>
        public List<string> getWeapons = new List<string>();
        /// <summary>
        /// ドロップした防具
        /// </summary>
        public List<int> getOrnaments = new List<int>();

        /// <summary>
        /// 報酬にクエストがあるか
        /// </summary>
        public bool HasQuest
        {
            // Both conditions are needed: isQuest must be exactly 1 and questId positive, so
            // isQuest 2 or questId 0 gives false.
            get { return this.isQuest == 1 && this.questId > 0; }
        }
    }
}
