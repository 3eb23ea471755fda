/*
 * Moves from play to the result screen in steps: Start asks StageManager to unload in-game
 * resources, completion callbacks advance the step, and Update polls it. After unloading, an
 * existing InGameEventObserver is notified and awaited until all observers are idle, then result
 * assets are loaded; once they are loaded, one Update reaches End and the next switches to the
 * result state.
 */
using UnityEngine;

/// <summary>
/// StageManagerの状態：リザルトに移行する前のクリーンアップ
/// </summary>
public class StageManagerStatePreResult : StageManagerStateBase
{
	/// <summary>
	/// ステップ
	/// </summary>
	private enum Step
	{
	    UnloadInGameAssets,			// インゲーム用のアセットのアンロード
		CompleteUnloadInGameAssets,	// インゲーム用のアセットのアンロード完了
		LoadResultAssets,			// リザルト用のアセットのロード
		CompleteLoadResultAssets,	// リザルト用のアセットのロード完了
		WaitObserve,				// オブザーバーの待機
		End,						// 終了
	}
	
	private Step m_Step;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="sm">owner</param>
    public StageManagerStatePreResult(StageManager sm) :
        base(sm)
	{
	}
	
    /// <summary>
    /// ステートIDの取得
    /// </summary>
    /// <returns>ステートID</returns>
    public override int GetID()
	{
		return (int)StageManager.StateID.PreResult;
	}
	
	/// <summary>
	/// ステート開始時に呼ばれるメソッド
	/// </summary>
	public override void Start()
	{
		// The step is set before the request so that a callback firing during the call is not
		// overwritten back to the unload step.
		SetStep(Step.UnloadInGameAssets);
		Singleton<StageManager>.I.UnloadResourcesForPreResult(OnCompleteUnloadResources);
	}
	
	/// <summary>
	/// ステートの更新
	/// </summary>
	/// <returns>次のステートの参照。変更がない場合はthis。</returns>
	public override IState Update()
	{
		switch (m_Step)
		{
		case Step.UnloadInGameAssets:
			// 何もしない
			break;
			
		case Step.CompleteUnloadInGameAssets:
			if (Singleton<InGameEventObserver>.IsValid() == true)
			{
				// オブザーバーがある場合は通知
				SetStep(Step.WaitObserve);
				Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventUnloadInGameAssets());
			}
			else
			{
				SetStep(Step.LoadResultAssets);
				Singleton<InGameManager>.I.LoadResultAssets(OnCompleteLoadResultAsset, false);
			}
			break;
			
		case Step.WaitObserve:
			if (Singleton<InGameEventObserver>.I.IsAllObserverIdle() == true)
			{
				SetStep(Step.LoadResultAssets);
				Singleton<InGameManager>.I.LoadResultAssets(OnCompleteLoadResultAsset, false);
			}
			break;

		case Step.LoadResultAssets:
			// 何もしない
			break;
			
		case Step.CompleteLoadResultAssets:
			SetStep(Step.End);
			break;
			
		case Step.End:
			// Replaces this state with a new result state.
			Complete();
			break;
		}
		return this;
	}
	
	/// <summary>
	/// ステップの設定
	/// </summary>
	/// <param name="next">次のステップ</param>
	private void SetStep(Step next)
	{
		m_Step = next;
	}

	#region イベント

	/// <summary>
	/// ゲーム用アセットアンロード完了イベント
	/// </summary>
	private void OnCompleteUnloadResources()
	{
		SetStep(Step.CompleteUnloadInGameAssets);
	}
	
	/// <summary>
	/// リザルト用アセットロード完了イベント
	/// </summary>
	private void OnCompleteLoadResultAsset()
	{
		SetStep(Step.CompleteLoadResultAssets);
	}
	
	/// <summary>
	/// 完了
	/// </summary>
	private void Complete()
	{
		owner.StateContext.SetState(new StageManagerStateResult(owner), true);
	}
	
	#endregion // イベント
}
