/*
 * Shows an unlock presentation for one unit. It loads the unit's character model and a logo
 * prefab, places the character inside the logo, plays the logo's IN animation, then scales in a
 * message naming the card. Open starts the sequence. Close plays the OUT animation and then calls
 * the callback that Open stored. OnButton only forwards to Close once the message tween has
 * finished and set isOpen. OnDestroy releases the logo instance and the prefab resource.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_ExSoulBoardOpen : MonoBehaviour
{
	#region Inspecter
	[SerializeField]
	private GameObject messageObject;
	[SerializeField]
	private UILabel messageLabel;
	#endregion Inspecter

	// ロゴObject
	private GameObject logoObject;
	// アニメーション
	private Animation logoAnimation;
	// コールバック
	private System.Action completeCallback = null;
	// アニメーション終了フラグ
	private bool isOpen = false;
	// Prefabパス
	private string m_path = "Logo/Prefabs/ExSoulBoard/logo_chara_congEX.prefab";

	void OnDestroy()
	{
		if (null != logoObject)
		{
			Destroy(logoObject);
			logoObject = null;
		}

		completeCallback = null;

		// リソース解放
		Singleton<ResourceManager>.I.Unload(m_path, this);
	}
	public void Open(UnitModel.Param unit, System.Action onComplete = null)
	{
		// Cleared first so that OnButton ignores taps made while the new sequence is still
		// loading.
		isOpen = false;

		StartCoroutine(OpenImp(unit, onComplete));
	}
	private IEnumerator OpenImp(UnitModel.Param unit, System.Action onComplete)
    {
		// Blocks input during loading and set-up. It is lifted only after the character has been
		// placed, so it stays on if loading fails and the error dialog takes over.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		messageObject.SetActive(false);

		// ロード間に挟まることを防止
		completeCallback = onComplete;

		// CharacterManagerに登録し既に展開済みになるようにキャラデータの読み込みを先に行う
		{
			List<CardModel.Param> cards = new List<CardModel.Param>();
			cards.Add(unit.Card);

			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards));
		}

		// prefabロード
		bool loadError = false;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_path, this, (AssetModel asset) =>
			{
				if (asset.Error != App.Network.Error.Success)
				{
					loadError = true;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, (Dialog.Result sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// Choosing Yes restarts the whole sequence, card model load
								// included, in a new coroutine. The failed run ends through the
								// loadError check below.
								StartCoroutine(OpenImp(unit, onComplete));
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
				}
			}));

		if (loadError)
		{
			yield break;
		}

		logoObject = (Instantiate(Singleton<ResourceManager>.I.Load(m_path)) as GameObject);
		logoObject.transform.parent = Singleton<OutGameManager>.I.transform;

		logoObject.transform.localScale *= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;

		// キャラ生成
		Transform positionChara = logoObject.transform.FindChild("base").FindChild("posision");
		Player chara = Singleton<CharacterManager>.I.PopJoinCharacter(unit, Vector3.zero, Quaternion.identity, positionChara.gameObject.layer);

		chara.StateContext.SetState(null, true);

		chara.transform.parent = positionChara;
		chara.transform.localPosition = new Vector3(0, 0, -0.5f);
		chara.transform.localScale = Vector3.one;
		// Turned 180 degrees about Y relative to the logo's "posision" child, after being parented
		// and reset to unit scale.
		chara.transform.localRotation = Quaternion.Euler(0,180,0);

		chara.OnStart = () =>
		{
		};

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		// SE再生
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear);

		// アニメーション制御
		logoAnimation = logoObject.transform.GetComponent<Animation>();
		logoAnimation.Play("IN");
		// Polls once per frame until the IN clip stops, so the message only appears after the logo
		// animation.
		while (logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		// メッセージ表示.
		messageLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_RELEASE), unit.Card.FullName);
		messageObject.SetActive(true);
		messageObject.transform.localScale = Vector3.zero;
		// isOpen becomes true only when this half-second scale-in ends, so taps are ignored until
		// the message is fully shown.
		iTween.ScaleTo(messageObject, iTween.Hash("scale", Vector3.one, "islocal", true, "time", 0.5f,
			"oncomplete", new System.Action(() =>
            {
				isOpen = true;
			})));
	}
	public void Close()
	{
		StartCoroutine(CloseImp());
	}
	private IEnumerator CloseImp()
	{
		// メッセージ削除.
		messageObject.SetActive(false);

		// アニメーション制御
		logoAnimation.Play("OUT");
		while(logoAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		// This is the callback saved by the latest OpenImp, and it is null when Open was called
		// without one.
		if(null != completeCallback)
		{
			completeCallback();
		}

		isOpen = false;
	}
	/// <summary>
	/// ボタンタッチ
    /// </summary>
	private void OnButton()
    {
		if (!isOpen)
        {
			return;
        }

		Close();
    }
}
