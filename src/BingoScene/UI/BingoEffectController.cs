/*
 * Spawns an animated bingo effect from a loaded asset and tracks when it finishes through
 * IsPlaying, which callers poll. PlayEffect instantiates the prefab, adds this component and then
 * calls Setup. Awake has already run by that point: it fetched the child Animator and hooked the
 * sound events. Effects of type Next play once and clear IsPlaying on their own. Every other type
 * stays in its loop state until End triggers the closing state, and the same end-wait then clears
 * the flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BingoEffectController : MonoBehaviour
{
	private static readonly string EndTrigger = "End";
	private static readonly string LoopState = "LOOP";
	private static readonly string EndState = "OUT";

	public static BingoEffectController PlayEffect(BingoEffectType type, Transform parent, string assetPath)
	{
		var obj = (GameObject)GameObject.Instantiate(ResourceManager.I.Load(assetPath));

		obj.transform.parent = parent;
		Util.SetLayerInChildren(obj.transform, "SystemGUI");
		var controller = obj.AddComponent<BingoEffectController>();
		controller.m_effectType = type;
		controller.Setup();
		return controller;
	}

	private BingoEffectType m_effectType;
	public BingoEffectType EffectType
	{
		get { return m_effectType; }
	}

	public bool HasLoopState
	{
		get { return BingoEffectType.Next != EffectType; }
	}

	public bool IsPlaying { get; private set; }

	private Animator m_animator;
	
	private bool m_playEndAnimation;

	void Awake()
	{
		m_animator = gameObject.GetComponentInChildren<Animator>();
		var soundList = gameObject.GetComponentsInChildren<LoginEventAnimEvent>(true);
		foreach (var s in soundList)
		{
			s.OnSePlayEvent += PlaySe;
		}

		IsPlaying = true;
	}

	void Setup()
	{
		if (HasLoopState)
		{
			return;
		}
		StartCoroutine(WaitAnimationEnd());
	}

	bool IsLoopState()
	{
		return m_animator.GetCurrentAnimatorStateInfo(0).IsName(LoopState);
	}

	bool IsEndAnimation()
	{
		// normalizedTime counts loops in its integer part, so a value above 0.95 means the current
		// state is within its last 5% or has already looped.
		return m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.95f;
	}

	public void End()
	{
		// A second call, or a call on a one-shot effect, is ignored, so repeated taps start only
		// one ending coroutine.
		if (m_playEndAnimation || !HasLoopState)
		{
			return;
		}

		m_playEndAnimation = true;

		StartCoroutine(EndImpl());
	}

	IEnumerator EndImpl()
	{
		m_animator.SetTrigger(EndTrigger);
		// Waits for the transition into OUT before measuring time. Right after SetTrigger the loop
		// state is still current, and its normalizedTime may already exceed 0.95.
		while (!m_animator.GetCurrentAnimatorStateInfo(0).IsName(EndState))
		{
			yield return null;
		}
		yield return StartCoroutine(WaitAnimationEnd());
	}

	IEnumerator WaitAnimationEnd()
	{
		while (!IsEndAnimation())
		{
			yield return null;
		}

		//余韻の0.05秒待つ
		yield return new WaitForSeconds(0.05f);
		//演出フラグをオフ
		IsPlaying = false;
	}

	void PlaySe(string seName){
		if(Singleton<SoundManager>.IsValid()){
			if(seName.StartsWith("dl_"))
				SoundManager.I.PlaySplitSE(seName);
			else
				SoundManager.I.PlaySE (seName);
		}
	}
}
