using UnityEngine;

/// <summary>
/// 助っ人リストに並べるアイテム (フレンド / 助っ人モンスター) 共通
/// </summary>
public interface IFriendListItem
{
	GameObject GetGameObject();

	// 表示ページ(情報の種類)を切り替える
	void ChangePage();
}
