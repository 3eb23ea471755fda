/*
 * A switch that, once valid, stays on for limitTime seconds of 3D time and then invalidates
 * itself. The base logic calls OnLogicChange, which sends a valid state to SwitchOn and an invalid
 * one to SwitchOff. Each of these resets onTime and starts a coroutine that swaps the sand
 * objects, the sand shaders and the _WhiteRate tween; SwitchOn also starts the countdown sound
 * loop. Update and IsOn share onTime and limitTime, and Awake must run before any sand helper
 * because it finds the sand objects. Clearing enableChangeValid turns every hit into a guard
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 砂時計スイッチ
/// </summary>
public class HourglassSwitch : AttackSwitchBase
{
	private const string ANIM_PARAM_TURN_OVER = "TurnOver";

	private const float ANIM_LENGTH_TURN_OVER = 1.25f;

	/// <summary>
	/// Seconds counted since the switch turned on; Update adds 3D delta time while IsOn holds, and
	/// both SwitchOn and SwitchOff reset it to zero.
	/// </summary>
	[SerializeField]
	private float onTime = 0f;

	/// <summary>
	/// Seconds the switch stays on; Start overwrites it from the quest switch data when baseData is
	/// a switch record, and it also sets the length of the fade-out tween.
	/// </summary>
	[SerializeField]
	private float limitTime = 0f;

	[SerializeField]
	private Animator animator = null;

	[SerializeField]
	private GameObject sandIdle = null;

	[SerializeField]
	private GameObject sandStart = null;

	[SerializeField]
	private GameObject sandStart2 = null;

	[SerializeField]
	private GameObject sandEnd = null;

	[SerializeField]
	private GameObject sandEnd2 = null;

	/// <summary>
	/// Renderers under all five sand objects, gathered in Awake; only these get their shader
	/// swapped between the additive and opaque variants.
	/// </summary>
	[SerializeField]
	private Renderer[] sandRenders = null;

	[SerializeField]
	private Shader sandLightShader = null;

	[SerializeField]
	private Shader sandDefaultShader = null;

	private EffectController guardEffect = null;

	/// <summary>
	/// While false, every hit plays the guard effect instead of reaching the base hit handling, so
	/// attacks cannot change the switch.
	/// </summary>
	public bool enableChangeValid = true;

	/// <summary>
	/// スイッチが入っているかどうか
	/// </summary>
	public bool IsOn()
	{
		// On means valid and within the limit. With limitTime 10 it stays on through onTime 10.0
		// and turns off on the first frame onTime exceeds 10; a limit of 0 still counts as on
		// until the first Update adds time.
		if (!IsValid)
		{
			return false;
		}
		if (limitTime >= onTime)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Objectの初期設定
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
		// Each path must exist under this object; Transform.Find returns null for a missing child,
		// and reading gameObject from that null throws.
		sandIdle = myTransform.Find("sand/idle_sand").gameObject;
		sandStart = myTransform.Find("sand/start_sand").gameObject;
		sandStart2 = myTransform.Find("sand/start_sand_DUP2").gameObject;
		sandEnd = myTransform.Find("sand/end_sand").gameObject;
		sandEnd2 = myTransform.Find("sand/end_sand_DUP1").gameObject;
		List<Renderer> list = new List<Renderer>();
		list.AddRange(sandIdle.GetComponentsInChildren<Renderer>());
		list.AddRange(sandStart.GetComponentsInChildren<Renderer>());
		list.AddRange(sandStart2.GetComponentsInChildren<Renderer>());
		list.AddRange(sandEnd.GetComponentsInChildren<Renderer>());
		list.AddRange(sandEnd2.GetComponentsInChildren<Renderer>());
		sandRenders = list.ToArray();
		// Resources.Load returns null when no asset is at the path, and the as-cast also yields
		// null for a non-shader asset.
		sandLightShader = Resources.Load("Common/Shaders/StageObjectAdd", typeof(Shader)) as Shader;
		sandDefaultShader = Resources.Load("Common/Shaders/StageObjectOpa", typeof(Shader)) as Shader;
		SetupSandForIdle();
	}

	protected override void Start()
	{
		base.Start();
		InGameManager.Switch @switch = baseData as InGameManager.Switch;
		if (@switch != null)
		{
			limitTime = @switch.limitTime;
		}
		// Only a switch that is still valid after base.Start and within its limit is validated;
		// every other case is invalidated.
		if (IsOn())
		{
			Validate();
		}
		else
		{
			Invalidate();
		}
	}

	protected override void Update()
	{
		base.Update();
		if (IsOn())
		{
			// Time is counted only while the switch is on, and the first frame past the limit
			// hands it off through Invalidate.
			onTime += Singleton<TimeManager>.I.DeltaTime3D;
			if (limitTime < onTime)
			{
				Invalidate();
			}
		}
	}

	protected override void OnLogicChange()
	{
		// Each change of the base logic state starts the matching animation sequence.
		if (IsValid)
		{
			SwitchOn();
		}
		else
		{
			SwitchOff();
		}
	}

	private void SetupSandForIdle()
	{
		sandIdle.SetActive(true);
		sandStart.SetActive(false);
		sandStart2.SetActive(false);
		sandEnd.SetActive(false);
		sandEnd2.SetActive(false);
	}

	private void SetupSandForStart1()
	{
		sandIdle.SetActive(false);
		sandStart.SetActive(true);
		sandStart2.SetActive(true);
		sandEnd.SetActive(false);
		sandEnd2.SetActive(false);
	}

	private void SetupSandForStart2()
	{
		sandIdle.SetActive(false);
		sandStart.SetActive(false);
		sandStart2.SetActive(false);
		sandEnd.SetActive(true);
		sandEnd2.SetActive(true);
	}

	private void SetupSandForDisable()
	{
		sandIdle.SetActive(false);
		sandStart.SetActive(false);
		sandStart2.SetActive(false);
		sandEnd.SetActive(false);
		sandEnd2.SetActive(false);
	}

	private void PlayTurnOver()
	{
		animator.SetBool("TurnOver", true);
	}

	private void StopTurnOver()
	{
		animator.SetBool("TurnOver", false);
	}

	private void SwitchOff()
	{
		// Reopens the switch to targeting and attacks so it can be pressed again.
		IsTargetable = true;
		IsAttackable = true;
		onTime = 0f;
		// The coroutine is started by its name string, so the method must keep the name
		// PlaySwitchOff.
		StartCoroutine("PlaySwitchOff");
	}

	private IEnumerator PlaySwitchOff()
	{
		// Order: silence the countdown, restore the opaque shader and remove the whitening, hide
		// all sand, then after 0.1 s drop the flip animation, and 0.3 s later show the idle sand
		// again.
		Singleton<SoundManager>.I.StopSELoop();
		SetupSandDefaultShader();
		OnUpdateColor(0f);
		SetupSandForDisable();
		yield return new WaitForSeconds(0.1f);
		StopTurnOver();
		yield return new WaitForSeconds(0.3f);
		SetupSandForIdle();
	}

	private void SwitchOn()
	{
		// Not targetable or attackable while running, so hits cannot retrigger it until SwitchOff.
		IsTargetable = false;
		IsAttackable = false;
		onTime = 0f;
		StartCoroutine("PlaySwitchOn");
	}

	private IEnumerator PlaySwitchOn()
	{
		PlayTurnOver();
		SetupSandForStart1();
		// Whitens every _WhiteRate material from 0 to 1 over 1.25 s while the flip plays; the
		// countdown sound starts only after this wait.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdate", "OnUpdateColor", "oncomplete", "OnCompleteColor", "time", 1.25f));
		SetupSandLightShader();
		yield return new WaitForSeconds(1.25f);
		StartCoroutine("PlaySwithOnSound");
		// Fades the white back to 0 over the whole limitTime with easeInQuart, so little changes
		// early and most of the fade happens near the end.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdate", "OnUpdateColor", "oncomplete", "OnCompleteColor", "time", limitTime, "easetype", iTween.EaseType.easeInQuart));
		// The sand switches to its end objects halfway through; with limitTime 10 that is 5 s
		// after the 1.25 s flip, or 6.25 s after SwitchOn.
		float waitTime = limitTime / 2f;
		yield return new WaitForSeconds(waitTime);
		SetupSandForStart2();
	}

	private IEnumerator PlaySwithOnSound()
	{
		// Every 1.8 s plays one count sound picked by the remaining time: above 4 s count01, above
		// 2 s up to 4 s count02, and 2 s or less count03. With limitTime 10 and onTime 7, leftTime
		// is 3 and count02 plays. The loop ends once IsOn turns false.
		while (IsOn())
		{
			float leftTime = limitTime - onTime;
			if (leftTime <= 2f)
			{
				Singleton<SoundManager>.I.StopSELoop();
				Singleton<SoundManager>.I.Play(SoundManager.SE.Hourglass_count03, false, 0f);
			}
			else if (leftTime <= 4f)
			{
				Singleton<SoundManager>.I.StopSELoop();
				Singleton<SoundManager>.I.Play(SoundManager.SE.Hourglass_count02, false, 0f);
			}
			else
			{
				Singleton<SoundManager>.I.StopSELoop();
				Singleton<SoundManager>.I.Play(SoundManager.SE.Hourglass_count01, false, 0f);
			}
			yield return new WaitForSeconds(1.8f);
		}
		Singleton<SoundManager>.I.StopSELoop();
	}

	/// <summary>
	/// Empty handler named as the tweens' oncomplete callback.
	/// </summary>
	private void OnCompleteColor()
	{
	}

	private void OnUpdateColor(float value)
	{
		// Walks every child renderer, not just sandRenders, and sets _WhiteRate only on materials
		// that declare it; renderer.materials returns per-renderer instances, so shared materials
		// are left untouched.
		Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			Material[] materials = renderer.materials;
			Material[] array = materials;
			foreach (Material material in array)
			{
				if (material.HasProperty("_WhiteRate"))
				{
					material.SetFloat("_WhiteRate", value);
				}
			}
		}
	}

	private void SetupSandLightShader()
	{
		Renderer[] array = sandRenders;
		foreach (Renderer renderer in array)
		{
			// renderer.material makes a per-renderer instance, so the swap affects only this
			// switch's sand.
			renderer.material.shader = sandLightShader;
		}
	}

	private void SetupSandDefaultShader()
	{
		Renderer[] array = sandRenders;
		foreach (Renderer renderer in array)
		{
			renderer.material.shader = sandDefaultShader;
		}
	}

	protected override void HitReaction(Collider collider)
	{
		// Both HitReaction overloads share this gate.
		if (!enableChangeValid)
		{
			PlayGuardEffect();
		}
		else
		{
			base.HitReaction(collider);
		}
	}

	protected override void HitReaction(AttackCollision ac)
	{
		if (!enableChangeValid)
		{
			PlayGuardEffect();
		}
		else
		{
			base.HitReaction(ac);
		}
	}

	private void PlayGuardEffect()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0f);
		// Any guard effect still alive is destroyed first, so the switch holds at most one.
		if (guardEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(guardEffect, true);
			guardEffect = null;
		}
		guardEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, base.transform);
		guardEffect.LocalScale = Vector3.one;
	}
}
