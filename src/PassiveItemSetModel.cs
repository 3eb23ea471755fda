/// <summary>
/// Sets a passive item for a quest slot: SendParam sends the slot id and item id, and the result is
/// a LocationModel.PassiveItemInfo.
/// </summary>
public class PassiveItemSetModel : BaseModel
{
    public LocationModel.PassiveItemInfo result = new LocationModel.PassiveItemInfo();

    public static string URL = "ajax/quest-passive-item/set";

    public class SendParam
    {
        public int id;
        public int itemId;
    }
}
