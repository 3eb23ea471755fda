/*
 * A breakable door that disables its box collider and sets the animator's "isBreak" flag after the
 * base death runs. It plays the wood break effect and the box sound.
 */
using UnityEngine;

public class BreakableDoor : BreakableObjectBase
{
	protected BoxCollider boxCollider;

	protected override void Awake()
	{
		base.Awake();
		boxCollider = GetComponent<BoxCollider>();
		animator = GetComponent<Animator>();
	}

	public override void Death ()
	{
		base.Death ();
		boxCollider.enabled = false;
		if(animator != null)
		{
			animator.SetBool("isBreak", true);
		}
	}

	public override void PlayBreakEffect()
	{
		Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakWood, myTransform);
	}

	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.box, false, 0.0f);
	}
}
