/// <summary>
/// プレゼント(報酬)として表示できる情報 (EliteReward, TownMissionModel.Param など)
/// </summary>
public interface IPresentItemInfo
{
}
