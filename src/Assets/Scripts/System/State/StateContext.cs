/*
 * Drives one object's current IState. SetState calls OnExit on the old state and OnEnter on the
 * new one, then flags the change. Update runs Start on a newly set state before its first Update,
 * then switches to whatever state Update returns. When coop synchronization is on and a subclass
 * marks the state in isSyncState, the new state is also broadcast as a packet.
 */
using UnityEngine;

public class StateContext<T> : IStateContext
    where T : UnityEngine.MonoBehaviour
{
	private bool isChanged;//!< ステート切り替えをしたかどうか

	public StateContext()
	{
	}

	/// <summary>現在のステース</summary>
	public IState CurrentState { get; set; }

	/// <summary>OnEnterが呼ばれたあとCurrentStateがOnExitに渡すステートに変わってしまうのを防ぐ退避用プロパティ</summary>
	public IState CurrentStateForOnExit { get; set; }

	/// <summary>
	/// ステートを変更する
	/// </summary>
	public virtual void SetState(IState state, bool isRequiredSync = true)
	{
		// During the old state's OnExit, CurrentState already holds the new state, so
		// CurrentStateForOnExit keeps the old one until just before OnEnter runs.
		var prev_state       = this.CurrentState;
		CurrentStateForOnExit = this.CurrentState;

		this.CurrentState    = state;

		if(prev_state != null)
			prev_state.OnExit(this.CurrentState);

		CurrentStateForOnExit = state;
		if( this.CurrentState != null )
			this.CurrentState.OnEnter(prev_state);

		//Start用のフラグ
		this.isChanged = true;

		//ステートの切り替え時だけ送信
		if(state == null)
		{ return; }

		if(CoopManager.IsSynchronize && isSyncState(state) && isRequiredSync)
		{
			SendState(state);
		}
	}

	public void SendState(IState state)
	{
		Coop_Model_StatePacket statePacket = Coop_Model_StatePacket.ToPacket(state);
		// Nothing is sent when the state has no packet form.
		if(statePacket == null)
		{ return; }

		Singleton<CoopManager>.I.SendInGameStatePacketBroadcast(statePacket, statePacket.GetType(), true, null);
	}

	/// <summary>更新処理</summary>
	public virtual void Update()
	{
		if(this.CurrentState == null)
			return;

        IState tmp_state = null;

		//ステート開始直後はUpdate()を通す前に必ずStart()を通す
		if( this.isChanged == true )
		{
			// If Start itself calls SetState, CurrentState no longer equals tmp_state and
			// isChanged stays true, so the new state's Start runs as well. For example, if A.Start
			// sets B, the loop runs B.Start and stops once B stays current.
			while( this.isChanged == true )
			{
                tmp_state = this.CurrentState;
				this.CurrentState.Start();

                if( tmp_state == this.CurrentState ){
				    this.isChanged = false;
                }
			}
		}
        
		IState nextState = this.CurrentState.Update();
		// A state returned from Update is ignored when Update itself already called SetState,
		// leaving isChanged true; the next frame then starts that state.
		if(!isChanged && nextState != this.CurrentState)
		{
			SetState(nextState);
		}
	}

	public virtual void OnDestroy()
	{
		if(this.CurrentState == null)
		{
			return;
		}
		// The last state gets OnExit with null, and no OnEnter follows.
		this.CurrentState.OnExit(null);
		this.CurrentState = null;
	}

	public virtual void OnDrawGizmos()
	{
		if( this.CurrentState != null )
			this.CurrentState.OnDrawGizmos();
	}

	//送信したいstateをオブジェクトごとに登録するメソッド
	protected virtual bool isSyncState(IState state)
	{
     	return false;
	}
}
