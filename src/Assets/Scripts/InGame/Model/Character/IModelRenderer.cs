/*
 * Contract for a switchable model renderer: show or hide it, show only one given renderer, and
 * expose its skinned meshes.
 */
using UnityEngine;

/// <summary>
/// 切り替えて表示するモデルの描画部分
/// </summary>
public interface IModelRenderer
{
	void SetActive(bool isActive);

	/// <summary>srcだけを表示する</summary>
	void SetActiveExclusively(IModelRenderer src);

	SkinnedMeshRenderer[] GetMeshRenderers();
}
