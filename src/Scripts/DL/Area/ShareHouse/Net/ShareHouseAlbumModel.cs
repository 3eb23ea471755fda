/// <summary>
/// Models the album list call: a request carries either an area id or a building id, and the reply
/// fills result with a list of stills. Each StillData holds texture names, a lock flag and
/// character details. The two static helpers turn a still's small texture or character texture into
/// a path through UI_ShareHouseUtil. result starts with an empty list, so reading it before a reply
/// yields no stills instead of null.
/// </summary>
public class ShareHouseAlbumModel : BaseModel
{
    public class SendParamArea
    {
        public int areaId;
    }

    public class SendParamBuilding
    {
        public int buildingId;
    }

    public class Param
    {
        public System.Collections.Generic.List<StillData> stillList;

        public Param()
        {
            stillList = new System.Collections.Generic.List<StillData>();
        }
    }

    public class StillData
    {
        public int id;
        public string smallTex;
        public System.Collections.Generic.List<string> largeTexList;
        public int isLock;
        public string charaName;
        public string charaTex;
        public string comment;
        public string voiceName;

        public bool IsLock
        {
            // True only when the server sends exactly 1; 0 or any other value counts as unlocked.
            get { return isLock == 1; }
        }
    }

    public static string URL = "ajax/sharehouse/albumlist";

    public ShareHouseAlbumModel.Param result = new ShareHouseAlbumModel.Param();

    public static string CreateThumbnailPath(ShareHouseAlbumModel.StillData data)
    {
        return UI_ShareHouseUtil.CreateThumbnailPath(data.smallTex);
    }

    public static string CreateCharacterIconPath(ShareHouseAlbumModel.StillData data)
    {
        return UI_ShareHouseUtil.CreateCharacterIconPath(data.charaTex);
    }
}
