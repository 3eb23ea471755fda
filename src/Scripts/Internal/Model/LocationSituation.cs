/// <summary>
/// Describes a location's situation; GetPrefabPath prefixes baseAsset with UI/Prefabs/ and adds no
/// extension.
/// </summary>
public class LocationSituation
{
    public int locationId;
    public string baseAsset;
    public int type;
    public string messageAsset;
    public string message;
    public int weakPointType;
    public string description;

    public string GetPrefabPath()
    {
        return "UI/Prefabs/" + baseAsset;
    }
}
