/*
 * Contract for special treasure box reward animations: add list data (one overload is a
 * coroutine), set up and open pages, check HasNext for more, and Clear.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 特別な宝箱の獲得演出 (通常 / トレカ) 共通
/// </summary>
public interface ISpBoxAnimation
{
	IEnumerator AddListItemData(Object boxAsset, QuestCompleteModel.RewardInfo rewardInfo);
	void AddListItemData(Object boxAsset, SpecialTreasurePresentInfo info);
	void AddListTextureData(Object _boxAsset, Texture2D _texture, QuestCompleteModel.OtherRewardInfo _reward);

	void Init();
	void Setup(int currentPage);
	void Open(System.Action onComplete = null);
	bool HasNext(int currentPage);
	void Clear();
}
