/// <summary>
/// インゲームイベントの受け手（InGameEventObserver に登録する）
/// </summary>
public interface IInGameEventObserve
{
	/// <summary>イベントを受け取る</summary>
	void RecvEvent(InGameEventBase ev);

	/// <summary>処理待ちのイベントが無いか</summary>
	bool IsIdle();
}
