/*
 * Plays a character reward sequence: it loads the unit's card model, spawns the character inside a
 * logo prefab, plays the logo's IN animation and then scales in a message. Input is blocked while
 * assets load. OnButton only closes once the message tween has finished; closing plays OUT and
 * then runs the completion callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class UI_JobChangeChara : MonoBehaviour
{
	[SerializeField]
	private GameObject messageObject;
	[SerializeField]
	private UILabel messageLabel;

	[SerializeField]
	private float delayTimeMessage;

	private GameObject logoObject = null;
	private Animation logoAnimation;
	private Action completeCallback;

	private bool isOpen = false;

	private void OnDestroy()
	{
		// The logo is parented to OutGameManager rather than to this object, so it would outlive
		// this component without an explicit Destroy.
		if (null != this.logoObject)
		{
			Destroy(this.logoObject);
			this.logoObject = null;
		}

		this.completeCallback = null;
	}

	public void Open(UnitModel.Param unit, string message, Action onComplete = null)
	{
		if (this.messageLabel != null && Singleton<UIManager>.IsValid())
			this.messageLabel.bitmapFont = UIManager.I.UIMainFont;

		this.isOpen = false;
		StartCoroutine(this.OpenImp(unit, message, onComplete));
	}

	private IEnumerator OpenImp(UnitModel.Param unit, string message, Action onComplete)
	{
		// すべての操作の受け付けが完了するまでボタン入力を受け付けない
		UIManager.I.CommonUI.FrontalCollider = true;
		this.messageObject.SetActive(false);
		this.completeCallback = onComplete;
		var cards = new System.Collections.Generic.List<CardModel.Param> ();
		cards.Add (unit.Card);
		// Waits for the unit's card model to finish loading before PopJoinCharacter uses it.
		yield return StartCoroutine (CharacterManager.I.LoadJoinCardModels (cards));
		this.logoObject = Instantiate(UnityEngine.Resources.Load("Logo/Prefabs/logo_chara_reward")) as GameObject;
		this.logoObject.transform.parent = OutGameManager.I.transform;
		Transform completeLogo = this.logoObject.transform.FindChild("logo_chara_reward");
		var positionChara = completeLogo.FindChild("base").FindChild("posision");
		// The character is created on the layer of the "posision" node so it renders with the
		// logo. It sits 0.5 in front on z and is turned 180 degrees about Y.
		Player chara = CharacterManager.I.PopJoinCharacter (unit, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer);
		chara.StateContext.SetState (null, true);
		chara.transform.parent = positionChara;
		chara.transform.localPosition = new Vector3 (0.0f, 0.0f, -0.5f);
		chara.transform.localScale = Vector3.one;
		chara.transform.localRotation = Quaternion.Euler (0, 180, 0);
		chara.OnStart = delegate() {
		};
		UIManager.I.CommonUI.FrontalCollider = false;

		// SEをつける
		SoundManager.I.Play(SoundManager.JINGLE.Areaclear, false);

		this.logoAnimation = completeLogo.GetComponent<Animation>();
		this.logoAnimation.Play("IN");
		// Polls each frame until the IN animation ends before the message is shown.
		while(this.logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		// Literal backslash-n sequences in the message text become real line breaks.
		this.messageLabel.text = message.Trim().Replace("\\n", "\n");
		this.messageObject.SetActive(true);
		this.messageObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(this.messageObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", this.delayTimeMessage, "oncomplete", new Action(delegate(){
			// isOpen only becomes true when the scale-in completes, and that is what allows
			// OnButton to close.
			this.isOpen = true;
		})));
	}

	public void Close()
	{
		StartCoroutine(this.CloseImp());
	}

	private void OnButton()
	{
		if(this.isOpen == false)
			return;
		this.Close();
	}

	private IEnumerator CloseImp()
	{
		// Cleared first so that further button presses are ignored while OUT plays.
		this.isOpen = false;

		this.messageObject.SetActive(false);

		this.logoAnimation.Play("OUT");
		while(this.logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		if (this.completeCallback != null)
		{
			this.completeCallback();
		}
	}
}
