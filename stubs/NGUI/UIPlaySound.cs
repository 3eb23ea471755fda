// A stand-in for the NGUI UI library (not NGUI itself): UIPlaySound, which plays a clip when its object is clicked
// (or pressed / released), at NGUITools.soundVolume.
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	internal enum Trigger { OnClick, OnPress, OnRelease }

	[SerializeField] internal AudioClip audioClip;
	[SerializeField] internal Trigger trigger = Trigger.OnClick;
	[Range(0f, 1f), SerializeField] internal float volume = 1f;
	[Range(0f, 2f), SerializeField] internal float pitch = 1f;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) NGUITools.PlaySound(audioClip, volume, pitch); }

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
			NGUITools.PlaySound(audioClip, volume, pitch);
	}
}
