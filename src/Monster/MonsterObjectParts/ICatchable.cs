using UnityEngine;

/// <summary>
/// キャラクターを捕まえるもの（モンスター本体・捕まえる部位）
/// </summary>
public interface ICatchable
{
	/// <summary>捕まえたキャラを置く位置</summary>
	Vector3 GetCatcherPosition();

	/// <summary>いま誰かを捕まえているか</summary>
	bool IsCatchTarget();

	/// <summary>キャラを捕まえた時</summary>
	void OnCatchTarget(Character target);

	/// <summary>キャラを離した時</summary>
	void OnReleaseTarget(Character target);
}
