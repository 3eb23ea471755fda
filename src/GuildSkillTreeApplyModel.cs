/*
 * Response for applying a guild skill node: the updated node list, item entries, whether a skill
 * was learned, the guild level, and the guild add parameter and quest bonus values.
 */
using System.Collections.Generic;

public class GuildSkillTreeApplyModel : BaseModel
{
    public static string URL = "ajax/guildskilltree/apply";

    public GuildSkillTreeApplyModel.Param result = new Param();

    public class Param
    {
        public System.Collections.Generic.List<GuildSkillTreeListModel.Skill> skillTree = new System.Collections.Generic.List<GuildSkillTreeListModel.Skill>();      // ノード
        /// <summary>
        /// Returns the skillTree list itself, not a copy.
        /// </summary>
        public List<GuildSkillTreeListModel.Skill> skills { get { return skillTree; } }                                                                         // ノード
        public List<ItemModel.Param> items = new System.Collections.Generic.List<ItemModel.Param>();
		public bool isSkillLearn;	// スキル取得の有無
		public int guildLevel;
        public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();
    }
}
