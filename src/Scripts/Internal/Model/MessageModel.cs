/// <summary>
/// Paged message response: result holds the maximum page number and a MessageInfo list, empty by
/// default.
/// </summary>
public class MessageModel : BaseModel
{
    public Param result = new Param();

    [System.Serializable]
    public class Param
    {
        public int pageNumMax;
        public System.Collections.Generic.List<MessageInfo> messageInfoList = new System.Collections.Generic.List<MessageInfo>();
    }
}
