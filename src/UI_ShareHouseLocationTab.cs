/*
 * Builds the tabs of a location group. Setup instantiates one tab prefab per group member under
 * the grid, marks the tab whose location is current and copies its sprite to the optional emotion
 * label. Prefabs come from the resource manager for external assets and from Resources otherwise.
 * Selecting a tab forwards the location id to m_OnChange when it is set, then re-marks the
 * selection and the label across all tabs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Message;

/// <summary>
/// 場所タブ
/// </summary>
public class UI_ShareHouseLocationTab : UI_LocationTab
{

	[SerializeField]
	private UIGrid m_Grid;
	
	[SerializeField]
	private UISprite m_EmotionLabel;
	

	private List<UI_LocationTabItem>		m_TabItem = new List<UI_LocationTabItem>() ;
	
	
	
	public override void Setup( int currentLocationId, QuestListModel.LocationGroupInfo groupInfo, Action<int> onChange)
	{
		base.Setup( currentLocationId, groupInfo,  onChange);

		// Destroys the tabs from an earlier Setup so repeated calls do not stack duplicates.
		// DestroyImmediate removes them before the new tabs are added and the grid repositions.
		this.ClearList();

		for (int i = 0; i < groupInfo.locations.Count ; i++) {
			
			QuestListModel.LocationGroupInfo.Member member = groupInfo.locations[i];
			
			string path = member.GetAssetPath();
			
			UnityEngine.Object prefab = member.IsExternalAsset ? Singleton<ResourceManager>.I.Load(path) : Resources.Load(path);
			
			GameObject item = (GameObject)GameObject.Instantiate(prefab);
			item.transform.SetParent(m_Grid.transform, false);

			UI_LocationTabItem component = item.GetComponent<UI_LocationTabItem>();

			component.Setup(member, OnSelectTab);
			
			bool isCurrent = member.locationId == currentLocationId;
			
			component.SetSelected( isCurrent);
			
			if( m_EmotionLabel != null)
			{
			   if ( isCurrent)
			   {
					UISpriteExtension.SetSprite(m_EmotionLabel, component.Sprite.spriteName, true);
			   }
			}
			
			m_TabItem.Add( component);
		}
		
		m_Grid.Reposition();
	}

	private void ClearList()
	{
		for( int i = 0; i < m_TabItem.Count; ++i)
		{
			GameObject.DestroyImmediate( m_TabItem[i].gameObject);
		}
		
		m_TabItem.Clear();
	}

	void OnDestroy()
	{
		ClearList();
	}

	
	void OnSelectTab(int locationId)
	{
		if ( m_OnChange != null) 
		{
			m_OnChange( locationId);
		}
		
		
		for (int i = 0; i < m_TabItem.Count; i++) {
			
			bool isSelect = ( locationId == m_TabItem[i].LocationId);
			
			m_TabItem[i].SetSelected( isSelect );
			
			if( m_EmotionLabel != null)
			{
				if ( isSelect)
				{
					UISpriteExtension.SetSprite(m_EmotionLabel , m_TabItem[i].Sprite.spriteName, true);
				}
			}
		}
	}	

}
