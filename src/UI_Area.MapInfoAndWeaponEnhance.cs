/*
 * Handles the weapon-enhance location flow, per-area map settings and several area buttons for
 * UI_Area. Opening a weapon-enhance group records the group both in this class and in
 * GlobalDataManager. It then sets up the title and a weapon-select widget, restores the globally
 * selected weapon only if its type fits the group, and limits the location's quests to the group's
 * quest ids. Tapping the widget opens a filtered weapon edit list, and closing that list writes
 * the chosen weapon back. The nested MapInfo turns AreaExtendData into hide flags, camera-control
 * choices, environment effects and a blur fade. Quest, vote and paddock selection handlers route
 * to place or scene changes.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Message;

public partial class UI_Area : UIController
{
	/// <summary>
	/// Must run before OnWeaponEnhanceSelect, which reads m_selectWeaponEnhanceGroup and does
	/// nothing while it is null. The group is stored here and in GlobalDataManager.
	/// </summary>
	void OpenWeaponEnhanceLocationGroup(LocationModel.WeaponEnhanceGroupParam param)
	{
		m_selectWeaponEnhanceGroup = param;
		Singleton<GlobalDataManager>.I.selectWeaponEnhanceGroupParam = param;

		if(weaponEnhanceTitle != null)
		{
			var _title = weaponEnhanceTitle.GetComponent<UI_WeaponEnhanceTitle>();
			if(_title != null)
			{
				// init
				_title.SetupGroup( param );
			}
		}

		// The select widget is loaded once and reused on later calls. It is rebuilt only after
		// CloseWeaponEnhanceLocation destroys it and sets the field to null.
		if(weaponSelect == null)
		{
			var prefab = Resources.Load("UI/Prefabs/Area/WeaponEnhance/UI_SelectWeapon");
			var ins = GameObject.Instantiate( prefab ) as GameObject;
			weaponSelect = ins.GetComponent<UI_SelectWeapon>();
		}
		
		// Setting transform.parent keeps the world transform, so local scale and position are set
		// again after reparenting. The widget sits 40 right and 40 down from the origin of the
		// back button's parent.
		weaponSelect.transform.parent = m_LocationInfo.m_BtnBack.transform.parent;
		weaponSelect.transform.localScale = Vector3.one;
		weaponSelect.transform.localPosition = new Vector3( 40f, -40f, 0f );
		// Tapping the widget opens the weapon edit list through OnWeaponEnhanceSelect.
		weaponSelect.OnSelectWeapon = OnWeaponEnhanceSelect;
	
		WeaponModel.Param _data = Singleton<GlobalDataManager>.I.SelectedEnhanceWeapon;
		// The target is cleared on every call and set again only when the stored weapon's type is
		// one of param.weaponTypes. For example, with weaponTypes {1, 3} and a stored weapon of
		// type 2, the target stays null and EnhanceUwId becomes "0".
		SelectedWeaponEnhanceTarget = null;
		if(_data != null)
		{
			if(param.weaponTypes.Contains( (int)_data.WeaponType ))
			{
				SelectedWeaponEnhanceTarget = _data;
				SelectWeapon( _data );
				weaponSelect.SelectWeapon( _data );
			}
			else
			{
				SelectedWeaponEnhanceTarget = null;
				Singleton<GlobalDataManager>.I.EnhanceUwId = "0";
			}
			
		}
		
		if(SelectedWeaponEnhanceTarget != null)
		{
			SelectWeapon( SelectedWeaponEnhanceTarget );
		}
		
				
		// Keeps only the current event's quests whose questId appears in param.questIds, in the
		// event's order. The filter runs over the quests, so a repeated id in questIds adds no
		// extra quest. UpdateQuestList then runs on the result.
		m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests.Where( quest => {
			return param.questIds.Any( qId => qId == quest.questId );
		} ).ToList();
		UpdateQuestList();


	}
	
	
	

	
	
	/// <summary>
	/// Opens a fresh UI_WeaponEditList in QUEST_ENHANCE mode under the UI camera, listing only
	/// stock weapons whose type belongs to the current group. It hides the area screens while the
	/// list is open, and its close handler restores them and applies the picked weapon.
	/// </summary>
	void OnWeaponEnhanceSelect()
	{
		LocationModel.WeaponEnhanceGroupParam param = m_selectWeaponEnhanceGroup;
		if( param == null )
			return;
		
		// Copies the group's weapon types so the FindAll predicate below can test each weapon with
		// List.Contains.
		List<int> weaponTypeList = param.weaponTypes.ToList();
		
		var weaponEditListObj = Instantiate( Resources.Load(weaponSelectPrefabName) ) as GameObject;
		weaponEditListObj.transform.parent = Singleton<UIManager>.I.UICamera.transform;
		weaponEditListObj.transform.localScale = Vector3.one;
		weaponEditListObj.transform.localPosition = Vector3.zero;

		var weaponEditList = weaponEditListObj.GetComponent<UI_WeaponEditList>();
		weaponEditList.mMode = UI_WeaponEditList.MODE.QUEST_ENHANCE;
		
		List<WeaponModel.Param> list = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindAll( w=> { return weaponTypeList.Contains((int)w.WeaponType); } );
		
		// While the list is open, a scene change first closes the list with Close(false) and then
		// invokes the completion callback. The close handler clears this hook again.
		onChangeScene = ( oncomplete => { weaponEditList.Close( false ); Util.SafeInvoke( oncomplete ); } );
		
		// This check must come before the panels are hidden further down. It records whether the
		// deck panel was showing, so closing reactivates the deck, and not the location panel, in
		// that case.
		Action OpenPlaceDeck = null;
		if( m_PlaceDeck.activeSelf )
		{
			OpenPlaceDeck = () => { m_PlaceDeck.SetActive(true); m_PlaceLocation.SetActive(false); };
		}
		
		// If param1 is null, the list closed without a choice, so the previous target and
		// EnhanceUwId are kept. Otherwise the weapon becomes the target, is shown in the widget,
		// has its uwId stored globally, and updates the title icon. The list object is destroyed
		// each time.
		weaponEditList.m_OnClose = ( param1 =>
		{
			onChangeScene = null;
			
			if(Singleton<OutGameManager>.IsValid())
			{
				ScreenIn();
			}
			if( OpenPlaceDeck != null ) OpenPlaceDeck();
			else m_PlaceLocation.SetActive(true);
			
			if( param1 != null )
			{
				SelectedWeaponEnhanceTarget = param1;
				SelectWeapon(param1);
				Singleton<GlobalDataManager>.I.EnhanceUwId = param1.uwId;
				var _title = weaponEnhanceTitle.GetComponent<UI_WeaponEnhanceTitle>();
				if(_title != null)
				{
					_title.UpdateIcon( param1 );
				}
			}
			
			Destroy( weaponEditList.gameObject );
			weaponEditList = null;
		});
		
		// Panels and the top menu are hidden only when an OutGameManager exists. The close
		// handler's ScreenIn is guarded by the same check.
		if(Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0);
			m_CommonBG.SetActive(false);
			m_PlaceLocation.SetActive(false);
			m_PlaceDeck.SetActive(false);
		}
		weaponEditListObj.SetActive(true);
		weaponEditList.ShowGoldWindow( false );
		// The gold window is turned off before the list opens with the filtered weapons at the
		// origin.
		weaponEditList.Open(list, Vector3.zero);
	}
	
	/// <summary>
	/// Shows the weapon in the widget, if one exists. It then clears the disabled state, with an
	/// empty reason, on every quest list item, so quests become selectable once a weapon is chosen.
	/// </summary>
	void SelectWeapon(WeaponModel.Param weapon)
	{
		if(weaponSelect != null)
		{
			var _data = weaponSelect.GetComponent<UI_SelectWeapon>();
			if(_data != null)
			{
				_data.SelectWeapon( weapon );
			}
		}
		
		foreach(UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
		{
			item.SetDisabledQuest(false, string.Empty);
		}
	}
	

	
	/// <summary>
	/// Destroys each of the four weapon-enhance objects that still exist and nulls its field, so
	/// the next open rebuilds them. It then puts back the default layout: location panel at the
	/// origin, detail button shown, back button y at -260, texture height 580, no-quest warning on
	/// and common background bar visible.
	/// </summary>
	void CloseWeaponEnhanceLocation()
	{
		if(weaponDoor != null && weaponDoor.gameObject != null)
		{
			Destroy( weaponDoor.gameObject );
			weaponDoor = null;
		}
		
		if(weaponEnhanceTitle != null && weaponEnhanceTitle.gameObject != null)
		{
			Destroy( weaponEnhanceTitle.gameObject );
			weaponEnhanceTitle = null;
		}
		
		if(weaponSelect != null && weaponSelect.gameObject != null)
		{
			Destroy( weaponSelect.gameObject );
			weaponSelect = null;
		}
		
		if(weaponEnhanceGroup != null && weaponEnhanceGroup.gameObject != null)
		{
			Destroy( weaponEnhanceGroup.gameObject );
			weaponEnhanceGroup = null;
		}
		
		// revert layout
		Vector3 defaultPlaceLocationPos = new Vector3(0f, 0f, 0f);
		m_PlaceLocation.transform.localPosition = defaultPlaceLocationPos;
		m_LocationInfo.m_BtnDetail.SetActive( true );
		m_LocationInfo.m_BtnBackPos.y = -260f;
		m_LocationInfo.m_TextureImage.height = 580;
		m_LocationInfo.m_WarnNoQuest = true;
		
		var _common = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
		_common.m_SpriteBar.gameObject.SetActive( true );

	}

	#region MapInfo
	[System.Serializable]
	public partial class MapInfo
	{
		/// <summary>
		/// When no character_adjust is given, CharaSlant uses -45 for area 7 or a questList marked
		/// isSpecify, and -66 otherwise.
		/// </summary>
		private  const float CharaSlantDefault	= -66.0f;
		private  const float CharaSlantSpecify	= -45.0f;
		private const int    SpecifyAreaID      = 7;

		/// <summary>
		/// In this area id, camera distance scaling is turned off even when the extend data enables
		/// it.
		/// </summary>
		private const int    XmasAreaID      = 1000031;

		public GameObject m_Buttons;
		public GameObject m_ButtonsRightTopAnchor;
		public Transform  m_ButtonsTopLeftAnchor;
		public UI_AreaMenu	m_AreaMenu;
		public UI_AreaBalloonManager	m_AreaBalloon;
		public UI_AreaLinkToWebList m_LinkToWebList;
		public GameObject m_LinkToWebListRoot;
		public GameObject m_FunctionContainer_TW;
		private GameObject	m_objFrontLogo;
		public UI_EventBanner m_EventBanner;
		public UI_SeriesEventButton m_SeriesEventButton;
		public QuestListModel.Param.Banner m_Banner;
		/// <summary>
		/// Check this before reading CameraZoomInParam or CameraZoomOutParam, since both read
		/// camera_zoom fields directly.
		/// </summary>
		public bool HasCameraZoomParam {
			get { return (m_extendDataParam.basic_param.camera_zoom != null); }
		}
		
		public bool IsUseTownTypeCamera {
			get {
				return (m_extendDataParam.basic_param.town_area_param.enable);
			}
		}

		/// <summary>
		/// True only when the town-type camera is enabled and its SpLocationEffect flag is also
		/// set.
		/// </summary>
		public bool IsTownAreaSpecailLocationEffect {
			get {
				return IsUseTownTypeCamera && m_extendDataParam.basic_param.town_area_param.SpLocationEffect;
			}
		}

		#region 3D
		public UIPanel m_3DRoot;
		public Camera m_3DCamera;
		public Camera m_3DCameraRenderTexture;
		public Camera m_3DCameraPlayer;
		#endregion
		
		#region 2D
		public Camera m_2DCamera;		// Map背景描画カメラ
		public UITexture m_BG;
		
		public GameObject m_scrollView;
		public UITexture m_Map;
		public UITexture m_Holizon;
		#endregion

		#region Blur
		public RenderTexture		m_BlurRtRes;
		public UITexture	m_BlurRT;
		public UITexture    m_BlurBack;
		private string mBlurShaderName = "Hidden/BlurEffectConeTap";
		[SerializeField]
		public float			m_EaseTimeBlurIn		= 0.3f;
		[SerializeField]
		public iTween.EaseType	m_EaseTypeBlurIn		= iTween.EaseType.linear;

		[SerializeField]
		public float			m_EaseTimeBlurOut		= 0.2f;
		[SerializeField]
		public iTween.EaseType	m_EaseTypeBlurOut		= iTween.EaseType.linear;
		#endregion
		
		/*
		 * 作成時のTween
		 */
		public GameObject m_CharacterAdjust;
		public GameObject m_NpcCharacterRoot;
		public iTweenPath m_TweenPath;
		public Player m_Character;
		public Vector3 m_TestCharaPosAdjust = new Vector3(40f, -40f, 0f);
		
		// 受付イベント
		public UI_AreaReception m_Reception;
		
		private GameObject m_EnvScreenEffect;
		private EffectController m_EnvScreenEffectController;
		public EffectController EnvScreenEffectController {
			get {
				return m_EnvScreenEffectController;
			}
		}

		#region ExtendData
		/// <summary>
		/// Starts as an empty Param and is replaced through SetExtendDataParam. The hide flags
		/// below return false when this is null.
		/// </summary>
		private AreaExtendData.Param m_extendDataParam = new AreaExtendData.Param();
		public void SetExtendDataParam( AreaExtendData.Param param )
		{
			m_extendDataParam = param;
		}
		/// <summary>
		/// The flags are stored as ints, and only the exact value 1 means true, so 0, 2 or any
		/// other value reads as false.
		/// </summary>
		public bool IsHideSunlight {
			get {
				if( m_extendDataParam == null ) return false;
				return ( m_extendDataParam.basic_param.hideSunlight == 1 );
			}
		}
		public bool IsHideLocation {
			get {
				if( m_extendDataParam == null ) return false;
				return ( m_extendDataParam.basic_param.hideLocation == 1 );
			}
		}

		public bool IsHideLeaderUnit {
			get {
				if( m_extendDataParam == null ) return false;
				return ( m_extendDataParam.basic_param.hideLeaderUnit == 1 );
			}
		}

		public bool IsHideEventBanner {
			get {
				if( m_extendDataParam == null ) return false;
				return ( m_extendDataParam.basic_param.hideBanner == 1 );
			}
		}

		/// <summary>
		/// Event mode always shows the location background image, whatever the data says.
		/// </summary>
		public bool IsHideLocationBgImg
		{
			get
			{
				if( m_extendDataParam == null || m_Owner.IsEventMode) return false;
				return ( m_extendDataParam.basic_param.hideLocationBgImg == 1 );
			}
		}
		
		/// <summary>
		/// Hidden whenever the event list background is hidden. Otherwise it is hidden only when a
		/// location event list exists with bannerActive false; with no list, the banner shows.
		/// </summary>
		public bool IsHideLocationEventBanner {
			get {
				if( IsHideLocationEventListBg )
					return true;
				AreaExtendData.BasicParam.LocationEventList param = LocationEventListParam;
				if( param != null)
				{
					return !param.bannerActive;
				}
				return false;
			}
		}
		public bool IsHideLocationEventListBg
		{
			get
			{
				if(m_extendDataParam == null) return false;
				return (m_extendDataParam.basic_param.hideLocationEventListBg == 1);
			}
		}
		public bool ClearLastLocation
		{
			get
			{
				return m_extendDataParam.basic_param.clearLastLocation == 1;
			}
		}
		
		/// <summary>
		/// False when the area has no reception option.
		/// </summary>
		public bool IsLocationView2d {
			get {
				if( ReceptionOption == null ) return false;
				return ReceptionOption.isLocationView2d;
			}
		}

		public bool IsAreaAssetParentNpcRoot {
			get {
				if( m_extendDataParam == null ) return false;
				return ( m_extendDataParam.basic_param.areaAssetParentNpcRoot == 1 );
			}
		}
		
		public bool IsHideQuestOnLocationBtnX {
			get {
				if( m_extendDataParam == null ) return false;
				return ( m_extendDataParam.basic_param.hideQuestOnLocationBtnX == 1 );
			}
		}

		/// <summary>
		/// The start, end and time values read 0 when no extend data is set.
		/// </summary>
		public int HideQuestOnLocationBtnXStart {
			get {
				if( m_extendDataParam == null ) return 0;
				return ( m_extendDataParam.basic_param.hideQuestOnLocationBtnXStart );
			}
		}

		public int HideQuestOnLocationBtnXEnd {
			get {
				if( m_extendDataParam == null ) return 0;
				return ( m_extendDataParam.basic_param.hideQuestOnLocationBtnXEnd );
			}
		}

		public float HideQuestOnLocationBtnXTime {
			get {
				if( m_extendDataParam == null ) return 0f;
				return ( m_extendDataParam.basic_param.hideQuestOnLocationBtnXTime );
			}
		}
		
		/// <summary>
		/// Null when either the param or its basic_param is missing. IsLocationView2d relies on
		/// this.
		/// </summary>
		public AreaExtendData.BasicParam.Reception ReceptionOption {
			get {
				if( m_extendDataParam != null && m_extendDataParam.basic_param != null )
					return m_extendDataParam.basic_param.reception;
				return null;
			}
		}

		public AreaExtendData.BasicParam.UIEnvironmentScreenEffect environmentEffect;
		/// <summary>
		/// A directly assigned environmentEffect wins. Otherwise the result is the first
		/// envScreenEffects entry whose warpId equals the saved lastWarpId. For example, with
		/// lastWarpId 5 and warpIds [3, 5, 5], it is the second entry; with no match, or no
		/// entries, it is null.
		/// </summary>
		public AreaExtendData.BasicParam.UIEnvironmentScreenEffect EnvScreenEffect {
			get {
				if (environmentEffect != null) return environmentEffect;
				if( m_extendDataParam != null && m_extendDataParam.basic_param != null ) {
					{
						int warpId = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWarpId;
						AreaExtendData.BasicParam.UIEnvironmentScreenEffect[] same_id_effects = m_extendDataParam.basic_param.envScreenEffects;
						if( same_id_effects != null && same_id_effects.Length > 0) {
							return (same_id_effects.Where( (AreaExtendData.BasicParam.UIEnvironmentScreenEffect e) => { return e.warpId == warpId; } )).FirstOrDefault();
						}
					}
				}
				return null;
			}
		}
		
		/// <summary>
		/// Only effectType 1 needs the effect shown. A null effect or any other type gives false.
		/// </summary>
		public bool IsNeedShowEffect {
			get {
				AreaExtendData.BasicParam.UIEnvironmentScreenEffect effect = EnvScreenEffect;
				if (effect == null) return false;
				return effect.effectType == 1;
			}
		}
		
		public bool IsHideBgImage {
			get {
				if( m_extendDataParam == null ) return false;
				return ( m_extendDataParam.basic_param.hideBgImage == 1 );
			}
		}
		
		public bool IsSpecifyArea {
			get {
				return (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId == SpecifyAreaID || Singleton<GlobalDataManager>.I.m_CurrentArea.questList.isSpecify);
			}
		}
		/// <summary>
		/// An explicit character_adjust.RotX from the area data overrides the two built-in slants.
		/// </summary>
		public float CharaSlant {
			get {
				if( m_extendDataParam != null &&
				    m_extendDataParam.basic_param.character_adjust != null ) {
					return m_extendDataParam.basic_param.character_adjust.RotX;
				} else {
					return IsSpecifyArea ? CharaSlantSpecify : CharaSlantDefault;
				}
			}
		}

		public bool UseCameraDistanceScale {
			get {
				return (m_extendDataParam.basic_param.camera_distance_scale.enable)
				&&     (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId != XmasAreaID)
				;
			}
		}

		public float CameraDistanceScaleMax {
			get {
				return (m_extendDataParam.basic_param.camera_distance_scale.DistanceMax);
			}
		}

		public float CameraDistanceScaleMin {
			get {
				return (m_extendDataParam.basic_param.camera_distance_scale.DistanceMin);
			}
		}

		/// <summary>
		/// Either the camera_ctrl flag or the town-area flag turns control on. SetupCameraControl
		/// then uses the town camera when the town flag is set.
		/// </summary>
		public bool UseCameraControl {
			get {
				return (m_extendDataParam.basic_param.camera_ctrl.enable) || (m_extendDataParam.basic_param.town_area_param.enable);
			}
		}
		public bool CanUserControlCamera {
			get {
				return (m_extendDataParam.basic_param.camera_ctrl.CanUserControl);
			}
		}

		/// <summary>
		/// Town mode adds AreaTownTypeCamera, adds the Stage and StageObject layers to the player
		/// and render-texture cameras, and hides the scroll view. The other mode adds UI_AreaCamera
		/// set up from camera_ctrl and turns off the player camera. Both modes disable the 3D
		/// root's UIScrollView and the 2D camera. AddComponent adds another controller on each
		/// call.
		/// </summary>
		public void SetupCameraControl() {
			if (!UseCameraControl)
				return;

			if (IsUseTownTypeCamera) {
				var controller = m_3DCamera.gameObject.AddComponent<AreaTownTypeCamera>();
				controller.SetAreaInfo(m_Owner);
				// Each line ORs one layer bit into the mask. The & 0x1F keeps the shift in 0 to
				// 31; for example, layer 9 adds 1<<9 = 512.
				m_3DCameraPlayer.cullingMask |= 1 << (LayerMask.NameToLayer("Stage") & 0x1F);
				m_3DCameraPlayer.cullingMask |= 1 << (LayerMask.NameToLayer("StageObject") & 0x1F);
				m_3DCameraRenderTexture.cullingMask |= 1 << (LayerMask.NameToLayer("Stage") & 0x1F);
				m_3DCameraRenderTexture.cullingMask |= 1 << (LayerMask.NameToLayer("StageObject") & 0x1F);
				m_scrollView.gameObject.SetActive(false);
				
			}
			else {
				var controller = m_3DCamera.gameObject.AddComponent<UI_AreaCamera>();
				controller.Setup(m_extendDataParam.basic_param.camera_ctrl);
				m_3DCameraPlayer.gameObject.SetActive(false);
			}
			
			var script = m_3DRoot.GetComponent<UIScrollView>();
			script.enabled = false;

			m_2DCamera.gameObject.SetActive(false);
		}

		/// <summary>
		/// Works only with UI_AreaCamera, so in town-camera mode the call does nothing.
		/// </summary>
		public void MoveTo(Transform trans, float duration) {
			var controller = m_3DCamera.gameObject.GetComponent<UI_AreaCamera>();
			if (controller != null) {
				controller.StateContext.SetState(new AreaCameraMoveToState(controller, trans, duration), true);
			}
		}

		/// <summary>
		/// The marker transform's localScale carries the lens settings: x is the near clip, y the
		/// far clip and z the field of view. For example, a scale of (0.3, 1000, 60) gives near
		/// 0.3, far 1000 and 60 degrees.
		/// </summary>
		public void SetCameraPosition(Transform trans) {
			var controller = m_3DCamera.gameObject.GetComponent<UI_AreaCamera>();
			if (controller != null) {
				controller.transform.position	= trans.position;
				controller.transform.rotation	= trans.rotation;
				controller.camera.nearClipPlane = trans.localScale.x;
				controller.camera.farClipPlane	= trans.localScale.y;
				controller.camera.fieldOfView	= trans.localScale.z;
			}
		}
		
		/// <summary>
		/// True only within half a second of the controller's last touch, and never without a
		/// UI_AreaCamera.
		/// </summary>
		public bool IsCameraControl() {
			var controller = m_3DCamera.gameObject.GetComponent<UI_AreaCamera>();
			return (controller != null) && (Time.time - controller.TouchControlTime < 0.5f);
		}

		/// <summary>
		/// Packs camera_zoom into one vector: x is the rotation X, y the position Y and z the
		/// position Z. CameraZoomOutParam follows the same layout.
		/// </summary>
		public Vector3 CameraZoomInParam {
			get {
				return new Vector3(
					m_extendDataParam.basic_param.camera_zoom.InRotX, 
					m_extendDataParam.basic_param.camera_zoom.InPosY,
					m_extendDataParam.basic_param.camera_zoom.InPosZ);
			}
		}

		public Vector3 CameraZoomOutParam {
			get {
				return new Vector3(
					m_extendDataParam.basic_param.camera_zoom.OutRotX,
					m_extendDataParam.basic_param.camera_zoom.OutPosY,
					m_extendDataParam.basic_param.camera_zoom.OutPosZ);
			}
		}
		
		public AreaExtendData.BasicParam.CameraControl GetCameraControl {
			get {
				return m_extendDataParam.basic_param.camera_ctrl;
			}
		}
		
		public AreaExtendData.BasicParam.TownAreaParam  GetTownAreaParam
		{
			get
			{
				return m_extendDataParam.basic_param.town_area_param;
			}
		}
		
		public AreaExtendData.BasicParam.OpenNewLocationParam GetOpenNewLocationParam
		{
			get
			{
				return m_extendDataParam.basic_param.openNewLocationParam;
			}
		}
		
		public AreaExtendData.BasicParam.LocationEventList LocationEventListParam {
			get {
				if( m_extendDataParam == null || m_extendDataParam.basic_param == null )
					return null;
				return m_extendDataParam.basic_param.location_event_list;
			}
		}
		#endregion 
		public void ResetTexture() {
			m_BG.mainTexture = null;
			m_Map.mainTexture = null;
			m_Holizon.mainTexture = null;
		}

		/*
		 * System.Action -> Eventを入れておいて探すと処理する
		 */
		public List<MapEvent> m_Events = new List<MapEvent>();
		public float m_PinchThreshold = 1.0f;
		public UI_Area m_Owner;
		
		public Collider m_FrontalCollider;

		/// <summary>
		/// True while at least one map event is queued.
		/// </summary>
		public bool IsReservedMapEvent
		{
			get
			{
				return ( m_Events != null && m_Events.Count > 0 );
			}
		}
		
		/// <summary>
		/// Despite its name, this fades the blur out. Spread and alpha tween from 1 to 0 using the
		/// out time and ease, then blur is disabled, the blur texture hidden, the 2D camera shown
		/// and onComplete called. iTween.Stop first cancels any running tween on the blur object.
		/// If blur is already off, only onComplete runs. With immediate, the completion steps run
		/// without a tween. onComplete is invoked directly, so it must not be null.
		/// </summary>
		public void AnimateBlurIn(Action onComplete, bool immediate = false) {
			var blur3D = m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();
			iTween.Stop(blur3D.gameObject);
			if(!blur3D.enabled) {
				onComplete();
				return;
			}
			Action completeBlurOut = delegate
			{
				blur3D.enabled = false;
				m_BlurRT.gameObject.SetActive(false);
				m_2DCamera.gameObject.SetActive(true);
				onComplete();
			};
			
			
			if (immediate) {
				completeBlurOut();
				return;
			}

			m_3DCameraRenderTexture.gameObject.SetActive(true);
			
			m_BlurBack.gameObject.SetActive(false);
			blur3D.blurShader = Shader.Find(mBlurShaderName);
			blur3D.blurSpread = 1f;
			blur3D.iterations = 3;
			m_BlurRT.alpha = 1f;
			// Each tween step writes the same value to blur spread and texture alpha, so the image
			// fades as the blur shrinks.
			Action<float> updateBlur = delegate(float val){
				blur3D.blurSpread = val;
				m_BlurRT.alpha = val;
			};
			iTween.ValueTo(blur3D.gameObject, iTween.Hash("from", 1, "to", 0, "time", m_EaseTimeBlurOut, "easeType", m_EaseTypeBlurOut, "oncomplete",
				completeBlurOut, "onupdate", updateBlur));
		}
	}
	#endregion
	
	/// <summary>
	/// Serialized default timings: title in 0.5 s, hold 1.2 s, title out 0.8 s and background out
	/// 0.8 s, all with linear easing.
	/// </summary>
	[System.Serializable]
	public class ChapterTitleInfo
	{
		public GameObject m_ChapterTitle;
		public UISprite m_SpriteBG;
		public UITexture m_TexTitle;
		public GameObject m_EventIcon;
		
		[SerializeField]
		public float			m_EaseTimeTitleIn		= 0.5f;
		[SerializeField]
		public iTween.EaseType	m_EaseTypeTitleIn		= iTween.EaseType.linear;
		[SerializeField]
		public float			m_KeepTime		= 1.2f;
		[SerializeField]
		public float			m_EaseTimeTitleOut		= 0.8f;
		[SerializeField]
		public iTween.EaseType	m_EaseTypeTitleOut		= iTween.EaseType.linear;

		[SerializeField]
		public float			m_EaseTimeBGOut			= 0.8f;
		[SerializeField]
		public iTween.EaseType	m_EaseTypeBGOut			= iTween.EaseType.linear;
	}

	/// <summary>
	/// A web view button needs both a name and a URL in the current area's quest list.
	/// </summary>
	private bool HasWebViewButton()
	{
		if(!string.IsNullOrEmpty( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.webViewButtonName ) &&
		   !string.IsNullOrEmpty( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.webViewButtonURL ) )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// With no web view button, this returns without calling onComplete. Otherwise the prefab's
	/// Setup gets the button container, the coop button and onComplete.
	/// </summary>
	private void setupWebViewButton(Action onComplete = null)
	{
		// webViewButtonがなければ早期リターン
		if(!HasWebViewButton()) 
		{
			return;
		}
		
		UI_AreaMenuButton coopBtn = m_MapInfo.m_AreaMenu.coopButton;
		
		GameObject wvPrefab = Instantiate( Resources.Load ("UI/Prefabs/UI_AreaWebViewButton") ) as GameObject;
		m_AreaWVBtn = wvPrefab.GetComponent<UI_AreaWebViewButton>();
		m_AreaWVBtn.Setup(m_MapInfo.m_Buttons, coopBtn, onComplete);
	}
	
	private void cleanupWebViewButton()
	{
		// webViewButtonがなければ早期リターン
		if(!HasWebViewButton())
		{
			return;
		}
	}
	
	/// <summary>
	/// Calls SetOverAll(true) when the web view button starts; onEndAreaWebViewButton calls
	/// SetOverAll(false) when it ends.
	/// </summary>
	public void onStartAreaWebViewButton()
	{
		SetOverAll(true);
	}
	
	public void onEndAreaWebViewButton()
	{
		SetOverAll(false);
	}
	
	
	
	
	/// <summary>
	/// Does nothing when the object has no UI_WebViewButton. Otherwise it sets the URL and the new
	/// icon state.
	/// </summary>
	private void CreateAdditionalWebViewButton(GameObject buttonObj, string openUrl, bool isNew)
	{
		UI_WebViewButton webViewButtonController = buttonObj.GetComponent<UI_WebViewButton>();
		
		if(webViewButtonController == null)
		{
			return;
		}
		
		webViewButtonController.SetWebViewUrl(openUrl);
		webViewButtonController.InitNewIcon(isNew);
	}
	
	
	
	#region Area3.0のイベントボタン
	/// <summary>
	/// Either an area event button info or an area button info is enough.
	/// </summary>
	private bool IsValidEventUIButton()
	{
		return ( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaEventButtonInfo != null || Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaButtonInfo != null );
	}
	
	/// <summary>
	/// The coroutine checks each frame until the list's setup calls back, so callers can yield on
	/// it and continue only after the buttons are ready.
	/// </summary>
	private IEnumerator SetupEventUIButtonIfNeed()
	{
		if(!IsValidEventUIButton()) yield break;
		
		bool checkCmp = true;
		SetupEventUIButton( () => { checkCmp = false; } );
		while(checkCmp)
		{
			yield return null;
		}

	}
	
	/// <summary>
	/// The list is placed under the map buttons with an identity local transform. hasNewQuest is
	/// true when the location found by SearchNewLocationModel has at least one current-area quest
	/// with status New.
	/// </summary>
	private void SetupEventUIButton( System.Action onComplete = null )
	{
		var prefab = Resources.Load( "UI/Prefabs/UI_AreaEventUIList" );
		var ins = GameObject.Instantiate( prefab ) as GameObject;
		ins.transform.parent = ( m_MapInfo.m_Buttons.gameObject ).transform;
		ins.transform.localScale = Vector3.one;
		ins.transform.localPosition = Vector3.zero;
		ins.transform.localRotation = UnityEngine.Quaternion.identity;
		m_AreaEventUIList = ins.GetComponent<UI_AreaEventUIList>();
		
		// 全施設にニュークエがあるかチェック
		LocationModel.Param location = SearchNewLocationModel();
		bool hasNewQuest = false;
		if(location != null)
		{
			AreaModel.Param currentArea = Singleton<GlobalDataManager>.I.m_CurrentArea;
			List<QuestModel.Param> quests = currentArea.questList.quests.FindAll( q => q.locationId == location.locationId );
			List<QuestModel.Param> newQuests = quests.FindAll( q => q.QuestStatus == QuestModel.Param.Status.New);
			hasNewQuest = (newQuests.Count > 0);
		}
		
		m_AreaEventUIList.Setup( m_MapInfo.m_Owner, onComplete, OnCallbackEventAreaButton, hasNewQuest );
	}
	#endregion
	
	/// <summary>
	/// Stores the quest and its code before changing place: FourStar when IsFourStar is true,
	/// Friend otherwise.
	/// </summary>
	private void OnQuestListItemSelected(UI_QuestListItem item) {
		Singleton<GlobalDataManager>.I.m_CurrentQuest = item.m_Quest;

		m_CurrentQuestCode = item.m_QuestCode;
		
		if(Singleton<GlobalDataManager>.I.IsFourStar()){
            this.ChangePlace(UI_Area.Place.FourStar, null, false);
        }else{
			this.ChangePlace(UI_Area.Place.Friend, null, false);
		}
	}

	/// <summary>
	/// With location status 2, this shows the collecting-total dialog and calls SetOverAll(false)
	/// instead of opening the vote scene. OnVoteMatchUpItemSelected follows the same rule for the
	/// match-up scene.
	/// </summary>
	private void OnVoteItemSelected(UI_QuestListExclusiveItem item) {
		if(Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 2)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.VOTE_AREA_COLLECTING_TOTAL ), null
			);
			SetOverAll(false);
		}
		else
		{
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Vote,true);
		}
	}
	
	private void OnVoteMatchUpItemSelected(UI_QuestListExclusiveItem item) {
		if(Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 2)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Common_msg.VOTE_AREA_COLLECTING_TOTAL ), null
			);
			SetOverAll(false);
		}
		else
		{
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.VoteMatchUp,true);
		}
	}
	
	private static void OnPaddockItemSelected(UI_QuestListExclusiveItem item) {
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Paddock,true);
	}

	/// <summary>
	/// Pairs each location with its index, for use with index-aware Select.
	/// </summary>
	private static global::ValueIndexPair<LocationModel.Param,int> ToLocationIndexPair(LocationModel.Param v,int i) {
		return new ValueIndexPair<LocationModel.Param,int>( v, i );
	}
	
	/// <summary>
	/// Matches by location id against the current location in GlobalDataManager.
	/// </summary>
	private static bool IsQuestInCurrentLocation(QuestModel.Param q) {
		return ( q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId );
	}
	
	private static global::ValueIndexPair<QuestModel.Param,int> ToQuestIndexPair(QuestModel.Param v, int i) {
		return new ValueIndexPair<QuestModel.Param,int>( v, i );
	}
}
