/*
 * Plays the class change effect for a unit and tears it down after a tap. The static coroutine
 * instantiates the UI prefab under the UI parent, runs Open, then waits on a flag that only the
 * completion callback clears before destroying the object. Open saves and stops the BGM and loads
 * the card model, prefab and motion. It then asynchronously loads the SE, jingle and effect
 * prefab, and once they are loaded it builds the effect, plays the sounds and hooks the tap that
 * ends it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_CharaAdvancedJob : MonoBehaviour
{
	private Action m_OnComplete;
	private UI_CharaAdvancedJobActing acting;

	private static string GetSeAssetName(){ return "dl_classchange_se"; }
	private static string GetJingleAssetName(){ return "dl_classchange_jingle"; }
	private static string GetPrefabAssetPath(){ return "OutGame/CharaEvolu/CharaClassChange.prefab"; }

	public static void StartCharaAdvancedJob(UnitModel.Param unit)
	{
		Singleton<ResourceManager>.I.StartCoroutine(StartCharaAdvancedJobCoroutine(unit));
	}

	public static IEnumerator StartCharaAdvancedJobCoroutine(UnitModel.Param unit)
	{
		GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_CharaAdvancedJob")) as GameObject;
		obj.transform.SetParentAndReset(Singleton<UIManager>.I.UIParent.transform);
		UI_CharaAdvancedJob ui = obj.GetComponent<UI_CharaAdvancedJob>();
		
		bool isBusy = true;
		// Open finishes once the asset request is made, not when the effect ends, so the isBusy
		// loop below does the waiting for the tap.
		yield return Singleton<ResourceManager>.I.StartCoroutine(ui.Open(unit, delegate() {
			isBusy = false;
		}));
		
		while (isBusy) {
			yield return null;
		}
		
		Destroy(obj);
	}

	private IEnumerator Open(UnitModel.Param unit, Action onComplete)
	{
		// Pushing before stopping lets PopBgm in OnShortTap restore the previous track.
		Singleton<SoundManager>.I.PushBgm();
		Singleton<SoundManager>.I.StopBGM();

		m_OnComplete = onComplete;

		//-----------------------------
		//キャラカードモデルのロード
		//-----------------------------
		CardModel.Param charaCard = unit.Card;

		var charaCards = new List<CardModel.Param>();
		charaCards.Add(charaCard);

		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadEvolCardModels(charaCards));

		//---------------------------------
		//キャラプレートクラスのプレファブ読み込み
		//---------------------------------
		GameObject charaPrefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(charaCard.GetModelId(), CardModel.Param.JobStyleScene.Evolu) as GameObject;

		//----------
		//アニメーション
		//----------
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadAdvancedJobMotion(charaCard));

		var assetPaths = new List<string>(3);
		assetPaths.Add(AssetModel.Sound.GetAssetPath(GetSeAssetName()));
		assetPaths.Add(AssetModel.Sound.GetAssetPath(GetJingleAssetName()));
		assetPaths.Add(GetPrefabAssetPath());

		Singleton<ResourceManager>.I.LoadAsyncRequest(assetPaths, this,(AssetsModel asset)=>{
			GameObject instance = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(GetPrefabAssetPath())) as GameObject;
			instance.transform.position = new Vector3(0.0f, -5000.0f, 0.0f);
			acting = instance.GetComponent<UI_CharaAdvancedJobActing>();
			acting.Setup(charaCard, charaPrefab);

			//----------
			//SE, BGM
			//----------
			Singleton<SoundManager>.I.PlaySplitSE(GetSeAssetName());
			Singleton<SoundManager>.I.PlaySplitSE(GetJingleAssetName(), false, 0, false, true);

			// The tap is hooked only after the effect exists, so earlier taps cannot release it.
			Gesture.onShortTapE += OnShortTap;
		});
	}



	private void OnShortTap(Vector2 screen_pos)
	{
		// Unhooking first keeps a second tap from releasing the effect again.
		Gesture.onShortTapE -= OnShortTap;
		acting.Release ();
		acting = null;

		Singleton<SoundManager> .I.PopBgm(true);
		Util.SafeInvoke(m_OnComplete);
	}
}
