// イベント画面の追加ボタンの種類（サーバーの eventType 値）
public enum AdditionalEventButtonType
{
	/// <summary>
	/// Each member after None counts up by one, so OpenLocation is 1 and HideEventButton is 12.
	/// </summary>
	None = 0,
	OpenLocation,
	OpenLocationGroup,
	OpenNewLocation,
	BingoMission,
	SoldierRank,
	SpaceAdventureFuel,
	OpenShareHouseSns,
	ViewMode,
	WalkMode,
	FullScreenMode,
	SelectModelPosition,
	HideEventButton,
}
