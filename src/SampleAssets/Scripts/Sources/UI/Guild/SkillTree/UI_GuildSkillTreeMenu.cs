/*
 * The side panel of the guild skill tree. It shows the guild's name and level and, for a chosen
 * node, the node's type, effect value and learn cost. OpenDetail decides whether the learn button
 * is usable from preview mode, learned state and the tree's prerequisite and rune checks. Learning
 * sends the node number and cost item ids for board 1. It then rebuilds the tree and reopens the
 * detail for the same node.
 */
using UnityEngine;
using System.Text;

/// <summary>
/// ギルドスキルツリーのメニュー (ギルド情報と、選んだスキルの詳細・習得)
/// </summary>
public class UI_GuildSkillTreeMenu : MonoBehaviour
{
	public enum MenuType
	{
		Parameter	= 0,	// ステータス上昇
		Skill		= 1,	// クエストボーナス
		Unknown		= -1,
	}

	private const int BOARD_NO = 1;

	public UILabel m_GuildLevelLabel;
	[SerializeField]
	private UILabel m_GuildNameLabel;

	// 詳細
	[SerializeField]
	private GameObject m_DetailRoot;
	[SerializeField]
	private GameObject m_ParameterIcon;
	[SerializeField]
	private GameObject m_SkillIcon;
	[SerializeField]
	private UILabel m_TypeNameLabel;
	[SerializeField]
	private UILabel m_EffectNameLabel;
	[SerializeField]
	private UILabel m_EffectValueLabel;
	[SerializeField]
	private UILabel m_CostLabel;
	[SerializeField]
	private UIButton m_LearnButton;

	private UI_GuildSkillTree m_Tree;
	private UI_GuildSkillTreeItem m_SelectedItem;
	private StringBuilder m_StringBuilder = new StringBuilder();

	//---------------------------------------------------------------
	public void Open(UI_GuildSkillTree tree, Camera camera, GuildInfoModel.Param guildInfo)
	{
		m_Tree = tree;
		UpdateGuildData(guildInfo);
		CloseDetails();
	}

	public void Close()
	{
		CloseDetails();
		gameObject.SetActive(false);
	}

	/** ギルド情報の表示を更新 */
	public void UpdateGuildData(GuildInfoModel.Param guildInfo)
	{
		m_GuildNameLabel.text = guildInfo.name;
		m_GuildLevelLabel.text = guildInfo.level.ToString();
	}

	/** 習得はせず内容だけ見せる */
	public void PreviewItem(UI_GuildSkillTreeItem item)
	{
		OpenDetail(item, true);
	}

	/** スキルの詳細を開く (isPreview なら習得ボタンは押せない) */
	public void OpenDetail(UI_GuildSkillTreeItem item, bool isPreview)
	{
		m_SelectedItem = item;
		GuildSkillTreeListModel.Skill skill = item.m_Skill;

		MenuType menuType = item.GetMenuType();
		m_ParameterIcon.SetActive(menuType == MenuType.Parameter);
		m_SkillIcon.SetActive(menuType == MenuType.Skill);

		m_TypeNameLabel.text = skill.typeName;
		m_EffectNameLabel.text = skill.effectTypeName;
		// Quest-bonus skills show a percentage and stat skills a plus sign; for example, baseVal 5
		// gives 5% or +5.
		m_EffectValueLabel.text = (menuType == MenuType.Skill) ? skill.baseVal.ToString() + "%" : "+" + skill.baseVal.ToString();

		// Resetting the length reuses the builder so the previous item's costs don't carry over;
		// each cost becomes its own line, such as "name x3".
		m_StringBuilder.Length = 0;
		foreach (ItemModel.Param cost in skill.learnCost.items)
		{
			m_StringBuilder.AppendLine(cost.name + " x" + cost.num.ToString());
		}
		m_CostLabel.text = m_StringBuilder.ToString();

		// All four conditions must hold; a preview never enables the button, even for a node that
		// could be learned.
		bool learnable = !isPreview
			&& skill.LearnStatus != GuildSkillTreeListModel.Skill.LearnStatusIndex.Learned
			&& m_Tree.IsPrevItemLearned(item)
			&& m_Tree.IsEnoughRune(item);
		m_LearnButton.isEnabled = learnable;

		if (!isPreview)
		{
			m_Tree.FocusPosition(-item.transform.localPosition);
		}
		m_DetailRoot.SetActive(true);
	}

	public void CloseDetails()
	{
		m_SelectedItem = null;
		m_DetailRoot.SetActive(false);
	}

	//---------------------------------------------------------------
	/** 習得ボタン */
	private void OnClickLearn(GameObject buttonObj)
	{
		if (m_SelectedItem == null)
		{
			return;
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);

		// The item is kept in a local variable because the server reply arrives later, by which
		// time m_SelectedItem may have been cleared or changed.
		UI_GuildSkillTreeItem item = m_SelectedItem;
		GuildSkillTreeApplySendParam sendParam = new GuildSkillTreeApplySendParam();
		sendParam.boardNo = BOARD_NO;
		sendParam.no = item.m_Skill.no;
		foreach (ItemModel.Param cost in item.m_Skill.learnCost.items)
		{
			sendParam.itemIds.Add(cost.iId.ToString());
		}

		m_Tree.RequestGuildSkillTreeApply(sendParam, (bool isLearn) => {
			m_Tree.SetUpTreeItems();
			m_Tree.UpdateViewAll();
			// The tree is refreshed in every case, but the detail reopens, in non-preview mode,
			// only if this menu still exists and is active.
			if (this != null && gameObject.activeInHierarchy)
			{
				OpenDetail(item, false);
			}
		});
	}

	/** 閉じるボタン */
	private void OnClickClose(GameObject buttonObj)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel);
		m_Tree.Close();
	}
}
