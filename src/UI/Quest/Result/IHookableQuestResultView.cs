using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クエストリザルトの流れに差し込むビュー (シェアハウス クリア画面など)
/// </summary>
public interface IHookableQuestResultView
{
	// 差し込み中はクエスト情報 / サブミッションを隠すか
	bool hideQuestInfo { get; }
	bool hideSubMission { get; }

	void Init(QuestCompleteModel.Param questResult);

	// 表示に必要なアセットのパスを path に追加
	void CollectPreloadPath(ref List<string> path);

	IEnumerator Open(AssetsModel assets);
	IEnumerator Close();
	void Destroy();
}
