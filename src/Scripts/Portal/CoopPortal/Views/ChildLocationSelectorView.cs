/*
 * Lets the player pick a child of a given location and reports the choice to every controller as a
 * SelectLocationViewEvent.
 */
using System.Linq;
using UnityEngine;
using CoopPortal;

namespace CoopPortal {
/// <summary>
/// 子ステージ選択画面.
/// </summary>
[StackableViewBase.StackableAttribute]
public class ChildLocationSelectorView : DifficultEventSelectorView{
	public const string AssetPath = "UI/Prefabs/Coop/ChildLocationSelectorView";
	
	/// <summary>
	/// ロケーションリスト
	/// </summary>
	[SerializeField] LocationList m_LocationList;
	
	/// <summary>
	/// 選択可能なロケーションリスト
	/// </summary>
	LocationModel[] m_locations;
	
	/// <summary>
	/// 選択肢リスト削除
	/// </summary>
	protected override void ClearListItem(){

	}
	
	/// <summary>
	/// 選択肢リスト作成
	/// </summary>
	/// <param name="location">Location.</param>
	protected override void CreateListItem(LocationModel location){
		// The children are kept so OnSelectLocation can check whether the picked id is locked.
		m_locations = location.Children.ToArray();
		m_LocationList.Open(m_locations, null, OnSelectLocation, 0);
	}
	
	/// <summary>
	/// ステージ選択.
	/// </summary>
	/// <param name="locationId">ロケーションid</param>
	protected void OnSelectLocation(int locationId){
		// A locked child shows its lock message and sends nothing; an id not found among the
		// children is still sent.
		if (m_locations != null) {
			LocationModel matched = m_locations.FirstOrDefault(loc => loc.LocationData.locationId == locationId);
			if (matched != null && matched.IsLocked) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, matched.LockedMessage, null, false);
				return;
			}
		}
		
		m_Manager.SendViewEvent(new SelectLocationViewEvent(locationId),
            ControllerFilter.All);
	}

	/// <summary>
	/// キャンセルボタンタップ
	/// </summary>
	/// <param name="obj">Object.</param>
	protected void OnButtonCancel(GameObject obj){
		// -1 is sent in place of a location id to report the cancel.
		m_Manager.SendViewEvent(new SelectLocationViewEvent(-1),
            ControllerFilter.All);
	}
}

}
