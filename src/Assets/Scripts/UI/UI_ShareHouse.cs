/*
 * Drives the share-house overlay on the area map. It caches an open and close tween from each base
 * UI object, fills the labels and location buttons from the global share-house status, and decides
 * every frame whether the overlay should be shown. Setup runs once in Start and again each time
 * GlobalDataManager raises its status-change event. Update plays the open or close tweens only
 * when the computed visibility flips, and it also refreshes the new-mission marker and the
 * cleared-mission count. The button handlers share one guard that ignores input while the map
 * camera is under control or a roulette is playing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_ShareHouse : MonoBehaviour
{
	[SerializeField]
	protected GameObject[] m_uiBase;
	[SerializeField]
	protected UILabel m_buildingLevel;
	[SerializeField]
	protected UILabel m_eventMoney;
	[SerializeField]
	protected UITexture m_dateImage;
	[SerializeField]
	protected GameObject m_StatusNew;
	[SerializeField]
	protected UILabel m_StatusNewCountLabel;
	[SerializeField]
	protected UI_ShareHouseLocationButton[] m_locationButtons;
	[SerializeField]
	protected GameObject[] m_sharehouseDate;
	protected List<UITweener> m_openTween = new List<UITweener>();
	protected List<UITweener> m_closeTween = new List<UITweener>();
	ShareHouseStatusModel.Param m_status;
	UI_Area m_area;
	bool m_uiOpened;

	protected void Start()
	{
		foreach (GameObject ui in m_uiBase)
		{
			//生成時にStart()が完了していない
			UITweener[] tw = ui.gameObject.GetComponents<UITweener>();
			// Each m_uiBase object needs at least two UITweener components. The first one returned
			// by GetComponents is used as the open tween and the second as the close tween.
			m_openTween.Add(tw[0]);
			m_closeTween.Add(tw[1]);
		}

		// The subscription is made before the first Setup call, so every later status change
		// re-runs Setup; OnDestroy removes the handler again.
		Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus += Setup;
		Setup();
	}

	protected void OnDestroy()
	{
		// The unsubscribe only runs while the manager singleton still exists.
		if ( Singleton<GlobalDataManager>.IsValid() ) {
			Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= Setup;
		}
	}

	void Setup()
	{
		var status = Singleton<GlobalDataManager>.I.ShareHouseStatus;
		// With no status loaded, nothing is filled and m_status stays null, which keeps Update
		// from opening the overlay.
		if ( status == null )return;

		// CurrentGroup is cast straight to UI_Area; Update and every button handler below read
		// this m_area.
		m_area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;

		m_buildingLevel.text = status.building.level.ToString();
		// "{0:#,0}" groups thousands, so 1234567 shows as "1,234,567" and 0 shows as "0".
		m_eventMoney.text = string.Format( "{0:#,0}", status.eventMoney );

		// The date index is clamped into 1..Length and exactly one date object is activated. With
		// three objects, a date of 0 shows the first and a date of 5 shows the third.
		var dateId = Mathf.Clamp( status.shareHouseDate, 1, m_sharehouseDate.Length );
		for ( int i = 0; i < m_sharehouseDate.Length; i++ ) {
			m_sharehouseDate[i].SetActive( i == dateId - 1 );
		}

		m_status = status;

		var questList = Singleton<GlobalDataManager>.I.m_CurrentArea.questList;
		// Only model positions with a non-empty button name are paired, in order, with the
		// location buttons; buttons beyond that count get null.
		List<QuestListModel.ModelPosition> modelPositions
		= questList.modelPositions.Where( mp => !string.IsNullOrEmpty( mp.button ) ).ToList();

		for ( int i = 0; i < m_locationButtons.Length; ++i ) {
			var locationButton = m_locationButtons[i];
			var modelPosition = modelPositions.Count > i ? modelPositions[i] : null;
			locationButton.SetModel( modelPosition );
		}
	}

	protected void Update()
	{
		// The overlay is visible only with a loaded status, a live area whose place is Map, and no
		// roulette playing.
		bool isOpen = ( m_status != null ) && m_area && m_area.CurrentPlace == UI_Area.Place.Map
		           && !( Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette() );
		// Tweens restart only on a change of state, so they are not replayed every frame.
		// m_uiOpened starts false, so the first visible frame plays the open set.
		if ( isOpen != m_uiOpened ) {
			foreach ( var el in m_openTween ) {
				el.enabled = isOpen;
				// Only the enabled set is reset and played forward; the opposite set is disabled,
				// so a single direction animates.
				if ( el.enabled ) {
					el.ResetToBeginning();
					el.PlayForward();
				}
			}
			foreach ( var el in m_closeTween ) {
				el.enabled = !isOpen;
				if ( el.enabled ) {
					el.ResetToBeginning();
					el.PlayForward();
				}
			}
			// The new icons on the location buttons are refreshed each time the overlay opens.
			if ( isOpen ) {
				foreach ( var el in m_locationButtons ) {
					el.UpdateNewIcon();
				}
			}
			m_uiOpened = isOpen;
		}

		if ( Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.ShareHouseStatus != null ) {
			// The mission is marked new while the server's last mission id differs from the id
			// stored in common save data.
			bool lastMissionIsNew = ( Singleton<GlobalDataManager>.I.ShareHouseStatus.lastMissionId
				!= Singleton<GlobalDataManager>.I.m_CommonSaveData.m_ShareHouseMissionLastId );
			if ( m_StatusNew.activeSelf != lastMissionIsNew ) {
				m_StatusNew.SetActive( lastMissionIsNew );
			}

			// The count label appears only for a positive cleared-mission count and is hidden at
			// zero.
			if ( Singleton<GlobalDataManager>.I.ShareHouseStatus.clearMissionNum > 0 ) {
				m_StatusNewCountLabel.gameObject.SetActive( true );
				m_StatusNewCountLabel.text = Singleton<GlobalDataManager>.I.ShareHouseStatus.clearMissionNum.ToString();
			} else {
				m_StatusNewCountLabel.gameObject.SetActive( false );
			}
		}

		// ヘルプボタンを隠す
		if ( m_area && m_area.AreaWVBtn != null ) {
			// This runs every frame, so the hide flag is set again even if something else shows
			// the button.
			m_area.AreaWVBtn.SetHideFlag( true );
		}
	}

	protected void OnStatus()
	{
		// These handlers use m_area without a null check and rely on Setup having assigned it.
		if ( m_area.m_MapInfo.IsCameraControl() ) return;
		if ( Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette() ) return;

		//	SNSのミッション画面を開く
		var ui = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseSns>( "UI/Prefabs/Area/ShareHouse/UI_ShareHouseSns" );
		if ( ui != null ) {
			// The SNS window opens on the Mission tab; its close callback closes the top menu UI.
			ui.Open( () => { Singleton<OutGameManager>.I.Menu.CloseUI(); }, UI_ShareHouseSnsFooterButton.Type.Mission );
		}
	}

	protected void OnViewMode()
	{
		if ( m_area.m_MapInfo.IsCameraControl() ) return;
		if ( Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette() ) return;

		//	ViewMode表示
		var area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
		// A new GameObject is parented under the area, and its view-mode component is stored on
		// the area.
		var gameObject = new GameObject( "viewMode" );
		gameObject.transform.parent = area.transform;
		area.m_AreaViewMode = gameObject.AddComponent<UI_AreaViewMode>();
		area.m_AreaViewMode.SetViewMode( 0xFF );
	}

	protected void OnHelp()
	{
		if ( m_area.m_MapInfo.IsCameraControl() ) return;
		if ( Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette() ) return;

		if ( m_area.AreaWVBtn != null ) {
			// The click is passed on to the area's help button together with this object.
			m_area.AreaWVBtn.OnButton( gameObject );
		}
	}

	protected void OnTopView()
	{
		if ( m_area.m_MapInfo.IsCameraControl() ) return;
		if ( Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsPlayingRoulette() ) return;

		// The camera target is the first model object that reports a non-null map camera
		// transform; if there is none, the view does not move.
		var trans = m_area.m_modelObjects.Select( mo => mo.Value.GetMapCameraTransform() ).FirstOrDefault( m => m != null );
		if ( trans != null ) m_area.m_MapInfo.MoveTo( trans, 1.0f );
	}
}
