/*
 * Extends the generic UI stack with portal behaviour around each transition. A frontal collider on
 * the ViewManager is turned on before and off after, the header and footer menu state is
 * snapshotted and reapplied, a Change can fade to black and back, and a requested background
 * counter animation is played. Initialize must run before the first queued request is processed,
 * because every hook uses the manager, counter and activator it sets. ChangeUI chooses between a
 * Change and a stacked modal; the fade and background flags only affect the Change path.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CoopPortal
{
	public class PortalUIStacker : UIStacker
	{
			/// <summary>
		/// ポータル内での共通UIの表示設定変更用クラス.
		/// 表示されたUIの状況により、共通UIの表示設定を適切に変える役割があります。
		/// </summary>
		public class CommonUIActivator
		{
			private bool m_IsHeaderActive;
			private bool m_IsFooterActive;

			/// <summary>
			/// Snapshots the current top and bottom menu state at the start of each transition;
			/// SetHeaderEnable and SetFooterEnable, called before Reflect, override the snapshot,
			/// so a view can change the menus during its Show.
			/// </summary>
			public void Reset()
			{
				this.m_IsHeaderActive = Singleton<OutGameManager>.I.Menu.IsActiveTopMenu();
				this.m_IsFooterActive = Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu();
			}

			public void SetHeaderEnable(bool isActive)
			{
				this.m_IsHeaderActive = isActive;
			}

			public void SetFooterEnable(bool isActive)
			{
				this.m_IsFooterActive = isActive;
			}

			public void Reflect()
			{
				if (!Singleton<OutGameManager>.IsValid())
				{
					return;
				}

				if (this.m_IsHeaderActive)
				{
					Singleton<OutGameManager>.I.Menu.OpenTopMenu();
				}
				else
				{
					Singleton<OutGameManager>.I.Menu.CloseTopMenu();
				}
				if (this.m_IsFooterActive)
				{
					Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
				}
				else
				{
					Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
				}
			}
		}

		private ViewManager m_Manager;

		private UI_PortalCounter m_PortalCounter;

		private bool m_IsRequestFade;

		private bool m_IsFadeOut;

		private PortalUIStacker.CommonUIActivator m_CommonActivator;

		/// <summary>
		/// Consumed and reset to None by _BackgroundAnimation, so a request applies to one
		/// transition only.
		/// </summary>
		private UI_PortalCounter.Anim m_RequestBGAnimType = UI_PortalCounter.Anim.None;

		private bool m_IsBGActive = true;

		public PortalUIStacker.CommonUIActivator CommonActivator
		{
			get
			{
				return this.m_CommonActivator;
			}
		}

		public static PortalUIStacker Create(Transform parent)
		{
			return UIStacker.Create<PortalUIStacker>(parent);
		}

		public void Initialize(ViewManager manager, UI_PortalCounter portalCounter)
		{
			this.m_Manager = manager;
			this.m_PortalCounter = portalCounter;
			this.m_CommonActivator = new PortalUIStacker.CommonUIActivator();
		}

		/// <summary>
		/// For stackable requests isFade and isBGActive are not stored, since the modal path never
		/// fades or toggles the counter.
		/// </summary>
		public void ChangeUI<T>(string prefabPath, object param, UI_PortalCounter.Anim bgAnimType = UI_PortalCounter.Anim.None, Action onComplete = null, bool isFade = false, bool isBGActive = true, bool isStackable = false)
		{
			this.m_RequestBGAnimType = bgAnimType;
			// 積み重ね可能なら、今のUIを残したまま上に積む
			if (isStackable)
			{
				this.OpenModal<T>(prefabPath, param, onComplete);
				return;
			}
			this.m_IsRequestFade = isFade;
			this.m_IsBGActive = isBGActive;
			this.Change<T>(prefabPath, param, onComplete);
		}

		public void OpenModalWithBGAnimation<T>(string prefabPath, object param, UI_PortalCounter.Anim bgAnimType = UI_PortalCounter.Anim.None, Action onComplete = null)
		{
			this.m_RequestBGAnimType = bgAnimType;
			this.OpenModal<T>(prefabPath, param, onComplete);
		}

		protected override void OnCreateUI(IStackableUI ui)
		{
			var view = ui as IView;
			if (view == null)
			{
				return;
			}

			this.m_Manager.SetupView(view);
		}

		protected override void OnDestroyUI(IStackableUI ui)
		{
			var view = ui as IView;
			if (view == null)
			{
				return;
			}

			this.m_Manager.Unregister(view);

			var component = ui as Component;
			if (ui == null)
			{
				return;
			}

			UnityEngine.Object.Destroy(component.gameObject);
		}

		protected override IEnumerator OnPreChange()
		{
			this.OnPreCommon();
			yield return StartCoroutine(FadeOut());
		}

		private IEnumerator FadeOut()
		{
			if (!this.m_IsRequestFade)
			{
				yield break;
			}
			// The request is cleared first, so the next Change fades only if asked again.
			this.m_IsRequestFade = false;

			if (!Singleton<TransitionManager>.IsValid())
			{
				yield break;
			}
			
			// シネマチックやカットインが終わるのを待つ
			var timer = 0f;
			// Waits up to about 1.5 seconds of frame time for the transition manager to be idle;
			// if it stays busy, the fade is skipped and m_IsFadeOut stays false, so FadeIn does
			// nothing either.
			while (timer <= 1.5f)
			{
				var canTransition = !Singleton<TransitionManager>.I.IsBusy && !Singleton<TransitionManager>.I.IsCrossFading;
				if (canTransition)
				{
					break;
				}

				timer += Time.deltaTime;
				yield return null;
			}

			if (timer > 1.5f)
			{
				yield break;
			}

			var isFinished = false;
			var info = new TransitionManager.TransitionInfo
			{
				color = Color.black,
				time = 0.5f,
				onComplete = () => isFinished = true,
			};
			Singleton<TransitionManager>.I.ColorOut(info);
			// Tells FadeIn that the screen was faded out and must be faded back in.
			this.m_IsFadeOut = true;
			while (!isFinished)
			{
				yield return null;
			}
		}

		protected override IEnumerator OnChangeTo()
		{
			if (this.m_IsBGActive)
			{
				this.m_PortalCounter.gameObject.TrySetActive(true);
				yield return StartCoroutine(this._BackgroundAnimation());
			}
			else
			{
				this.m_PortalCounter.gameObject.TrySetActive(false);
			}
		}

		private IEnumerator _BackgroundAnimation()
		{
			// Plays only when an animation was requested and it differs from the last one the
			// counter played; for example, requesting the type already shown skips straight to the
			// reset.
			var isNeedAnimation = (this.m_RequestBGAnimType != UI_PortalCounter.Anim.None) && !(this.m_PortalCounter.LastAnimationType == this.m_RequestBGAnimType);
			if (isNeedAnimation)
			{
				var isFinished = false;
				this.m_PortalCounter.Play(this.m_RequestBGAnimType, null, () => isFinished = true);
				while (!isFinished)
				{
					yield return null;
				}
			}
			this.m_RequestBGAnimType = UI_PortalCounter.Anim.None;
		}

		protected override IEnumerator OnPostChange()
		{
			yield return StartCoroutine(FadeIn());

			this.OnPostCommon();
		}

		private IEnumerator FadeIn()
		{
			if (!this.m_IsFadeOut)
			{
				yield break;
			}
			this.m_IsFadeOut = false;

			if (!Singleton<TransitionManager>.IsValid())
			{
				yield break;
			}

			// シネマチックやカットインが終わるのを待つ
			var timer = 0f;
			// Same wait as FadeOut; on timeout ColorIn is not called.
			while (timer <= 1.5f)
			{
				var canTransition = !Singleton<TransitionManager>.I.IsBusy && !Singleton<TransitionManager>.I.IsCrossFading;
				if (canTransition)
				{
					break;
				}

				timer += Time.deltaTime;
				yield return null;
			}

			if (timer > 1.5f)
			{
				yield break;
			}

			var isFinished = false;
			var info = new TransitionManager.TransitionInfo
			{
				color = Color.black,
				time = 0.5f,
				onComplete = () => isFinished = true,
			};
			Singleton<TransitionManager>.I.ColorIn(info);
			while (!isFinished)
			{
				yield return null;
			}
		}

		protected override IEnumerator OnPreOpenModal()
		{
			this.OnPreCommon();
			yield break;
		}
		/// <summary>
		/// Opening a modal plays the background animation, but closing one does not, because
		/// OnCloseToModal is not overridden.
		/// </summary>
		protected override IEnumerator OnOpenToModal()
		{
			yield return StartCoroutine(this._BackgroundAnimation());
		}
		protected override IEnumerator OnPostOpenModal()
		{
			this.OnPostCommon();
			yield break;
		}

		protected override IEnumerator OnPreCloseModal()
		{
			this.OnPreCommon();
			yield break;
		}
		protected override IEnumerator OnPostCloseModal()
		{
			this.OnPostCommon();
			yield break;
		}

		/// <summary>
		/// Runs at the start of every change, modal open and modal close. It is paired with
		/// OnPostCommon at the end, which turns the collider off and applies the menu state
		/// gathered since Reset.
		/// </summary>
		private void OnPreCommon()
		{
			this.m_Manager.SetFrontalCollider(true);
			this.m_CommonActivator.Reset();
		}

		private void OnPostCommon()
		{
			this.m_Manager.SetFrontalCollider(false);
			this.m_CommonActivator.Reflect();
		}
	}
}
