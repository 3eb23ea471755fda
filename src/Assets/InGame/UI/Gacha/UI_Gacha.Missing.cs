using System;
using System.Collections;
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
		int execGachaId = selectGachaMaster.id;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RequestCharaGachaInfoImpl(m_mainGachaType, selectGachaId, execGachaId, delegate(GachaInfoModel res)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (res.Error != App.Network.Error.None)
			{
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
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		m_PageActing.SetActive(false);

		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeOut(0.0f, time);
		yield return new WaitForSeconds(time);

		// 演出の削除
		StopCoroutine("OpenGachaEffectPage_Impl");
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

		if (Singleton<EffectManager>.IsValid() && m_gachaEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(m_gachaEffect);
			m_gachaEffect = null;
		}
		if (m_PathCharaEffect != null)
		{
			if (m_PathCharaEffect.Count > 0) Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this);
			m_PathCharaEffect.Clear();
		}
		Util.GCCollect();

		m_ObjGachaBG.SetActive(true);
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_AnimGachaBG.Play("loop");

		string resultPrefabPath = prismchk ? "UI/Prefabs/Gacha/UI_GachaCharaResult" : CatoraCharaGachaResultPrefabPath;
		GameObject resultObject = Instantiate(Resources.Load(resultPrefabPath)) as GameObject;
		resultObject.transform.parent = transform;
		resultObject.transform.localPosition = Vector3.zero;
		resultObject.transform.localScale = Vector3.one;
		resultObject.transform.localRotation = Quaternion.identity;

		UI_GachaCharaResult charaResult = resultObject.GetComponent<UI_GachaCharaResult>();
		charaResult.Owner = this;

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
			m_PurchasedCallback = delegate(bool purchased)
			{
				hasPurchased = purchased;
			};
			RequestCharaGacha(selectGachaMaster, delegate(bool b, bool shouldReload)
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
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
}
