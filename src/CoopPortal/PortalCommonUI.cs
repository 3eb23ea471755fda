/*
 * Shows or hides the deck-edit and mission buttons every frame according to the view type on top
 * of the portal stacker. The mission button appears on the location, difficulty, quest, join
 * (normal or monthly boss), number-input and room-selector screens unless it is forced off. The
 * deck-edit button appears only on the quest and join screens. SetStacker must be called before
 * the first Update, because both checks read m_Stacker with no null check.
 */
using System;
using UnityEngine;

namespace CoopPortal
{
	public class PortalCommonUI : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_DeckEditButton;

		[SerializeField]
		private GameObject m_MissionButton;

		private PortalUIStacker m_Stacker;

		/// <summary>
		/// Set during the tutorial, and it overrides every stack type.
		/// </summary>
		private bool m_IsForceDeactiveMission;

	    #region interface
		public void SetForceDeactiveMission(bool on)
		{
			m_IsForceDeactiveMission = on;
		}

		public void SetStacker(PortalUIStacker stacker)
		{
			m_Stacker = stacker;
		}
	    #endregion

		private void Update()
		{
			GameObjectExtension.TrySetActive(m_MissionButton, IsActiveMission());
			GameObjectExtension.TrySetActive(m_DeckEditButton, IsActiveDeckEdit());
		}

		private bool IsActiveMission()
		{
			if (m_IsForceDeactiveMission)
			{
				return false;
			}
			// An empty stack, which gives a null type, hides the button.
			Type type = m_Stacker.PeekType();
			if (type == null)
			{
				return false;
			}
			if (type == typeof(LocationSelectorView))
			{
				return true;
			}
			if (type == typeof(DifficultSelectorView))
			{
				return true;
			}
			if (type == typeof(QuestSelectorView))
			{
				return true;
			}
			if (type == typeof(JoinSelectorView) || type == typeof(MonthlyBossJoinSelectorView))
			{
				return true;
			}
			if (type == typeof(InputNumberView))
			{
				return true;
			}
			if (type == typeof(RoomSelectorVIew))
			{
				return true;
			}
			return false;
		}

		private bool IsActiveDeckEdit()
		{
			Type type = m_Stacker.PeekType();
			if (type == null)
			{
				return false;
			}
			if (type == typeof(QuestSelectorView))
			{
				return true;
			}
			if (type == typeof(JoinSelectorView) || type == typeof(MonthlyBossJoinSelectorView))
			{
				return true;
			}
			return false;
		}

		private void OnButtonEditDeck(GameObject button)
		{
			// Opens the deck editor as a modal over the current screen, with no input data.
			m_Stacker.OpenModal<DeckEditorView>("UI/Prefabs/Coop/DeckEditorView", null);
		}
	}
}
