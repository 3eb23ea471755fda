/*
 * Fills one status panel of a mission row with the name, a comment chosen by isNew, optional limit
 * and progress widgets, and a reward icon. The icon is instantiated from a Resources prefab under
 * m_RewardIconRoot, greyed when isArchived and destroyed with the panel.
 */
using UnityEngine;

public class UI_ShareHouseMissionListItemStatus : MonoBehaviour {
	[SerializeField] private UILabel m_Limit = null;
	[SerializeField] private UILabel m_CharaName = null;
	[SerializeField] private UILabel m_Comment = null;
	[SerializeField] private Transform m_RewardIconRoot = null;
	[SerializeField] private UISlider m_Progress = null;

	private TownMissionModel.Param m_Data = null;
	private UI_TownMissionIcon m_Reward = null;

	public void Setup(TownMissionModel.Param data, bool isNew, bool isArchived) {
		m_CharaName.text = data.sharehouseData.charaName;
		if(isNew) {	// MissionName.
			m_Comment.text = data.sharehouseData.comment;
		}
		else {	// MissionDetail.
			m_Comment.text = data.name;
		}
		// m_Limit and m_Progress are null-checked, so panels without these widgets still set up.
		if(m_Limit != null) {
			m_Limit.text = data.timeInfo;
		}

		GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		// SetParent with false keeps the local transform, and the reset below then places the icon
		// at the root's origin at unit scale.
		obj.transform.SetParent(m_RewardIconRoot, false);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_Reward = obj.GetComponent<UI_TownMissionIcon>();
		m_Reward.SetTownMission(data);

		if(isArchived) {
			foreach(var widget in obj.GetComponentsInChildren<UIWidget>(true)) {
				widget.color = Color.gray;
			}
		}

		if(m_Progress != null) {
			m_Progress.value = data.progression;
		}
	}

	private void OnDestroy() {
		if(m_Reward != null) {
			GameObject.DestroyImmediate(m_Reward.gameObject);
		}
	}
}
