public partial class MonitoringCameraObjectBase
{
	/// <summary>
	/// 監視が止まり敵が出た後、触れて反応できる状態か
	/// </summary>
	public bool IsTouchTrigger { get; protected set; }

	/// <summary>
	/// 破壊判定：このオブジェクトの配置IDをクエスト結果の破壊済みIDに積む
	/// </summary>
	protected void AddCrashedObjectId()
	{
		var po = baseData as InGameManager.PlacementObject;
		// Returns without recording when baseData is not a PlacementObject or has no generateData.
		if (po == null || po.generateData == null)
		{
			return;
		}
		Singleton<InGameManager>.I.result.destroyObjectIds.Add(po.generateData.id);
	}
}
