/*
 * Fetches the pending bingo results and clears them, then plays the result presentation under the
 * system GUI parent. When the presentation reports its card finished, the card is destroyed and
 * the town moves to whatever TownStateSetup.GetNextState picks.
 */
using System.Collections.Generic;

public class TownStateBingoEvent : StateBase<TownManager>
{

	public TownStateBingoEvent(TownManager b) : base(b)
	{
	}
	public override int GetID(){ return (int)TownManager.StateID.BingoEvent; }

	public override void OnEnter(IState prev_state)
	{
		List<BingoInfoModel.SheetInfo> bingoRets = Singleton<GlobalDataManager>.I.GetBingoInfo();
		// Cleared before playback so entering this state again does not replay the same sheets.
		Singleton<GlobalDataManager>.I.ClearBingoInfo();

		UI_BingoUtil.PlayResult( bingoRets, Singleton<UIManager>.I.SystemGUIParent.transform, (cardGO)=>{

			// 終了.
			UnityEngine.Object.Destroy( cardGO );
			owner.State.SetState( TownStateSetup.GetNextState(owner) );
		});
	}
}
