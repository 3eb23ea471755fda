/// <summary>
/// Holds a category and an optional badge; a non-empty badgeName maps to the path
/// "Location/Category/Badge/{badgeName}.prefab".
/// </summary>
public class LocationCategoryData
{
	public int category;

	public string badgeName = string.Empty;

	public bool IsNeedAssetBadge()
	{
		return !string.IsNullOrEmpty(this.badgeName);
	}

	public string GetBadgeAssetPath()
	{
		return "Location/Category/Badge/" + this.badgeName + ".prefab";
	}
}
