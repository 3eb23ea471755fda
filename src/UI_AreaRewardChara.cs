/*
 * Plays the character reward presentation: it loads the unit's card model, spawns a logo prefab
 * holding the character, runs the logo's IN clip, then scales in a message. isOpen turns true only
 * when the message tween finishes, so OnButton can close the presentation only after that. Close
 * plays the OUT clip and then calls the callback given to Open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_AreaRewardChara : MonoBehaviour
{
	[SerializeField]
	GameObject messageObject;
	[SerializeField]
	UILabel messageLabel;
	[SerializeField]
	float delayTimeMessage;

	GameObject logoObject;
	Animation logoAnimation;
	System.Action completeCallback;
	bool isOpen;

	void OnDestroy()
	{
		// The logo is parented under OutGameManager instead of this object, so it has to be
		// destroyed here explicitly.
		if (null != logoObject)
		{
			Destroy(logoObject);
			logoObject = null;
		}

		// 保険
		completeCallback = null;
	}

	public void Open(UnitModel.Param unit, string message, System.Action onComplete = null)
	{
		isOpen = false;
		StartCoroutine(OpenImp(unit, message, onComplete));
	}

	IEnumerator OpenImp(UnitModel.Param unit, string message, System.Action onComplete)
	{
		// Blocks input while the model loads and the logo is built; released just before the IN
		// clip plays.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		messageObject.SetActive(false);
		
		completeCallback = onComplete;

		// キャラロード
		List<CardModel.Param> cards = new List<CardModel.Param>();
		cards.Add(unit.Card);
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards));

		// ロゴ開始
		logoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_chara_reward")) as GameObject;
		logoObject.transform.parent = Singleton<OutGameManager>.I.transform;
		Transform completeLogo = logoObject.transform.FindChild("logo_chara_reward");

		// キャラを表示
		Transform positionChara = completeLogo.FindChild("base/posision");
		Player chara = Singleton<CharacterManager>.I.PopJoinCharacter(unit, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer);
		chara.StateContext.SetState(null, true);
		chara.transform.parent = positionChara;
		chara.transform.localPosition = new Vector3(0, 0, -0.5f);
		chara.transform.localScale = Vector3.one;
		// The character sits inside the logo's position anchor, turned 180 degrees about Y and set
		// 0.5 back on local Z.
		chara.transform.localRotation = Quaternion.Euler(0, 180, 0);
		chara.HideWeapon();
		chara.OnStart = () =>
		{
		};

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear);

		logoAnimation = completeLogo.GetComponent<Animation>();
		logoAnimation.Play("IN");

		// ロゴを演出が終わるまで待つ
		while (logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		// メッセージ表示
		messageLabel.text = message.Trim().Replace("\\n", "\n");
		// The message is trimmed, has literal backslash-n sequences turned into line breaks, and
		// grows from scale zero to full size over delayTimeMessage.
		messageObject.SetActive(true);
		messageObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(messageObject, iTween.Hash("scale", Vector3.one,
			"islocal", true,
			"time", delayTimeMessage,
			"oncomplete", (System.Action)(() =>
				{
					isOpen = true;
				})));
	}

	public void Close()
	{
		StartCoroutine(CloseImp());
	}

	IEnumerator CloseImp()
	{
		// Cleared first, so further button presses cannot start a second close.
		isOpen = false;
		messageObject.SetActive(false);
		logoAnimation.Play("OUT");

		// ロゴを演出が終わるまで待つ
		while (logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		if (null != completeCallback)
		{
			completeCallback();
		}
	}

	/// <summary>
	/// ボタン
	/// </summary>
	void OnButton()
	{
		if (!isOpen)
		{
			return;
		}

		Close();
	}
}
