/*
 * A treasure box state context that marks every non-null state for broadcast whenever coop
 * synchronization is on.
 */
using UnityEngine;

/// <summary>
/// 宝箱用のステート
/// </summary>
public class TreasureBoxStateContext : StateContext<TreasureBox>
{

	public TreasureBoxStateContext() : base()
	{
	}

	//送信したいstateをオブジェクトごとに登録するメソッド
	protected override bool isSyncState(IState state)
	{
		return true;
	}
}
