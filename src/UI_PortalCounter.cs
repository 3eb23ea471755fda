/*
 * Plays camera animations for the portal screen and drives a blur effect from their progress. Play
 * maps each Anim value to a clip name and chains its blur handler onto the caller's optional
 * callbacks. It records the choice in LastAnimationType and starts a coroutine that reports
 * normalized time every frame. In animations ramp blurSpread from 0 to 1, and out animations ramp
 * it back down and disable the blur when they finish.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UI_PortalCounter : MonoBehaviour
{
	public enum Anim
	{
		Normal_In,
		Normal_Out,
		Event_In,
		Take_0012,

		//上記のアニメーション再生が無い場合
		None,
	}

	[SerializeField]
	private Camera		m_Camera;

	[SerializeField]
	private Animation	m_AnimationCamera;

	private BlurEffect	m_Blur3d;
	/// <summary>
	/// Starts as None until Play is called.
	/// </summary>
	private Anim		m_LastAnimType = Anim.None;

	//---------------------------------------------
	#region プロパティ
	//---------------------------------------------

	/// <summary>
	/// BlurEffect
	/// </summary>
	private BlurEffect Blur3D
	{
		get
		{
			if ( m_Blur3d == null )
			{
				// Looked up once from the camera on first use and cached.
				m_Blur3d = m_Camera.GetComponent<BlurEffect>();
			}
			return m_Blur3d;
		}
	}

	public Anim LastAnimationType
	{
		get { return m_LastAnimType; }
	}

	//---------------------------------------------
	#endregion
	//---------------------------------------------

	/// <summary>
	/// カメラ有効化
	/// </summary>
	public void SetCameraActive( bool active )
	{
		m_Camera.enabled = active;
	}

	/// <summary>
	/// UI再生
	/// </summary>
	/// <param name="anim"></param>
	/// <param name="userOnUpdate"></param>
	/// <param name="userOnComplete"></param>
	public void Play( Anim anim, Action<float> userOnUpdate = null, Action userOnComplete = null )
	{
		// Empty lambdas as the base delegates let null user callbacks be added without checks,
		// since adding null leaves a delegate unchanged.
		Action<float> onUpdate = ( float ratio ) => {};
		Action onComplete = () => {};
		// Clip names as used in the Animation component; Anim.None keeps this default and adds no
		// blur handler.
		string index = "nomal";

		onUpdate += userOnUpdate;
		onComplete += userOnComplete;

		switch ( anim )
		{
			case Anim.Normal_In:
				// Blur is enabled before the clip starts so the ramp-up is visible from the first
				// frame.
				Blur3D.enabled = true;
				onUpdate += OnBlurInUpdate;
				index = "nomal";
				break;
			case Anim.Normal_Out:
				onUpdate += OnBlurOutUpdate;
				onComplete += () =>
				{ 
					// Blur is turned off only when the out clip finishes, after the spread has
					// reached 0.
					Blur3D.enabled = false;
				};
				index = "nomal_out";
				break;
			case Anim.Event_In:
				Blur3D.enabled = true;
				onUpdate += OnBlurInUpdate;
				index = "event";
				break;
			case Anim.Take_0012:
				onUpdate += OnBlurOutUpdate;
				onComplete += () =>
				{
					Blur3D.enabled = false;
				};
				index = "Take 0012";
				break;
			default:
				break;
		}

		m_LastAnimType = anim;
		PlayAnimation( m_AnimationCamera, index, onUpdate, onComplete );
	}

	/// <summary>
	/// アニメーションを再生
	/// </summary>
	/// <param name="anim"></param>
	/// <param name="index"></param>
	/// <param name="onUpdate"></param>
	/// <param name="onComplete"></param>
	private void PlayAnimation( Animation anim, string index, Action<float> onUpdate = null, Action onComplete = null )
	{
		// Play always passes non-null delegates, so its calls always take the coroutine path.
		if ( onUpdate != null || onComplete != null )
		{
			StartCoroutine( PlayAnimation_Impl( anim, index, onUpdate, onComplete ) );
		}
		else
		{
			anim.Play( index );
		}
	}

	/// <summary>
	/// アニメーションを再生（コルーチン実装）
	/// </summary>
	/// <param name="anim"></param>
	/// <param name="index"></param>
	/// <param name="onUpdate"></param>
	/// <param name="onComplete"></param>
	private IEnumerator PlayAnimation_Impl( Animation anim, string index,
		Action<float> onUpdate, Action onComplete )
	{
		if( onUpdate == null )
		{
			onUpdate = ( float val ) => {};
		}

		if( onComplete == null )
		{
			onComplete = () => {};
		}

		// 再生開始
		anim.Play( index );

		// 再生中
		while ( anim != null && anim.isPlaying )
		{
			// Reports the clip's normalized time once per frame while it plays.
			onUpdate.Invoke( anim[index].normalizedTime );
			yield return new WaitForEndOfFrame();
		}

		// 再生終了
		onUpdate.Invoke( 1 );
		onComplete.Invoke();
	}

	/// <summary>
	/// ブラー　イン開始
	/// </summary>
	/// <param name="ratio"></param>
	private void OnBlurInUpdate( float ratio )
	{
		// In ramp: blurSpread follows the ratio, 0 at the start and 1 at the end.
		Blur3D.blurSpread = ratio;
	}

	/// <summary>
	/// ブラー　アウト開始
	/// </summary>
	/// <param name="ratio"></param>
	private void OnBlurOutUpdate( float ratio )
	{
		// Out ramp is the inverse; for a ratio of 0.25 the spread is 0.75.
		Blur3D.blurSpread = 1 - ratio;
	}
}
