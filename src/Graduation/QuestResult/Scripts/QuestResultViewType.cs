using UnityEngine;

/// <summary>
/// クエストリザルト表示タイプ
/// </summary>
public enum QuestResultViewType
{

	// ----- ENUM定義 -----
	NONE = 0 ,												// NONE
	/// <summary>
	/// Implicitly 1, so inserting a member above it would change the value it stores as.
	/// </summary>
	SHAREHOUSE3_XMAS,										// 仮追加：シェアハウス３クリスマス限定プレゼントタイプ

}
