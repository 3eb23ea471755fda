/*
 * Defines a location situation view that adds the asset paths it needs to a list and opens from
 * location data.
 */
using System.Collections.Generic;

/// <summary>
/// ロケーションの状況(天候など)を表示するビュー
/// </summary>
public interface ILocationSituationView
{
	// 表示に必要なアセットのパスを path に追加
	void CollectPreloadPath(LocationModel.Param location, LocationSituation situation, ref List<string> path);

	void Open(LocationModel.Param location, LocationSituation situation);
}
