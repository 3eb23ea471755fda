/*
 * Drives the photo-mode overlay of a costume menu. It lays the controls out for portrait or
 * landscape, toggles them around a capture, asks for confirmation before saving the captured
 * texture, and routes button presses to the owning UI_ChangeCostumeMenu. Awake hooks the slider
 * menu's color callback and builds a private dialog for landscape messages. Initialize then
 * supplies the owner and slider entries, and SetPlayer supplies the character to recolor.
 * OnClickShutter clears the confirm flags and asks the owner to take a capture. PreTakeCapture
 * hides the controls, SaveConfirm waits for a decision, ResetSaveConfirm clears it, and
 * PostTakeCapture restores the controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_PhotoStudio : MonoBehaviour
{
	[SerializeField]
	private UIWidget m_Collider;

	[SerializeField]
	private GameObject m_ConfirmDialog;

	[SerializeField]
	private UITexture m_ConfirmTexture;

	[SerializeField]
	private UI_ChangeCostumeSliderMenu m_SliderMenu;

	[SerializeField]
	private Transform m_SliderMenuRoot;

	[SerializeField]
	private Transform m_TopLeftRoot;

	[SerializeField]
	private UIButton m_BtnChangeCamera;

	[SerializeField]
	private UIButton m_BtnCharaRotation;
	
	[SerializeField]
	private UIButton m_BtnReturn;

	[SerializeField]
	private UIButton m_BtnShutter;

	[SerializeField]
	private UIButton m_BtnChangeModel;

	[SerializeField]
	private GameObject m_BottomObj;

	[SerializeField]
	private Transform m_PortraitSliderMenuRoot;

	[SerializeField]
	private Transform m_PortraitCameraChangeBtnRoot;

	[SerializeField]
	private Transform m_PortraitRotateUIBtnRoot;

	[SerializeField]
	private Transform m_PortraitReturnBtnRoot;

	[SerializeField]
	private Transform m_PortraitChangeBtnRoot;

	[SerializeField]
	private Transform m_PortraitConfirmDialogRoot;

	[SerializeField]
	private Transform m_LandscapeSliderMenuRoot;

	[SerializeField]
	private Transform m_LandscapeCameraChangeBtnRoot;

	[SerializeField]
	private Transform m_LandscapeRotateUIBtnRoot;

	[SerializeField]
	private Transform m_LandscapeReturnBtnRoot;

	[SerializeField]
	private Transform m_LandscapeChangeBtnRoot;

	[SerializeField]
	private Transform m_LandscapeConfirmDialogRoot;

	[SerializeField]
	private Transform m_LandscapeSaveCompleteDialogRoot;

	Player m_Player;

	UI_ChangeCostumeMenu m_Owner;
	
	UI_Dialog m_LandscapeSaveCompleteDialog;

	/// <summary>
	/// Set by the confirm OK and Cancel handlers and cleared only by OnClickShutter; _SaveConfirm
	/// waits for either one.
	/// </summary>
	bool m_IsConfirmOK;
	bool m_IsConfirmCancel;
	
	/// <summary>
	/// True after SetLandscape; it selects which dialog OpenSaveCompleteDialog uses.
	/// </summary>
	bool m_Landscape;

	/// <summary>
	/// Reparents each control under its portrait anchor with worldPositionStays false, so it takes
	/// the anchor's placement, and resets the shutter rotation. SetLandscape mirrors this with the
	/// landscape anchors and turns the shutter -90 degrees about z.
	/// </summary>
	public void SetPortrait()
	{
		m_BtnChangeCamera.transform.SetParent(m_PortraitCameraChangeBtnRoot, false);
		m_BtnCharaRotation.transform.SetParent(m_PortraitRotateUIBtnRoot, false);
		m_BtnChangeModel.transform.SetParent(m_PortraitChangeBtnRoot, false);
		m_BtnReturn.transform.SetParent(m_PortraitReturnBtnRoot, false);
		m_SliderMenuRoot.transform.SetParent(m_PortraitSliderMenuRoot, false);
		m_ConfirmDialog.transform.SetParent(m_PortraitConfirmDialogRoot, false);
		m_BtnShutter.transform.localRotation = Quaternion.identity;
		m_Landscape = false;
	}
	
	public void SetLandscape()
	{
		m_BtnChangeCamera.transform.SetParent(m_LandscapeCameraChangeBtnRoot, false);
		m_BtnCharaRotation.transform.SetParent(m_LandscapeRotateUIBtnRoot, false);
		m_BtnChangeModel.transform.SetParent(m_LandscapeChangeBtnRoot, false);
		m_BtnReturn.transform.SetParent(m_LandscapeReturnBtnRoot, false);
		m_SliderMenuRoot.transform.SetParent(m_LandscapeSliderMenuRoot, false);
		m_ConfirmDialog.transform.SetParent(m_LandscapeConfirmDialogRoot, false);
		m_BtnShutter.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
		m_Landscape = true;
	}

	/// <summary>
	/// Portrait uses the shared common dialog. Landscape uses the instance built in Awake under the
	/// landscape root, with the callback wrapped in Util.SafeInvoke.
	/// </summary>
	public void OpenSaveCompleteDialog(string msg, System.Action<Dialog.Result> onComplete)
	{
		if(!m_Landscape)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, onComplete, false);
		}
		else
		{
			m_LandscapeSaveCompleteDialog.Open(Dialog.Type.OK, msg, (Dialog.Result ret) => 
			{
				Util.SafeInvoke(onComplete, ret);
			}, false);
		}
	}

	public void SetPlayer(Player player)
	{
		m_Player = player;
	}
	
	void Awake()
	{
		m_SliderMenu.ColorCallBack += OnChangeColor;
		m_BottomObj.SetActive(false);
		// The dialog prefab is loaded from Resources and parented with unit scale and zero
		// position, so it sits at the landscape dialog root. Init runs once here.
		GameObject dialog = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/BuiltIn/UI_Dialog")) as GameObject;
		dialog.transform.SetParent(m_LandscapeSaveCompleteDialogRoot, false);
		dialog.transform.localScale = Vector3.one;
		dialog.transform.localPosition = Vector3.zero;
		m_LandscapeSaveCompleteDialog = dialog.GetComponent<UI_Dialog>();
		m_LandscapeSaveCompleteDialog.Init();
	}

	public void Initialize(UI_ChangeCostumeMenu owner, List<PhotoStudioAction> infoList)
	{
		m_Owner = owner;
		m_ConfirmDialog.SetActive(false);
		m_ConfirmTexture.gameObject.SetActive(false);
		m_Collider.gameObject.SetActive(false);
		m_SliderMenuRoot.gameObject.SetActive(false);
		m_BtnChangeCamera.gameObject.SetActive(false);
		// The model change button is shown only when the owner reports a rider or an orb;
		// PostTakeCapture applies the same rule.
		m_BtnChangeModel.gameObject.SetActive(owner.IsCurrentRider || owner.IsCurrentOrb);
		m_BtnCharaRotation.gameObject.SetActive(false);
		m_SliderMenu.Setup(infoList);
	}

	public void OnChangeColor(Color c)
	{
		// Color changes are ignored until SetPlayer has supplied a player. The color goes to both
		// StatusColor and the weapon.
		if(m_Player == null) { return; }

		m_Player.StatusColor = c;
		m_Player.SetWeaponColor(c);
	}

	public void SetActivePhotoUI(bool isActive)
	{
		m_SliderMenuRoot.gameObject.SetActive(isActive);
		// The camera switch appears only when there is more than one webcam. With one device
		// (Length 1) it stays hidden even when isActive is true.
		m_BtnChangeCamera.gameObject.SetActive(isActive && WebCamTexture.devices.Length > 1);
		m_BottomObj.SetActive(isActive);
		m_BtnCharaRotation.gameObject.SetActive(isActive);
	}

	public void ResetSliderMenu()
	{
		m_SliderMenu.Reset();
	}

	public bool IsSliderMenuOpen()
	{
		return m_SliderMenu.IsOpen;
	}
	
	public void PreTakeCapture()
	{
		// Shows m_Collider and hides all the photo controls; PostTakeCapture undoes this.
		m_Collider.gameObject.SetActive(true);
		m_SliderMenu.gameObject.SetActive(false);
		m_BtnChangeCamera.gameObject.SetActive(false);
		m_BottomObj.gameObject.SetActive(false);
		m_BtnCharaRotation.gameObject.SetActive(false);
		m_BtnReturn.gameObject.SetActive(false);
		m_BtnChangeModel.gameObject.SetActive(false);
	}
	
	public void SaveConfirm(Texture texture, Action<bool> onComplete)
	{
		m_ConfirmTexture.mainTexture = texture;
		m_ConfirmTexture.gameObject.SetActive(true);
		m_ConfirmDialog.SetActive(true);
		StartCoroutine(_SaveConfirm(onComplete));
	}
	
	private IEnumerator _SaveConfirm(Action<bool> onComplete)
	{
		// Polls once per frame, then passes true for OK and false for Cancel. Only OnClickShutter
		// clears the flags, so a confirm started without it finishes at once with the previous
		// answer.
		while(!m_IsConfirmOK && !m_IsConfirmCancel)
		{
			yield return null;
		}
		
		Util.SafeInvoke(onComplete, m_IsConfirmOK);
	}
	
	public void ResetSaveConfirm()
	{
		m_ConfirmTexture.mainTexture = null;
		m_ConfirmTexture.gameObject.SetActive(false);
		m_ConfirmDialog.SetActive(false);
	}
	
	public void PostTakeCapture()
	{
		m_Collider.gameObject.SetActive(false);
		m_BtnChangeCamera.gameObject.SetActive(WebCamTexture.devices.Length > 1);
		m_SliderMenu.gameObject.SetActive(true);
		m_BottomObj.gameObject.SetActive(true);
		m_BtnCharaRotation.gameObject.SetActive(true);
		m_BtnReturn.gameObject.SetActive(true);
		m_BtnChangeModel.gameObject.SetActive(m_Owner.IsCurrentRider || m_Owner.IsCurrentOrb);
	}
	
	public void MoveSliderMenu(float x, float time = 0.5f)
	{
		// Calls Util.RemoveiTween on the slider root before starting an iTween MoveTo of its local
		// x. The move takes time seconds, 0.5 by default.
		Util.RemoveiTween(m_SliderMenuRoot.gameObject, false);
		iTween.MoveTo(m_SliderMenuRoot.gameObject, iTween.Hash(
			"x", x,
			"islocal", true,
			"time", time
		));
	}

	public void SuppressIdleChange(bool isSuppress)
	{
		m_SliderMenu.SuppressIdleChange(isSuppress);
	}

	public void CloseSliderMenu()
	{
		m_SliderMenu.Close();
	}

	private void OnClickReturn(GameObject button)
	{
		m_Owner.ChangeActiveWebCam(false);
	}

	private void OnClickChange(GameObject button)
	{
		// Ignored while the owner is loading. From ModelChange, it stays in ModelChange when
		// IsNextChange is true and otherwise returns to Default. Default and WeaponHide enter
		// ModelChange, and any other mode does nothing.
		if(m_Owner.IsLoading) { return; }

		switch(m_Owner.CurrentViewMode)
		{
		case UI_ChangeCostumeMenu.ViewMode.ModelChange:
			if(m_Owner.IsNextChange())
			{
				m_Owner.ChangeViewMode(UI_ChangeCostumeMenu.ViewMode.ModelChange);
			}
			else
			{
				m_Owner.ChangeViewMode(UI_ChangeCostumeMenu.ViewMode.Default);
			}
			break;
		case UI_ChangeCostumeMenu.ViewMode.Default:
		case UI_ChangeCostumeMenu.ViewMode.WeaponHide:
			m_Owner.ChangeViewMode(UI_ChangeCostumeMenu.ViewMode.ModelChange);
			break;
		}
	}

	private void OnClickCameraChange(GameObject button)
	{
		m_Owner.ChangeCamera();
	}

	private void OnChangeRotation(GameObject button)
	{
		// Picks the layout opposite to what IsCharaPortrait reports, then calls
		// ChangeCharaRotation. For example, a portrait report yields SetLandscape.
		if(m_Owner.IsCharaPortrait())
		{
			SetLandscape();
		}
		else
		{
			SetPortrait();
		}

		m_Owner.ChangeCharaRotation();
	}

	private void OnClickShutter(GameObject button)
	{
		m_IsConfirmOK = false;
		m_IsConfirmCancel = false;
		m_Owner.TakeCapture();
	}

	private void OnClickConfirmOK(GameObject button)
	{
		m_IsConfirmOK = true;
	}
	
	private void OnClickConfirmCancel(GameObject button)
	{
		m_IsConfirmCancel = true;
	}

	private void OnClickMotion(GameObject button)
	{
		// Buttons without UI_ChangeCostumeSliderMenuButton are ignored. The current player is
		// first taken out of idle with Idle(false). WeaponIdle maps to Default, NoWeaponIdle maps
		// to WeaponHide, and any other type plays its ActionId.
		var eventTrigger = button.GetComponent<UI_ChangeCostumeSliderMenuButton>();
		if(eventTrigger == null) { return; }
		m_Owner.CurrentPlayer.Idle(false);
		switch(eventTrigger.MotionType)
		{
		case UI_ChangeCostumeSliderMenuButton.Type.WeaponIdle:
			m_Owner.ChangeViewMode(UI_ChangeCostumeMenu.ViewMode.Default);
			break;
		case UI_ChangeCostumeSliderMenuButton.Type.NoWeaponIdle:
			m_Owner.ChangeViewMode(UI_ChangeCostumeMenu.ViewMode.WeaponHide);
			break;
		default:
			m_Owner.PlayPhotoAction(eventTrigger.ActionId);
			break;
		}
	}
}
