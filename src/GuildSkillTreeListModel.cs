/*
 * Describes the guild skill tree response. Param carries the node list and the guild's add
 * parameter and quest bonus values. Each Skill node holds its learn state, effect, board position,
 * prerequisite number and item cost. learnStatus is the stored int, which LearnStatus and
 * IsLearned read through the LearnStatusIndex enum.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildSkillTreeListModel : BaseModel
{
    #region constant

    public static string URL = "ajax/guildskilltree/list";

    #endregion

    #region field

    public GuildSkillTreeListModel.Param result = new GuildSkillTreeListModel.Param();

    #endregion

    #region class

    [System.Serializable]
    public class Param
    {
        public List<GuildSkillTreeListModel.Skill> skillTree = new List<GuildSkillTreeListModel.Skill>();       // ノード
        /// <summary>
        /// Returns the same list object as skillTree, so edits made through either name are shared.
        /// </summary>
        public List<GuildSkillTreeListModel.Skill> skills { get { return skillTree; } }                         // ノード
        public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();	// ギルドからの追加値情報
        public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();		// ギルドからの経験値ボーナス情報
    }

    /// <summary>
    /// スキルノードクラス
    /// </summary>
	[System.Serializable]
    public class Skill
    {
        #region enum

        // 開放状態の種類
        public enum LearnStatusIndex
        {
            /// <summary>
            /// Declaration order gives Lock 0, Learnable 1 and Learned 2, which are the ints stored
            /// in learnStatus.
            /// </summary>
            Lock,
            Learnable,
            Learned
        }

        #endregion

        #region field

        /// <summary>
        /// Node number, sent back as no together with a boardNo when a node is applied.
        /// </summary>
        public int no;
        public int learnStatus;                                 // 開放状態の種類
        /// <summary>
        /// Casts without a range check: a learnStatus of 3 yields an unnamed enum value, which
        /// IsLearned reports as false.
        /// </summary>
        public LearnStatusIndex LearnStatus                     // 開放状態の種類
        { 
            get 
            {
                return (LearnStatusIndex)learnStatus;
            }
            set 
            {
                this.learnStatus = (int)value;
            }
        }
        public int type;                                        // タイプ(1=職業, 2=軍師, 3=他)
        public string typeName;
        public int effectType;                                  // 効果タイプ(1=ステータス経験値加算, 2=クエストクリア経験値%増加, 3=戦績経験値加算, 4=合成、挑戦経験値加算, 5=ATK, 6=DEF, 7=WIS)
        public string effectTypeName;
        public float baseVal;
        /// <summary>
        /// Maps posZ to the vector's y and leaves z at 0: posX 2 and posZ 5 give (2, 5, 0).
        /// </summary>
        public Vector3 pos { get { return new Vector3(posX, posZ, 0); } }
        public int posX;                                        // ノードのX座標
        public int posZ;                                        // ノードのZ座標
        public int prevNo;										// 前提No

        [System.Serializable]
        public class LearnCost
        {
            /// <summary>
            /// Returns the same list object as itemCost.
            /// </summary>
            public List<ItemModel.Param> items { get { return itemCost; } }             // 必要武器
            public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();       // 取得に必要なアイテム情報
            public List<ItemModel.Param> stockedItemList = new List<ItemModel.Param>();       // 人が所持しているアイテム情報
            public List<ItemModel.Param> needItemList = new List<ItemModel.Param>();
        }

        public LearnCost learnCost = new LearnCost();      // 起動費

        #endregion

        #region function

        /// <summary>
        /// スキルを取得済みか
        /// </summary>
        public bool IsLearned()
        {
            return LearnStatus == LearnStatusIndex.Learned;
        }

        #endregion
    }

    #endregion  // class
}
