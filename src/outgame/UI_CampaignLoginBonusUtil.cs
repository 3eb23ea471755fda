/*
 * Maps campaign login bonus rewards to icon texture paths, and decides which reward types show a
 * count next to their icon.
 */
using UnityEngine;

public static class UI_CampaignLoginBonusUtil
{
    #region ProtectedConstant

    //詳細ダイアログで商品名を表示できないので、テクスチャを使用する
    private const string REWARD_TEXTURE_PATH_FORMAT = "TexturesDL/Icon/Common/{0}.png";

    #endregion

    /// <summary>
    /// An explicit texturePath always wins. Otherwise crystal and gold get their own common icons,
    /// soul and Eather share one, and any other type falls back to the present icon path. A null or
    /// empty result is dropped by the filter in the controller's LoadResources.
    /// </summary>
    public static string GetRewardTextureName(DailyBonusModel.CampaignLoginBonus.Param reward)
    {
        if (!string.IsNullOrEmpty(reward.texturePath))
        {
            return reward.texturePath;
        }

        switch (reward.PresentType)
        {
            case PresentModel.Param.TypeIndex.Crystal:
                return string.Format(REWARD_TEXTURE_PATH_FORMAT, "icn_crystal");
            case PresentModel.Param.TypeIndex.Gold:
                return string.Format(REWARD_TEXTURE_PATH_FORMAT, "icn_gold");
            case PresentModel.Param.TypeIndex.Soul:
            case PresentModel.Param.TypeIndex.Eather:
                return string.Format(REWARD_TEXTURE_PATH_FORMAT, "icn_soul");

            default:
                return UI_PresentIcon.GetPresentImgPath(reward);
        }
    }

    /// <summary>
    /// True only for Crystal, Item and AdvancedJobItem; every other type returns false.
    /// </summary>
    public static bool IsShowNumReward(PresentModel.Param reward)
    {
        switch (reward.PresentType)
        {
            case PresentModel.Param.TypeIndex.Crystal:
            case PresentModel.Param.TypeIndex.Item:
            case PresentModel.Param.TypeIndex.AdvancedJobItem:
                return true;

            default:
                return false;
        }
    }
}
