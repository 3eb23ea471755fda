/*
 * Tower-attack variant of the dungeon result screen. It overrides the base class hooks to supply
 * fixed mark and stamp texture names and the tower all-clear logo prefab. It also reads the
 * completion flag, title, cleared-floor text, rewards and drops from the quest result.
 */
using System.Collections.Generic;

public class UI_ResultEventTowerAttack : UI_ResultDungeonTypeBase
{
    #region 定数

    /// <summary>デフォルトのマーク画像名.</summary>
    private static readonly string DEFAULT_TOWER_MARK = "hasyaresult_base";
    /// <summary>デフォルトのスタンプ画像名.</summary>
    private static readonly string DEFAULT_TOWER_STAMP = "text_hasyaresult_seiha";

    #endregion // 定数

    #region プロパティ

    /// <summary>デフォルトの全クリ演出.</summary>
    protected override string GetDefaultCompleteAsset
    {
        get { return "Logo/Prefabs/Dungeon/logo_tower_allclear.prefab"; }
    }

    /// <summary>全クリ判定.</summary>
    protected override bool IsAllComplete
    {
        get { return m_Result.completeTower; }
    }

    /// <summary>ロゴタイトルキャプション.</summary>
    protected override string GetResultTitle
    {
        get { return m_Result.towerTitle; }
    }

    /// <summary>クリア階名.</summary>
    protected override string GetClearFloorText
    {
        get { return m_Result.clearFloorTxt; }
    }

    #endregion // プロパティ

    #region オーバーライド

    /// <summary>
    /// 読み込みが必要な外部アセットを取得.
    /// </summary>
    protected override List<string> GetOriginalAssetPath(QuestCompleteModel.Param result)
    {
        // Besides returning the two texture paths, it sets m_resultMarkIcon and m_resultStampIcon,
        // so every tower result uses the same mark and stamp pair.
        List<string> pathList = new List<string>();

        m_resultMarkIcon = DEFAULT_TOWER_MARK;
        pathList.Add(GetMarkTexturePath(m_resultMarkIcon));

        m_resultStampIcon = DEFAULT_TOWER_STAMP;
        pathList.Add(GetMarkTexturePath(m_resultStampIcon));

        return pathList;
    }

    /// <summary>報酬情報をリストで取得.</summary>
    protected override List<QuestCompleteModel.RewardInfo> GetRewardInfo()
    {
        // Always a single entry: the quest rewards.
        List<QuestCompleteModel.RewardInfo> rewards = new List<QuestCompleteModel.RewardInfo>();
        rewards.Add(m_Result.retRewards.questRewards);
        return rewards;
    }

    /// <summary>戦利品.</summary>
    protected override QuestCompleteModel.Drop GetResultDrop()
    {
        return m_Result.retRewards.drops;
    }

    #endregion // オーバーライド
}
