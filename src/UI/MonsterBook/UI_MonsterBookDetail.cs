/*
 * Shows one monster's detail panel. Setup fills the labels, icon groups, icon and step controller
 * from the MonsterInfo given earlier to SetMonsterInfo, then loads that monster's assets
 * asynchronously and builds its 3D model once they arrive. The m_ControlType state machine decides
 * how buttons, taps, touches, swipes and pinches act, and the photo sub-panel switches it to
 * portrait or landscape camera modes. Close tears down the model, unloads assets requested under
 * this panel, resets the light and hides the panel. Awake wires the handlers and then calls Close,
 * so the panel stays hidden until Setup.
 */
using System;
using UnityEngine;
using static Refer;
using static MonsterBook;
using MonsterBookExtension;

public class UI_MonsterBookDetail : MonoBehaviour, MonsterBookHelper.UI.IReleasable
{
	[SerializeField] private UILabel m_MonsterName = null;
	[SerializeField] private UILabel m_DestroyNum = null;
	[SerializeField] private UILabel m_MonsterRace = null;
	[SerializeField] private UI_MonsterBookIconGroup m_WeakPointIconGroup = null;
	[SerializeField] private UI_MonsterBookIconGroup m_ResistanceIconGroup = null;
	[SerializeField] private UILabel m_StatusBlock = null;
	[SerializeField] private UILabel m_Description = null;
	[SerializeField] private UISprite m_MonsterNameBg = null;
	[SerializeField] private UI_MonsterIcon m_MonsterIcon = null;
	[SerializeField] private UI_MonsterBookStepController m_MonsterBookStepController = null;
	[SerializeField] private GameObject m_Anchor = null;
	[SerializeField] private GameObject m_Anchor3D = null;
	[SerializeField] private GameObject m_MonsterRoot = null;
	[SerializeField] private MonsterBookCamera m_MonsterBookCamera = null;
	[SerializeField] private UI_MonsterBookMotionController m_MonsterBookMotionController = null;
	[SerializeField] private UI_TouchController m_TouchController = null;

	/// <summary>
	/// Every input handler checks this mode, and None makes all of them do nothing; Close sets None
	/// and only SetupMonsterModel or the photo callbacks leave it.
	/// </summary>
	private ControlType m_ControlType = default(ControlType);
	/// <summary>
	/// Setup and RequestAssets read this without a null check, so SetMonsterInfo must be called
	/// before Setup.
	/// </summary>
	private MonsterInfo m_MonsterInfo = null;

	/// <summary>
	/// OnButtonBack calls this only after Close has run, passing this panel.
	/// </summary>
	private System.Action<UI_MonsterBookDetail> m_CloseHandler = null;

	/// <summary>
	/// This stays null until the asset load finishes, and ReleaseMonster sets it back to null.
	/// </summary>
	private MonsterBookModelController m_MonsterController = null;

	/// <summary>
	/// Setup builds the weapon and card params before RequestAssets because the asset path and the
	/// created model both depend on them.
	/// </summary>
	private WeaponModel.Param m_WeaponParam = null;
	private CardModel.Param m_CardParam = null;

	private UI_MonsterBookPhoto m_MonsterBookPhoto = null;

	#region Enum

	/// <summary>
	/// Move variants are held only while a touch that began near the camera reference point stays
	/// down; in them swipes pan the camera instead of rotating the model.
	/// </summary>
	private enum ControlType
	{
		None,
		Default,
		View,
		PortraitCamera,
		PortraitCameraMove,
		LandscapeCamera,
		LandscapeCameraMove,
	}

	#endregion

	#region Static

	/// <summary>
	/// SetupMonsterModel applies this light direction and Close resets the light.
	/// </summary>
	private static Vector4 _LightDirection = new Vector4(-0.4f, 0f, 1f, 0f);

	/// <summary>
	/// The initial position is used in Default. The center position is the View target and also
	/// offsets the hit test in OnTouch.
	/// </summary>
	private static Vector2 _MonsterBookCameraInitialPosition = new Vector2(0f, 0.02f);
	private static Vector2 _MonsterBookCameraCenterPosition = new Vector2(0f, -0.2f);

	#endregion

	#region Private

	/// <summary>
	/// This returns true only when the OutGameManager exists and its current scene is not
	/// MonsterBook; the result goes to the icon's SetRequestEnable.
	/// </summary>
	private bool IsMonsterIconLoad()
	{
		bool isLoad = false;

		if(Singleton<OutGameManager>.IsValid())
		{
			if(Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.MonsterBook
			)
			{
				isLoad = true;
			}
		}
		return isLoad;
	}
	#endregion

	#region Public

	/// <summary>
	/// Input stays blocked while the assets load, because Close leaves the mode None and only
	/// SetupMonsterModel sets Default.
	/// </summary>
	public void Setup()
	{
		gameObject.SetActive(true);

		m_MonsterName.text = m_MonsterInfo.GetName();
		m_DestroyNum.text = m_MonsterInfo.GetDestroyNum();
		m_MonsterRace.text = m_MonsterInfo.GetMonsterRace();

		m_Description.text = m_MonsterInfo.GetDescription();
		m_StatusBlock.text = m_MonsterInfo.GetStatusBlock();

		m_WeakPointIconGroup.Setup(m_MonsterInfo, MonsterBookHelper.MonsterData.BlockData.ConditionType.WeakPoint);
		m_ResistanceIconGroup.Setup(m_MonsterInfo, MonsterBookHelper.MonsterData.BlockData.ConditionType.Resistance);

		m_MonsterIcon.SetMonsterInfo(m_MonsterInfo)
			.SetHatena(!m_MonsterInfo.IsEncountered())
			.SetRequestEnable(IsMonsterIconLoad())
			.Setup();

		m_MonsterBookStepController.Setup(m_MonsterInfo);

		// The element type sets both the name colour and the background sprite. D2 pads it to two
		// digits, so element 3 gives "m_title_base_03".
		m_MonsterName.color = MonsterUtility.GetElementColor((ElementType)m_MonsterInfo.elementType);
		m_MonsterNameBg.spriteName = string.Format("m_title_base_{0:D2}", m_MonsterInfo.elementType);

		m_CardParam = MonsterBookHelper.Monster.CreateCardModel(m_MonsterInfo);
		m_WeaponParam = MonsterBookHelper.Monster.CreateWeaponModel(m_MonsterInfo);

		m_MonsterBookCamera.Setup();
		// The true flag is passed here, where the other move calls pass false.
		m_MonsterBookCamera.MoveTo(_MonsterBookCameraInitialPosition, true);

		// The model is built only in the load callback, after the assets it needs are available.
		RequestAssets(() => { SetupMonsterModel(); });
	}

	public void Close()
	{
		// The mode is set to None first so that input arriving during teardown is ignored.
		m_ControlType = ControlType.None;

		ReleaseMonster();

		// This releases the assets that RequestAssets loaded with this panel as owner.
		Singleton<ResourceManager>.I.Unload(this);

		Singleton<GraphicsManager>.I.ResetLightDirection();

		gameObject.SetActive(false);
	}

	#region IReleaseable

	public void Release()
	{
		Close();
	}

	#endregion

	#endregion

	#region MonoBehaviour functions

	private void Awake()
	{
		// At first the touch area is limited to Top; the View and photo modes widen it to All.
		m_TouchController.SetTapHandler(OnTap);
		m_TouchController.SetTouchHandler(OnTouch);
		m_TouchController.SetSwipeHandler(OnSwipe);
		m_TouchController.SetPinchHandler(OnPinch);
		m_TouchController.SetTouchArea(UI_TouchController.AreaType.Top);

		// The photo panel is created as a child and reports back through the open and close
		// handlers.
		m_MonsterBookPhoto = MonsterBookHelper.UI.Create<UI_MonsterBookPhoto>(transform);
		m_MonsterBookPhoto.SetOpenHandler(OnOpenMonsterBookPhoto);
		m_MonsterBookPhoto.SetCloseHandler(OnCloseMonsterBookPhoto);
		m_MonsterBookPhoto.SetMonsterBookCamera(m_MonsterBookCamera);

		Close();
	}

	#endregion

	#region Private

	/// <summary>
	/// FrontalCollider is on during the load and is cleared only after onComplete has run. The
	/// loaded AssetsModel is ignored.
	/// </summary>
	private void RequestAssets(System.Action onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// アセットをロード
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			MonsterBookHelper.Monster.GetMonsterAssetsPath(m_MonsterInfo, m_CardParam, m_WeaponParam),
			this,
			(AssetsModel assets) =>
			{
				Util.SafeInvoke(onComplete);
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			},
			true,
			false,
			true
		);
	}

	private void SetupMonsterModel()
	{
		// モンスターモデルを生成
		m_MonsterController = MonsterBookHelper.Monster.CreateMonster(m_MonsterInfo, m_CardParam, m_WeaponParam).AddComponent<MonsterBookModelController>();
		// With worldPositionStays false the model takes m_MonsterRoot's local space, so rotating
		// or scaling the root moves the model too.
		m_MonsterController.transform.SetParent(m_MonsterRoot.transform, false);

		Singleton<GraphicsManager>.I.SetLightDirection(_LightDirection);

		m_MonsterController.Setup(m_MonsterInfo);

		// Default is set last, so swipe rotation never runs before m_MonsterController exists.
		m_ControlType = ControlType.Default;
	}

	private void ReleaseMonster()
	{
		// Unity's object test also catches a destroyed component. Nulling the field makes a second
		// call do nothing.
		if(m_MonsterController)
		{
			Destroy(m_MonsterController.gameObject);
			m_MonsterController = null;
		}
	}

	#endregion

	#region Public

	public MonsterInfo GetMonsterInfo()
	{
		return m_MonsterInfo;
	}

	public void SetMonsterInfo(MonsterInfo monsterBookInfo)
	{
		m_MonsterInfo = monsterBookInfo;
	}

	public void SetCloseHandler(System.Action<UI_MonsterBookDetail> closeHandler)
	{
		m_CloseHandler = closeHandler;
	}

	/// <summary>
	/// Landscape turns the 3D anchor 90° about Z, which is why the landscape swipe branch swaps the
	/// X and Y axes.
	/// </summary>
	private void OnOpenMonsterBookPhoto(UI_MonsterBookPhoto monsterBookPhoto)
	{
		m_ControlType = monsterBookPhoto.GetLandscape() ? ControlType.LandscapeCamera : ControlType.PortraitCamera;
		m_MonsterBookCamera.SetPriority(MonsterBookCamera.Priority.High);

		m_Anchor3D.transform.localRotation = (monsterBookPhoto.GetLandscape() ? Quaternion.Euler(0f, 0f, 90f) : Quaternion.identity);
		m_MonsterRoot.transform.localRotation = Quaternion.identity;

		// Hiding m_Anchor and widening the touch area lets the camera take the whole screen.
		m_Anchor.SetActive(false);

		m_TouchController.SetTouchArea(UI_TouchController.AreaType.All);
	}

	/// <summary>
	/// This undoes everything OnOpenMonsterBookPhoto and the pinch and swipe handlers changed:
	/// rotation, scale, camera position, anchor and touch area.
	/// </summary>
	private void OnCloseMonsterBookPhoto()
	{
		m_ControlType = ControlType.Default;
		m_MonsterBookCamera.SetPriority(MonsterBookCamera.Priority.Neutral);

		m_Anchor3D.transform.localRotation = Quaternion.identity;
		m_MonsterRoot.transform.localRotation = Quaternion.identity;
		m_MonsterRoot.transform.localScale = Vector3.one;

		m_MonsterBookCamera.MoveTo(_MonsterBookCameraInitialPosition, true);

		m_Anchor.SetActive(true);

		m_TouchController.SetTouchArea(UI_TouchController.AreaType.Top);
	}

	#endregion

	#region Callback

	/// <summary>
	/// Each button handler acts only in Default, so presses during loading, View or photo mode are
	/// ignored.
	/// </summary>
	private void OnButtonBack(GameObject gameObject)
	{
		if(m_ControlType == ControlType.Default)
		{ 
			Close();

			Util.SafeInvoke(m_CloseHandler, this);
		}
	}

	private void OnButtonView(GameObject gameObject)
	{
		if(m_ControlType == ControlType.Default)
		{
			m_ControlType = ControlType.View;

			m_MonsterBookCamera.MoveTo(_MonsterBookCameraCenterPosition, false);
			m_MonsterBookMotionController.Motion(UI_MonsterBookMotionController.MotionType.MoveOut);

			m_TouchController.SetTouchArea(UI_TouchController.AreaType.All);
		}
	}

	private void OnButtonCamera(GameObject gameObject)
	{
		if(m_ControlType == ControlType.Default)
		{
			// The mode is None until OnOpenMonsterBookPhoto picks a camera mode, so input in
			// between is ignored.
			m_ControlType = ControlType.None;
			m_MonsterBookPhoto.Setup();
		}
	}

	private void OnButtonHidden(GameObject gameObject)
	{
		if(m_ControlType == ControlType.Default)
		{
			// ボタンの名前からインデックスを取得
			int index = gameObject.name.Atoi();
			// Button names are 1-based, so a button named "2" shows infoStateList[1]. A value of 0
			// or less is ignored.
			if(index > 0)
			{
				if(Util.Within(m_MonsterInfo.infoStateList, --index))
				{
					Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, m_MonsterInfo.infoStateList[index].text, null, false);
				}
			}
		}
	}

	/// <summary>
	/// The blocks below are independent ifs, so in View one swipe both moves the camera vertically
	/// and rotates the model.
	/// </summary>
	private void OnSwipe(Vector2 touchPos, Vector2 duration)
	{
		// 正面図の視点移動
		if(m_ControlType == ControlType.View)
		{
			Vector2 position = m_MonsterBookCamera.GetPosition();
			// The drag is scaled by screen height. A drag of one tenth of the screen height moves
			// y by 0.85, and the next line clamps y to [-1, 0.65].
			position.y += duration.y / (Singleton<UIManager>.I.ScreenHeight) * 8.5f;
			position.y = Mathf.Clamp(position.y, -1f, 0.65f);
			m_MonsterBookCamera.MoveTo(position, false);
		}
		// ポートレート時の視点移動
		if(m_ControlType == ControlType.PortraitCameraMove || m_ControlType == ControlType.LandscapeCameraMove)
		{
			Vector2 position = m_MonsterBookCamera.GetPosition();
			position.x += duration.x / (Singleton<UIManager>.I.ScreenWidth) * 8.5f;
			position.y += duration.y / (Singleton<UIManager>.I.ScreenHeight) * 8.5f;
			position.x = Mathf.Clamp(position.x, -0.8f, 0.8f);
			position.y = Mathf.Clamp(position.y, -1f, 0.65f);
			m_MonsterBookCamera.MoveTo(position, false);
		}

		// カメラを回転させる
		if(m_ControlType == ControlType.Default || m_ControlType == ControlType.View)
		{
			// The magnitude times the normalized x equals duration.x, so r is -0.9 × duration.x. A
			// 100-pixel drag to the right turns the model -90° about world up.
			var r = duration.magnitude * -duration.normalized.x * 0.9f;
			m_MonsterController.transform.RotateAround(Vector3.zero, Vector3.up, r);
		}
		// ポートレート撮影のカメラ操作
		if(m_ControlType == ControlType.PortraitCamera)
		{
			Vector3 angles = m_MonsterRoot.transform.localRotation.eulerAngles;
			// The tilt follows 0.75 × duration.y and is clamped to 0–90°.
			angles.x -= duration.magnitude * duration.normalized.y * 0.75f;
			angles.x = Mathf.Clamp(angles.x, 0f, 90f);
			m_MonsterRoot.transform.localRotation = Quaternion.Euler(angles);

			var r = duration.magnitude * -duration.normalized.x * 0.9f;
			m_MonsterController.transform.RotateAround(Vector3.zero, m_MonsterController.transform.up, r);
		}
		// ランドスケープ撮影のカメラ操作
		if(m_ControlType == ControlType.LandscapeCamera)
		{
			Vector3 angles = m_MonsterRoot.transform.localRotation.eulerAngles;
			// X and Y trade roles here because the landscape anchor is rotated 90°.
			angles.x -= duration.magnitude * duration.normalized.x * 0.75f;
			angles.x = Mathf.Clamp(angles.x, 0f, 90f);
			m_MonsterRoot.transform.localRotation = Quaternion.Euler(angles);

			var r = duration.magnitude * duration.normalized.y * 0.9f;
			m_MonsterController.transform.RotateAround(Vector3.zero, m_MonsterController.transform.up, r);
		}
	}

	private void OnTap(Vector2 touchPos)
	{
		// カメラ移動モードを閉じる
		if(m_ControlType == ControlType.View)
		{
			m_ControlType = ControlType.Default;
			// Only View reacts to a tap; the scale eases back to 1 over 0.5 s while the UI moves
			// back in.
			iTween.ScaleTo(m_MonsterRoot, Vector3.one, 0.5f);

			m_TouchController.SetTouchArea(UI_TouchController.AreaType.Top);
			m_MonsterBookMotionController.Motion(UI_MonsterBookMotionController.MotionType.MoveIn);
			m_MonsterBookCamera.MoveTo(_MonsterBookCameraInitialPosition, false);
		}
	}

	private void OnTouch(Vector2 touchPos, bool touchUp, bool touchDown)
	{
		// ポートレート撮影のリセットボタンの判定
		if(touchDown)
		{
			if(m_ControlType == ControlType.PortraitCamera || m_ControlType == ControlType.LandscapeCamera)
			{
				// The touch is divided by half the screen size; a touch a quarter of the screen
				// width across gives x = 0.5.
				touchPos.x = touchPos.x / (Singleton<UIManager>.I.ScreenWidth * 0.5f);
				touchPos.y = touchPos.y / (Singleton<UIManager>.I.ScreenHeight * 0.5f);
				// The reference point is the camera position plus (0, 0.1), since the center
				// position is (0, -0.2). At scale 1 the hit radius is √0.06 ≈ 0.245, and it grows
				// with the pinch scale.
				Vector2 pos = m_MonsterBookCamera.GetPosition() - _MonsterBookCameraCenterPosition * 0.5f;
				if((touchPos - pos).sqrMagnitude < 0.06f * m_MonsterRoot.transform.localScale.x)
				{
					m_ControlType = m_ControlType == ControlType.PortraitCamera ? ControlType.PortraitCameraMove : ControlType.LandscapeCameraMove;
				}
			}
		}
		// ポートレート撮影カメラに戻す
		if(touchUp)
		{
			if(m_ControlType == ControlType.PortraitCameraMove)
			{
				m_ControlType = ControlType.PortraitCamera;
			}
			if(m_ControlType == ControlType.LandscapeCameraMove)
			{
				m_ControlType = ControlType.LandscapeCamera;
			}
		}
	}

	private void OnPinch(float duration)
	{
		// Pinch works in View, the camera modes and the Move modes.
		if(m_ControlType == ControlType.None || m_ControlType == ControlType.Default)
		{
			return;
		}

		const float _minScale = 0.7f;
		const float _maxScale = 2.4f;

		// The scale changes by 1.7 × duration / Screen.width. A pinch of half the screen width
		// takes scale 1 to 1.85, and the result is clamped to [0.7, 2.4].
		float scale = Mathf.Clamp(m_MonsterRoot.transform.localScale.x + (_maxScale - _minScale) * (duration / Screen.width), _minScale, _maxScale);

		m_MonsterRoot.transform.localScale = Vector3.one * scale;
	}

	#endregion
}
