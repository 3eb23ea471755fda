public partial class UI_UnitSelectList
{
	// 一覧と編成枠の表示を今のデータで更新する（他画面から戻ったとき）
	protected void RefreshItems()
	{
		// Stock list first, then the selection slots.
		UpdateStockItems(false);
		UpdateSelectItems();
	}
}
