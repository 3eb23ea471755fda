using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 受付のアクターの抽象クラス.
/// </summary>
public abstract class UI_AreaReceptionActor : MonoBehaviour
{
	/// <summary>
	/// Setup this instance.
	/// </summary>
	public virtual void Setup() { }

	/// <summary>
	/// Gets the asset paths.
	/// </summary>
	/// <returns>The asset paths.</returns>
	public virtual List<string> GetAssetPaths()
	{
		// Null means no assets. UI_AreaReception skips null results, so overrides may return
		// either null or a list.
		return null;
	}

	/// <summary>
	/// Ons the select location.
	/// </summary>
	/// <param name="location">Location.</param>
	public virtual void OnSelectLocation(LocationModel.Param location) { }

	/// <summary>
	/// Ons the complete open area.
	/// </summary>
	/// <param name="place">Place.</param>
	public virtual void OnCompleteOpenArea(UI_Area.Place place) { }
}
