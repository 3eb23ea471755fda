/*
 * Extends the daily bonus screen with a 3D character. Open stores the card id and wraps the base
 * Open in a deferred callback, then requests the character model and bonus motion bundles.
 * SetupCharacter places the model under the locator and plays the motion. Only after a successful
 * load does it show the board and camera and run the base Open. OnDestroy releases the model and
 * this owner's loaded resources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_DailyBonusExtend : UI_DailyBonus
{
	[SerializeField]
	private GameObject m_CharacterLocator;
	[SerializeField]
	private GameObject m_BoardObject;
	[SerializeField]
	private GameObject m_CameraObject;

	private Animation m_Clip;
	private GameObject m_CharaModel;
	private int cardId;
	private Action m_OpenComplete;

	private readonly string DAILY_BONUS_MOTION_PATH = "anm_dailybonus";

	public override void Open(DailyBonusModel.Param info, Action onComplete)
	{
		cardId = info.loginBonus.cId;
		// The base Open and the board and camera activation are captured here and run only from
		// SetupCharacter, after the asynchronous load succeeds.
		m_OpenComplete = () =>
		{
			m_BoardObject.SetActive(true);
			m_CameraObject.SetActive(true);
			base.Open(info, onComplete);
		};
		RequestAssetBundel();
	}

	void RequestAssetBundel()
	{
		var bundleList = new List<string>();
		bundleList.Add(CardModel.Param.GetModelPath(cardId, CardModel.Param.JobStyleScene.Inn));
		bundleList.Add(CardModel.Param.GetMotionPath(DAILY_BONUS_MOTION_PATH));
		Singleton<ResourceManager>.I.LoadAsyncRequest(bundleList, this, SetupCharacter);
	}

	private void SetupCharacter(AssetsModel result)
	{
		if ((result.Error == App.Network.Error.NONE))
		{
			// These paths are rebuilt the same way as in RequestAssetBundel, so they match the
			// keys of the result dictionary.
			var modelUrl = CardModel.Param.GetModelPath(cardId,CardModel.Param.JobStyleScene.Inn);
			var motionUrl = CardModel.Param.GetMotionPath(DAILY_BONUS_MOTION_PATH);

			if (result.results.ContainsKey(modelUrl))
			{
				m_CharaModel = Instantiate(result.results[modelUrl].asset) as GameObject;

				m_CharaModel.transform.parent = m_CharacterLocator.transform;
				m_CharaModel.transform.localScale = Vector3.one;
				m_CharaModel.transform.localPosition = Vector3.zero;
				// Every child of the model gets the StageAction layer, so the 3D camera's culling
				// mask decides whether it is drawn.
				Util.SetLayerInChildren(m_CharaModel.transform, "StageAction");

				if (result.results.ContainsKey(motionUrl))
				{
					m_CharaModel.animation.AddClip(result.results[motionUrl].asset as AnimationClip, DAILY_BONUS_MOTION_PATH);
					// AlwaysAnimate keeps the motion playing even when the renderer is not
					// visible.
					m_CharaModel.animation.cullingType = AnimationCullingType.AlwaysAnimate;

					m_CharaModel.animation.clip = result.results[motionUrl].asset as AnimationClip;
					m_CharaModel.animation.Play(DAILY_BONUS_MOTION_PATH);
				}
			}
			// This runs even when the model or motion key is absent, so the screen still opens
			// without the character.
			if (m_OpenComplete != null)
			{
				m_OpenComplete();
			}
		}
		else
		{
			// On any error the same two bundles are requested again, and the open callback waits
			// for that request.
			RequestAssetBundel();
		}
	}

	public void OnDestroy()
	{
		if (m_CharaModel != null)
			Destroy(m_CharaModel);
		Singleton<ResourceManager>.I.Unload(this);
	}
}
