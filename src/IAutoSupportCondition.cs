/*
 * Defines an auto-support trigger condition, set up from skill data and attack IDs, that reports
 * through IsValid whether it holds.
 */
using System.Collections.Generic;

/// <summary>
/// オートサポートの発動条件
/// </summary>
public interface IAutoSupportCondition
{
	void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList);

	/// <summary>判定に使うプレイヤーを更新</summary>
	void UpdatePlayers(Player ownerPlayer, Player supportPlayer);

	/// <summary>発動条件を満たしているか</summary>
	bool IsValid();
}
