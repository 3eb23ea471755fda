/*
 * Picks the status text and colour shown for opening soul-board items. For a single tree item, an
 * already learned skill and an unlearned prerequisite are checked first; for the bulk open, a
 * level-100 unit counts as all opened. Otherwise GetCostStatusMessage chooses the text by which of
 * soul and rune the TotalCost lacks. Green marks done and red marks blocked.
 */
using UnityEngine;
using AbilityModel = SkillTreeListModel.Ability;

public partial class UI_UnitEnhanceDetail
{
	/// <summary>
	/// Opaque half-intensity green (0, 0.5, 0), used for the already-opened messages.
	/// </summary>
	private static readonly Color LearnedMessageColor = new Color(0.0f, 0.5f, 0.0f, 1.0f);

	/// <summary>
	/// 習得対象の状態メッセージ（習得済み／前提未習得／素材不足／習得可能）
	/// </summary>
	private string GetStatusMessage(out Color color, TotalCost totalCost)
	{
		if (treeItem != null)
		{
			if (treeItem.m_Skill.learnStatus == (int)AbilityModel.LearnStatus.LEARNED)
			{
				color = LearnedMessageColor;
				return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPENED);
			}
			if (!IsPrevItemLearned())
			{
				color = Color.red;
				return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_DISABLE_OPEN_PREV);
			}
		}
		// With no treeItem the checks above are skipped; a totalCost count of two or more picks
		// the multi-open wording, and one or zero picks the single wording.
		return GetCostStatusMessage(out color, totalCost, totalCost.count >= 2 ? Message.Common_msg.SOULBOARD_ENABLE_MULTI_OPEN : Message.Common_msg.SOULBOARD_ENABLE_OPEN);
	}

	/// <summary>
	/// EXボード解放の状態メッセージ
	/// </summary>
	private string GetExBoardStatusMessage(out Color color, TotalCost totalCost)
	{
		return GetCostStatusMessage(out color, totalCost, Message.Common_msg.EX_SOUL_BOARD_RELEASE_ABLE);
	}

	/// <summary>
	/// 一括習得の状態メッセージ（Lv100 なら全解放済み）
	/// </summary>
	private string GetStatusMessageFullOpen(out Color color, TotalCost totalCost)
	{
		// A null m_ParentMenu skips the level check and goes straight to the cost check.
		if (m_ParentMenu != null && m_ParentMenu.m_Unit.Level == 100)
		{
			color = LearnedMessageColor;
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_ALL_OPEN);
		}
		return GetCostStatusMessage(out color, totalCost, totalCost.count >= 2 ? Message.Common_msg.SOULBOARD_ENABLE_MULTI_OPEN : Message.Common_msg.SOULBOARD_ENABLE_OPEN);
	}

	// ソウル・ルーンの足りなさで文言を選ぶ。足りていれば enableMessage
	private string GetCostStatusMessage(out Color color, TotalCost totalCost, Message.Common_msg enableMessage)
	{
		bool enoughSoul = IsEnoughSoul(totalCost);
		bool enoughRune = IsEnoughRune(totalCost);
		Message.Common_msg id = enableMessage;
		// Red is the default; only the branch where both costs are covered replaces it.
		color = Color.red;
		if (!enoughSoul && !enoughRune)
		{
			id = Message.Common_msg.SOULBOARD_DISABLE_OPEN_RUNE_SOUL;
		}
		else if (!enoughSoul)
		{
			id = Message.Common_msg.SOULBOARD_DISABLE_OPEN_SOUL;
		}
		else if (!enoughRune)
		{
			id = Message.Common_msg.SOULBOARD_DISABLE_OPEN_RUNE;
		}
		else
		{
			color = UI_UnitEnhanceTree.stockStringColor;
		}
		return Singleton<MessageManager>.I.GetMessage(id);
	}
}
