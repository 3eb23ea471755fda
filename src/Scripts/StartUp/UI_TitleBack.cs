/*
 * Plays the title background and logo animations; Update polls them and invokes m_OnAnimationEnd
 * once, on the first frame neither is playing, then clears it.
 */
using System;
using UnityEngine;

public class UI_TitleBack : MonoBehaviour {
	[SerializeField]
	private Animation m_AnimationBG;
	[SerializeField]
	private Animator m_AnimatorLogo;
	[SerializeField]
	private GameObject logoObject;

	public System.Action m_OnAnimationEnd;
	
	public GameObject LogoObject {
        get { return this.logoObject; }
	}

	public void Awake()
	{
		base.gameObject.AddComponent<MaterialDisposer>();
	}

	public bool			IsPlaying()
	{
		// The logo counts only when the Animator's GameObject carries a legacy Animation
		// component.
		return this.m_AnimationBG.isPlaying || this.m_AnimatorLogo.animation != null && this.m_AnimatorLogo.animation.isPlaying;
	}

	void Update() {
		if (this.m_OnAnimationEnd != null && !this.IsPlaying() ) {
			this.m_OnAnimationEnd();
			this.m_OnAnimationEnd = null;
		}
	}
}
