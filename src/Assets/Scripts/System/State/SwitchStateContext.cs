/*
 * A switch's state context that broadcasts only the VALIDATE, INVALIDATE and PRESSING states;
 * every other switch state changes locally without a packet.
 */
using UnityEngine;

/// <summary>
/// スイッチ用のステート
/// </summary>
public class SwitchStateContext : StateContext<SwitchBase>
{

	public SwitchStateContext() : base()
	{
	}

	//送信したいstateをオブジェクトごとに登録するメソッド
	protected override bool isSyncState(IState state)
	{
		switch(state.GetID())
		{
            case (int)SwitchBase.StateID.VALIDATE:
            case (int)SwitchBase.StateID.INVALIDATE:
            case (int)SwitchBase.StateID.PRESSING:
             return true;
		}

		return false;
	}
}
