/*
 * Plays the reward presentation shown when an area is cleared. Open starts OpenImp, which raises
 * the common UI's frontal collider, instantiates the logo prefab under the OutGameManager, finds
 * the reward anchor inside it and loads a visual for one reward kind. It then plays the logo's IN
 * animation and scales the message in. Only when that tween finishes does it set isOpen and lower
 * the collider. A tap through OnButton calls Close, which hides the message, plays OUT and then
 * runs the stored callback. OnDestroy destroys the logo and unloads resources loaded with this
 * component as owner.
 */
using System;
using System.Collections;
using UnityEngine;

public class UI_AreaClear : MonoBehaviour
{
	[SerializeField]
	private GameObject messageObject;
	[SerializeField]
	private UILabel messageLabel;

	private GameObject logoObject;
	private Animation logoAnimation;

	private Action completeCallback;

	/// <summary>
	/// Set true only by the tween callback at the end of OpenImp, so taps during loading and
	/// animation are ignored.
	/// </summary>
	private bool isOpen = false;
	private bool isClosing = false;

	private Transform parentReward;

	private void OnDestroy()
	{
		if (null != logoObject)
		{
			Destroy(logoObject);
			logoObject = null;
		}

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
		completeCallback = null;

	}

	public void Open(QuestListModel.AreaClear reward, Action onComplete = null)
	{
		isOpen = false;
		StartCoroutine(OpenImp(reward, onComplete));
	}

	private IEnumerator OpenImp(QuestListModel.AreaClear reward, Action onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		messageObject.SetActive(false);

		completeCallback = onComplete;

		isClosing = false;

		// Load Logo
		logoObject = Instantiate(Resources.Load("Logo/Prefabs/logo_missioncomplete_island")) as GameObject;
		logoObject.transform.parent = Singleton<OutGameManager>.I.transform;
		var completeLogo = logoObject.transform.FindChild("logo_missioncomplete_island");
		parentReward = completeLogo.FindChild("base").FindChild("posision");

		// Reward kinds are checked in this order, and only the first non-null one is shown; a
		// weapon reward gets a message but no model or icon.
		if (reward.card != null)	//キャラクターの場合
		{
			yield return StartCoroutine(LoadCharacterAsync(reward));
		}
		else if (reward.weapon != null)		//SEArtsの場合
		{
			yield return StartCoroutine(LoadWeaponAsync(reward));
		}
		else if (reward.accessory != null)		//アクセサリーの場合
		{
			yield return StartCoroutine(LoadAccessoryAsync(reward));
		}
		else if (reward.fragment != null)		//エクシードボードの場合
		{
			yield return StartCoroutine(LoadExBoardAsync(reward));
		}
		else
		{
			//報酬がないので終了
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// With no reward the callback runs right away and the logo stays instantiated without
			// animation. isOpen stays false, so taps are ignored.
			if (onComplete != null)
			{
				onComplete();
			}
			yield break;
		}

		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear, false);

		logoAnimation = completeLogo.GetComponent<Animation>();
		logoAnimation.Play("IN");

		// Polls once per frame until the IN animation ends, and only then reveals the message.
		while (logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		messageObject.SetActive(true);
		messageObject.transform.localScale = Vector3.zero;

		iTween.ScaleTo(messageObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.5f, "oncomplete",
		(Action)(() =>
		{
			isOpen = true;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		})));
	}

	// キャラクター獲得時
	private IEnumerator LoadCharacterAsync(QuestListModel.AreaClear reward)
	{
		var unit = new UnitModel.Param();
		unit.Card = reward.card;
		unit.Weapon = null;	//とりあえずなし扱い

		var cards = new System.Collections.Generic.List<CardModel.Param>();
		cards.Add(unit.Card);
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards));

		// The character is spawned on the anchor's layer, then parented under it half a unit along
		// local -z and turned 180 degrees around Y.
		Player chara = Singleton<CharacterManager>.I.PopJoinCharacter(unit, Vector3.zero, Quaternion.identity, parentReward.gameObject.layer);
		chara.StateContext.SetState(null, true);

		chara.transform.parent = parentReward;
		chara.transform.localPosition = new Vector3(0f, 0f, -0.5f);
		chara.transform.localScale = Vector3.one;
		chara.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		chara.OnStart = ()=>
	    {
		};
		messageLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_CLEAR_GET), unit.Card.FullName);
	}

	// SEArts獲得時
	private IEnumerator LoadWeaponAsync(QuestListModel.AreaClear reward)
	{
		messageLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_CLEAR_GET_ITEM), reward.weapon.name);
		yield break;
	}

	// アクセサリー獲得時
	private IEnumerator LoadAccessoryAsync(QuestListModel.AreaClear reward)
	{
		var path = AccessoryModel.GetImagePath(reward.accessory.nameId);

		//アイコンを生成
		var tex = CreateItemTexture();
		tex.width = 120;
		tex.height = 110;

		// The texture is filled in by the load callback; the asset is loaded with this component
		// as owner, the same owner passed to Unload in OnDestroy.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
		{
			tex.mainTexture = asset.asset as Texture2D;
		}));

		messageLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_CLEAR_GET_ITEM), reward.accessory.name);
	}

	// エクシードボード獲得時
	private IEnumerator LoadExBoardAsync(QuestListModel.AreaClear reward)
	{
		// modelId is a string parsed as an int; int.Parse throws FormatException for non-numeric
		// text.
		var path = ExBoardModel.GetLSizeThumbnailPath(int.Parse(reward.fragment.modelId));

		//アイコンを生成
		var tex = CreateItemTexture();
		tex.width = 120;
		tex.height = 110;

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
		{
			tex.mainTexture = asset.asset as Texture2D;
		}));

		messageLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_CLEAR_GET_ITEM), reward.fragment.name);
	}

	//アイテム格納用テクスチャ生成
	private UITexture CreateItemTexture()
	{
		// Builds a wrapper 0.08 units below the reward anchor and a child scaled by 0.005, so a
		// 120 by 110 widget spans 0.6 by 0.55 units. The bottom pivot makes the icon extend upward
		// from the wrapper.
		GameObject item = new GameObject();
		item.transform.parent = parentReward;
		item.transform.localScale = Vector3.one;
		item.transform.localEulerAngles = new Vector3(0, 0, 0);
		item.transform.localPosition = new Vector3(0, -0.08f, 0);

		GameObject itemTex = new GameObject("ItemTexture"); ;
		itemTex.transform.parent = item.transform;
		itemTex.transform.localScale = new Vector3(0.005f, 0.005f, 1);
		itemTex.transform.localEulerAngles = new Vector3(0, 0, 0);
		itemTex.transform.localPosition = new Vector3(0, 0f, 0);
		itemTex.layer = LayerMask.NameToLayer("SystemGUI");

		UITexture tex = itemTex.AddComponent<UITexture>();
		tex.pivot = UIWidget.Pivot.Bottom;

		UIPanel panel = itemTex.AddComponent<UIPanel>();
		panel.depth = 10;

		return tex;
	}

	public void Close()
	{
		StartCoroutine(CloseImp());
	}

	private IEnumerator CloseImp()
	{
		// Set before anything else so further taps are ignored; it stays true until the next Open
		// resets it.
		isClosing = true;

		messageObject.SetActive(false);

		logoAnimation.Play("OUT");

		while (logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		// The callback runs only after the OUT animation has finished.
		if (completeCallback != null)
		{
			completeCallback();
		}

		isOpen = false;
	}

	private void OnButton()
	{
		if (isOpen == false || isClosing)
		{
			return;
		}

		Close();
	}
}
