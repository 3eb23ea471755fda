// UTF-8

/// <summary>
/// ダイアログの種類と結果の定義
/// </summary>
public static class Dialog
{
	/// <summary>ダイアログの種類（ボタン構成）</summary>
	public enum Type
	{
		OK = 0,				// OKボタンのみ
		YesNo = 1,			// はい/いいえ
		OKCancel,			// OK/キャンセル
		Cancel,				// やめるボタンのみ
		Yes,				// はいボタンのみ
		ONE,				// ボタン1つ
		Alert,				// 警告
		Shortage_Crystal,	// クリスタル不足
		Release,			// 解放
	}

	/// <summary>ダイアログの結果</summary>
	public enum Result
	{
		None = 0,	// 選択なし
		Yes,		// はい/OK
		No,			// いいえ/キャンセル
		Retry,		// リトライ
	}
}
