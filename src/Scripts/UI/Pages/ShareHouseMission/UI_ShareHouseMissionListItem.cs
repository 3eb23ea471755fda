/*
 * Shows one mission in the share-house mission list. Setup keeps the select callback, loads the
 * character icon and calls UpdateStatus, which stores the data and switches the row between four
 * states. Clicking passes the last stored data to the callback. UpdateStatus is public, so a row
 * can be refreshed with new data.
 */
using System;
using UnityEngine;

public class UI_ShareHouseMissionListItem : MonoBehaviour {
	[SerializeField] private UI_ShareHouseTextureLoader m_CharaTex = null;
	[SerializeField] private UI_ShareHouseMissionListItemStatus m_NewStatus = null;
	[SerializeField] private UI_ShareHouseMissionListItemStatus m_ChallengeStatus = null;
	[SerializeField] private UI_ShareHouseMissionListItemStatus m_CompleteStatus = null;
	[SerializeField] private UI_ShareHouseMissionListItemStatus m_ArchivedStatus = null;
	[SerializeField] private UISprite m_NormalBG = null;
	[SerializeField] private UISprite m_PresentBG = null;

	[SerializeField] private GameObject m_StatusComplete = null;
	[SerializeField] private GameObject m_StatusNonRead = null;

	private TownMissionModel.Param m_Data = null;
	public TownMissionModel.Param Data {
		get { return m_Data; }
	}

	private Action<TownMissionModel.Param> m_OnSelect = null;

	public void Setup(TownMissionModel.Param data, Action<TownMissionModel.Param> onSelect) {
		m_OnSelect = onSelect;

		// The icon comes from charaImg, while the status panels show charaName.
		m_CharaTex.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(data.sharehouseData.charaImg), false);

		UpdateStatus(data);
	}

	/// <summary>
	/// States are tested in priority order: achieved, cleared, new and unread, then challenge. Each
	/// enables exactly one of the four status panels and turns the others off. A mission that is
	/// both new and cleared therefore shows as cleared.
	/// </summary>
	public void UpdateStatus(TownMissionModel.Param data) {
		m_Data = data;

		if(data.IsAchieved) {
			// 合格済み.
			m_ArchivedStatus.gameObject.SetActive(true);
			m_ArchivedStatus.Setup(data, false, true);
			m_CompleteStatus.gameObject.SetActive(false);
			m_ChallengeStatus.gameObject.SetActive(false);
			m_NewStatus.gameObject.SetActive(false);
			m_PresentBG.gameObject.SetActive(false);
			m_NormalBG.gameObject.SetActive(true);
			m_StatusComplete.SetActive(false);
			m_StatusNonRead.SetActive(false);
		}
		else if(data.IsCleared) {
			// クリア.
			m_CompleteStatus.gameObject.SetActive(true);
			m_CompleteStatus.Setup(data, false, false);
			m_NewStatus.gameObject.SetActive(false);
			m_ChallengeStatus.gameObject.SetActive(false);
			m_ArchivedStatus.gameObject.SetActive(false);
			m_PresentBG.gameObject.SetActive(true);
			m_NormalBG.gameObject.SetActive(false);
			m_StatusComplete.SetActive(true);
			m_StatusNonRead.SetActive(false);
		}
		else if(data.IsNew && !data.sharehouseData.IsBeforeRead) {
			// 未読.
			m_NewStatus.gameObject.SetActive(true);
			m_NewStatus.Setup(data, true, false);
			m_CompleteStatus.gameObject.SetActive(false);
			m_ChallengeStatus.gameObject.SetActive(false);
			m_ArchivedStatus.gameObject.SetActive(false);
			m_PresentBG.gameObject.SetActive(false);
			m_NormalBG.gameObject.SetActive(true);
			m_StatusComplete.SetActive(false);
			m_StatusNonRead.SetActive(true);
		}
		else {
			// 未クリア.
			m_ChallengeStatus.gameObject.SetActive(true);
			m_ChallengeStatus.Setup(data, false, false);
			m_CompleteStatus.gameObject.SetActive(false);
			m_ArchivedStatus.gameObject.SetActive(false);
			m_NewStatus.gameObject.SetActive(false);
			m_PresentBG.gameObject.SetActive(false);
			m_NormalBG.gameObject.SetActive(true);
			m_StatusComplete.SetActive(false);
			m_StatusNonRead.SetActive(false);
		}
	}

	/// <summary>
	/// Sends m_Data as last set by UpdateStatus, not the object first passed to Setup.
	/// </summary>
	private void OnClick(GameObject button) {
		if(m_OnSelect != null) {
			m_OnSelect(m_Data);
		}
	}

	private void OnDestroy() {
		m_OnSelect = null;
	}
}
