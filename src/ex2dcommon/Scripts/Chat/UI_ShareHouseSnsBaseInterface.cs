using UnityEngine;

/// <summary>
/// UI_ShareHouseSnsBaseシェアハウスのコンテンツのインターフェース
/// </summary>
public interface UI_ShareHouseSnsBaseInterface
{
	// ----- property ------

	bool CanClose();

	// ----- method ------

	GameObject GetObject();
}
