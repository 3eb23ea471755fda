/// <summary>
/// ステートのインターフェース
/// </summary>
public interface IState
{
	/// <summary>ステート毎のIDを取得</summary>
	int GetID();

	/// <summary>ステート開始時処理(1回)</summary>
	void Start();

	/// <summary>更新処理（次のステートを返す）</summary>
	IState Update();

	void FixedUpdate();

	/// <summary>ステート開始前処理(1回)</summary>
	void OnEnter(IState prev_state);

	/// <summary>ステート終了前処理(1回)</summary>
	void OnExit(IState next_state);

	void OnDrawGizmos();
}
