/*
 * Lets Move be a sync state at most once per 0.2 seconds of 3D time, while every other character
 * state always syncs.
 */
using UnityEngine;

/// <summary>
/// キャラクター状態管理クラス
/// </summary>
/// <remarks>
/// ステート制御クラス
/// </remarks>
public class CharacterStateContext<T> : StateContext<T> where T : Character
{
	private const float	SYNC_STATE_INTERVAL	= 0.2f;
	
	/// <summary>
	/// Starts at the interval so the first Move syncs at once; it accrues on every call, whatever
	/// the state.
	/// </summary>
	private float elapsedTime = SYNC_STATE_INTERVAL;
	
	
	protected override bool isSyncState(IState state)
	{
		bool isSync = true;
		
		this.elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
		
		switch(state.GetID()){
		case (int)Character.StateID.Move:
			if (this.elapsedTime < SYNC_STATE_INTERVAL) {
				isSync = false;
			} else {
				this.elapsedTime = 0.0f;
			}
			break;
		}
		
		return isSync;
	}
}
