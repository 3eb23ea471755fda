/*
 * Small helpers for placement objects: an Animation from this object or its children, cached once
 * found but searched again while none exists, the talk event name from the quest generate data
 * (null when missing or empty), and effects created on this transform.
 */
using UnityEngine;

public partial class PlacementObject
{
	private Animation m_Anime;

	/// <summary>配置オブジェクトのアニメーション（子も含めて最初に見つかったもの）</summary>
	protected Animation anime
	{
		get
		{
			if (m_Anime == null) {
				m_Anime = GetComponentInChildren<Animation>();
			}
			return m_Anime;
		}
	}

	/// <summary>クエストデータのトークイベント名（無ければ null）</summary>
	protected string GetTalkEventName()
	{
		var data = this.baseData as InGameManager.PlacementObject;
		if (data == null || data.generateData == null || string.IsNullOrEmpty(data.generateData.talkEventName)) {
			return null;
		}
		return data.generateData.talkEventName;
	}

	/// <summary>このオブジェクトに付けてエフェクトを出す</summary>
	protected EffectController PlayEffect(int effectId)
	{
		return Singleton<EffectManager>.I.Create(effectId, transform);
	}
}
