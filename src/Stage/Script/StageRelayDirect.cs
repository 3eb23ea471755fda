/*
 * Plays the relay hand-over in which the current user player is swapped for the next one, as a
 * chain of nested state objects. Initialize enters the first state. Each Update runs the current
 * state's OnUpdate, then GetNext: returning the state's own type stays, another type creates a
 * fresh instance and enters it, and null ends the sequence through Complete. States report
 * progress by OR-ing flags into a shared Status, which later states poll and which the completion
 * callback receives. The order runs from player swap, to camera and character animations, fade-in,
 * waiting for those animations, and fade-out.
 */
using System;
using UnityEngine;
using System.Linq;

public class StageRelayDirect
{
	public Player PrevPlayer { get; set; }
	public Player NextPlayer { get; set; }

	public Vector3 CharaAnimTargetPosition { get; set; }

	public const string StageInRelayCameraPath = "Stage/Camera/anim_cam_mapin_relay.prefab";
	CameraAnimePlayer CameraAnim;

	/// <summary>
	/// Bit flags that build up over a run; SetStatus only ever adds flags, so a flag once set stays
	/// set.
	/// </summary>
	[Flags]
	public enum Status
	{
		None = 0,
		Start = 1 << 0,
		FadeIn = 1 << 1,
		AppearPlayer = 1 << 2,
		FadeOut = 1 << 3,
		ReturnPlayer = 1 << 4,
		PrevAnimEnd = 1 << 5,
		NextAnimEnd = 1 << 6,
		NextCharaEffectEnable = 1 << 7,
	}

	public Status CurrentStatus { get { return m_Status; }}
	public bool IsBossStage { get; set; }

	System.Action<Status> m_OnComplete;

	DirectStateBase m_CurrentState = null;

	Status m_Status = Status.None;

	/// <summary>
	/// Both players are ignored; the same relay camera prefab is always returned.
	/// </summary>
	public string GetCameraAnimationPath(Player prevPlayer, Player nextPlayer)
	{
		return StageInRelayCameraPath;
	}

	public void SetStatus(Status status)
	{
		m_Status |= status;
	}

	/// <summary>
	/// Enters the first state at once, so PrevPlayer and NextPlayer are filled before Initialize
	/// returns.
	/// </summary>
	public void Initialize(bool isBossStage, System.Action<Status> onComplete)
	{
		m_OnComplete = onComplete;

		// ボス戦かどうか.
		IsBossStage = isBossStage;

		m_CurrentState = new DirectStatePreDirection();
		m_CurrentState.OnEnter(this);
	}

	public void Update()
	{
		if (m_CurrentState == null)
			return;

		// Once the fade-in has finished, a left click skips the rest of the sequence and completes
		// with whatever flags are set so far.
		if ((m_Status & Status.FadeIn) != 0 && Input.GetMouseButtonDown(0))
		{
			m_CurrentState.OnExit();
			Complete();
			m_CurrentState = null;
			return;
		}

		m_CurrentState.OnUpdate();

		var nextNode = m_CurrentState.GetNext();
		if (nextNode == null)
		{
			m_CurrentState.OnExit();
			Complete();
			m_CurrentState = null;
			return;
		}

		// Moving to a new state does not call the old state's OnExit; OnExit runs only for the
		// state that is current when the sequence ends.
		if (nextNode == m_CurrentState.GetType())
			return;
		
		m_CurrentState = (DirectStateBase)Activator.CreateInstance(nextNode);
		m_CurrentState.OnEnter(this);
	}

	/// <summary>
	/// Restores and removes the camera animation before reporting, then drops the player
	/// references.
	/// </summary>
	void Complete()
	{
		DestroyCamera();
		if (m_OnComplete != null)
			m_OnComplete(m_Status);
		PrevPlayer = null;
		NextPlayer = null;
	}

	public void DestroyCamera()
	{
		if (CameraAnim != null)
		{
			// Puts the camera back to its earlier transform before the animation component is
			// destroyed.
			CameraAnim.ReturnBackCameraTransform();
			UnityEngine.Object.Destroy(CameraAnim);
			CameraAnim = null;
		}
	}

	#region DirectState
	class DirectStatePreDirection : DirectStateBase
	{
		public override void OnEnter(StageRelayDirect owner)
		{
			base.OnEnter(owner);

			Player prevPlayer = Singleton<CharacterManager>.I.myChara as Player;
			int currentPlayerIndex = Singleton<CharacterManager>.I.GetUserPlayerIndex(prevPlayer);
			// The next player wraps around the user players; for example, with 3 players, index 2
			// hands over to index 0.
			int nextPlayerIndex = (currentPlayerIndex + 1) % Singleton<CharacterManager>.I.UserPlayersCount;
			Singleton<InGameManager>.I.InGameUI.playerInfos[prevPlayer.PlayerSlotNo].SetRelayClear();
			Player nextPlayer = Singleton<CharacterManager>.I.GetPlayer(nextPlayerIndex);
			// With no next player, nothing is swapped, but the owner still records a null
			// NextPlayer, which StartDirection checks.
			if (nextPlayer != null)
			{
				Singleton<InGameManager>.I.PreReturnPlayer(prevPlayer);
				var controller = prevPlayer.controller as UserController;
				if (controller != null)
				{
					controller.ResetCharge (false);
				}
				Singleton<InGameManager>.I.InGameUI.PlayAppearMyChara(nextPlayer, 0.0f);	// 下向き時のアニメ開始ディレイが有効だと入れ替え演出時にフェードインが終了してしまう事象対策として0.0f
				Singleton<CharacterManager>.I.myChara = nextPlayer;
				// The incoming player appears where the outgoing one stood, loses its controller,
				// and has its status effects hidden until PostDirection turns them back on.
				nextPlayer.myTransform.position = prevPlayer.myTransform.position;
				nextPlayer.gameObject.SetActive(true);
				GameObject.Destroy(nextPlayer.controller);
				nextPlayer.OnCompleteCharaChangeApper(prevPlayer, false, false);
				nextPlayer.OnAppear();
				if (prevPlayer.unit.Card.WeaponType == Refer.WeaponType.Orb)
					prevPlayer.ChaingeSubWeaponType(0);
				// 2016/08/25 PlayerStatusの表示がおかしくなるのでリレーでプレイヤーを乗り換えるときにステータス類をすべて解除する.
				prevPlayer.RemoveStatusAll();
				prevPlayer.RemovePassiveSkill((int)PassiveSkill.ClearType.CharacterSwitching);
                prevPlayer.TimerUpParam.ResetTimer(prevPlayer);
				nextPlayer.SetActiveAllCharacterStatusEffect(false);
			}
			owner.PrevPlayer = prevPlayer;
			owner.NextPlayer = nextPlayer;
		}

		public override System.Type GetNext()
		{
			// Waits until the stage manager is in the state whose ID is 2 and that stage-in
			// reports StartComplete; in any other case it stays in this state.
			if (Singleton<StageManager>.I.StateContext != null &&
				Singleton<StageManager>.I.StateContext.CurrentState.GetID() == 2)
			{
				var stateStageIn = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageIn;
				if (!stateStageIn.StartComplete)
				{
					return GetType();
				}
			}
			else
			{
				return GetType();
			}
			return typeof(DirectStateStartDirection);
		}
	}

	class DirectStateStartDirection : DirectStateBase
	{
		bool m_IsSuccess = false;

		public override void OnEnter(StageRelayDirect owner)
		{
			base.OnEnter(owner);

			// The camera animation is set up only when there is a next player and the prefab
			// instantiates; m_IsSuccess records that both held.
			if (m_Owner.NextPlayer != null)
			{
				owner.CameraAnim = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();

				var cameraAnimePath = owner.GetCameraAnimationPath(m_Owner.PrevPlayer, m_Owner.NextPlayer);
				var cameraAnime = UnityEngine.GameObject.Instantiate(Singleton<ResourceManager>.I.Load(cameraAnimePath)) as GameObject;
				if (cameraAnime != null)
				{
					cameraAnime.transform.parent = owner.NextPlayer.myTransform;
					owner.CameraAnim.IsAutoDestroy = false;
					owner.CameraAnim.SetAnim(cameraAnime);
					owner.CameraAnim.Play();
					
					m_IsSuccess = true;
				}
			}

			// The outgoing player plays its floor-out relay action without returning to idle.
			// PrevAnimEnd is set when the current action name ends in "_l" or is empty.
			var prevAnimName = Singleton<InGameManager>.I.generate.GetRelayActionName(m_Owner.PrevPlayer.unit.Card.cId, QuestGenerateModel.RelayQuestAction.FloorOutActionIndex);
			var prevActionState = m_Owner.PrevPlayer.PlayActionPath(prevAnimName, Character.ActingActionMode.IsCancelable, true);
			prevActionState.isChangeIdleAfterAction = false;
			prevActionState.onChangeCurrentAction = animName =>
			{
				if (animName.EndsWith("_l") || string.IsNullOrEmpty(animName))
				{
					m_Owner.SetStatus(Status.PrevAnimEnd);
				}
			};

			if (m_Owner.NextPlayer == null)
				return;
			string nextAnimName = Singleton<InGameManager>.I.generate.GetRelayActionName(m_Owner.NextPlayer.unit.Card.cId, QuestGenerateModel.RelayQuestAction.FloorInActionIndex);
			var nextActionState = m_Owner.NextPlayer.PlayActionPath(nextAnimName, Character.ActingActionMode.IsCancelable, true);
			nextActionState.isChangeIdleAfterAction = false;
			
			nextActionState.onChangeCurrentAction = animName =>
			{
				if (animName.EndsWith("_l") || string.IsNullOrEmpty(animName))
				{
					m_Owner.SetStatus(Status.NextAnimEnd);
				}
			};
		}

		int m_FrameCount = 0;
		System.Type m_NextType = null;
		/// <summary>
		/// m_NextType is set on the second OnUpdate, so this state lasts at least two Updates,
		/// giving the camera animation a frame to start.
		/// </summary>
		public override void OnUpdate()
		{
			if (m_FrameCount >= 1)
			{
				m_NextType = typeof(DirectStateFadeIn);
			}
			m_FrameCount++;
		}

		public override System.Type GetNext()
		{
			if (m_NextType == null)
				return GetType();

			// If the camera animation could not be set up, the sequence ends here with no fade and
			// without the Start flag.
			if (m_IsSuccess == false)
				return null;

			m_Owner.SetStatus(Status.Start);

			return typeof(DirectStateFadeIn);
		}
	}

	class DirectStateFadeIn : DirectStateBase
	{
		System.Type m_NextType = typeof(DirectStateFadeIn);
		
		public override void OnEnter(StageRelayDirect owner)
		{
			base.OnEnter(owner);

			if (m_Owner.IsBossStage)
			{
				// ボス戦は黒でフェード.
				Singleton<TransitionManager>.I.ColorIn(Color.black, 0.0f, 0.5f, null, () => OnCompleteFadeIn());
			}
			else
			{
				// 通常クエストはフィルタでフェード.
				Singleton<TransitionManager>.I.CrossFadeIn(0.0f, 0.5f, null, () => OnCompleteFadeIn());
			}
		}

		void OnCompleteFadeIn()
		{
			m_Owner.SetStatus(Status.FadeIn);
			m_NextType = typeof(DirectStateWaitDirection);
		}

		/// <summary>
		/// Stays in this state until the fade callback swaps m_NextType to the wait state.
		/// </summary>
		public override System.Type GetNext()
		{
			return m_NextType;
		}
	}

	class DirectStateWaitDirection : DirectStateBase
	{
		float m_LastWaitTime = 1.0f;
		InGameManager.RankingInfo m_SelfRankInfo = null;

		/// <summary>
		/// Advances only when the camera animation is active and no longer playing, and both
		/// character animations have flagged their end.
		/// </summary>
		public override System.Type GetNext()
		{
			// カメラアニメがPlay状態か、
			if (m_Owner.CameraAnim.IsActive() == false)
				return GetType();
			// もしくは前プレイヤー、次プレイヤーのアニメーションが終了していない場合は、
			// フラグが立つまでループ.
			if (m_Owner.CameraAnim.IsPlaying() == true)
				return GetType();
			if ((m_Owner.m_Status & Status.PrevAnimEnd) == 0)
				return GetType();
			if ((m_Owner.m_Status & Status.NextAnimEnd) == 0)
				return GetType();

			// 次クエストのランキング情報を、入れ替わり前プレイヤーのランキング情報に置き換える.
			if (Singleton<InGameManager>.I.IsTournament && m_SelfRankInfo == null)
			{
				// The first non-ghost ranking entry is taken as the player's own, and is looked up
				// once.
				m_SelfRankInfo = Singleton<InGameManager>.I.tornamentInfo.rankingInfoList
					.Where(o => !o.IsGhost).First();
			}
			// 他人の順位変動演出のせいで順位変動してない可能性があるので他の順位変動があった場合は演出が終わるまで次の状態に遷移しない
			// 順位変動アニメーションが終わるまで時間がかかるのでファードアウトしないようにLastWaitTime経過したら遷移許可する
			if (m_SelfRankInfo != null && m_SelfRankInfo.currentRank != m_SelfRankInfo.prevRank)
			{
				if (m_LastWaitTime >= 0.0f)
				{
					m_LastWaitTime -= Time.deltaTime;
					return GetType();
				}
			}

			return typeof(DirectStatePostDirection);
		}

		public override void OnExit()
		{
			// Returns the incoming player to idle when the sequence ends in this state.
			m_Owner.NextPlayer.Idle(false);
			base.OnExit();
		}
	}

	class DirectStatePostDirection : DirectStateBase
	{
		bool m_IsCompleteFadeOut = false;

		float m_WaitTimer = 0.3f;

		public override void OnEnter(StageRelayDirect owner)
		{
			base.OnEnter(owner);

			// Returns the outgoing player, shows the incoming player's status effects again, then
			// fades out from white over 0.3 s.
			m_Owner.PrevPlayer.OnCompleteCharaChangeReturn(true);
			m_Owner.NextPlayer.SetActiveAllCharacterStatusEffect(true);
			m_Owner.SetStatus(Status.NextCharaEffectEnable);
			Singleton<TransitionManager>.I.ColorOut(Color.white, 0.0f, 0.3f, null, () => OnCompleteFadeOut());
		}
		
		void OnCompleteFadeOut()
		{
			m_IsCompleteFadeOut = true;
			if (m_Owner != null && m_Owner.NextPlayer != null)
				m_Owner.NextPlayer.Idle(false);
		}

		public override System.Type GetNext()
		{
			if (m_IsCompleteFadeOut == false)
				return GetType();

			// After the fade-out, waits about 0.3 s more before returning null, which ends the
			// sequence.
			if (m_WaitTimer >= 0.0f)
			{
				m_WaitTimer -= Time.deltaTime;
				return GetType();
			}

			return null;
		}
	}

	class DirectStateBase
	{
		protected StageRelayDirect m_Owner;
		public virtual void OnEnter(StageRelayDirect owner)
		{
			m_Owner = owner;
		}
		
		public virtual void OnUpdate()
		{
		}
		
		/// <summary>
		/// The default names the base class itself, so a subclass that does not override this would
		/// be replaced by a plain base state.
		/// </summary>
		public virtual System.Type GetNext()
		{
			return typeof(DirectStateBase);
		}
		
		/// <summary>
		/// Clears the owner reference, so the OnCompleteFadeOut null check can see an exited state.
		/// </summary>
		public virtual void OnExit()
		{
			m_Owner = null;
		}
	}
	#endregion
}
