/*
 * Lays out the ex-board slot icons and the link lines between them. Awake numbers each icon and
 * subscribes this view to its events, which are passed upward through Raise. Refresh redraws every
 * icon and then rebuilds the lines from scratch.
 */
using System;
using UnityEngine;

namespace EquipmentSet
{
	public class ExBoardViewComponent : ViewBase, IViewEventObserver
	{
		[SerializeField]
		private ExBoardIconComponent[] m_iconComponents;

		[SerializeField]
		private UISprite[] m_exBoardLine;

		[SerializeField]
		private int[] m_exBoardLineHeight;

		[SerializeField]
		private GameObject m_unreleasedObject;

		void IViewEventObserver.Raise(IViewEvent ev)
		{
			this.Raise(ev);
		}

		private void Awake()
		{
			int i = 0;
			int iconCount = Util.Size(this.m_iconComponents);
			while (i < iconCount)
			{
				// The slot number set here is the index sent in ExBoardIconComponentEvent.
				this.m_iconComponents[i].SetSlotNo(i);
				this.m_iconComponents[i].Subscribe(this);
				i++;
			}
		}

		public static ExBoardViewComponent Create(Transform parent)
		{
			return UI_Util.CreateUI<ExBoardViewComponent>(parent, Defines.GetUIPrefabPath("ExBoardViewComponent"));
		}

		public void Refresh(ExBoardSetData data, bool isForceOpen)
		{
			ExBoardData[] exBoards = data.exBoards;
			int iconCount = Util.Size(this.m_iconComponents);
			for (int i = 0; i < iconCount; i++)
			{
				// Reads exBoards by icon index, so the data must hold at least as many boards as
				// there are icons.
				ExBoardData exBoardData = exBoards[i];
				this.m_iconComponents[i].Refresh(isForceOpen || exBoardData.isOpen, exBoardData.exBoard);
			}
			int j = 0;
			int lineCount = Util.Size(this.m_exBoardLine);
			while (j < lineCount)
			{
				// Hide every line first; only the links found below are shown again.
				this.m_exBoardLine[j].gameObject.SetActive(false);
				j++;
			}
			int lastLinkedIndex = -1;
			int lineIndex = 0;
			int k = 0;
			// For each multi-cell board (Size not 1), a line is drawn to each later slot with the
			// same ufId. Each line starts at slot k's x offset from icon 0 and has a width equal
			// to the distance between the two icons, rounded up. Example: slots 0 and 2 linked,
			// then slots 1 and 3 linked. The first line gets height[0] because lastLinkedIndex is
			// -1, which is below 0; lastLinkedIndex then becomes 2. The second line starts at k=1,
			// which is not past 2, so it overlaps the first and gets height[1].
			while (k < iconCount - 1)
			{
				ExBoardModel.Param exBoard = exBoards[k].exBoard;
				if (exBoard.Size != 1)
				{
					string ufId = exBoard.ufId;
					Transform transform = this.m_iconComponents[k].transform;
					int l = k + 1;
					while (l < iconCount)
					{
						if (exBoards[l].exBoard.ufId == ufId)
						{
							UISprite uISprite = this.m_exBoardLine[lineIndex];
							uISprite.transform.SetLocalPositionX(transform.localPosition.x - this.m_iconComponents[0].transform.localPosition.x);
							uISprite.width = Mathf.CeilToInt(Mathf.Abs(transform.localPosition.x - this.m_iconComponents[l].transform.localPosition.x));
							uISprite.height = ((lastLinkedIndex < k) ? this.m_exBoardLineHeight[0] : this.m_exBoardLineHeight[1]);
							uISprite.gameObject.SetActive(true);
							lastLinkedIndex = l;
							lineIndex++;
						}
						l++;
					}
				}
				k++;
			}
		}

		public void SetButtonsEnabled(bool isEnabled)
		{
			int i = 0;
			int iconCount = Util.Size(this.m_iconComponents);
			while (i < iconCount)
			{
				this.m_iconComponents[i].SetButtonEnabled(isEnabled);
				i++;
			}
		}

		public void SetButtonsDisabledColor(Color color)
		{
			int i = 0;
			int iconCount = Util.Size(this.m_iconComponents);
			while (i < iconCount)
			{
				this.m_iconComponents[i].SetDisabledButtonColor(color);
				i++;
			}
		}

		public void SetExBoardReleased(bool isReleased)
		{
			this.m_unreleasedObject.SetActive(!isReleased);
		}

		public void NotifyExBoardSlotReleased(int slot)
		{
			// Out-of-range slot numbers are ignored.
			if (!Util.Within(this.m_iconComponents, slot))
			{
				return;
			}
			Singleton<EffectManager>.I.Create(16745, this.m_iconComponents[slot].transform.position, Quaternion.identity);
		}
	}
}
