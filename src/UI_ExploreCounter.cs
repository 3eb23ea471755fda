/*
 * Plays named clips on a camera Animation and ties a BlurEffect's blurSpread to clip progress.
 * Play maps each Anim value to a clip name and chains update and complete callbacks. The In
 * animations enable blur and ramp the spread from 0 to 1. The Out-style ones ramp it from 1 to 0
 * and disable blur once the clip ends. Progress is reported by a coroutine, so this component must
 * stay active while a clip plays.
 */
using System;
using System.Collections;
using UnityEngine;

public class UI_ExploreCounter : MonoBehaviour
	{
		public enum Anim {
			Normal_In,
			Normal_Out,
			Event_In,
			Take_0012,
		}

		[SerializeField] private Camera m_Camera;
		[SerializeField] private Animation m_AnimationCamera;

		private BlurEffect m_Blur3d;

		/// <summary>
		/// Fetched lazily from m_Camera on first use, then cached.
		/// </summary>
		private BlurEffect Blur3D {
			get {
				if (m_Blur3d == null) {
					m_Blur3d = m_Camera.GetComponent<BlurEffect>();
				}
				return m_Blur3d;
			}
		}

		//	カメラの表示切替
		public void SetCameraActive(bool active) {
			m_Camera.enabled = active;
		}

		public void Play(Anim anim, Action<float> userOnUpdate = null, Action userOnComplete = null) {
			// Starting from empty delegates lets user callbacks be added with += even when null.
			// Because both delegates are non-null here, PlayAnimation always takes the coroutine
			// path.
			var onUpdate = new Action<float>((ratio) => { });
			var onComplete = new Action(() => { });
			var index = "nomal";
			onUpdate += userOnUpdate;
			onComplete += userOnComplete;

			switch (anim) {
			case Anim.Normal_In:
				Blur3D.enabled = true;
				onUpdate += OnBlurInUpdate;
				index = "nomal";
				break;
			case Anim.Normal_Out:
				onUpdate += OnBlurOutUpdate;
				onComplete += () => {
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
				onComplete += () => {
					Blur3D.enabled = false;
				};
				index = "Take 0012";
				break;
			}

			PlayAnimation(m_AnimationCamera, index, onUpdate, onComplete);
		}


		void PlayAnimation(Animation anim, string index, Action<float> onUpdate = null, Action onComplete = null)
		{
			if (onUpdate != null || onComplete != null) {
				StartCoroutine(PlayAnimation_Impl(anim, index, onUpdate, onComplete));
			} else {
				anim.Play(index);
			}
		}

		/// <summary>
		/// Reports normalizedTime once per frame while the clip plays, then forces a final 1.0 so
		/// the blur lands on its end value. If anim is destroyed mid-clip, the loop exits and the
		/// final callbacks still run.
		/// </summary>
		IEnumerator PlayAnimation_Impl(Animation anim, string index, Action<float> onUpdate, Action onComplete)
		{
			if (onUpdate == null) { onUpdate = (val) => { }; }
			if (onComplete == null) { onComplete = () => { }; }

			anim.Play(index);

			while(anim != null && anim.isPlaying) {
				onUpdate(anim[index].normalizedTime);
				yield return new WaitForEndOfFrame();
			}

			onUpdate(1.0f);
			onComplete();
		}

		void OnBlurInUpdate(float ratio) {
			Blur3D.blurSpread = ratio;
		}

		/// <summary>
		/// Example: ratio 0.25 gives a spread of 0.75.
		/// </summary>
		void OnBlurOutUpdate(float ratio) {
			Blur3D.blurSpread = 1.0f - ratio;
		}
	}
