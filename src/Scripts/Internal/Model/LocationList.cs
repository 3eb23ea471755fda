/// <summary>
/// Holds a location's display text and asset names, and derives asset paths from them. IsEffect
/// needs progress of at least 100 and a non-empty completeEffect. The effect prefab path and the
/// sound path both come from completeEffect. The sound path prefixes it with dl_ through SeName and
/// passes the result to AssetModel.Sound. An empty baseAsset or completeEffect gives an empty
/// prefab path.
/// </summary>
public class LocationAdditionalInfo
{
    public int progress;
    public bool IsEffect()
    {
        return (progress >= 100) && (!string.IsNullOrEmpty(completeEffect));
    }

    public string SeName
    {
        get { return "dl_" + completeEffect; }
    }

    public string GetAssetPath()
    {
        if (string.IsNullOrEmpty(baseAsset))
        {
            return string.Empty;
        }

        return string.Format("Location/Prefab/UI/{0}.prefab", baseAsset);
    }

    public string GetEffectPrefabPath()
    {
        if (string.IsNullOrEmpty(completeEffect))
        {
            return string.Empty;
        }

        return "Location/Prefab/" + completeEffect + ".prefab";
    }

    public string GetSePath()
    {
        return AssetModel.Sound.GetAssetPath(SeName);
    }

    public string name = string.Empty;
    public string description = string.Empty;
    public string text = string.Empty;
    public string baseAsset = string.Empty;
    public string url = string.Empty;
    public string completeEffect = string.Empty;
}
