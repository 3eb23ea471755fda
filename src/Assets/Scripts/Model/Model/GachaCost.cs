/// <summary>
/// Names a gacha cost by item ids, count and name; GetImagePath uses the first id.
/// </summary>
public class GachaCostItem
{
	public int[] iIds;
	public int num;
	public string name;

	public string GetImagePath()
	{
		return ItemModel.GetImagePath(iIds[0]);
	}
}
