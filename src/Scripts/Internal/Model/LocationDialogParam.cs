/// <summary>
/// Models the location dialog response fetched from the URL endpoint and builds asset paths for its
/// prefab and image. result nests a LocationDialog whose base info carries link type, values,
/// description, image and status, and whose additional info lists reward items. Item flags are
/// integers, where only 1 counts as set.
/// </summary>
public class LocationDialogParam : BaseModel
{
    public static string URL = "ajax/quest/pop-location-dialog";

    public static string GetAssetPath(int locationId)
    {
        // For locationId 5 this yields
        // Location/Prefab/UI/LocationDialog/5/UI_LocationDialog.prefab.
        return "Location/Prefab/UI/LocationDialog/" + locationId + "/UI_LocationDialog.prefab";
    }

    public Param result = new Param();

    [System.Serializable]
    public class Param
    {
        public LocationDialog locationDialog;
    }

    public class LocationDialog
    {
        public BaseInfo baseInfo;
        public AdditionalInfo additionalInfo;
    }

    public class BaseInfo
    {
        public string GetImagePath()
        {
            // An empty or null imgAsset gives an empty path instead of Location/DialogImg/.png.
            if (string.IsNullOrEmpty(imgAsset))
            {
                return string.Empty;
            }

            return "Location/DialogImg/" + imgAsset + ".png";
        }

        public int linkType;
        public string description = string.Empty;
        public string imgAsset = string.Empty;
        public string status = string.Empty;
        public System.Collections.Generic.List<string> linkVals = new System.Collections.Generic.List<string>();
    }

    public class AdditionalInfo
    {
        public string description = string.Empty;
        public System.Collections.Generic.List<ItemInfo> items = new System.Collections.Generic.List<ItemInfo>();
    }

    public class ItemInfo
    {
        public bool IsAchieved()
        {
            return isAchieved == 1;
        }

        public bool IsCleared()
        {
            // isCleared 1 with isAchieved 0 gives true; if both are 1 it gives false.
            return (isCleared == 1) && (!IsAchieved());
        }

        public TownMissionModel.Param reward;
        public int isAchieved;
        public int isCleared;
        public string level = string.Empty;
    }
}
