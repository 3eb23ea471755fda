/*
 * Plays an ActionObjectTable loaded by file name. Open clones the table, then Load preloads its
 * effect bundles and the sound assets it selects. After a successful load, OnLoadComplete enables
 * the component, and Update advances m_timer through UpdateEffectAndSE until m_time is reached.
 * Every way of finishing goes through OnComplete: time elapsed, no table, a failed load, or a tap
 * on "BG Collider". OnComplete disables the component and calls the completion callback. Loads are
 * registered against this component and unloaded in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutGameActionPlayer : MonoBehaviour
{
	[SerializeField] private UISprite m_bgCollider;
	[SerializeField] private ActionObjectTable m_aot;
	[SerializeField] private float m_time;
	[SerializeField] private float m_timer;
	private Action m_onComplete;
	private Action m_onLoadComplete;
	private bool m_isLoading;
	private bool m_isEnableSkip;

	public void Open(string fileName, Action onComplete = null, Action onLoadComplete = null, bool enableSkip = true, bool needBackGroundGrayOut = true)
	{
		UnityEngine.Object dir = CharacterManager.I.LoadAction(fileName);
		// If nothing loads, m_aot keeps whatever it already held, which may be a serialized or
		// earlier table.
		if (dir != null)
		{
			m_aot = (ActionObjectTable)UnityEngine.Object.Instantiate(dir);
		}

		m_onComplete = onComplete;
		m_onLoadComplete = onLoadComplete;
		m_isEnableSkip = enableSkip;
		// The timer is reset so that each Open plays from the start.
		m_timer = 0;

        m_bgCollider.gameObject.SetActive(needBackGroundGrayOut);

        if (m_aot != null)
		{
			m_time = m_aot.GetActionTime();
			StartCoroutine(Load());
		}
		else
		{
			OnComplete();
		}
	}

	private IEnumerator Load()
	{
		List<int> effectIdList = m_aot.GetEffectIds();
		List<string> seNameList = new List<string>();
		m_aot.GetSeNameList(seNameList);
		List<string> pathList = new List<string>();

		pathList.AddRange(EffectManager.EffectIdsToBundles(effectIdList.ToArray()));

		for (int i = 0; i < seNameList.Count; i++)
		{
			// Only sound names that match the exclusion pattern are added to the preload list.
			if (SoundManager.I.IsMatchExclusionRegex(seNameList[i]))
			{
				string assetPath = AssetModel.Sound.GetAssetPath(seNameList[i]);
				pathList.Add(assetPath);
			}
		}

		// While this is true, the background tap cannot skip.
		m_isLoading = true;

		yield return StartCoroutine(ResourceManager.I.LoadAsync(pathList, this, (AssetsModel assets) =>
		{
			m_isLoading = false;

			if (assets != null && assets.Error == App.Network.Error.None)
			{
				OnLoadComplete();
			}
			else
			{
				OnComplete();
			}
		}, isCountDown: true));
	}

	private void OnLoadComplete()
	{
		enabled = true;
		Util.SafeInvoke(m_onLoadComplete);
    }

	private void Update()
	{
		// The table advances m_timer through the ref parameter. With m_time 3.0, the first frame
		// where the timer reaches 3.0 completes the action and disables Update.
		m_aot.UpdateEffectAndSE(transform, ref m_timer);

		if (m_time <= m_timer)
		{
			OnComplete();
		}
	}

	private void OnComplete()
	{
		enabled = false;

		Util.SafeInvoke(m_onComplete);
	}

	private void OnDestroy()
	{
		if (ResourceManager.IsValid())
		{
			ResourceManager.I.Unload(this);
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "BG Collider":
				// Skipping needs both a finished load and enableSkip passed as true to Open.
				if(!m_isLoading && m_isEnableSkip)
				{
					OnComplete();
				}
				break;
		}
	}
}
