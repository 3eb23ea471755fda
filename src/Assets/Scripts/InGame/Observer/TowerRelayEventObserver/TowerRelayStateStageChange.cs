/*
 * Plays the direction between tower stages. The first stage only advances the floor, and only for
 * time attacks, then completes at once. Later stages run a StageRelayDirect, ticked from Update,
 * and play the BGM. The direction's callback finishes any leftover steps, advances the floor and
 * calls Complete, which sets the idle state that Update then returns.
 */
using UnityEngine;

public class TowerRelayStateStageChange : StateBaseWithoutOwner
{
	protected IState m_NextState;
	protected StageRelayDirect m_RelayDirection;
	
	public TowerRelayStateStageChange()
	{
	}

	// ステートID取得
	public override int GetID()
	{
		return (int)TowerRelayEventObserver.StateId.StageChange;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		if (Singleton<StageManager>.I.IsFirstStage == false)
		{
			PlayRelayChangeCharacter();
		}
		else
		{
			PlayFirstStageStart();
		}
	}

	public override IState Update()
	{
		if (m_RelayDirection != null)
		{
			m_RelayDirection.Update();
		}

		if (m_NextState != null)
		{
			return m_NextState;
		}

		return this;
	}


	// 初回ステージ開始
	protected virtual void PlayFirstStageStart()
	{
		if (Singleton<InGameManager>.I.IsTowerTimeAttack)
		{
			Singleton<InGameManager>.I.UpdateTowerAttackFloor(Singleton<InGameManager>.I.TowerAttackFloorLevel + 1);
		}

		Complete();
	}

	// 中継時キャラ切り替え
	protected virtual void PlayRelayChangeCharacter()
	{
		m_RelayDirection = new StageRelayDirect();
		m_RelayDirection.Initialize(Singleton<StageManager>.I.IsBossMap(), OnCompleteRelayDirect);
		Singleton<StageManager>.I.PlayBGM();
	}

	/// <summary>
	/// Each step whose flag is not set in status is performed here: the fade-in (from black on a
	/// boss map, a cross fade otherwise), the previous player's return, and enabling the next
	/// character's status effects. The floor is advanced in every case.
	/// </summary>
	private void OnCompleteRelayDirect(StageRelayDirect.Status status)
	{
		if ((status & StageRelayDirect.Status.FadeIn) == 0)
		{
			if (Singleton<StageManager>.I.IsBossMap())
			{
				Singleton<TransitionManager>.I.ColorIn(Color.black, 0f, 1f, null, null);
			}
			else
			{
				Singleton<TransitionManager>.I.CrossFadeIn(0f, 0.5f, null, null);
			}
		}
		if ((status & StageRelayDirect.Status.ReturnPlayer) == 0)
		{
			m_RelayDirection.PrevPlayer.OnCompleteCharaChangeReturn(true);
		}

		if ((status & StageRelayDirect.Status.NextCharaEffectEnable) == 0)
		{
			m_RelayDirection.NextPlayer.SetActiveAllCharacterStatusEffect(true);
		}
		Singleton<InGameManager>.I.UpdateTowerAttackFloor(Singleton<InGameManager>.I.TowerAttackFloorLevel + 1);
		m_RelayDirection = null;

		Complete();
	}

	protected virtual void Complete()
	{
		m_NextState = new TowerRelayStateIdle();
	}

	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);
		// Leaving mid-direction runs the completion with the current status, so pending steps and
		// the floor advance still happen.
		if (m_RelayDirection != null)
		{
			OnCompleteRelayDirect(m_RelayDirection.CurrentStatus);
		}
	}
}
