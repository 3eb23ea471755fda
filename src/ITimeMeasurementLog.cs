using System.Collections.Generic;

/// <summary>
/// 時間計測ログに載せる追加情報を作るもの
/// </summary>
public interface ITimeMeasurementLog
{
	/// <summary>送信する文字列のリスト（読み込み数・ダウンロード数を受け取る）</summary>
	List<string> CreateSendStringList(int loadCount, int downloadCount);
}
