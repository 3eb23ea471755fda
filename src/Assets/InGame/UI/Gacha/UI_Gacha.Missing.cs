/*
 * Parts of the character-gacha flow: refreshing the selected gacha master, the single-pull result
 * page, and the single-pull and eleven-pull effect coroutines. The effect coroutines reset the
 * skip flags, fade out, and free the previous effect assets through ReleaseCharaEffectPaths. They
 * then load the cut prefabs, rarity textures and any rune models, record those paths in
 * m_PathCharaEffect, play the cuts while polling m_bSkipChara, and finally set
 * m_bEndCharaGachaEffect. The result page undoes that work: it stops the single-pull coroutine,
 * destroys the cut objects, popped players and weapons, and unloads the recorded paths before
 * showing the result prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャ（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class UI_Gacha : UIController
{
	/// <summary>
	/// 選択中のキャラガチャの情報を取り直す（購入後のキャンペーン情報の更新など）。見つからなければ false
	/// </summary>
	private void UpdateSelectedCharaGachaMaster(Action<bool> onComplete)
	{
		// The id is taken before the request, so the lookup in the response uses the master
		// selected at call time.
		int execGachaId = selectGachaMaster.id;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RequestCharaGachaInfoImpl(m_mainGachaType, selectGachaId, execGachaId, delegate(GachaInfoModel res)
		{
			// The collider is lowered on every response, before any branch below runs.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (res.Error != App.Network.Error.None)
			{
				// A server message gets an OK dialog that ends in false. A bare error code gets a
				// Yes/No dialog: Yes retries with the same onComplete, and No switches to the
				// fatal scene without calling onComplete.
				if (res.ExistsErrorMsg)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, res.ErrorMsg, delegate
					{
						onComplete(false);
					});
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, res.Error, delegate(Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							UpdateSelectedCharaGachaMaster(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				return;
			}

			// A master missing from the refreshed list reports false and keeps the old selection.
			GachaMaster master = res.result.FindGachaMaster(execGachaId);
			if (master == null)
			{
				onComplete(false);
				return;
			}
			selectGachaMaster = master;
			onComplete(true);
		});
	}

	/// <summary>
	/// キャラガチャ結果「単発」画面を開く（演出を片付けてから結果を出す）
	/// </summary>
	private void OpenGachaResultPage()
	{
		StartCoroutine(OpenGachaResultPage_Impl());
	}

	private IEnumerator OpenGachaResultPage_Impl()
	{
		// Raised before the fade; the result callback at the end ignores taps while the collider
		// stays raised.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		m_PageActing.SetActive(false);

		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		// Teardown starts only after the 0.3-second fade-out has elapsed.
		yield return new WaitForSeconds(time);

		// 演出の削除
		StopCoroutine("OpenGachaEffectPage_Impl");
		// The effect objects are destroyed after the single-pull coroutine is stopped, and each
		// field is set to null so later code sees the objects as gone.
		Util.SafeDestroy(m_ObjGachaEffectCut01);
		m_ObjGachaEffectCut01 = null;
		Util.SafeDestroy(m_ObjGachaEffectCut02);
		m_ObjGachaEffectCut02 = null;
		Util.SafeDestroy(m_ObjGachaEffectCut03);
		m_ObjGachaEffectCut03 = null;
		Util.SafeDestroy(m_ObjGachaEffectRarity);
		m_ObjGachaEffectRarity = null;
		Util.SafeDestroy(m_ObjRainbowRune);
		m_ObjRainbowRune = null;

		// Players popped for the cuts go back to CharacterManager. Main weapons are destroyed
		// directly, sub weapons are null-checked first, and all three lists end empty.
		m_Players.ForEach(x => Singleton<CharacterManager>.I.DePopCharacter(x, true));
		m_Players.Clear();
		foreach (GameObject weapon in m_Weapons)
		{
			Destroy(weapon);
		}
		m_Weapons.Clear();
		foreach (GameObject weapon in m_SubWeapons)
		{
			if (null != weapon) Destroy(weapon);
		}
		m_SubWeapons.Clear();

		// The shared gacha effect is destroyed only while the EffectManager singleton is still
		// valid.
		if (Singleton<EffectManager>.IsValid() && m_gachaEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_gachaEffect);
			m_gachaEffect = null;
		}
		if (m_PathCharaEffect != null)
		{
			// The asset paths recorded by the effect coroutine are unloaded against this owner and
			// the list is emptied, so ReleaseCharaEffectPaths has nothing left to free next time.
			if (m_PathCharaEffect.Count > 0) Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
			m_PathCharaEffect.Clear();
		}
		Util.GCCollect();

		m_ObjGachaBG.SetActive(true);
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_AnimGachaBG.Play("loop");

		// prismchk chooses between the fixed result prefab path and
		// CatoraCharaGachaResultPrefabPath.
		string resultPrefabPath = prismchk ? "UI/Prefabs/Gacha/UI_GachaCharaResult" : CatoraCharaGachaResultPrefabPath;
		GameObject resultObject = Instantiate(Resources.Load(resultPrefabPath)) as GameObject;
		resultObject.transform.parent = transform;
		resultObject.transform.localPosition = Vector3.zero;
		resultObject.transform.localScale = Vector3.one;
		resultObject.transform.localRotation = Quaternion.identity;

		UI_GachaCharaResult charaResult = resultObject.GetComponent<UI_GachaCharaResult>();
		charaResult.Owner = this;

		// Returning to the top re-requests the gacha info first, and only then destroys the
		// result, lowers the collider and reopens the chara gacha page.
		Action BackToTop = delegate
		{
			RequestGachaInfo(m_mainGachaType, selectGachaId, delegate
			{
				Destroy(resultObject);
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				OpenCharaGachaPage(m_mainGachaType, selectGachaId);
			});
		};

		charaResult.Open(m_GachaResult, delegate(bool ret)
		{
			// Taps that arrive while the collider is raised are ignored, and the handler raises it
			// right away, so only one tap is handled at a time.
			if (Singleton<UIManager>.I.CommonUI.FrontalCollider == true)
				return;

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			if (ret == false)
			{
				// TOP(ガチャ選択画面)へ戻る
				BackToTop();
				return;
			}

			// もう一回
			bool hasPurchased = false;
			// hasPurchased stays false unless m_PurchasedCallback is invoked with true before
			// RequestCharaGacha's callback runs.
			m_PurchasedCallback = delegate(bool purchased)
			{
				hasPurchased = purchased;
			};
			// The repeat pull uses the current master together with the result's nextPrice and
			// nextGachaId.
			RequestCharaGacha(selectGachaMaster, delegate(bool b, bool shouldReload)
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				// Failure with shouldReload goes back to the top. Failure after a purchase
				// refreshes the master and goes back only if the master is no longer found. Any
				// other failure keeps the result page open, and success destroys the current
				// result object. The crystal count is refreshed in every case except the
				// shouldReload return.
				if (!b)
				{
					if (shouldReload)
					{
						BackToTop();
						return;
					}
					if (hasPurchased)
					{
						UpdateSelectedCharaGachaMaster(delegate(bool success)
						{
							if (!success)
							{
								BackToTop();
							}
						});
					}
				}
				else
				{
					Destroy(resultObject);
				}

				// 購入クリスタ数を更新する
				charaResult.RefreshCrystalNum(selectGachaMaster);
			}, m_GachaResult.nextPrice, m_GachaResult.nextGachaId);
		});
	}

	/// <summary>
	/// 11連ガチャ演出ページを開く
	/// </summary>
	void OpenGachaMultiEffectPage()
	{
		// The coroutine is started by name, so StopCoroutine with the same string can stop it.
		StartCoroutine("OpenGachaMultiEffectPage_Impl");
	}

	/// <summary>
	/// 前回の演出リソース（m_PathCharaEffect）を解放する
	/// </summary>
	private void ReleaseCharaEffectPaths()
	{
		// Either way m_PathCharaEffect ends up non-null and empty, which the effect coroutines
		// rely on when they AddRange the newly loaded paths. Garbage collection runs only when
		// something was unloaded.
		if (m_PathCharaEffect != null)
		{
			if (m_PathCharaEffect.Count > 0)
			{
				Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
				Util.GCCollect();
			}
			m_PathCharaEffect.Clear();
		}
		else
		{
			m_PathCharaEffect = new List<string>();
		}
	}

	/// <summary>
	/// 11連ガチャ演出：演出と出てきたキャラクターを読み込み、カット1・2（スキップ可）とキャラ出現を順に流して、結果「多連」画面へ
	/// </summary>
	IEnumerator OpenGachaMultiEffectPage_Impl()
	{
		// The flags are reset before the first yield, so values left by an earlier run never reach
		// the cuts below.
		m_state = State.CharacterGacha;
		m_bSkipChara = false;
		m_bSkipCharaLast = false;
		m_bEndCharaGachaEffect = false;

		// 前後の画面は非表示
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		yield return new WaitForSeconds(time);

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_PageTop.SetActive(false);
		m_PageActing.SetActive(true);
		m_ObjGachaBG.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		// 前回の演出リソースを解放
		ReleaseCharaEffectPaths();

		// 演出（11連のカット、レアリティロゴ、台座のテクスチャ）と、既に持っているキャラの代わりのルーン
		string pathCut01 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut01.prefab";
		string pathCut02 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut02.prefab";
		string pathSilverTexture = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
		string pathGoldTexture = "OutGame/CharacterGacha/Texture/courtcol_gold.png";
		List<string> paths = new List<string>();
		paths.Add(pathCut01);
		paths.Add(pathCut02);
		paths.Add("OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03.prefab");
		paths.Add("OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03_Redcarpet.prefab");
		paths.Add(pathGachaEffectRarity);
		paths.Add(pathSilverTexture);
		paths.Add(pathGoldTexture);

		// One unit is built per order, duplicates included. An order whose item already appears in
		// presentItems also adds its rune model path, once per distinct path, so two copies of one
		// owned item add a single path.
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		foreach (GachaExeModel.OrderItem order in m_GachaResult.order)
		{
			if (m_GachaResult.presentItems.Exists(o => o.iId == order.iId))
			{
				string runePath = ItemModel.GetModelPath(order.iId);
				if (!paths.Contains(runePath))
				{
					paths.Add(runePath);
				}
			}
			UnitModel.Param unit = new UnitModel.Param { Card = order.card };
			unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
			units.Add(unit);
		}

		// The load callback assigns m_assets, which is read right after. The paths join
		// m_PathCharaEffect so that the result page or the next run unloads them.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => { m_assets = a; }, true, false, true, false));
		m_PathCharaEffect.AddRange(paths);
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsCharaGacha(units, true));

		m_TextureGachaRaritySilver = m_assets.results[pathSilverTexture].asset as Texture;
		m_TextureGachaRarityGold = m_assets.results[pathGoldTexture].asset as Texture;
		// Cuts 1 and 2 are created inactive.
		m_ObjGachaEffectCut01 = Instantiate(m_assets.results[pathCut01].asset) as GameObject;
		m_ObjGachaEffectCut01.SetActive(false);
		m_ObjGachaEffectCut02 = Instantiate(m_assets.results[pathCut02].asset) as GameObject;
		m_ObjGachaEffectCut02.SetActive(false);

		// BGM再生
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_C, false, null);

		float fadeInTime = 0.05f;
		Singleton<TransitionManager>.I.FadeIn(0.0f, fadeInTime);
		yield return new WaitForSeconds(fadeInTime);

		// Cut 2 is skipped when a skip was requested during cut 1. The descent coroutine, started
		// by name, always runs before the result page opens.
		yield return StartCoroutine(OpenGachaMultiEffectPage_CutScene01());
		if (!m_bSkipChara)
		{
			yield return StartCoroutine(OpenGachaMultiEffectPage_CutScene02());
		}
		yield return StartCoroutine("OpenGachaMultiEffectPage_CutScene_Desent");

		m_bEndCharaGachaEffect = true;
		OpenGachaResultMultiPage();
	}

	/// <summary>
	/// 単発ガチャ演出：カット1（球）、カット2（台座とキャラ）、カット3（キャラ出現）を流す。
	/// カット1・2はタップでスキップ、終わったら（既に持っているキャラならカット3の途中から）タップで結果画面へ
	/// </summary>
	IEnumerator OpenGachaEffectPage_Impl()
	{
		m_state = State.CharacterGacha;
		m_bSkipChara = false;
		m_bSkipCharaLast = false;
		m_bEndCharaGachaEffect = false;

		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		yield return new WaitForSeconds(time);

		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_PageTop.SetActive(false);
		m_PageActing.SetActive(true);
		m_ObjGachaBG.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		ReleaseCharaEffectPaths();

		// Only the first order is played; the character counts as new when its item id is absent
		// from presentItems.
		GachaExeModel.OrderItem order = m_GachaResult.order[0];
		bool isNewChara = !m_GachaResult.presentItems.Exists(o => o.iId == order.iId);

		string pathCut01 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut01.prefab";
		string pathCut02 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut02.prefab";
		string pathCut03 = "OutGame/CharacterGacha/Prefabs/CharacterGacha_Cut03.prefab";
		string pathSilverTexture = "OutGame/CharacterGacha/Texture/courtcol_silver.png";
		string pathGoldTexture = "OutGame/CharacterGacha/Texture/courtcol_gold.png";
		List<string> paths = new List<string>();
		paths.Add(pathCut01);
		paths.Add(pathCut02);
		paths.Add(pathCut03);
		paths.Add(pathGachaEffectRarity);
		paths.Add(pathSilverTexture);
		paths.Add(pathGoldTexture);
		if (!isNewChara)
		{
			// 既に持っているキャラはルーンを持って出る
			paths.Add(ItemModel.GetModelPath(order.iId));
		}

		UnitModel.Param unit = new UnitModel.Param { Card = order.card };
		unit.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		units.Add(unit);

		// Loading follows the same order as the eleven-pull version: assets into m_assets, then
		// the paths recorded for unloading, then the single unit.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a) => { m_assets = a; }, true, false, true, false));
		m_PathCharaEffect.AddRange(paths);
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsCharaGacha(units, false));

		m_TextureGachaRaritySilver = m_assets.results[pathSilverTexture].asset as Texture;
		m_TextureGachaRarityGold = m_assets.results[pathGoldTexture].asset as Texture;
		m_ObjGachaEffectCut01 = Instantiate(m_assets.results[pathCut01].asset) as GameObject;
		m_ObjGachaEffectCut01.SetActive(false);
		m_ObjGachaEffectCut02 = Instantiate(m_assets.results[pathCut02].asset) as GameObject;
		m_ObjGachaEffectCut02.SetActive(false);
		m_ObjGachaEffectCut03 = Instantiate(m_assets.results[pathCut03].asset) as GameObject;
		m_ObjGachaEffectCut03.SetActive(false);

		// カット1：球
		m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel").gameObject.AddComponent<GachaCharacterEvent>();

		// カット2：レアリティで色の変わる台座とキャラ
		GameObject courtModel02 = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel").gameObject;
		// The court event receives the card rarity, the body's material (Unity's material accessor
		// gives this renderer its own instance) and both rarity textures.
		GachaCharacterEvent courtEvent = courtModel02.AddComponent<GachaCharacterEvent>();
		courtEvent.Rarity = order.card.rarity;
		courtEvent.RarityMaterial = courtModel02.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
		courtEvent.SilverTexture = m_TextureGachaRaritySilver;
		courtEvent.GoldTexture = m_TextureGachaRarityGold;

		string animation2Name = order.card.GetGachaCut2AfterMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
		// The cut-2 player has its state cleared and is added to m_Players so the result page
		// depops it. Its motion clip is registered under its own name so Play(animation2Name)
		// finds it, and the player stays hidden until cut 2.
		Player playerCut02 = Singleton<CharacterManager>.I.PopGachaCharacter(unit, Vector3.zero, Quaternion.identity, m_ObjGachaEffectCut02.layer);
		playerCut02.StateContext.SetState(null);
		m_Players.Add(playerCut02);
		playerCut02.transform.parent = m_ObjGachaEffectCut02.transform;
		playerCut02.transform.localPosition = Vector3.zero;
		playerCut02.transform.localScale = Vector3.one;
		playerCut02.transform.localRotation = Quaternion.identity;
		playerCut02.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation2Name), animation2Name);
		playerCut02.gameObject.SetActive(false);

		// カット3：キャラ出現（レアリティのロゴ、背景の光）
		SetupEffectRarity(order.card.rarity, isNewChara);
		// A new character uses the normal appear motions and an owned one the rune variants; an
		// empty camera motion name later skips the camera animation.
		string animation3SName;
		string animation3LName;
		string animation3CName;
		if (isNewChara)
		{
			animation3SName = order.card.GetGachaApperStartMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
			animation3LName = order.card.GetGachaApperLoopMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
			animation3CName = order.card.GetGachaApperCameraMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
		}
		else
		{
			animation3SName = order.card.GetGachaRuneApperStartMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
			animation3LName = order.card.GetGachaRuneApperLoopMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
			animation3CName = order.card.GetGachaRuneApperCameraMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
		}
		// This player is also tracked in m_Players for teardown. Only the start and loop clips are
		// added to it, while the camera motion plays on the cut's gacha_cut03_camera Animation.
		Player playerCut03 = SetupPlayer(order, isNewChara, m_ObjGachaEffectCut03.layer);
		m_Players.Add(playerCut03);
		playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
		playerCut03.transform.localPosition = Vector3.zero;
		playerCut03.transform.localScale = Vector3.one;
		playerCut03.transform.localRotation = Quaternion.identity;
		playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3SName), animation3SName);
		playerCut03.animation.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(animation3LName), animation3LName);

		// BGM再生
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_C, false, null);

		float fadeInTime = 0.05f;
		Singleton<TransitionManager>.I.FadeIn(0.0f, fadeInTime);
		yield return new WaitForSeconds(fadeInTime);

		// カット1
		m_ObjGachaEffectCut01.SetActive(true);
		Animation anim01 = m_ObjGachaEffectCut01.GetComponentInChildren<Animation>();
		if (anim01 != null)
		{
			anim01.Play();
			// Each wait ends when the animation stops or m_bSkipChara is set, checking once per
			// fixed update.
			while (anim01.isPlaying && !m_bSkipChara)
			{
				yield return new WaitForFixedUpdate();
			}
		}
		m_ObjGachaEffectCut01.SetActive(false);

		// カット2
		if (!m_bSkipChara)
		{
			// Cut 2 runs only if cut 1 was not skipped; a skip in cut 1 leaves both cut-2 objects
			// hidden.
			m_ObjGachaEffectCut02.SetActive(true);
			playerCut02.gameObject.SetActive(true);
			playerCut02.animation.Play(animation2Name);
			Animation anim02 = m_ObjGachaEffectCut02.GetComponentInChildren<Animation>();
			if (anim02 != null)
			{
				anim02.Play();
				while (anim02.isPlaying && !m_bSkipChara)
				{
					yield return new WaitForFixedUpdate();
				}
			}
			playerCut02.gameObject.SetActive(false);
			m_ObjGachaEffectCut02.SetActive(false);
		}
		// Clearing the flag means a skip from cut 1 or cut 2 does not cut short cut 3, which ends
		// early only if m_bSkipChara is set again.
		m_bSkipChara = false;

		// カット3
		m_ObjGachaEffectCut03.SetActive(true);
		playerCut03.gameObject.SetActive(true);
		playerCut03.animation.Stop();
		playerCut03.animation.Play(animation3SName);
		// The loop motion is queued to cross-fade in after the start motion ends.
		playerCut03.animation.CrossFadeQueued(animation3LName);
		Animation camAnimation03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
		if (camAnimation03 != null && !string.IsNullOrEmpty(animation3CName))
		{
			camAnimation03.Stop();
			camAnimation03.Play(animation3CName);
		}
		Animation anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
		if (anim03 != null)
		{
			anim03.Play();
			// 既に持っているキャラは演出の途中で結果へ進める
			if (!isNewChara)
			{
				// For an owned character, m_bSkipCharaLast is set as soon as cut 3 starts playing.
				m_bSkipCharaLast = true;
			}
			while (anim03.isPlaying && !m_bSkipChara)
			{
				yield return new WaitForFixedUpdate();
			}
		}

		// Set after cut 3 ends or is skipped; this coroutine does not open the result page itself.
		m_bEndCharaGachaEffect = true;
	}
}
