/// <summary>
/// ステート管理のインターフェース
/// </summary>
public interface IStateContext
{
	/// <summary>現在のステート</summary>
	IState CurrentState { get; set; }

	/// <summary>OnExitに渡すステートの退避用</summary>
	IState CurrentStateForOnExit { get; set; }

	/// <summary>ステートを変更する</summary>
	void SetState(IState state, bool isRequiredSync = true);

	/// <summary>ステートを送信する</summary>
	void SendState(IState state);

	/// <summary>更新処理</summary>
	void Update();

	/// <summary>
	/// Util.IsValid counts a context as valid only while it is non-null and CurrentState is set, so
	/// a context whose state is cleared reads as invalid.
	/// </summary>
	void OnDestroy();

	void OnDrawGizmos();
}
