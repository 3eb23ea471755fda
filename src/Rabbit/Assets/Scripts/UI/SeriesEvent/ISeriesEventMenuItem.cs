/// <summary>
/// シリーズイベントメニューのリストアイテム (イベント / WebView) 共通
/// </summary>
public interface ISeriesEventMenuItem
{
	void Open(SeriesEventModel.IInfo info);
	void SetAtlas(UIAtlas atlas);
	void SetInputEnable(bool enable);
}
