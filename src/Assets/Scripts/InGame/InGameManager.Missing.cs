using System;

/// <summary>
/// インゲームマネージャー（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class InGameManager : Singleton<InGameManager>
{
	/// <summary> リトライ時のバージョンチェック完了コールバック（一度だけ作って使い回す） </summary>
	private static Action<bool> fai;
}
