/*
 * Plays the region expansion effect in two phases, each a timed coroutine. Open hides the info
 * dialog, shows this object and plays the before animation. It plays the get1 SE after 1.5 s and
 * calls onComplete 2 s later. Close swaps to the after animation and plays the build SE after 2 s.
 * It then scales the dialog in, waits 2 s more and hides the dialog and this object before calling
 * onComplete. CloseNotInformation does the same swap and SE but never shows the dialog and leaves
 * this object active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>region拡張UIスクリプト</summary>
public class UI_RegionUpgrade : MonoBehaviour
{
	[SerializeField]
	private Animator regionupBeforAnimator;

	[SerializeField]
	private Animator regionupAfterAnimation;

	[SerializeField]
	private GameObject dialogObject;

	/// <summary>Open this instance.</summary>
	public void Open(Action onComplete) {
		// The dialog starts hidden so that it appears only during Close.
		dialogObject.SetActive(false);
		gameObject.SetActive(true);
		StartCoroutine(OpenImp(onComplete));
	}

	IEnumerator OpenImp(Action onComplete) {
		regionupBeforAnimator.gameObject.SetActive(true);
		regionupAfterAnimation.gameObject.SetActive(false);

		regionupBeforAnimator.Play("scale_before");

		yield return new WaitForSeconds(1.5f);

		Singleton<SoundManager>.I.Play( SoundManager.SE.get1 , false , 0f );

		yield return new WaitForSeconds(2f);
		if (onComplete != null) {
			onComplete();
		}
	}

	/// <summary>Close this instance.</summary>
	/// <param name="onComplete">On complete.</param>
	public void Close(Action onComplete) {
		StartCoroutine(CloseImp(onComplete));
	}

	IEnumerator CloseImp(Action onComplete) {
		regionupBeforAnimator.gameObject.SetActive(false);
		regionupAfterAnimation.gameObject.SetActive(true);

		regionupAfterAnimation.Play("scale_after");
		yield return new WaitForSeconds(2f);

		Singleton<SoundManager>.I.Play( SoundManager.SE.build , false , 0f );
		// Starting from zero scale lets iTween grow the dialog to full size over 0.5 s with
		// easeOutExpo.
		dialogObject.transform.localScale = Vector3.zero;
		dialogObject.SetActive(true);
		iTween.ScaleTo(dialogObject, iTween.Hash(
					"scale", Vector3.one,
					"islocal", true,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeOutExpo,
					"oncomplete", (Action) (() => {
						//UIWidgetの一括更新を行う.
						foreach (var panel in dialogObject.GetComponentsInChildren<UIPanel>()) {
							// Once the tween ends, every panel under the dialog is refreshed so
							// its widgets redraw at the final scale.
							panel.Refresh();
						}
					})));
		// The 2 s wait outlasts the 0.5 s tween; the scale is then forced to one so the dialog is
		// left at full size when hidden.
		yield return new WaitForSeconds(2f);
		dialogObject.transform.localScale = Vector3.one;
		dialogObject.SetActive(false);
		gameObject.SetActive(false);
		if (onComplete != null) {
			onComplete();
		}
	}

	/// <summary>Close this instance.</summary>
	/// <param name="onComplete">On complete.</param>
	public void CloseNotInformation(Action onComplete) {
		StartCoroutine(CloseNotInformationImp(onComplete));
	}

	IEnumerator CloseNotInformationImp(Action onComplete) {
		regionupBeforAnimator.gameObject.SetActive(false);
		regionupAfterAnimation.gameObject.SetActive(true);

		regionupAfterAnimation.Play("scale_after");
		yield return new WaitForSeconds(2f);

		Singleton<SoundManager>.I.Play( SoundManager.SE.build , false , 0f );
		// Unlike Close, this object and the after animator are left active here.
		if (onComplete != null) {
			onComplete();
		}
	}
}
