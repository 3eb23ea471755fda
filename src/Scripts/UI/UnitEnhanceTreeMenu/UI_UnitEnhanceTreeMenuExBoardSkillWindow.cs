/*
 * Lists the unit's ex-board plates as rows of plate title and skill name, rebuilding the rows only
 * when a plate's id or level changes, and previews a tree item's effect on one row. Update
 * snapshots each of the four plate slots and folds the slots a larger plate covers into that
 * plate's title. It then drops the covered rows and sorts the rest by title. GetSlotRoundIndex
 * gives the ring order in which a plate spreads into neighbouring slots.
 */
using System.Collections.Generic;

public class UI_UnitEnhanceTreeMenuExBoardSkillWindow : UI_UnitEnhanceTreeMenuWindowBase
{
	private const int ParameterTypeMax = 4;

	/// <summary>
	/// Snapshot of one plate's id and level; a missing plate is stored as an empty id and level 0.
	/// </summary>
	private class BoradData
	{
		public string ufId;
		public int lv;

		public BoradData(ExBoardModel.Param param)
		{
			ufId = param == null ? string.Empty : param.ufId;
			lv = param == null ? 0 : param.lv;
		}

		/// <summary>
		/// A null plate matches only a snapshot that was taken from a null plate.
		/// </summary>
		public bool IsEqual(ExBoardModel.Param param)
		{
			return param == null ? ufId == string.Empty && lv == 0 : ufId == param.ufId && lv == param.lv;
		}
	}

	private class ViewData
	{
		public string title;
		public string detail;

		public ViewData(string t, string d)
		{
			title = t;
			detail = d;
		}
	}

	/// <summary>
	/// Last snapshot per slot, compared against exboards every frame to detect changes.
	/// </summary>
	private List<BoradData> m_ExBoardIds = new List<BoradData>(ParameterTypeMax);

	private List<ViewData> m_ViewData = new List<ViewData>(ParameterTypeMax);

	/// <summary>
	/// Ring order of slot indices; a plate of size n takes its own slot plus the next n-1 entries
	/// around this ring.
	/// </summary>
	private int[] slotRoundIndex = new int[] { 0, 1, 3, 2 };

	private void Update()
	{
		// ソウルボードの情報に差分がなければ処理を終了する
		if (exboards == null)
		{
			return;
		}

		// An empty cache forces the first build; after that, any slot whose id or level differs
		// triggers a rebuild.
		bool requestUpdate = m_ExBoardIds.Count == 0;
		for (int i = 0;
		     !requestUpdate && i < m_ExBoardIds.Count;
		     i++)
		{
			if (!m_ExBoardIds[i].IsEqual(exboards.GetExBoard(i)))
			{
				requestUpdate = true;
			}
		}

		if (!requestUpdate)
		{
			return;
		}

		// 名称描写部の更新.
		m_ExBoardIds.Clear();
		m_ViewData.Clear();

		// ViewDataの作成
		List<int> removeViewDataIndices = new List<int>(ParameterTypeMax);
		string noSkill = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);

		for (int i = 0; i < slotRoundIndex.Length; i++)
		{
			string plateTitle = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_PLATE);
			List<int> slots = new List<int>();

			// Slot numbers shown in titles are 1-based.
			slots.Add(i + 1);

			ExBoardModel.Param exBoard = exboards.GetExBoard(i);
			if (exBoard != null)
			{
				for (int j = 1; j < exBoard.Size; j++)
				{
					int slotIndex = GetSlotRoundIndex(i, j);
					slots.Add(slotIndex + 1);
					// Slots covered by this plate lose their own row, so their indices are
					// collected for removal.
					removeViewDataIndices.Add(slotIndex);
				}
			}

			slots.Sort((l, r) => l - r);

			for (int j = 0; j < slots.Count; j++)
			{
				// Builds a comma-joined list, e.g. a size-2 plate in slot index 1 covers slot
				// index 3, giving the plate message followed by "2,4".
				plateTitle += (j != 0
					              ? "," + slots[j]
					              : slots[j].ToString());
			}

			m_ExBoardIds.Add(new BoradData(exBoard));
			m_ViewData.Add(new ViewData(plateTitle, exBoard == null || string.IsNullOrEmpty(exBoard.fs1Name)
				? noSkill
				: exBoard.fs1Name));
		}

		// 存在しないプレート番号分を削除する.
		removeViewDataIndices.Sort((l, r) => l - r);
		// Removes from the highest index down, so earlier removals don't shift the indices still
		// to be removed.
		for (int i = removeViewDataIndices.Count - 1;
		     i >= 0;
		     i--)
		{
			m_ViewData.RemoveAt(removeViewDataIndices[i]);
		}

		// プレート名でソートを行う.
		m_ViewData.Sort((l, r) => { return string.Compare(l.title, r.title); });

		for (int i = 0; i < parameters.Count; i++)
		{
			UI_UnitEnhanceTreeMenuParameter p = parameters[i];
			// Rows beyond the remaining plates are hidden.
			if (i >= m_ViewData.Count)
			{
				p.gameObject.SetActive(false);
				continue;
			}
			p.gameObject.SetActive(true);
			p.caption.text = m_ViewData[i].title;
			p.currentValue.text = m_ViewData[i].detail;
		}
	}

	/// <summary>
	/// Finds start's position in the ring (position 0 if it is absent), steps add places with
	/// wraparound and returns the slot found there. Example: start 1 sits at position 1 and add 1
	/// gives position 2, which holds slot 3; start 2 sits at position 3 and add 1 wraps to position
	/// 0, slot 0.
	/// </summary>
	int GetSlotRoundIndex(int start, int add)
	{
		int begin = 0;
		for (int i = 0; i < slotRoundIndex.Length; i++)
		{
			if (slotRoundIndex[i] == start)
			{
				begin = i;
			}
		}

		int tmp = (begin + add) % slotRoundIndex.Length;
		if (tmp < 0)
		{
			tmp += slotRoundIndex.Length;
		}

		return slotRoundIndex[tmp];
	}


	/// <summary>
	/// Works on the row at the item's ex-board slot. Skill types 4 and 5 show an arrow and the
	/// effect name beside the current value, type 6 replaces the current value with the effect
	/// name, and an already learned skill (learnStatus 2) only tints the current value.
	/// </summary>
	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		// 未開放プレートのものは表示しない
		if (item.m_Skill == null || item.m_ExboardSlot < 0 || item.m_ExboardSlot > ParameterTypeMax)
		{
			return;
		}

		switch ((int)item.m_Skill.type)
		{
			case 4:
			{
				var param = parameters[item.m_ExboardSlot];
				if (item.m_Skill.learnStatus == 2)
				{
					param.currentValue.color = colorReachMax;
					return;
				}
				param.addValue.gameObject.SetActive(true);
				param.addValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW) + item.m_Skill.effectTypeName;

				// Resizes the label to its text so its width is current before that width is used
				// to shift the current value left.
				param.addValue.MakePixelPerfect();
				param.currentValue.transform.localPosition = new UnityEngine.Vector3(-param.addValue.width, 0, 0);
			}
				break;
			case 5:
			{
				var param = parameters[item.m_ExboardSlot];
				if (item.m_Skill.learnStatus == 2)
				{
					param.currentValue.color = colorReachMax;
					return;
				}
				param.addValue.gameObject.SetActive(true);
				param.addValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW) + item.m_Skill.effectTypeName;

				param.addValue.MakePixelPerfect();
				param.currentValue.transform.localPosition = new UnityEngine.Vector3(-param.addValue.width, 0, 0);
			}
				break;
			case 6:
			{
				var param = parameters[item.m_ExboardSlot];
				if (item.m_Skill.learnStatus == 2)
				{
					param.currentValue.color = colorReachMax;
					return;
				}
				param.currentValue.gameObject.SetActive(false);
				param.addValue.gameObject.SetActive(true);

				param.addValue.text = item.m_Skill.effectTypeName;
			}
				break;
		}
	}
}
