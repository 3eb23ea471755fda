/*
 * MonoBehaviour observer that turns in-game events into states of its own state machine, which
 * Update ticks each frame. Game start begins resource loading, popped players get their emotion
 * animations attached, and the stage manager entering StageIn starts the stage-change direction.
 * Other events are ignored. It starts idle from Awake and unregisters from the InGameEventObserver
 * when destroyed.
 */
using UnityEngine;

// タワー中継表示用オブザーバー
public class TowerRelayEventObserver : MonoBehaviour, IInGameEventObserve
{
	public static string PrefabPath = "Common/Prefabs/Observer/TowerRelayEventObserver";

	/// <summary>
	/// Reports not busy when no InGameEventObserver exists; otherwise it is busy whenever that
	/// observer says this type is not idle.
	/// </summary>
	public static bool IsBusy()
	{
		if (Singleton<InGameEventObserver>.IsValid() == false)
		{
			return false;
		}

		return Singleton<InGameEventObserver>.I.IsObserverIdle(typeof(TowerRelayEventObserver)) == false;
	}

	// ステートID
	public enum StateId
	{
		Idle,			// アイドル
		ResourceLoad,	// リソースロード
		Setup,			// セットアップ
		PlayerSetup,	// プレイヤーセットアップ
		StageChange,	// ステージ切り替え
	}

	private StateContext<TowerRelayEventObserver> m_StateContext = new StateContext<TowerRelayEventObserver>();
	public StateContext<TowerRelayEventObserver> StateContext
	{
		get { return m_StateContext; }
	}

	public void RecvEvent(InGameEventBase ev)
	{
		switch (ev.EventId)
		{
			case InGameEventBase.Id.InGameStart:
				OnRecvInGameStart((InGameEventInGameStart)ev);
				break;
			case InGameEventBase.Id.PopPlayers:
				OnRecvPopPlayers((InGameEventPopPlayers)ev);
				break;

			case InGameEventBase.Id.ChangeStageManagerState:
				OnRecvChangeStageManagerState((InGameEventChangeStageManagerState)ev);
				break;
		}
	}

	/// <summary>
	/// A context that has no state yet counts as idle.
	/// </summary>
	public bool IsIdle()
	{
		if (m_StateContext.CurrentState == null)
		{
			return true;
		}
		return m_StateContext.CurrentState.GetID() == (int)StateId.Idle;
	}

	private void OnRecvInGameStart( InGameEventInGameStart ev )
	{
		m_StateContext.SetState(new TowerRelayStateResourceLoad());
	}

	private void OnRecvPopPlayers(InGameEventPopPlayers ev)
	{
		m_StateContext.SetState(new TowerRelayStatePlayerSetup(ev.players));
	}

	private void OnRecvChangeStageManagerState(InGameEventChangeStageManagerState ev)
	{
		StageManager.StateID id = (StageManager.StateID)ev.StageManagerStateId;
		if (id == StageManager.StateID.StageIn)
		{
			m_StateContext.SetState(new TowerRelayStateStageChange());
		}
	}

	// 起動時
	private void Awake()
	{
		m_StateContext.SetState(new TowerRelayStateIdle());
	}

	// 毎フレーム呼び出し
	private void Update()
	{
		m_StateContext.Update();
	}

	// 破壊時
	private void OnDestroy()
	{
		if (Singleton<InGameEventObserver>.IsValid() == true)
		{
			Singleton<InGameEventObserver>.I.Unregister(this);
		}
	}
}
