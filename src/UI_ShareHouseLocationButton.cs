/*
 * Map location button: SetModel stores the position model, hides the button when the model is
 * null, loads its texture asynchronously and refreshes the badge. UpdateNewIcon turns the badge on
 * when any quest at the model's locations is marked new in the save data. OnClick passes the model
 * to the current area screen unless its map camera is under control.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 場所ボタン
/// </summary>
public class UI_ShareHouseLocationButton : MonoBehaviour
{
	[SerializeField]
	private GameObject m_newIcon;

	[SerializeField]
	private UITexture	m_texture;

	private QuestListModel.ModelPosition m_model;

	public void SetModel( QuestListModel.ModelPosition model)
	{
		m_model = model;
		this.gameObject.SetActive( model != null);
		if( model == null)
		{
			return;
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest( model.button, Singleton<OutGameManager>.I.CurrentGroup,
       	                                     ( AssetModel asset) =>
		{
			m_texture.mainTexture = asset.asset as Texture2D;
		}, true, false, true);


		UpdateNewIcon();
	}

	public void UpdateNewIcon()
	{
		QuestListModel.Param questList = Singleton<GlobalDataManager>.I.m_CurrentArea.questList;
		
		if( questList == null)
		{
			return;
		}
		if( m_model == null)
		{
			return;
		}
		
		List<int> locationsIds = new List<int>();
		// value is one location id for "Location" and a group id for "MultiLocation". Any other
		// type leaves the list empty, so no quest matches and the badge is hidden.
		if(m_model.type == "Location")
			locationsIds.Add(int.Parse(m_model.value));
		
		if (m_model.type == "MultiLocation")
			locationsIds.AddRange( questList.GetLocationIdsFromGroupId(int.Parse(m_model.value)));
		
		
		List<QuestModel.Param> quests = questList.quests.Where(q => locationsIds.Contains(q.locationId)).ToList();
		
		QuestModel.Param[] newQuests = quests.Where( q => Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckQuestNew(q, quests)).ToArray();
		
		bool isNotice = ( newQuests.Length > 0);
		m_newIcon.SetActive( isNotice);
	}

	public void OnClick()
	{
		UI_Area area = (UI_Area) Singleton<OutGameManager>.I.CurrentGroup;
		if (area == null) {
			return;
		}
		if( area.m_MapInfo.IsCameraControl())
		{
			return;
		}
		
		area.SelectModelPosition( m_model);
	}
}
