/*
 * Dialog base that fills a row of slots with recommended units. For each unit, up to the number of
 * slot parents, it loads a unit list item prefab into the matching slot. It wires a click that
 * hides this dialog while the unit detail screen is open, and fills the info panel with the same
 * index. The unit list passed in is kept and exposed through SelectedUnitList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_PartyRecommedBase : UI_Dialog
{
	[SerializeField]
	protected List<GameObject> m_HandUnitListItemParents;


	[SerializeField] protected GameObject BGColliderDialog;

	[SerializeField]
	protected List<UI_ExploreRecommendCharaInfo> m_ExploreRecommendCharaInfos;

	protected List<UnitModel.Param> m_Units = new List<UnitModel.Param>();
	protected List<UI_UnitListItem> m_HandUnitListItems = new List<UI_UnitListItem>();


	public System.Action<UnitModel.Param[]> OnPressOK;

	public List<UnitModel.Param> SelectedUnitList{
		get{
			return m_Units;
		}
	}

	/// <summary>
	/// おすすめの情報を設定する
	/// </summary>
	public void SetRecommendInfo(List<UnitModel.Param> units){

		// All info panels are hidden first, so slots beyond the given unit count stay hidden.
		foreach (var c in m_ExploreRecommendCharaInfos) {
			c.gameObject.SetActive(false);
		}

		// Keeps the caller's list itself, so SelectedUnitList returns that same list object.
		m_Units = units;
				
		// Pairs each unit with its index. Units past the slot-parent count are skipped, and the
		// info panel list must have an entry for every index that is used.
		foreach(var v in units.Select((v,i) => new { v, i})){
			if(v.i < m_HandUnitListItemParents.Count){
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
				obj.transform.parent        = m_HandUnitListItemParents[ v.i ].transform;
				obj.transform.localScale    = Vector3.one;
				obj.transform.localPosition = Vector3.zero;
				// Only the root object's layer is set here.
				obj.layer = LayerMask.NameToLayer( "SystemGUI" );
				
				UI_UnitListItem item = obj.GetComponent<UI_UnitListItem>();

				// Hides the dialog while the detail screen is open; the detail close callback
				// shows it again.
				Action<UI_UnitListItem> onClick = (UI_UnitListItem target) => {
					this.gameObject.SetActive(false);

					Singleton<OutGameManager>.I.Menu.OpenUnitDetail(target.m_Unit, () => {
						this.gameObject.SetActive(true);
					});
				};
				
				m_HandUnitListItems.Add(item);
				item.Open(v.v, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, QuestModel. Param.TrialNpcIconType.NORMAL);
				item.m_OnClick = onClick;
				item.ShowInMainDeckIcn(true);
				
				m_ExploreRecommendCharaInfos[v.i].gameObject.SetActive(true);
				m_ExploreRecommendCharaInfos[v.i].Open(v.v);
				
			}
		}
	}
}
