/*
 * Polls an optional Animation every frame and raises callbackAnimeFinished once, the first time
 * the animation is not playing; with no Animation component it fires on the first Update.
 */
using System;
using UnityEngine;

/// <summary>
/// アニメーションするUI部品。アニメーションが終わったら callbackAnimeFinished を呼ぶ
/// </summary>
public class UI_Widget : MonoBehaviour
{
	public Action<UI_Widget> callbackAnimeFinished;	// アニメ終了時のコールバック

	private Animation m_Animation = null;
	private bool m_IsFinished = false;

	void Awake()
	{
		m_Animation = GetComponent<Animation>();
	}

	void Update()
	{
		if (m_IsFinished || (m_Animation != null && m_Animation.isPlaying))
			return;

		m_IsFinished = true;
		if (callbackAnimeFinished != null)
			callbackAnimeFinished(this);
	}
}
