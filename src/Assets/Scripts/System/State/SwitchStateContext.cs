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
            case (int)Switch.StateID.WaitFirst:
            case (int)Switch.StateID.Wait:
            case (int)Switch.StateID.End:
             return true;
		}

		return false;
	}
}
