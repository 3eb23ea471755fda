/*
 * Rebuilds the static Datas lookup from quest generation parameters, copying each style and its
 * skill list into table-owned objects keyed by styleId. Style IDs from 90000 to 90999 are also
 * appended to CarryingStyleChangeIds on the InGameManager.
 */
using System.Collections.Generic;

/// <summary>
/// 効果IDテーブル
/// </summary>
public static class StyleTable
{
    /// <summary>
    /// 効果データ
    /// </summary>
    public class Data
    {
        public int styleId;
        public int type;
        public List<SkillList> skills = new List<SkillList>();
        
        public class SkillList
        {
            public int skillId;
            public int type;
        }
    }
    
    public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();


    #region 作成
    /// <summary>
    /// クエスト生成用パラメータからテーブルを作成
    /// </summary>
    public static void Setup(QuestGenerateModel.Param quest)
    {
        Datas.Clear();

        foreach (QuestGenerateModel.StyleData styleData in quest.styles)
        {
            Data data = new Data();
            data.styleId    = styleData.styleId;
            data.type = styleData.type;
            foreach (QuestGenerateModel.StyleData.SkillList skill in styleData.skills)
            {
                Data.SkillList skillList = new Data.SkillList();
                skillList.skillId = skill.skillId;
                skillList.type = skill.type;
                data.skills.Add(skillList);
            }

            // 運搬装備状態変更IDだったら登録する
            if (90000 <= styleData.styleId && styleData.styleId < 91000)
            {
                Singleton<InGameManager>.I.CarryingStyleChangeIds.Add(styleData.styleId);
            }

            // Unlike the CSV loaders, Add is not guarded here, so a repeated styleId throws
            // ArgumentException after that id has been registered above.
            Datas.Add(styleData.styleId, data);
        }
    }
    #endregion
}
