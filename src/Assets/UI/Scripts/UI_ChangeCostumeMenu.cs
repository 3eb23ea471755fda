/*
 * Runs a costume-change screen: it asks the server for photo studio info, lays out a grid of
 * costume items, loads a 3D model of the chosen costume, and on confirmation asks the server to
 * switch the unit's card. A camera mode can put the live device camera behind the model and
 * capture, confirm and save a screenshot. Three unit params are kept apart: m_OriginUnit is the
 * unit passed to Open, m_SelectUnit is the item the user picked, and m_Unit is what is loaded for
 * display. The flow is Open, then SetupUI, then ShowModel, SetupImp and CreateCharacter, and the
 * first load also runs the character in with RunCharacter. While a load runs, m_IsLoadStart blocks
 * buttons, touch and view-mode changes, and a nested touch controller handles gestures and is
 * swapped for a camera-mode variant.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Message;
using App.Network;

using System.Linq;

/// <summary>
/// Unity component; Awake builds the touch controller and photo UI and saves layout baselines, and
/// OnDestroy releases everything Awake, the loads and the camera mode created.
/// </summary>
public class UI_ChangeCostumeMenu : MonoBehaviour
{
	/// <summary>
	/// 衣装リストのコンテナ
	/// </summary>
	private List<UI_UnitListItem> m_UnitCostumeList = new List<UI_UnitListItem>();

	/// <summary>
	/// 1ラインに表示するキャラ数
	/// </summary>
	private int m_UnitNumParLine = 3;

	[SerializeField]
	private UILabel m_LabelTitle;

	[SerializeField]
	private UIPanel m_PanelParent;

	[SerializeField]
	private UILabel m_LabelDetail;

	[SerializeField]
	private GameObject m_ObjPlayerParent;

	[SerializeField]
	private UISprite m_SprBackGround;

	[SerializeField]
	private UISprite m_SprCharaStage;

	[SerializeField]
	private GameObject m_ObjUIParent;
	[SerializeField]
	private GameObject m_AnchorRoot;

	[SerializeField]
	private GameObject m_ObjWindow;

	[SerializeField]
	private GameObject m_ObjCollision;

	[SerializeField]
	private UIButton m_BtnOK;

	[SerializeField]
	private UIButton m_BtnReturn;

	[SerializeField]
	private UIButton m_BtnChange;

	[SerializeField]
	private UIButton m_BtnViewMode;

	[SerializeField]
	private UIButton m_BtnCameraMode;

	[SerializeField]
	private UITexture m_CameraTexture;

	/// <summary>
	/// Called with null when the menu closes or the selection equals the original card, and with
	/// the updated unit after a successful change request.
	/// </summary>
	private System.Action<UnitModel.Param> m_OnComplete;
	private WebCamTexture m_WebCamTexture;
	private TouchControll m_TouchControll;
	/// <summary>
	/// Unit actually loaded for display; CreateCharacter copies the selected card and the matching
	/// weapon into it before each load.
	/// </summary>
	private UnitModel.Param m_Unit;
	/// <summary>
	/// Unit passed to Open; after a successful change it is replaced by the updated card or the
	/// deck's instance with the same UcId.
	/// </summary>
	private UnitModel.Param m_OriginUnit;
	/// <summary>
	/// Costume the user picked; starts as a copy of the opened unit, so confirming without picking
	/// sends no request.
	/// </summary>
	private UnitModel.Param m_SelectUnit;

	[SerializeField]
	private Transform m_TopRightRoot;

	[SerializeField]
	private NativeImageSaveObject m_SaveObj;

	[SerializeField]
	private GameObject m_DummyDragObj; 

	[SerializeField]
	private UISprite m_FrameSprite;

	[SerializeField]
	private UISprite m_BackSprite;

	[SerializeField]
	private Camera m_CharaCamera;

	/// <summary>
	/// Layout baselines captured once in Awake, so SetupUI can offset or restore from the same
	/// values each time instead of adding offsets on top of earlier ones.
	/// </summary>
	private Vector3 m_BtnOkPosition = Vector3.zero;
	private Vector3 m_BtnChangePosition = Vector3.zero;
	private Vector3 m_BtnViewModePosition = Vector3.zero;
	private Vector3 m_BtnReturnPosition = Vector3.zero;
	private Vector3 m_FramePosition = Vector3.zero;
	private Vector3 m_FrameSize = Vector3.zero;
	private Vector3 m_DetailPosition = Vector3.zero;
	/// <summary>
	/// Clip region saved from the scroll panel; SetupUI grows its w component by the scroll offset
	/// or puts it back.
	/// </summary>
	private Vector4 m_ParentPanelSize = Vector4.zero;
	private Player m_Player;
	/// <summary>
	/// Set when "Button Player" is pressed; the default touch controller needs it before a drag may
	/// start and clears it on touch up.
	/// </summary>
	private bool m_IsPlayerTouch = false;
	/// <summary>
	/// False until the first RunCharacter; later loads place the model directly and may play the
	/// transform effect instead of the run-in.
	/// </summary>
	private bool m_IsStartRun = false;
	/// <summary>
	/// True from ShowModel until CreateCharacter ends; while set, buttons, gestures, view-mode
	/// changes and further loads are ignored.
	/// </summary>
	private bool m_IsLoadStart = false;
	/// <summary>
	/// Whether the model is loaded in its alternate form; it is passed to the loader, so a change
	/// in this flag makes ChangeViewMode reload the character.
	/// </summary>
	private bool m_IsChangeModel = false;
	/// <summary>
	/// Device index used for the live camera; GetCameraDevice wraps it by the device count.
	/// </summary>
	private int m_CurrentCameraIndex;
	private UI_PhotoStudio m_PhotoUI;
	/// <summary>
	/// Resting local position of the model parent, set by SetupUI to y -180 or y 35 and restored
	/// when rotation or camera mode ends.
	/// </summary>
	private Vector3 m_defaultPos = new Vector3();
	private ViewMode m_viewMode;
	/// <summary>
	/// How many ModelChange steps in a row have been taken; ChangeViewMode resets it to 0 on
	/// entering ModelChange from another mode.
	/// </summary>
	private int m_ChangeAddLevel;
	/// <summary>
	/// True while the menu slide tween runs; the camera mode button is ignored during that time.
	/// </summary>
	private bool m_IsUpdateMenuPos = false;
	/// <summary>
	/// Emotions cycled by taps on the model; m_emotionIndex walks through them and wraps back to 0
	/// after the third.
	/// </summary>
	private int[] emotionList = {
		(int)Refer.EmotionType.Happy,
		(int)Refer.EmotionType.Angry,
		(int)Refer.EmotionType.Sad
	};
	private int m_emotionIndex = 0;
	private EffectController m_Effect;
	/// <summary>
	/// Effect played on the model parent when a chara-change unit is reloaded; its path is kept in
	/// m_EffPath so DestroyEffect can unload the asset.
	/// </summary>
	private int m_EffectId = 8396;
	private string m_EffPath = string.Empty;
	/// <summary>
	/// Set when an emotion finishes so the next view-mode idle blends in; PlayViewModeIdleImp
	/// clears it.
	/// </summary>
	private bool m_IsCrossFade = false;
	/// <summary>
	/// Uniform scale of the model parent; pinch keeps it between m_minScale and m_maxScale, and
	/// camera-mode exit resets it to m_defaultScale.
	/// </summary>
	private float m_currentScale = 1.0f;
	private float m_minScale = 0.5f; 
	private float m_maxScale = 1.7f; 
	private float m_defaultScale = 1.5f;
	/// <summary>
	/// True during a camera mode switch; it blocks closing, hiding the window and taking captures.
	/// </summary>
	private bool m_IsWebCamChanging = false;
	/// <summary>
	/// True during the capture coroutine; it blocks closing, camera switching, model rotation and
	/// camera toggling.
	/// </summary>
	private bool m_IsTakePicture = false;
	//==============================================
	// 衣装変更用記憶
	//==============================================
	private List<PhotoStudioAction> photoStudioActionList = new List<PhotoStudioAction>();
	//==============================================
	// 衣装変更用BGM名
	//==============================================
	private static string PhotoBGMName = "Music179";
	//==============================================
	// キャラクター表示時のポジション
	//==============================================
	private Vector3 m_defaultCharaPos = new Vector3(0f, 0f, -200);
	/// <summary>
	/// Model position for the bird model form, 50 units lower than m_defaultCharaPos.
	/// </summary>
	private Vector3 m_modelBirdPos = new Vector3(0f, -50f, -200);
	private string m_LastBGM = string.Empty;
	/// <summary>
	/// Camera mode is defined by whether a live camera texture exists; DestroyWebCamTexture ends it
	/// by nulling the field.
	/// </summary>
	private bool IsActiveCamera => m_WebCamTexture != null;
	/// <summary>
	/// Both weapon checks read m_Unit, which exists only after SetupUI has run.
	/// </summary>
	public bool IsCurrentRider => m_Unit.Weapon.WeaponType == Refer.WeaponType.RiderLance;
	public bool IsCurrentOrb => m_Unit.Weapon.WeaponType == Refer.WeaponType.Orb;

	public bool IsLoading => m_IsLoadStart;

	/// <summary>
	/// Display states stepped through by SelectNextViewMode; ChangeViewMode applies weapon
	/// visibility and the alternate-model flag for each.
	/// </summary>
	public enum ViewMode
	{
		Default,
		WeaponHide,
		ModelChange,
		RiderWeaponHide
	}
	public ViewMode CurrentViewMode=> m_viewMode;
	
	public Player CurrentPlayer => m_Player;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// The controller subscribes to gesture events for the component's lifetime;
		// ChangeTouchControll replaces it in camera mode and OnDestroy unsubscribes the current
		// one.
		m_TouchControll = new TouchControll( this );
		m_TouchControll.Enable();

		if( Singleton<GraphicsManager>.IsValid() ) {
			Singleton<GraphicsManager>.I.SetLightDirection(new Vector4(0.4f, 0, -1, 0));
		}
		
		// The photo studio UI is parented to the system GUI camera rather than to this object, so
		// OnDestroy destroys it explicitly; it stays hidden until InitializeCameraModeUI finds the
		// studio active.
		var obj = (GameObject)GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_PhotoStudio" ) );
		m_PhotoUI = obj.GetComponent<UI_PhotoStudio>();
		m_PhotoUI.transform.SetParent( Singleton<UIManager>.I.SystemGUICamera.transform, false);
		m_PhotoUI.gameObject.SetActive( false );
		
		// Roots stay hidden until Open's request succeeds and SetupUI shows them.
		m_AnchorRoot.SetActive(false);
		m_ObjUIParent.gameObject.SetActive( false );
		m_ObjPlayerParent.SetActive( false );

		// Each baseline is read only when its reference is assigned, and otherwise stays at zero.
		if(m_BtnOK != null) {
			m_BtnOkPosition = m_BtnOK.transform.localPosition;
		}
		if(m_BtnChange != null) {
			m_BtnChangePosition = m_BtnChange.transform.localPosition;
		}
		if(m_BtnViewMode != null) {
			m_BtnViewModePosition = m_BtnViewMode.transform.localPosition;
		}
		if(m_BtnReturn != null) {
			m_BtnReturnPosition = m_BtnReturn.transform.localPosition;
		}
		if(m_FrameSprite != null) {
			m_FrameSize.x = m_FrameSprite.width;
			m_FrameSize.y = m_FrameSprite.height;
		}
		if(m_BackSprite != null) {
			m_FramePosition = m_BackSprite.transform.localPosition;
			m_DetailPosition.x = m_BackSprite.width;
			m_DetailPosition.y = m_BackSprite.height;
		}
		if(m_PanelParent != null) {
			m_ParentPanelSize = m_PanelParent.baseClipRegion;
		}
	}

	/// <summary>
	/// Teardown: unsubscribes gestures, destroys the grid items, returns the character, removes the
	/// effect, stops named coroutines, restores lighting, stops the camera and destroys the photo
	/// UI.
	/// </summary>
	private void OnDestroy()
	{
		m_TouchControll.Disable();

		for( int index = 0; index < m_UnitCostumeList.Count; ++index ) {
			UI_UnitListItem item = m_UnitCostumeList[index];
			if( item != null ) {
				GameObject.Destroy( item.gameObject );
			}
		}
		m_UnitCostumeList.Clear();

		DestroyCharacter();
		DestroyEffect();

		// Unity stops a coroutine by name only if it was started by name; SetupImp and
		// PlayViewModeIdleImp are both started with strings, so these calls reach them.
		StopCoroutine( "SetupImp" );
		StopCoroutine("PlayViewModeIdleImp");
		
		// Restores the light direction that Awake changed, if the graphics manager still exists.
		if ( Singleton<GraphicsManager>.IsValid() ) {
			Singleton<GraphicsManager>.I.ResetLightDirection();
		}

		DestroyWebCamTexture();
		if (m_PhotoUI!= null)
		{
			GameObject.Destroy(m_PhotoUI.gameObject);
		}
	}
	/// <summary>
	/// Slides the menu in or out and, outside camera mode, moves the model parent vertically;
	/// m_IsUpdateMenuPos stays set for the tween's duration.
	/// </summary>
	private void UpdateMenuWindowPos(bool isMoveIn)
	{
		m_IsUpdateMenuPos = true;
		if(isMoveIn) {
			// Showing takes 0.5 s: the window returns to y 0, the top-right group to x 0 and the
			// model to its resting y.
			UIWindowMove(0f, 0.5f);
			MoveTopRight(0f, 0.5f);
			if(!IsActiveCamera) {
				Util.RemoveiTween(m_ObjPlayerParent.gameObject, false);
				iTween.MoveTo(m_ObjPlayerParent.gameObject, iTween.Hash("y", m_defaultPos.y, "islocal", true, "time", 0.5f));
			}
			StartCoroutine(_WaitCompleteUpdateMenuPos(0.5f));
		}
		else {
			UIWindowMove(-1000f, 1f);
			MoveTopRight(1000f, 1f);
			if(!IsActiveCamera) {
				Util.RemoveiTween(m_ObjPlayerParent.gameObject, false);
				// Lowered model y is scaled by zoom and floored at -320: at scale 1.5 it is -280 *
				// 1 = -280, at 1.7 about -247, and at 0.5 it would be -840 and is clamped to -320.
				float newPos = Mathf.Max(-320f, -280f * (m_defaultScale / m_currentScale));
				iTween.MoveTo(m_ObjPlayerParent.gameObject, iTween.Hash("y", newPos, "islocal", true, "time", 1f));
			}
			StartCoroutine(_WaitCompleteUpdateMenuPos(1f));
		}
	}

	/// <summary>
	/// Clears the slide flag after the same time the tweens were given.
	/// </summary>
	private IEnumerator _WaitCompleteUpdateMenuPos(float time)
	{
		yield return new WaitForSeconds(time);
		m_IsUpdateMenuPos = false;
	}

	/// <summary>
	/// Entry point: requests studio info for the unit's card, then builds the UI and starts the
	/// model load; on error a Yes/No dialog retries by calling Open again or leaves to the fatal
	/// scene.
	/// </summary>
	public void Open(UnitModel.Param unit,  Action<UnitModel.Param> onComplete, bool bgFlag)
	{
		PhotoStudioInfoModel.SendParam param = new PhotoStudioInfoModel.SendParam();
		m_OriginUnit = unit;
		param.cId = unit.Card.cId;
		Singleton<NetworkManager>.I.Request<PhotoStudioInfoModel.SendParam,PhotoStudioInfoModel>(PhotoStudioInfoModel.URL, param, ret =>{
			if(ret.Error == App.Network.Error.None)
			{
				SetupUI(unit, ret.result, onComplete, bgFlag);
				ShowModel();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo , ret.Error, (Dialog.Result sel) =>{
					if ( sel == Dialog.Result.Yes ) {
						Open(unit,  onComplete, bgFlag );
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}

				});
			}
		} );

	}

	/// <summary>
	/// Builds the screen for one unit: titles, working copies of the unit, camera mode UI,
	/// character camera, the costume grid with click handlers, and a layout that depends on the
	/// item count.
	/// </summary>
	private void SetupUI(UnitModel.Param unit, PhotoStudioInfoModel.Param photoStudioInfo, Action<UnitModel.Param> onComplete, bool bgFlag )
	{
		m_AnchorRoot.SetActive(true);
		m_ObjUIParent.gameObject.SetActive( true );
		m_ObjPlayerParent.SetActive( true );

		m_LabelTitle.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COSTUME_CHANGE_TITLE );
		m_LabelDetail.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COSTUME_CHANGE_DETAIL );

		m_OnComplete = onComplete;

		// One entry per costume the card can switch to; each becomes a grid item.
		List<CardModel.ChangeCardInfo> changeCharaList = unit.Card.GetCharaChangeList;
		// Display and selection get separate params built from the same unit, so changing the
		// selection does not alter what is loaded until CreateCharacter copies it.
		m_Unit = new UnitModel.Param();
		m_Unit.GenerateJobChangingInfo(unit);

		m_SelectUnit = new UnitModel.Param();
		m_SelectUnit.GenerateJobChangingInfo(unit);

		//===================================================
		// カメラモードが使えるか
		//===================================================
		InitializeCameraModeUI(photoStudioInfo);

		Util.ClearPanelScroll( m_PanelParent, Vector3.zero );
		
		// Character camera copies the UI camera's orthographic size, position and rotation, then
		// moves back to local z -1300 with a narrow 0.01 to 8 clip range.
		Camera cam = Singleton<UIManager>.I.UICamera.camera;
		m_CharaCamera.orthographicSize = cam.orthographicSize;
		m_CharaCamera.nearClipPlane = 0.01f;
		m_CharaCamera.farClipPlane = 8f;
		m_CharaCamera.transform.position = cam.transform.position;
		m_CharaCamera.transform.localPosition = new Vector3(
			m_CharaCamera.transform.localPosition.x,
			m_CharaCamera.transform.localPosition.y,
			-1300f);
		m_CharaCamera.transform.rotation = cam.transform.rotation;

		float diffX = 160f;
		// Row width for centring is the item count capped at the column count, so short lists stay
		// centred.
		int unitNum = changeCharaList.Count <= m_UnitNumParLine ? changeCharaList.Count : m_UnitNumParLine;
		// Centres the first row: with 2 items firstPosX = -160 * 1 * 0.5 = -80, giving x -80 and
		// 80; with 5 items it is -160, and row 0 uses -160, 0, 160 while row 1 (y -150) uses -160
		// and 0.
		float firstPosX = -diffX * (unitNum - 1) * 0.5f;

		for(int i = 0; i < changeCharaList.Count; i++) {
			// Preview param for one costume: motion type and weapon sub id fall back to the opened
			// unit's values when the entry has zero or less.
			UnitModel.Param param = new UnitModel.Param();
			param.Card =new CardModel.Param();
			param.ChangeJobForViewChara(changeCharaList[i]);
			param.Card.extendData = null;
			if (param.Card.motionType <= 0)
			{
				param.Card.motionType = unit.Card.motionType;
			}
			if (param.Card.weaponSubId <= 0)
			{
				param.Card.weaponSubId = unit.Card.weaponSubId;
			}
			if (param.Card.motionSubType != unit.Card.motionSubType)
			{
				param.Card.extendData = null;
			}

			WeaponModel.Param weap = new WeaponModel.Param();
			// A costume of another weapon class previews with that class's default weapon; a
			// costume of the same class keeps the unit's own weapon.
			if (m_OriginUnit.Card.weaponClass != changeCharaList[i].weaponClass)
			{
				weap.ChangeJobForViewWeapon(WeaponModel.GetDefaultWeapon((Refer.WeaponType)changeCharaList[i].weaponClass));
			}
			else
			{
				weap.ChangeJobForViewWeapon(m_OriginUnit.Weapon);
			}
			param.Weapon = weap;

			var obj = GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_UnitListItem" ) ) as GameObject;
			obj.transform.parent = m_PanelParent.cachedTransform;
			obj.transform.localScale = Vector3.one;
			// Column offset from the centred start and a 150-unit step down per row.
			float posX = firstPosX + (i % m_UnitNumParLine) * diffX;
			float posY = (i / m_UnitNumParLine) * -150;
			obj.transform.localPosition = new Vector3( posX, posY, 0.0f );

			UI_UnitListItem item = obj.GetComponent<UI_UnitListItem>();
			item.gameObject.SetActive( true );
			item.Open( param, UI_UnitListItem.ParamShowType.None);

			// Copied into a local per iteration so each item's click handler sees its own lock
			// state.
			int isLocked = changeCharaList[i].isLocked;

			// Ignores null data, a click on the already selected card and clicks during a load;
			// locked costumes ask the server for a lock message, and unlocked ones become the
			// selection, reset the view mode and reload the model.
			item.m_OnClick = (UI_UnitListItem data) =>
			{
				if ( data != null &&
					m_SelectUnit.Card.cardId != data.m_Unit.Card.cardId &&
					!m_IsLoadStart )
				{
					if( isLocked != 0 )
					{
						CardModel.ChangeCardLockedSendParam param2 =  new CardModel.ChangeCardLockedSendParam();
						param2.ucId = data.m_Unit.Card.ucId;
						param2.cId = data.m_Unit.Card.cId.ToString();

						// The response's lockText is shown in an OK dialog; the selection does not
						// change.
						Singleton<NetworkManager>.I.Request<CardModel.ChangeCardLockedSendParam,ChangeCardLockModel>( ChangeCardLockModel.URL, param2, ( ret ) =>
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.result.lockText, (Dialog.Result s) =>
							{
								return;
							}, true);
						} );
					}
					else
					{
						// Copies card and weapon into the selection; CreateCharacter later moves
						// them into m_Unit.
						m_SelectUnit.ChangeJobForViewChara(data.m_Unit.Card);
						m_SelectUnit.ChangeJobForViewWeapon(data.m_Unit.Weapon);
						m_viewMode = ViewMode.Default;
						ShowModel();
					}
				}
			};

			item.SetTouchEnable( true );

			// Puts the item on the system GUI layer with the rest of the menu.
			Util.SetLayerInChildren( item.transform, "SystemGUI" );

			m_UnitCostumeList.Add( item );

			// Locked items are greyed and show a lock icon, and stay clickable so the lock message
			// can appear.
			if( isLocked != 0 )
			{
				item.SetColorEnable( false );
				item.SetLockIcon( true );
			}
			else
			{
				item.SetColorEnable( true );
				item.SetLockIcon( false );
			}

			
		}

		// Menu starts 1000 units below its place; RunCharacter or UpdateMenuWindowPos tweens it up
		// to y 0.
		m_ObjUIParent.transform.localPosition = new Vector3( 0, -1000f, 0 );
		
		// ドラッグ移動領域をキャラクター数に合わせて再定義
		if( m_DummyDragObj != null ) {
			// Drag area height follows the row count, 160 units per line: 4 items give (4 - 1) / 3
			// = 1 plus 1 for the remainder = 2 lines, 320 units; 7 items give 2 + 1 = 3 lines, 480
			// units.
			int lineNum = (changeCharaList.Count - 1) / m_UnitNumParLine;

			if( changeCharaList.Count % m_UnitNumParLine != 0 ) {
				lineNum += 1;
			}

			var label = m_DummyDragObj.GetComponent<UILabel>();
			if( label != null ) {
				label.height = (int)(diffX * lineNum);
			}
		}
		
		// Chara-change cards show the costume window and hide the return button; other cards do
		// the reverse.
		bool isCharaChange = unit.Card.IsCharaChange;
		m_ObjWindow.gameObject.SetActive( isCharaChange );
		m_BtnReturn.gameObject.SetActive( !isCharaChange );
	
		// 表示予定のキャラ数　> 1ラインに表示するキャラ数 の場合
		bool isScrollChange = false;
		// More items than one row holds needs the taller, scrolling layout.
		if (changeCharaList.Count > m_UnitNumParLine
			&& m_DummyDragObj != null
			&& m_PanelParent != null)
		{
			isScrollChange = true;
		}
		
		if ( isScrollChange )
		{
			// Scroll layout shifts all buttons down 40 units, makes the frame 40 taller, moves the
			// back sprite down 20 and makes it 40 taller, and grows the clip region by 40, all
			// measured from the Awake baselines.
			float defaultOffset = 40;
			// ボタンの位置とフレームの位置を調整してミスが出ないようにする
			if(m_BtnOK != null) {
				AddVector3PositionY(m_BtnOK.transform, m_BtnOkPosition, -defaultOffset);
			}
			if(m_BtnReturn != null) {
				AddVector3PositionY(m_BtnReturn.transform, m_BtnReturnPosition, -defaultOffset);
			}
			if(m_BtnChange != null) {
				AddVector3PositionY(m_BtnChange.transform, m_BtnChangePosition, -defaultOffset);
			}
			if(m_BtnViewMode != null) {
				AddVector3PositionY(m_BtnViewMode.transform, m_BtnViewModePosition, -defaultOffset);
			}
			if(m_FrameSprite != null) {
				m_FrameSprite.width = (int)m_FrameSize.x;
				m_FrameSprite.height = (int)m_FrameSize.y + (int)defaultOffset;
			}
			if(m_BackSprite != null) {
				AddVector3PositionY(m_BackSprite.transform, m_FramePosition, -defaultOffset / 2.0f);
				m_BackSprite.width = (int)m_DetailPosition.x;
				m_BackSprite.height = (int)m_DetailPosition.y + (int)defaultOffset;
			}

			// パネルの位置調整
			if(m_PanelParent != null) {
				Vector4 size = m_ParentPanelSize;
				size.w = size.w + defaultOffset;
				m_PanelParent.baseClipRegion = size;
				// スクロール量の再計算
				if(m_PanelParent != null) {
					// Applies a scroll step after the clip region changes; a scroll view is
					// optional on the panel.
					UIScrollView scroll = m_PanelParent.GetComponent<UIScrollView>();
					if(scroll != null) {
						scroll.Scroll ( 14.0f );
					}
				}
				
			}

		}
		// ← Else 表示予定のキャラ数 > 1ラインに表示するキャラ数
		else
		{
			// Single-row layout puts every element back to its Awake baseline, undoing an earlier
			// scroll layout.
			if(m_BtnOK != null) {
				m_BtnOK.transform.localPosition = m_BtnOkPosition;
			}
			if(m_BtnReturn != null) {
				m_BtnReturn.transform.localPosition = m_BtnReturnPosition;
			}
			if(m_BtnChange != null) {
				m_BtnChange.transform.localPosition = m_BtnChangePosition;
			}
			if(m_BtnViewMode != null) {
				m_BtnViewMode.transform.localPosition = m_BtnViewModePosition;
			}
			if(m_FrameSprite != null) {
				m_FrameSprite.width = (int)m_FrameSize.x ;
				m_FrameSprite.height = (int)m_FrameSize.y;
			}
			if(m_BackSprite != null) {
				m_BackSprite.transform.localPosition = m_FramePosition;
				m_BackSprite.width = (int)m_DetailPosition.x;
				m_BackSprite.height = (int)m_DetailPosition.y;
			}
			if(m_PanelParent != null) {
				m_PanelParent.baseClipRegion = m_ParentPanelSize;
			}
		}
		
		// With the window hidden for non-chara-change cards, the view mode button is centred
		// horizontally.
		if( !isCharaChange ) {	
			var pos = m_BtnViewMode.transform.localPosition;
			pos.x = 0;
			m_BtnViewMode.transform.localPosition = pos;
		}

		// Resting model height: -180 when the window is hidden, 35 when the costume window is
		// shown.
		m_defaultPos = new Vector3(0, !isCharaChange ? -180f : 35f, 0);
		m_ObjPlayerParent.transform.localPosition = m_defaultPos;

		// Starts at the same zoom as m_defaultScale.
		m_currentScale = 1.5f;
		m_ObjPlayerParent.transform.localScale = new Vector3(m_currentScale, m_currentScale, m_currentScale);
	}
	/// <summary>
	/// Takes the baseline by value and writes baseline plus offset, so repeated calls give the same
	/// result instead of piling up.
	/// </summary>
	void AddVector3PositionY(Transform trans, Vector3 pos, float val)
	{
		pos.y = pos.y + val;
		trans.localPosition = pos;
	}
	void SetVector3PositionY(Transform trans, float val)
	{
		var pos = trans.localPosition;
		pos.y = val;
		trans.localPosition = pos;
	}
	/// <summary>
	/// Enables camera mode only when the server marks the studio active, building the action button
	/// list and sizing the live-camera texture; otherwise the camera button is hidden.
	/// </summary>
	private void InitializeCameraModeUI( PhotoStudioInfoModel.Param photoStudioInfo )
	{
		if( photoStudioInfo.isActive )
		{
			//==============================================
			// カメラモードを表示
			//==============================================
			photoStudioActionList = new List<PhotoStudioAction>();
			photoStudioActionList.Add(new PhotoStudioAction()
			{
				buttonName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PHOTOSTUDIO_IDLE),
				buttonType = UI_ChangeCostumeSliderMenuButton.Type.NoWeaponIdle
			});
			// Entries added here keep actionId 0, which CreateCharacter drops from the list sent
			// to the loader.
			photoStudioActionList.Add(new PhotoStudioAction()
			{
				buttonName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PHOTOSTUDIO_WEAPON_IDLE)
			});
			
			UI_ChangeCostumeSliderMenuButton.Type[] types = new UI_ChangeCostumeSliderMenuButton.Type[]
			{
				UI_ChangeCostumeSliderMenuButton.Type.Motion1,
				UI_ChangeCostumeSliderMenuButton.Type.Motion2,
				UI_ChangeCostumeSliderMenuButton.Type.Motion3,
				UI_ChangeCostumeSliderMenuButton.Type.Motion4,
				UI_ChangeCostumeSliderMenuButton.Type.Motion5,
				UI_ChangeCostumeSliderMenuButton.Type.Motion6,
				UI_ChangeCostumeSliderMenuButton.Type.Motion7
			};
			// Server actions map one to one onto the seven motion button types; with 9 server
			// actions only the first 7 are used and the list holds 9 entries in all.
			int loopCount = Mathf.Min(photoStudioInfo.actionList.Length, types.Length);
			for( var i = 0; i < loopCount; ++i )
			{
				photoStudioActionList.Add(new PhotoStudioAction()
				{
					actionId = photoStudioInfo.actionList[i].actId,
					buttonName = photoStudioInfo.actionList[i].btnName,
					buttonType = types[i]
				});
			}

			m_PhotoUI.gameObject.SetActive(true);
			m_PhotoUI.Initialize( this, photoStudioActionList );

			// GetCameraDevice wraps the index, so this is true whenever at least one camera device
			// exists.
			m_BtnCameraMode.gameObject.SetActive( HasWebCam() );
			// Prefers the first rear-facing device, falling back to index 0.
			m_CurrentCameraIndex = GetBackCamDeviceIndex();

			//MainCameraサイズのリセット
			Vector2 sc = UI_Util.GetScreenSize();
			// Width and height are taken from the screen's height and width swapped, matching the
			// size requested for the camera texture in _ActiveWebCam.
			m_CameraTexture.width = Mathf.RoundToInt(sc.y);
			m_CameraTexture.height = Mathf.RoundToInt(sc.x);
		}
		else
		{
			//==============================================
			// カメラ不可
			//==============================================
			m_BtnCameraMode.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// Reports closing without a change; the owner of the callback decides what to do next.
	/// </summary>
	public void Close()
	{
		if( m_OnComplete != null ) {
			m_OnComplete( null );
		}
	}

	/// <summary>
	/// Sends a change request only when the selected card differs from the original; otherwise
	/// reports null. The join voice for the displayed card plays in every case, even with no
	/// callback set.
	/// </summary>
	public void CostumeChange()
	{
		if( m_OnComplete != null ) {
			if( m_OriginUnit.Card.cardId != m_SelectUnit.Card.cardId ) {
				RequestCardChange( ( u ) => { m_OnComplete( u ); } );
			}
			else {
				m_OnComplete( null );
			}
		}

		// ボイス再生
		Singleton<SoundManager>.I.PlayVoice( m_Unit.Card.cardId, SoundManager.VoiceType.Join );
	}

	/// <summary>
	/// Runs after the favorite update request: it blocks the screen with the frontal collider,
	/// sends the deck card change and handles success, the can-not-change error and other errors.
	/// </summary>
	private void RequestCardChange( Action<UnitModel.Param> onComplete )
	{
		
		Singleton<OutGameManager>.I.RequestCardUpdateFavorite( delegate() {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

			// リクエスト
			DeckCardChangeSendParam param = new DeckCardChangeSendParam();
			// The original unit's ucId is sent with the selected costume's cId.
			param.ucId = m_OriginUnit.Card.ucId;
			param.cId = m_SelectUnit.Card.cId.ToString();
			Singleton<NetworkManager>.I.Request<DeckCardChangeSendParam, DeckCardChangeModel>( DeckCardChangeModel.URL, param, ( ret ) =>
			{
				// Only the success and can-not-change branches turn the frontal collider off; the
				// default branch leaves it to the retry or the fatal scene.
				switch ( ret.Error )
				{
					case Error.None:
						{
							// 成功　※この時点で記憶領域の書き換えは終わっている

							// 変更先カードIDの記憶領域を参照
							CardModel.Param card = ret.result.card;

							// 変更先カードの書き換え
							// リストを回す
							int index = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(
											( CardModel.Param o ) => { return o.UcId == card.UcId; }
										);


							// Stock card with the same UcId is replaced in place; if none exists
							// the returned card is appended.
							if( index != -1 ) {

								// When the response card has no extend data but the old card has
								// matching data, the old data is carried over so it is not lost.
								CardModel.Param before_card = Singleton<GlobalDataManager>.I.m_Player.stockCards[index];
								// もしも、取得時にExtendDataがnullの場合 対策
								if(before_card != null &&
								    before_card.extendData != null &&
								    card.extendData == null &&
								    before_card.IsSameExtendData(card))
								{
									card.extendData = before_card.extendData;
								}

								Singleton<GlobalDataManager>.I.m_Player.stockCards[index] = card;
							}
							else {
								Singleton<GlobalDataManager>.I.m_Player.stockCards.Add( card );
							}

							// デッキ情報のアップデート
							if(ret.result.decks != null) {
								// Uses the returned deck info when present; otherwise the current
								// decks are rebuilt locally.
								Singleton<GlobalDataManager>.I.m_Player.UpdateDeckUnitInfo(ret.result.decks);
							}
							else {
								// 未編成にて、該当キャラクターの衣装変更しているので、現在編成デッキを更新する
								Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
							}
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

							// 表示データの書き換え
							m_OriginUnit.Card = card;
							// After taking the new card, m_OriginUnit is swapped for the current
							// deck's unit with the same UcId, so the callback receives the deck's
							// instance when the unit is in that deck.
							List<UnitModel.Param> units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units;
							for ( int i = 0; i < units.Count; ++i )
							{
								if ( units[i] != null &&
									m_OriginUnit != null &&
									units[i].UcId == m_OriginUnit.UcId )
								{
									m_OriginUnit = units[i];
								}
							}

							// 完了コールバック
							if( onComplete != null ) {
								onComplete(  m_OriginUnit );
							}

							break;
						}
					// Server refused the change: the model is hidden behind an OK dialog and
					// afterwards shown again and returned to its view-mode idle.
					case Error.ERR_DECK_NOT_CHANGE_CARD:
						{
							// 不正処理
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

							m_ObjPlayerParent.gameObject.SetActive( false );

							string str =  Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CHARA_CAN_NOT_CHANGE );

							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, str, ( Dialog.Result e )=>
							{
								m_ObjPlayerParent.gameObject.SetActive( true );
								if (m_Player != null)
								{
									m_Player.PlayMotionIdle();
									PlayViewModeIdle();
								}
							}, false );

							break;
						}
					// Any other error offers a retry of the whole request, favorite update
					// included, or the fatal scene.
					default:
						{
							m_ObjPlayerParent.gameObject.SetActive( false );

							Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo , ret.Error, (Dialog.Result sel) =>{
								if ( sel == Dialog.Result.Yes ) {
									m_ObjPlayerParent.gameObject.SetActive( true );
									RequestCardChange( onComplete );
								}
								else {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);

								}
							});

							break;
						}
				}

			} );
		} );
	}

	//	ボタン押されました
	private void OnButton( GameObject obj )
	{
		// Every button is ignored while a model loads.
		if( m_IsLoadStart ) return;
		
		// Dispatches on the pressed object's name, so renaming a button in the prefab breaks its
		// case.
		switch(obj.name)
		{
			case "Button Cancel":
			case "Button Return":
				{
					// Closing is blocked during a camera switch or a capture.
					if(m_IsWebCamChanging == false && m_IsTakePicture == false) {
						Close();
					}
					break;
				}

			case "Button Ok":
				{
					CostumeChange();
					break;
				}

			case "Button Player":
				{
					m_IsPlayerTouch = true;
					break;
				}
			case "Button Change":
				{
					ChangeViewMode(SelectNextViewMode());
					break;
				}
			case "Button BG":
				{
					// Background tap brings a hidden menu back; the view mode button hides it, but
					// not during a camera switch.
					if(m_TouchControll.IsWindowShow == false) {
						m_TouchControll.IsWindowShow = true;
						UpdateMenuWindowPos(m_TouchControll.IsWindowShow);
					}
					break;
				}
			case "Button View Mode":
				{
					if( m_TouchControll.IsWindowShow && m_IsWebCamChanging == false ) {
						m_TouchControll.IsWindowShow = false;
						UpdateMenuWindowPos(m_TouchControll.IsWindowShow);
					}
					break;
				}

			case "Button Camera Mode":
				{
					// Camera toggle waits for the menu slide to finish.
					if(m_IsUpdateMenuPos == false) {
						ChangeActiveWebCam(!IsActiveCamera);
					}
					break;
				}
			case  "Button Camera Change":
				{
					break;
				}
			default:
			{
				break;
			}
		}
		return;
	}
	
	/// <summary>
	/// Separate click handler: a click on the player plays the next emotion, while OnButton's press
	/// only arms dragging.
	/// </summary>
	private void OnClickAction(GameObject obj)
	{
		switch(obj.name)
		{
			case "Button Player":
			{
				OnCllickMotion();
				break;
			}
			default:
			{
				break;
			}
		}
	}
	/// <summary>
	/// Plays the next emotion in the cycle when a model is loaded, no load runs and camera mode is
	/// off.
	/// </summary>
	private void OnCllickMotion()
	{
		if(m_Player != null && m_IsLoadStart == false && !IsActiveCamera) {
			
			Singleton<SoundManager>.I.StopVoice();
			
			// Removes the completion hook of an action still playing so it cannot fire a second
			// idle after this emotion.
			CharacterStateAction state = m_Player.StateContext.CurrentState as CharacterStateAction;
			if(state != null) {
				state.onCompleteAction = null;
			}
			// Cycle trace: index 0 plays Happy and moves to 1, then Angry to 2, then Sad, and the
			// index wraps to 0.
			CharacterStateAction nextState = m_Player.PlayEmotion((Refer.EmotionType)emotionList[m_emotionIndex], true);
			m_emotionIndex++;
			if(m_emotionIndex >= emotionList.Length) {
				m_emotionIndex = 0;
			}
			if(nextState != null) {
				// When the emotion ends, the next idle cross-fades and matches the current view
				// mode.
				nextState.onCompleteAction = () => {
					m_IsCrossFade = true;
					PlayViewModeIdle();
				};
				m_Player.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
		}
	}

	/// <summary>
	/// 描画ベースとなるデータの設定
	/// </summary>
	private void ShowModel()
	{
		// Starts a load only when both units exist and no load runs; CreateCharacter clears the
		// flag when done.
		if( m_Unit != null && m_SelectUnit != null && m_IsLoadStart == false ) {
			m_IsLoadStart = true;
			StartCoroutine( "SetupImp" );
		}
	}
	/// <summary>
	/// Started by name so OnDestroy can stop it with StopCoroutine.
	/// </summary>
	private IEnumerator SetupImp()
	{
		yield return StartCoroutine("CreateCharacter");
	}

	/// <summary>
	/// キャラクタ読み込み
	/// </summary>
	/// <returns>The character.</returns>
	private IEnumerator CreateCharacter()
	{
		DestroyCharacter();

		//==============================
		// アクション一覧を取得
		//==============================
		int[] actionIdList = photoStudioActionList.Where(o => o.actionId != 0).Select(o => o.actionId).ToArray();

		//==============================
		// 武器クラスがちがう場合は表示ユニットの武器を変更する
		//==============================
		if( m_OriginUnit.Card.weaponClass != m_SelectUnit.Card.weaponClass ) {
			// A different weapon class shows the selection's weapon; the same class keeps the
			// original weapon.
			m_Unit.ChangeJobForViewWeapon(m_SelectUnit.Weapon);
		}
		else {
			m_Unit.ChangeJobForViewWeapon(m_OriginUnit.Weapon);
		}
		m_Unit.ChangeJobForViewChara(m_SelectUnit.Card);

		// Loads the model in its alternate form when m_IsChangeModel is set, along with all
		// non-zero studio action ids.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForCostumeChange( m_Unit, m_Unit.Card.GetModelId(), m_IsChangeModel, actionIdList ));

		//オーブ使用中カードの場合はスケール変更
		bool isOrbChange = m_IsChangeModel && m_Unit.Card.WeaponType == Refer.WeaponType.Orb;
		// Alternate-form orb models use half the default zoom (1.5 / 2 = 0.75); normal orb models
		// go back to 1.5; other weapons keep the current zoom.
		if(isOrbChange) {
			m_currentScale = m_defaultScale / 2f;
		}
		else if(!m_IsChangeModel && m_Unit.Card.WeaponType == Refer.WeaponType.Orb) {
			m_currentScale = m_defaultScale;
		}

		m_Player = Singleton<CharacterManager>.I.PopCostumeCharacter(
			m_Unit,
			Vector3.zero,
			Quaternion.identity,
			LayerMask.NameToLayer( "WCAT_UI" ),
			m_IsChangeModel,
			actionIdList
		);

		m_Player.ShowWeapon();
		m_Player.transform.parent = m_ObjPlayerParent.transform;
		// Parked at local x -3000 until RunCharacter moves it or the placement branch sets its
		// position.
		m_Player.transform.localPosition = new Vector3(-3000f, 0f, -300f);
		m_Player.transform.localRotation = Quaternion.Euler( 0f, 180f, 0f );
		m_Player.transform.localScale = new Vector3( 450f, 450f, 450f );
		m_ObjPlayerParent.transform.localScale = new Vector3(m_currentScale, m_currentScale, m_currentScale);
		m_Player.IsRotateEnable = false ;
		// Ground shadow is shown only in camera mode.
		m_Player.ShadowRoot.SetActive( IsActiveCamera );

		// The photo UI acts on this player instance, so it gets each new one.
		m_PhotoUI.SetPlayer( m_Player );
		
		var anim = m_Player.GetComponent<Animation>();
		if( anim != null )
		{
			anim.cullingType = AnimationCullingType.AlwaysAnimate;
		}

		// After the first run-in, reloading a chara-change unit plays the transform effect and
		// waits 0.2 s; otherwise one frame is enough.
		if( m_OriginUnit.Card.IsCharaChange && m_IsStartRun ) {
			CreateEffect();
			yield return new WaitForSeconds( 0.2f );
		}
		else {
			yield return new WaitForEndOfFrame();
		}

		//========================================
		// 変身衣装の場合の対応
		//========================================
		ChangeOrbModel();
		yield return new WaitForEndOfFrame();

		//========================================
		// モデルにより表示位置を調整
		//========================================
		if ( m_IsStartRun ) {

			// Placement by model form: bird models sit 50 units lower, beast models get a
			// double-size stage sprite, and alternate orb models get a double-size touch
			// collision.
			bool isBird = m_IsChangeModel && m_Unit.Card.WeaponSubType == (int)Constant.PhotoStudio.WeaponSubType.Bird;
			bool isBeast = m_IsChangeModel && m_Unit.Card.WeaponSubType == (int)Constant.PhotoStudio.WeaponSubType.Beast;
			
			m_Player.transform.localPosition = !isBird ? 
				m_defaultCharaPos : m_modelBirdPos ;


			m_SprCharaStage.transform.localScale = !isBeast ?
				Vector3.one : Vector3.one * 2;

			m_ObjCollision.transform.localScale = !isOrbChange ?
				Vector3.one : Vector3.one * 2;
			
		} else {
			// First load only: RunCharacter sets m_IsStartRun, so later loads take the branch
			// above.
			RunCharacter();
		}

		// 画面外に行ってもアニメーションを有効にします（衣装変更用）
		if(m_Player) {
			// Each current mesh renderer keeps updating when off screen, so the model still
			// animates while it sits beyond the camera's view.
			var playerMesh = m_Player.ModelRendererUnit.GetCurrentMeshRenderers();

			for(int i = 0; i < playerMesh.Count(); i++) {
				if(playerMesh[i] != null) {
					playerMesh[i].updateWhenOffscreen = true;
				}
			}
		}
		
		// Releases the load guard; input and further loads are allowed again.
		m_IsLoadStart = false;
	}

	/// <summary>
	/// Returns the character to the manager and clears the reference, so every null check treats it
	/// as gone.
	/// </summary>
	private void DestroyCharacter()
	{
		if( m_Player != null ) {
			Singleton<CharacterManager>.I.DePopCharacter(m_Player);
			m_Player = null;
		}
	}

	/// <summary>
	/// キャラクターを走らせる
	/// </summary>
	private void RunCharacter()
	{
		// Runs once per component lifetime and needs a loaded player.
		if(m_IsStartRun || m_Player == null) {
			return;
		}
		
		m_Player.gameObject.SetActive(true);
		Vector3 oldPosition = m_Player.transform.localPosition;
		// Run target in front of the stage; onEnd snaps to m_defaultCharaPos at z -200 afterwards.
		Vector3 chara_pos = new Vector3(0, 0f, -250f);

		Action onStart = () => {
			m_Player.PlayMotionRun();
		};
		
		// Each tween update turns the model toward its direction of travel, based on the movement
		// since the previous update.
		Action onUpdate = () => {
			Vector3 targetVec = m_Player.transform.localPosition - oldPosition;
			// With no movement the direction is undefined, so the facing is left unchanged.
			if(targetVec.sqrMagnitude <= 0.0f) {
				return;
			}

			// Angle in the XZ plane: moving toward +x gives atan2(0, dx) = 0, so angle = -90 about
			// the down axis, which is +90 about up.
			float targetRad = Mathf.Atan2(targetVec.z, targetVec.x);
			float targetAngle = targetRad * Mathf.Rad2Deg;
			float angle = targetAngle - 90.0f;
			m_Player.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.down);
			oldPosition = m_Player.transform.localPosition;

			// Restarts the run motion if it ended before the tween did.
			if(!m_Player.IsRunPlaying()) {
				m_Player.PlayMotionRun();
			}
		};

		// At the end the model faces the camera at 180 degrees, snaps to its resting spot and
		// idles.
		Action onEnd = () => {
			m_Player.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
			m_Player.transform.localPosition = m_defaultCharaPos;
			m_Player.Idle();
			
		};

		iTween.MoveTo(m_Player.gameObject, iTween.Hash(
			"name", "walk",
			"position", chara_pos,
			"time", 0.5f,
			"islocal", true,
			"movetopath", false,
			"easetype", iTween.EaseType.linear,
			"onstart", onStart,
			"onupdate", onUpdate,
			"oncomplete", onEnd
		) );

		// The menu and top-right group slide in over 1 s together with the run.
		UIWindowMove(0.0f, 1f);
		MoveTopRight(0.0f, 1f);

		m_IsStartRun = true;

	}

	/// <summary>
	/// Tweens the UI parent to a local y over the given time.
	/// </summary>
	private void UIWindowMove(float y, float time = 0.5f)
	{
		Util.RemoveiTween(m_ObjWindow.gameObject, false);
		
		iTween.MoveTo( m_ObjUIParent.gameObject, iTween.Hash(
			"y", y,
			"islocal", true,
			"time", time
			));
	}
	/// <summary>
	/// Removes running tweens on the top-right group first so the new move does not fight an older
	/// one.
	/// </summary>
	private void MoveTopRight(float x,float time = 0.5f)
	{
		Util.RemoveiTween(m_TopRightRoot.gameObject, false);
		
		iTween.MoveTo( m_TopRightRoot.gameObject, iTween.Hash(
			"x", x,
			"islocal", true,
			"time", time
			));
	}

	/// <summary>
	/// Loads the effect asset asynchronously and spawns it on the model parent once loaded; any
	/// previous effect is removed first.
	/// </summary>
	private void CreateEffect()
	{
		DestroyEffect();
		
		if(m_ObjPlayerParent != null ) {
			m_EffPath = AssetModel.Effect.GetAssetPath(m_EffectId);
			// The callback may run after this component is destroyed; the null check exits in that
			// case.
			Singleton<ResourceManager>.I.LoadAsyncRequest(m_EffPath, this, delegate(AssetModel asset) {
				if(asset != null && asset.Error == Error.None) {
					// ロードが完了する前にこのオブジェクトが破棄されている場合は終了
					if(this == null) {
						return;
					}
					
					m_Effect = Singleton<EffectManager>.I.Create(m_EffectId, m_ObjPlayerParent.transform);
					if(m_Effect != null) {
						Util.SetLayerInChildren( m_Effect.transform, "SystemGUI" );
						
						m_Effect.Parent = m_ObjPlayerParent.transform;
						// The effect is not scaled by its parent, so zoom does not resize it.
						m_Effect.isDependScale = false;
						m_Effect.LocalPosition = Vector3.zero;
						m_Effect.LocalScale = Vector3.one;
						m_Effect.PlayDefault();
					}
				}
			}, true, false, true);
		}
	}

	/// <summary>
	/// Releases the effect instance and unloads its asset; an empty path means nothing was loaded.
	/// </summary>
	private void DestroyEffect()
	{
		if(m_Effect != null && Singleton<EffectManager>.IsValid()) {
			Singleton<EffectManager>.I.Destroy(m_Effect);
			m_Effect = null;
		}

		if( m_EffPath.Length > 0 && Singleton<ResourceManager>.IsValid() ) {
			Singleton<ResourceManager>.I.Unload( m_EffPath, this );
			m_EffPath = string.Empty;
		}
	}
	/// <summary>
	/// for文で回転される衣装においてのON/OFFを指定された対象だけにする
	/// </summary>
	private void ChangeOrbModel()
	{
		if(m_Unit.Weapon.WeaponType == Refer.WeaponType.Orb && m_Player != null && m_IsChangeModel) {
			m_Player.Sp = (XorInt)1;
			m_Player.HideWeapon();
			m_Player.ChaingeSubWeaponType((int)Constant.PhotoStudio.WeaponSubType.Orb);

			m_Player.PlayMotionIdle();
		}
	}

	/// <summary>
	/// Next mode for the change button. Trace for an orb unit with level max 2: Default,
	/// WeaponHide, ModelChange (level 0), ModelChange (1), ModelChange (2), then Default. A rider
	/// unit goes Default, WeaponHide, ModelChange, RiderWeaponHide, Default; other units alternate
	/// Default and WeaponHide.
	/// </summary>
	private ViewMode SelectNextViewMode()
	{
		// No change while no model is loaded or a load runs.
		if(m_Player == null || IsLoading) {
			return m_viewMode;
		}
		
		var nextMode = m_viewMode;
		switch (m_viewMode) {
			case ViewMode.Default:
				nextMode = ViewMode.WeaponHide;
				break;
			case ViewMode.WeaponHide:
				//フォワード限定
				if (IsCurrentRider || IsCurrentOrb)
				{
					nextMode = ViewMode.ModelChange;
				}
				else{
					nextMode = ViewMode.Default;
				}
				break;
			case ViewMode.ModelChange:
				if (IsCurrentOrb && m_ChangeAddLevel < m_Player.GetMetamorphoseLevelMax())
				{
					nextMode = ViewMode.ModelChange;
				}
				else if (IsCurrentRider)
				{
					nextMode = ViewMode.RiderWeaponHide;
				}
				else
				{
					nextMode = ViewMode.Default;
				}
				break;
			case ViewMode.RiderWeaponHide:
				nextMode = ViewMode.Default;
				break;
		}
		return nextMode;
	}

	/// <summary>
	/// Same test SelectNextViewMode uses to stay in ModelChange; it needs a loaded player.
	/// </summary>
	public bool IsNextChange()
	{
		return IsCurrentOrb && m_ChangeAddLevel < m_Player.GetMetamorphoseLevelMax();
	}
	/// <summary>
	/// Applies a view mode: weapon visibility, the alternate-model flag, and whether the photo UI
	/// may change idles.
	/// </summary>
	public void ChangeViewMode(ViewMode nextViewMode)
	{
		if(m_Player == null || IsLoading) {
			return;
		}

		// Flag before the switch, compared below to decide whether a reload is needed.
		bool isChangeBeforeModel = m_IsChangeModel;
		switch( nextViewMode ) {
			case ViewMode.Default:
			{
				m_IsChangeModel = false;
				m_Player.ShowWeapon();
				m_Player.PlayMotionIdleNonCrossFade();
				m_PhotoUI.SuppressIdleChange( false );
				break;
			}
			case ViewMode.WeaponHide:
			{
				m_IsChangeModel = false;
				m_viewMode =ViewMode.WeaponHide;
				m_Player.HideWeapon();
				m_PhotoUI.SuppressIdleChange( false );
				break;
			}
			case ViewMode.ModelChange:
			{
				// Level grows only when already in ModelChange: WeaponHide to ModelChange gives 0,
				// then each further ModelChange adds 1.
				m_ChangeAddLevel = m_viewMode == nextViewMode ? m_ChangeAddLevel + 1 : 0;
				m_IsChangeModel = true;
				m_PhotoUI.SuppressIdleChange( true );
				break;
			}
			// Leaves m_IsChangeModel as it is, so going from ModelChange to RiderWeaponHide keeps
			// the alternate model without a reload.
			case ViewMode.RiderWeaponHide:
			{
				m_Player.HideWeapon();
				m_PhotoUI.SuppressIdleChange( true );
				break;
			}
		}

		// A change in m_IsChangeModel reloads the model, for example WeaponHide to ModelChange or
		// ModelChange to Default; otherwise a positive level only changes the visible form of the
		// loaded model.
		m_viewMode = nextViewMode;
		//キャラクタ再構成
		if (isChangeBeforeModel != m_IsChangeModel)
		{
			ShowModel();
		}
		//現在モデルの変更
		else if (m_ChangeAddLevel > 0){
			m_Player.SetVisibleMetamorphose(m_ChangeAddLevel);
		}
		
		// Started even when a reload began; PlayViewModeIdle does nothing while the load flag is
		// set.
		PlayViewModeIdle();
	}
	
	/// <summary>
	/// Looks up the action name from the player's card and plays it, marking the new state as an
	/// out-game effect.
	/// </summary>
	public void PlayPhotoAction( int actionId )
	{
		var actionName = CardModel.Param.GetPhotoStudioActionName(m_Player.unit.Card, actionId);
		var nextState = m_Player.PlayActionPath(actionName, Character.ActingActionMode.Normal, false, null, true);
		nextState.IsOutGameEffect = true;

	}

	/// <summary>
	/// Started by name so OnDestroy can stop it; skipped while a model loads.
	/// </summary>
	private void PlayViewModeIdle()
	{
		if(m_Player != null && m_IsLoadStart == false) {
			StartCoroutine("PlayViewModeIdleImp");
		}
	}
	/// <summary>
	/// Its first yield hands Unity a bool, which only waits one frame whatever its value; then
	/// WeaponHide and RiderWeaponHide play their own idles, and other modes keep the idle already
	/// playing.
	/// </summary>
	private IEnumerator PlayViewModeIdleImp()
	{
		//1フレーム待つ
		yield return !(m_Player.StateContext.CurrentState is CharacterStateIdle);

		//衣装変更マネージャーの役割をキャラクターに移管した
		switch( m_viewMode ) {
			case ViewMode.WeaponHide:
				m_Player.PlayMotionIdleCostumeNoWeapon(m_IsCrossFade);
				break;
			case ViewMode.RiderWeaponHide:
				m_Player.PlayMotionIdleCostumeChangeModel(m_IsCrossFade);
				break;
		}

		m_IsCrossFade = false;
	}

	/// <summary>
	/// An emotion plays only from idle and outside camera mode.
	/// </summary>
	private void PlayEmotion( Refer.EmotionType type )
	{
		if(!(m_Player.StateContext.CurrentState is CharacterStateIdle)) {
			return;
		}

		if(IsActiveCamera) {
			return;
		}
		m_Player.PlayEmotion(type, true);
	}

	private bool HasWebCam()
	{
		return GetCameraDevice(m_CurrentCameraIndex) != null;
	}

	/// <summary>
	/// Returns the first device that is not front-facing; with none, or only front cameras, it
	/// returns 0.
	/// </summary>
	private int GetBackCamDeviceIndex()
	{
		for( int i = 0; i < WebCamTexture.devices.Length; i++ ) {
			var device = WebCamTexture.devices[i];
			//　フロントカメラを撮影に使うのは無理がある。挙動おかしい部分が多いのでやめる
			if( !device.isFrontFacing ) {
				return i;
			}
		}
		
		// なかった時はとりあえず0のカメラ返し
		return 0;
	}

	/// <summary>
	/// Wraps the index by the device count, so with 2 devices index 3 gives device 1; with no
	/// devices it returns null.
	/// </summary>
	private WebCamDevice? GetCameraDevice( int index )
	{
		if( WebCamTexture.devices.Length <= 0 ) {
			return null;
		}

		index %= WebCamTexture.devices.Length;
		return WebCamTexture.devices[index];
	}

	/// <summary>
	/// Cycles to the next device when there are at least two, then re-enters camera mode, which
	/// rebuilds the texture for the new device.
	/// </summary>
	public void ChangeCamera()
	{
		if(m_IsTakePicture) {
			return;
		} 

		if( WebCamTexture.devices.Length > 1 ) {
			m_CurrentCameraIndex = (m_CurrentCameraIndex + 1) % WebCamTexture.devices.Length;
			ChangeActiveWebCam(true);
		}
	}

	/// <summary>
	/// Toggles the model parent between upright at its resting position and turned -90 degrees
	/// about z at x -250.
	/// </summary>
	public void ChangeCharaRotation()
	{
		if(m_IsTakePicture) {
			return;
		} 

		if(IsCharaPortrait()) {
			m_ObjPlayerParent.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
			m_ObjPlayerParent.transform.localPosition = new Vector3(-250f, 0f, 0f);
		} else {
			m_ObjPlayerParent.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			m_ObjPlayerParent.transform.localPosition = m_defaultPos;
		}
	}

	/// <summary>
	/// Euler angles read back in the 0 to 360 range, so this holds only for z exactly 0; after the
	/// -90 turn z reads 270 and it returns false.
	/// </summary>
	public bool IsCharaPortrait()
	{
		return m_ObjPlayerParent.transform.localRotation.eulerAngles.z <= 0f;
	}

	/// <summary>
	/// Checks the OS version, device presence and capture state, swaps the touch controller, and
	/// runs the fade-wrapped enter or exit coroutine, which clears m_IsWebCamChanging at its end.
	/// </summary>
	public void ChangeActiveWebCam( bool isActive )
	{
		if(CanActiveWebCamByiOSVersion() == false) {
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PHOTOSTUDIO_LOW_OS_VERSION);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
			return;
		}
		if( !HasWebCam() ) {
			return;
		}

		if(m_IsTakePicture) {
			return;
		} 

		ChangeTouchControll(isActive);
		m_IsWebCamChanging = true;
		if( isActive ) {
			StartCoroutine(_ActiveWebCam());
		} else {
			StartCoroutine(_DeactiveWebCam());
		}
	}

	/// <summary>
	/// A negative version means the device is not iOS and is allowed; iOS below 7.0, for example
	/// 6.1, is refused.
	/// </summary>
	private bool CanActiveWebCamByiOSVersion()
	{
		float ver = Util.GetiOSVersion();
		if(ver < 0.0f) {
			// iOSではない場合は正常
			return true;
		}

		if(ver < 7.0f) {
			// バージョンが7未満だったら不可
			return false;
		}
		else {
			return true;
		}
	}

	/// <summary>
	/// Leaves camera mode behind a 0.3 s black fade: returns to Default, removes the texture,
	/// restores the menu, background music and model transform, then fades back in after 0.5 s.
	/// </summary>
	private IEnumerator _DeactiveWebCam()
	{
		{
			bool isFinished = false;
			Singleton<TransitionManager>.I.ColorOut(Color.black, 0.0f, 0.3f, null, () => {
				isFinished = true;
			}, false);

			while(!isFinished) {
				yield return null;
			}
		}

		// Waits until a model exists, because a load may be running.
		while(m_Player == null) { yield return null; }
		m_Player.Idle(false);
		m_Player.ShadowRoot.SetActive( false );
		// Switching to Default can start a reload whose first step destroys the character, so the
		// model is waited for again below.
		ChangeViewMode( ViewMode.Default );

		m_CameraTexture.gameObject.SetActive( false );
		DestroyWebCamTexture();
		SetupUICamMode( false );
		m_PhotoUI.OnChangeColor( Color.white );
		m_PhotoUI.SetPortrait();

		// Resumes the music saved on entering camera mode and clears it so the next entry saves
		// again.
		Singleton<SoundManager>.I.Play( m_LastBGM, true );
		m_LastBGM = string.Empty;

		m_ObjPlayerParent.transform.localPosition = m_defaultPos;
		m_ObjPlayerParent.transform.localScale = new Vector3(m_defaultScale, m_defaultScale, m_defaultScale);
		m_ObjPlayerParent.transform.localRotation = Quaternion.identity;

		while(m_Player == null) { yield return null; }
		m_Player.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		

		yield return new WaitForSeconds(0.5f);
		{
			bool isFinished = false;
			Singleton<TransitionManager>.I.ColorIn(Color.black, 0.0f, 0.3f, null, () => {
				isFinished = true;
			});

			while(!isFinished) {
				yield return null;
			}
		}

		m_IsWebCamChanging = false;
	}

	/// <summary>
	/// Enters camera mode: asks for camera authorization, checks the permission, fades to black,
	/// switches the UI, starts the device texture, waits for its first frame, then fades back in.
	/// </summary>
	private IEnumerator _ActiveWebCam()
	{
		yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
		// カメラ使用権限チェック
		{
			bool isFinished = false;
			bool isSuccess = false;
			m_SaveObj.HasPermission( (bool b) => {
				isFinished = true;
				isSuccess = b;
			});

			while(!isFinished) {
				yield return null;
			}

			// Without permission a dialog is shown, the normal touch controller returns, and
			// camera mode is not entered.
			if(isSuccess == false) {
				string msg = string.Empty;

				msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PHOTOSTUDIO_PERMISSION_ANDROID);
				
				isFinished = false;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (Dialog.Result ret) => {
					isFinished = true;
				}, false);

				while(!isFinished) {
					yield return null;
				}

				ChangeTouchControll(false);
				m_IsWebCamChanging = false;
				yield break;
			}
		}

		{
			bool isFinished = false;
			Singleton<TransitionManager>.I.ColorOut(Color.black, 0.0f, 0.3f, null, () => {
				isFinished = true;
			}, false);

			while(!isFinished) {
				yield return null;
			}
		}

		ChangeViewMode( ViewMode.Default );
		SetupUICamMode( true );
		
		// Removes any previous texture, as when ChangeCamera re-enters with another device.
		DestroyWebCamTexture();

		// Music is saved only when none is stored, so switching devices while in camera mode keeps
		// the music from before camera mode.
		if(String.IsNullOrEmpty(m_LastBGM)) {
			m_LastBGM = Singleton<SoundManager>.I.m_LastBgm;
			Singleton<SoundManager>.I.Play( PhotoBGMName, true );
		}

		var size = UI_Util.GetScreenSize();
		var device = GetCameraDevice(m_CurrentCameraIndex);
		// Requested size is screen height by width at 24 fps, matching the swapped texture size
		// set in InitializeCameraModeUI.
		m_WebCamTexture = new WebCamTexture( device.Value.name, (int)size.y, (int)size.x, 24 );
		m_WebCamTexture.Play();
		// Rotation reads videoRotationAngle, so it is set after Play on the new texture.
		m_CameraTexture.transform.rotation = GetCameraTexRotation(device.Value);

		// Waits for the first camera frame so the texture is not shown empty.
		while(!m_WebCamTexture.didUpdateThisFrame) { yield return null; }

		m_CameraTexture.gameObject.SetActive( true );
		m_CameraTexture.mainTexture = m_WebCamTexture;
		
		if(m_Player != null) {
			m_Player.ShadowRoot.SetActive( true );
		}		

		{
			bool isFinished = false;
			Singleton<TransitionManager>.I.ColorIn(Color.black, 0.0f, 0.3f, null, () => {
				isFinished = true;
			});

			while(!isFinished) {
				yield return null;
			}
		}

		m_IsWebCamChanging = false;
	}

	/// <summary>
	/// Front-facing cameras are mirrored by 180 degrees about y, then the image is turned by the
	/// texture's reported rotation about the back axis.
	/// </summary>
	private Quaternion GetCameraTexRotation(WebCamDevice device)
	{
		Quaternion rot = Quaternion.identity;
		if(device.isFrontFacing) {
			rot = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}

		return rot * Quaternion.AngleAxis(m_WebCamTexture.videoRotationAngle, Vector3.back);
	}

	/// <summary>
	/// Hides the stage and mode buttons in camera mode and shows the photo UI; outside it the
	/// return button and window depend on the card being a chara-change card, as in SetupUI.
	/// </summary>
	private void SetupUICamMode( bool isCamMode )
	{
		m_SprCharaStage.gameObject.SetActive( !isCamMode );
		m_BtnViewMode.gameObject.SetActive( !isCamMode );
		m_BtnCameraMode.gameObject.SetActive( !isCamMode );
		m_BtnReturn.gameObject.SetActive( !isCamMode && !m_OriginUnit.Card.IsCharaChange );
		m_BtnChange.gameObject.SetActive( !isCamMode );
		m_PhotoUI.SetActivePhotoUI( isCamMode );

		if( isCamMode ) {
			Singleton<UIManager>.I.CommonUI.CloseTouchEffect();
			m_PhotoUI.ResetSliderMenu();
			m_ObjWindow.SetActive( false );
		} else {
			Singleton<UIManager>.I.CommonUI.OpenTouchEffect();
			m_ObjWindow.SetActive( m_OriginUnit.Card.IsCharaChange );

			if( m_Player != null ) {
				m_Player.StatusColor = Color.white;
			}
		}
	}

	/// <summary>
	/// Clears the UI texture first so it stops referring to the camera texture that is stopped and
	/// destroyed next.
	/// </summary>
	private void DestroyWebCamTexture()
	{
		m_CameraTexture.mainTexture = null;
		if( m_WebCamTexture != null ) {
			m_WebCamTexture.Stop();
			GameObject.Destroy( m_WebCamTexture );
			m_WebCamTexture = null;
		}
	}

	/// <summary>
	/// Unsubscribes the old controller before the new one subscribes, so only one set of handlers
	/// receives gestures.
	/// </summary>
	private void ChangeTouchControll(bool isCamMode)
	{
		m_TouchControll.Disable();
		if(isCamMode) {
			m_TouchControll = new TouchControllCamMode(this);
		} else {
			m_TouchControll = new TouchControll(this);
		}
		m_TouchControll.Enable();
	}

	/// <summary>
	/// Turns gestures into model rotation, vertical moves and zoom; touches are mapped from screen
	/// pixels into UI coordinates centred on the screen.
	/// </summary>
	private class TouchControll
	{
		protected UI_ChangeCostumeMenu m_Owner;
		public bool IsTouchDown = false;
		/// <summary>
		/// Mirrors whether the menu is shown; vertical dragging of the model works only while it is
		/// hidden.
		/// </summary>
		public bool IsWindowShow = true;
		protected Vector3 m_startTouchPos = new Vector3();
		protected Vector3 m_startCharaPos = new Vector3();
		protected Vector3 m_startRotate = new Vector3();

		public TouchControll( UI_ChangeCostumeMenu owner )
		{
			m_Owner = owner;
		}

		// 監視するジェスチャーイベントに登録
		public virtual void Enable()
		{
			Gesture.onPinchE	+= OnPinch;
			Gesture.onTouchE	+= OnTouch;
			Gesture.onTouchDownE+= OnTouchDown;
			Gesture.onTouchUpE	+= OnTouchUp;
		}
		public virtual void Disable()
		{
			Gesture.onPinchE	-= OnPinch;
			Gesture.onTouchE	-= OnTouch;
			Gesture.onTouchDownE-= OnTouchDown;
			Gesture.onTouchUpE	-= OnTouchUp;
		}
		/// <summary>
		/// Drag handler: moves the model parent vertically when the menu is hidden and spins the
		/// player about its up axis from the horizontal drag.
		/// </summary>
		protected virtual void OnTouch( Vector2 pos )
		{
			if ( !IsValidTouch() ) return;
			
			int screenWidth = Singleton<UIManager>.I.ScreenWidth;
			int screenHeight = Singleton<UIManager>.I.ScreenHeight;

			// Pixel to UI mapping: with a UI width of 1280 and Screen.width 640, pos.x 320 gives
			// -640 + 0.5 * 1280 = 0, the centre.
			Vector3 pos3 = new Vector3(
				-(screenWidth/2) + (pos.x/Screen.width)*screenWidth,
				-(screenHeight/2) + (pos.y/Screen.height)*screenHeight,
				0f);
			
			pos3 -= m_startTouchPos;
			if(!IsWindowShow) {
				m_Owner.m_ObjPlayerParent.transform.localPosition = new Vector3( 0f, pos3.y + m_startCharaPos.y, 0f );
			}

			// Magnitude times normalized x is just the x offset, so a 100-unit drag to the right
			// turns the player 90 degrees from its start angle.
			var dot = pos3.magnitude * pos3.normalized.x * 0.9f;
			var angle = m_startRotate.y - dot;
			// 横移動
			m_Owner.m_Player.transform.localRotation = Quaternion.AngleAxis( angle, Vector3.up );
		}

		protected virtual bool IsValidTouch()
		{
			// A drag needs a press that began on the player, a loaded model, no running load and a
			// single touch.
			if( m_Owner.m_IsLoadStart || m_Owner.m_Player == null || !IsTouchDown || !m_Owner.m_IsPlayerTouch ) return false;
			
			if( Input.touchCount > 1 ) return false;

			return true;
		}

		/// <summary>
		/// Resets drag state so the next touch must arm dragging again through the player button.
		/// </summary>
		protected virtual void OnTouchUp( Vector2 pos )
		{
			if( !IsValidTouchUp() ) return;

			IsTouchDown = false;
			m_Owner.m_IsPlayerTouch = false;
			m_startTouchPos = Vector3.zero;
			m_startCharaPos = Vector3.zero;
		}

		protected virtual bool IsValidTouchUp()
		{
			if( m_Owner.m_IsLoadStart || m_Owner.m_Player == null || !IsTouchDown ) return false;

			return true;
		}

		/// <summary>
		/// Records where the touch, the model parent and the player's rotation started; drags are
		/// measured from these.
		/// </summary>
		protected virtual void OnTouchDown( Vector2 pos )
		{
			if( !IsValidTouchDown() ) return;
			IsTouchDown = true;
			
			int screenWidth = Singleton<UIManager>.I.ScreenWidth;
			int screenHeight = Singleton<UIManager>.I.ScreenHeight;

			m_startTouchPos = new Vector3(
				-(screenWidth/2) + (pos.x/Screen.width)*screenWidth,
				-(screenHeight/2) + (pos.y/Screen.height)*screenHeight,
				0f);

			m_startCharaPos = m_Owner.m_ObjPlayerParent.transform.localPosition;
			m_startRotate = m_Owner.m_Player.transform.localRotation.eulerAngles;
		}

		protected virtual bool IsValidTouchDown()
		{
			if( m_Owner.m_IsLoadStart || m_Owner.m_Player == null || IsTouchDown || !m_Owner.m_IsPlayerTouch ) return false;

			return true;
		}

		/// <summary>
		/// Pinch zoom: the pinch magnitude as a fraction of screen width times the scale range 1.2,
		/// subtracted from the current scale and clamped to 0.5 to 1.7; 64 pixels on a 640-wide
		/// screen subtracts 0.12.
		/// </summary>
		protected virtual void OnPinch( PinchInfo info )
		{
			if( !IsValidPinch() ) return;
			
			float dist = info.magnitude;
			float normDist = dist / Screen.width;
			var val = (m_Owner.m_maxScale - m_Owner.m_minScale) * normDist * -1;
			m_Owner.m_currentScale = Mathf.Clamp(m_Owner.m_currentScale + val, m_Owner.m_minScale, m_Owner.m_maxScale);
			m_Owner.m_ObjPlayerParent.transform.localScale = new Vector3(m_Owner.m_currentScale, m_Owner.m_currentScale, m_Owner.m_currentScale);
		}
		protected virtual bool IsValidPinch()
		{
			if( m_Owner.m_IsLoadStart || m_Owner.m_Player == null ) return false;

			return true;
		}
	}

	/// <summary>
	/// Camera-mode gestures: a drag started on the player moves it freely, and a drag elsewhere
	/// tilts it toward the camera and spins it.
	/// </summary>
	private class TouchControllCamMode : TouchControll
	{
		public TouchControllCamMode( UI_ChangeCostumeMenu owner ) : base( owner ) {}

		/// <summary>
		/// Angle in degrees between the player's up axis and the direction toward the camera, taken
		/// at touch down; tilting starts from it.
		/// </summary>
		private float m_CamFowardDtalteVelt = 0f;
		
		public override void Enable()
		{
			base.Enable();
		}
		public override void Disable()
		{
			base.Disable();
		}

		protected override void OnTouch( Vector2 pos )
		{
			if ( !IsValidTouch() ) return;
			
			int screenWidth = Singleton<UIManager>.I.ScreenWidth;
			int screenHeight = Singleton<UIManager>.I.ScreenHeight;
			
			// Offset of the touch from its start in UI coordinates.
			Vector3 pos3 = new Vector3(
				-(screenWidth/2) + (pos.x/Screen.width)*screenWidth,
				-(screenHeight/2) + (pos.y/Screen.height)*screenHeight,
				0f) - m_startTouchPos;

			// Drag from the player moves the model parent in both axes from its start position.
			if(m_Owner.m_IsPlayerTouch) {
				m_Owner.m_ObjPlayerParent.transform.localPosition = new Vector3( pos3.x + m_startCharaPos.x, pos3.y + m_startCharaPos.y, 0f );
			}
			else {
				// Drags of 10 units or less are ignored so taps do not rotate the model.
				if(pos3.magnitude > 10f) {

					var isPotrait = m_Owner.IsCharaPortrait();

					// When the model parent is turned sideways, the x and y drag axes swap roles.
					var nx = isPotrait ? pos3.normalized.x : pos3.normalized.y;
					var ny = isPotrait ? pos3.normalized.y : pos3.normalized.x;
					// Tilt from the start angle, 0.75 degree per unit and clamped to 0 to 90:
					// starting at 90 and dragging 40 units down in portrait gives 90 - 40 * 0.75 =
					// 60.
					var camRadY = m_CamFowardDtalteVelt - (pos3.magnitude * -ny * 0.75f);
					camRadY = Mathf.Clamp(camRadY, 0, 90);
					var t = camRadY / 90.0f;

					// t = 1 (90 degrees) leaves the player upright along the camera's up; t = 0
					// points its up axis at the camera; 60 degrees gives a third of the way toward
					// the camera.
					var targetDir = Vector3.Lerp(
						Singleton<UIManager>.I.UICamera.transform.up,
						-Singleton<UIManager>.I.UICamera.transform.forward,
						1.0f - t
					);

					m_Owner.m_Player.transform.localRotation = Quaternion.FromToRotation(
						Singleton<UIManager>.I.UICamera.transform.up,
						targetDir
					);					
					
					// Yaw is added after the tilt, at 0.9 degree per unit of horizontal drag from
					// the start angle.
					var angle = m_startRotate.y - (pos3.magnitude * nx * 0.9f);
					// 横移動
					m_Owner.m_Player.transform.localRotation *= Quaternion.Euler( 0f, angle, 0f );
				}
			}
		}

		protected override bool IsValidTouch()
		{
			// Unlike the default controller, it does not need a press on the player, but it stops
			// while the slider menu is open.
			if( m_Owner.m_IsLoadStart || m_Owner.m_Player == null || !IsTouchDown || m_Owner.m_PhotoUI.IsSliderMenuOpen() ) return false;
			
			if( Input.touchCount > 1 ) return false;

			return true;
		}
		protected override void OnTouchUp( Vector2 pos )
		{
			base.OnTouchUp(pos);
		}
		/// <summary>
		/// Touch up only needs a prior touch down, so drag state is reset even during a load.
		/// </summary>
		protected override bool IsValidTouchUp()
		{
			if( !IsTouchDown ) return false;
			
			return true;
		}
		protected override void OnTouchDown( Vector2 pos )
		{
			if( !IsValidTouchDown() ) return;
			base.OnTouchDown(pos);
			
			// Dot product of the player's up and the camera-facing direction, clamped for Acos; 1
			// gives 0 degrees and 0 gives 90.
			var angle = Vector3.Dot( m_Owner.m_Player.transform.up, -Singleton<UIManager>.I.UICamera.transform.forward );
			m_CamFowardDtalteVelt = Mathf.Acos(Mathf.Clamp(angle, -1f, 1f) ) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Any touch may start a drag here, not only one on the player.
		/// </summary>
		protected override bool IsValidTouchDown()
		{
			if( m_Owner.m_IsLoadStart || m_Owner.m_Player == null || IsTouchDown ) return false;

			return true;
		}

		protected override void OnPinch( PinchInfo info )
		{
			base.OnPinch(info);
		}
	}
	/// <summary>
	/// Capture is ignored while the camera mode is switching.
	/// </summary>
	public void TakeCapture()
	{
		if(m_IsWebCamChanging) {
			return;
		}
		StartCoroutine( _TakeCapture() );
	}

	/// <summary>
	/// Captures a screenshot without the menu, flashes white, asks whether to save, saves and
	/// reports the result, then restores the UI; m_IsTakePicture blocks other camera actions
	/// throughout.
	/// </summary>
	private IEnumerator _TakeCapture()
	{
		m_IsTakePicture = true;
		m_PhotoUI.PreTakeCapture();
		
		m_ObjUIParent.gameObject.SetActive( false );
		// Waits until the frame is rendered so the hidden menu is absent from the capture.
		yield return new WaitForEndOfFrame();
		var isSave = false;
		Texture2D capture = null;
		{
			var isFinished = false;
			m_SaveObj.CaptureScreenShot( (Texture2D tex) => {
				capture = tex;
				isFinished = true;
			} );
			
			while(!isFinished) {
				yield return null;
			}
		}

		{
			var isFinished = false;
			// White flash: an instant fade out followed by a 0.3 s fade in.
			Singleton<TransitionManager>.I.ColorOut(
				Color.white,
				0.0f,
				0f,
				null,
				() => {
					isFinished = true;
				},
				false
			);

			while(!isFinished) {
				yield return null;
			}

			isFinished = false;
			Singleton<TransitionManager>.I.ColorIn(
				Color.white,
				0.0f,
				0.3f,
				null,
				() => {
					isFinished = true;
				}
			);

			while(!isFinished) {
				yield return null;
			}
		}

		// Character camera stays off while the save confirmation is shown and is turned back on at
		// the end.
		m_CharaCamera.enabled = false;
		// 保存UI
		{
			var isFinished = false;
			
			m_PhotoUI.SaveConfirm(
				capture,
				(bool save) => {
					isFinished = true;
					isSave = save;
				}
			);

			while(!isFinished) {
				yield return null;
			}
		}

		// On a declined save the success or failure dialog is skipped.
		if(isSave) {
			{
				var isFinished = false;
				var isSuccess = false;
				
				// 保存
				m_SaveObj.SaveTextureToNative(
					capture,
					(bool success) => {
						isFinished = true;
						isSuccess = success;
					}
				);
				
				while(!isFinished) {
					yield return null;
				}
				
				// Either outcome shows a dialog, and the coroutine waits for it to be closed.
				if(isSuccess) {
					isFinished = false;
					string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PHOTOSTUDIO_SAVE_OK );
					
					m_PhotoUI.OpenSaveCompleteDialog(msg, (Dialog.Result ret) => {
							isFinished = true;
					});
				}
				else {
					isFinished = false;
					string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PHOTOSTUDIO_SAVE_FAIL );
					
					m_PhotoUI.OpenSaveCompleteDialog(msg, (Dialog.Result ret) => {
						isFinished = true;
					});
				}
				
				while(!isFinished) {
					yield return null;
				}
			}
		}

		m_PhotoUI.ResetSaveConfirm();
		
		// Captured texture is destroyed after the confirmation is reset.
		GameObject.Destroy(capture);
		capture = null;

		// Restores the photo UI and menu and clears the capture flag, so camera actions work
		// again.
		m_PhotoUI.PostTakeCapture();
		m_ObjUIParent.gameObject.SetActive( true );
		m_CharaCamera.enabled = true;
		m_IsTakePicture = false;
	}
}
