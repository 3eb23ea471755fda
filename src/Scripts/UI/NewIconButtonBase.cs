/*
 * Animates a pulsing "new" badge and forwards button presses to an assignable callback.
 * NewAnimation chains iTween scale tweens whose completion callbacks restart the cycle, and
 * OnButton calls m_OnClick only when it is set.
 */
using UnityEngine;
using System;

public class UI_NewIconButtonBase : MonoBehaviour
{
	[SerializeField]
	protected GameObject newIconObject;
	[SerializeField]
	protected UISpriteAnimation newShineIconObject;
	//タッチスタート時のalpha値
	protected float	alphaValue = 0f;
	//表示ONOFFフラグ
	protected bool bShow = false;
	protected bool bProcess = false;
	public Action m_OnClick;

	protected virtual void LateUpdate() {
	}

	protected virtual void OnButton() {
		if( m_OnClick != null ) {
			m_OnClick();
		}
	}

	public static void NewAnimation(Vector3 startScale, Vector3 endScale, GameObject obj, UISpriteAnimation spriteAnimation){
		// Cancels any running loop on obj first, so repeated calls restart a single pulse instead
		// of stacking several.
		iTween.StopByName(obj,"NewAnimation");
		Action oncompleteAction = 
			delegate ()
		{
			if(spriteAnimation != null) spriteAnimation.Reset();
			Action secondAction =
				() =>
			{
				NewAnimation(startScale, endScale, obj, spriteAnimation);
			};
			// After a 2.75 second pause this snaps back to startScale in 0.01 seconds and then
			// restarts the cycle, so the pulse repeats until it is stopped by name.
			iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", startScale,"islocal",true,"time",0.01f,"delay", 2.75f,"oncomplete", secondAction));
		};
		
		obj.transform.localScale = startScale;
		iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", endScale,"islocal",true,"time",0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", oncompleteAction));
	}
}
