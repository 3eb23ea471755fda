/*
 * Slide-out panel for picking a motion and a colour. Motion buttons are filled from action data by
 * type. The colour lives in m_CurrentColor and is edited through preset buttons or hue, saturation
 * and value sliders, and each edit passes the new colour to ColorCallBack. Open and Close slide
 * the panel with iTween and spin the menu button and its icon. IsOpen changes only in the tween
 * completion handlers, and idle-change suppression forces the colour menu and keeps the change
 * button hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_ChangeCostumeSliderMenu : MonoBehaviour {

	[SerializeField]
	List<UI_ChangeCostumeSliderMenuButton> m_ButtonList = new List<UI_ChangeCostumeSliderMenuButton> ();
	[SerializeField]
	List<UI_PhotoStudioColorButton> m_ColorPresetButtons = new List<UI_PhotoStudioColorButton>();
	[SerializeField]
	UIButton m_MenuButton;
	[SerializeField]
	UIButton m_ChangeButton;
	[SerializeField]
	GameObject m_MotionMenu;
	[SerializeField]
	GameObject m_ColorMenu;
	[SerializeField]
	UISlider m_Hue;
	[SerializeField]
	UISlider m_Saturation;
	[SerializeField]
	UISlider m_Value;
	[SerializeField]
	UISprite m_MenuButtonIcon;
	[SerializeField]
	UILabel m_ColorDisp;

	public Action<string> MotionCallBack;
	public Action<Color> ColorCallBack;
	public bool IsOpen { get; private set; }

	/// <summary>
	/// Only x is used: opening slides the panel to local x 600, and closing slides it back to 0.
	/// </summary>
	readonly Vector3 MoveOffset = new Vector3 (600f, 0f, 0f);
	/// <summary>
	/// The slider handlers rebuild HSV from this colour, so it must stay in step with what
	/// ColorCallBack last received.
	/// </summary>
	Color m_CurrentColor = Color.white;
	bool m_IsSupressIdleChange;

	public void Awake()
	{
		m_ChangeButton.gameObject.SetActive(false);
		m_MenuButton.transform.localRotation = Quaternion.identity;

		ChangeMenu(true);

		m_Hue.OnValueChangeCallBack += OnUpdateHue;
		m_Saturation.OnValueChangeCallBack += OnUpdateSaturation;
		m_Value.OnValueChangeCallBack += OnUpdateValue;

		m_ColorDisp.gameObject.SetActive(false);
	}

	public void Setup(List<PhotoStudioAction> infoList)
	{
		// Each entry sets up every button whose MotionType equals its buttonType. A button with no
		// matching entry keeps its old label and id, and if two entries share a type, the later
		// one wins.
		for (int i = 0; i<infoList.Count; ++i)
		{
			var data = infoList [i];
			for (int j = 0; j < m_ButtonList.Count; ++j) 
			{
				var button = m_ButtonList [j];
				if (button.MotionType == data.buttonType) 
				{
					button.Setup (data);
				}
			}
		}
	}

	public void Reset()
	{
		ResetColor();
	}

	void ChangeMenu(bool isMotion)
	{
		m_MotionMenu.gameObject.SetActive(isMotion);
		m_ColorMenu.gameObject.SetActive(!isMotion);
	}

	void OnClickMenuButton(GameObject button)
	{
		if (IsOpen)
		{
			Close();
		}
		else
		{
			Open();
		}
	}

	void OnClickSwitchButton(GameObject button)
	{
		ChangeMenu(!m_MotionMenu.gameObject.activeSelf);
	}

	void OnClickReset(GameObject button)
	{
		ResetColor();
	}

	void ResetColor()
	{
		SetColor (Color.white);
		ResetPresetButtonSelect();
	}

	void SetColor(Color c)
	{
		m_CurrentColor = c;
		// Moves the three sliders to the HSV of the new colour before notifying ColorCallBack.
		var hsv = ColorConverter.RGB2HSV (m_CurrentColor);
		m_Hue.value = hsv.H;
		m_Saturation.value = hsv.S;
		m_Value.value = hsv.V;
		Util.SafeInvoke(ColorCallBack, m_CurrentColor);
		SetDebugDispColor ();
	}

	public void SuppressIdleChange(bool isSuppress)
	{
		if (isSuppress)
		{
			// Suppressing leaves the colour menu showing. Lifting it shows the change button only
			// if the panel is already open; otherwise OpenComplete shows it later.
			if (m_MotionMenu.gameObject.activeSelf)
			{
				ChangeMenu(false);
			}
			m_ChangeButton.gameObject.SetActive(false);
			m_IsSupressIdleChange = true;
		}
		else
		{
			if (IsOpen)
			{
				m_ChangeButton.gameObject.SetActive(true);
			}
			m_IsSupressIdleChange = false;
		}
	}

	void ResetPresetButtonSelect()
	{
		for (int i = 0; i < m_ColorPresetButtons.Count; ++i)
		{
			m_ColorPresetButtons [i].SetSelect (false);
		}
	}

	void Open()
	{
		m_MenuButton.enabled = false;
		// Stopping running tweens first keeps an unfinished Close from fighting this slide.
		// Resetting the rotations to identity makes the added 180 degrees land at the same angle
		// even after an interrupted spin.
		Util.RemoveiTween(gameObject, false);
		// iTween calls OpenComplete by name on this object, so renaming that method stops IsOpen
		// from ever becoming true.
		iTween.MoveTo(gameObject, iTween.Hash("x", MoveOffset.x, "islocal", true, "time", 0.5f, "oncomplete", "OpenComplete", "oncompletetarget", gameObject));
		Util.RemoveiTween(m_MenuButton.gameObject, false);
		Util.RemoveiTween(m_MenuButtonIcon.gameObject, false);
		m_MenuButton.transform.localRotation = Quaternion.identity;
		m_MenuButtonIcon.transform.localRotation = Quaternion.identity;
		iTween.RotateAdd(m_MenuButton.gameObject, iTween.Hash("z", 180f, "islocal", true, "time", 0.25f,  "easetype", iTween.EaseType.easeOutQuad));
		iTween.RotateAdd(m_MenuButtonIcon.gameObject, iTween.Hash("z", -180f, "islocal", true, "time", 0.25f,  "easetype", iTween.EaseType.easeOutQuad));
	}

	void OpenComplete()
	{
		IsOpen = true;
		m_MenuButton.enabled = true;
		// The change button appears only after the slide ends, and not while idle change is
		// suppressed.
		m_ChangeButton.gameObject.SetActive(!m_IsSupressIdleChange);
	}

	public void Close()
	{
		m_MenuButton.enabled = false;
		// The change button is hidden at once on closing, while opening shows it only after the
		// slide finishes.
		m_ChangeButton.gameObject.SetActive(false);
		Util.RemoveiTween(gameObject, false);
		iTween.MoveTo(gameObject, iTween.Hash("x", 0f, "islocal", true, "time", 0.5f, "oncomplete", "CloseComplete", "oncompletetarget", gameObject));
		Util.RemoveiTween(m_MenuButton.gameObject, false);
		Util.RemoveiTween(m_MenuButtonIcon.gameObject, false);
		// Starting at 180 and -180 and adding the opposite turn brings both back to 0, mirroring
		// Open.
		m_MenuButton.transform.localRotation = Quaternion.Euler(0f, 0f, 180);
		m_MenuButtonIcon.transform.localRotation = Quaternion.Euler(0f, 0f, -180);
		iTween.RotateAdd(m_MenuButton.gameObject, iTween.Hash("z", -180f, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
		iTween.RotateAdd(m_MenuButtonIcon.gameObject, iTween.Hash("z", 180f, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
	}

	void CloseComplete()
	{
		IsOpen = false;
		m_MenuButton.enabled = true;
	}

	void OnClickPresetButton(GameObject button)
	{
		// Clicks from objects without a colour button component are ignored. Clearing all
		// selections first leaves only this preset selected.
		UI_PhotoStudioColorButton presetButton = button.GetComponent<UI_PhotoStudioColorButton> ();
		if (presetButton == null)
		{
			return;
		}
		ResetPresetButtonSelect();
		presetButton.SetSelect (true);
		SetColor (presetButton.Color);
	}

	public void OnUpdateHue(float h)
	{
		var hsv = ColorConverter.RGB2HSV(m_CurrentColor);
		hsv.H = h;
		m_CurrentColor = ColorConverter.HSV2RGB(hsv);
		Util.SafeInvoke(ColorCallBack, m_CurrentColor);
		SetDebugDispColor ();
	}

	public void OnUpdateSaturation(float s)
	{
		var hsv = ColorConverter.RGB2HSV(m_CurrentColor);
		// Hue comes from the slider rather than the RGB round trip, because a grey colour
		// (saturation 0) converts with no hue. Taking it from the slider keeps the hue the user
		// chose when saturation is raised from 0.
		hsv.H = m_Hue.value;
		hsv.S = s;
		m_CurrentColor = ColorConverter.HSV2RGB(hsv);
		Util.SafeInvoke(ColorCallBack, m_CurrentColor);
		SetDebugDispColor ();
	}

	public void OnUpdateValue(float v)
	{
		var hsv = ColorConverter.RGB2HSV(m_CurrentColor);
		// Likewise, hue and saturation come from the sliders, since black (value 0) keeps neither
		// through RGB.
		hsv.H = m_Hue.value;
		hsv.S = m_Saturation.value;
		hsv.V = v;
		m_CurrentColor = ColorConverter.HSV2RGB(hsv);
		Util.SafeInvoke(ColorCallBack, m_CurrentColor);
		SetDebugDispColor ();
	}

	void SetDebugDispColor()
	{
	}
}
