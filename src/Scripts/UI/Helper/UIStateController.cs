/*
 * UIStateContext holds one current state and drives transitions. Setting a state calls OnExit on
 * the old state with the new one, then OnEnter on the new state with the old one. Update asks the
 * current state for its successor and switches when a different non-null state comes back.
 * UIStateBase supplies empty defaults, and its Update returns itself, so a state stays unless it
 * overrides Update.
 */
using UnityEngine;

/// <summary>
/// 汎用UIStateクラス
/// </summary>
public class UIStateContext<T> where T : IState
{
	/// <summary> 現在の状態 </summary>
	private T m_CurrentState;

	/// <summary>
	/// 現在の状態の変更と取得
	/// </summary>
	public T CurrentState {
		get { return m_CurrentState; }
		set { SetState(value); }
	}

	/// <summary>
	/// 現在のステートの設定
	/// </summary>
	public virtual void SetState(T state)
	{
		if (m_CurrentState != null) {
			m_CurrentState.OnExit(state);
		}

		var oldState = m_CurrentState;
		m_CurrentState = state;

		if (m_CurrentState != null) {
			m_CurrentState.OnEnter(oldState);
		}
	}

	/// <summary>
	/// 現在の状態を更新し、返された状態が異なる場合は遷移する
	/// </summary>
	public virtual void Update()
	{
		if (CurrentState != null) {
			IState state = CurrentState.Update();
			// Returning null, or a state equal to the current one, keeps the current state. The
			// returned IState must also be a T, or the cast throws.
			if (state != null && !state.Equals(CurrentState)) {
				CurrentState = (T)state;
			}
		}
	}

	public virtual void OnDestroy()
	{
		if (m_CurrentState != null)
		{
			// On teardown OnExit receives null as the next state. The field is then cleared, so a
			// second call does nothing.
			m_CurrentState.OnExit(null);
			m_CurrentState = default(T);
		}
	}
}
/// <summary>
/// UI用Stateクラス
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class UIStateBase<T> : IState where T : MonoBehaviour
{
	/// <summary> ownerを返す </summary>
	public T owner { get; set; }

	public virtual int GetID()
	{
		return -1;
	}

	public virtual void Start() { }

	/// <summary>
	/// 更新後に遷移するStateを返す
	/// </summary>
	public virtual IState Update() { return this; }
	public virtual void FixedUpdate() { }
	public virtual void OnEnter(IState prevState) { }
	public virtual void OnExit(IState nextState) { }
	public virtual void OnDrawGizmos() { }
}
