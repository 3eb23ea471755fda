using UnityEngine;

/// <summary>
/// 助っ人リストに並べるアイテム (フレンド / 助っ人モンスター) 共通
/// </summary>
public interface IFriendListItem
{
	GameObject GetGameObject();
}
