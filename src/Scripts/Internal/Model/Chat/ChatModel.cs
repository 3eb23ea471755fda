/*
 * Holds chat data: ChatModel's param wraps a list of serializable ChatInfo entries, each carrying
 * a sender's name, message, level, date and talking value.
 */
namespace Chat
{
    public class ChatModel : BaseModel
    {
        public Param param;

        public class Param
        {
            public System.Collections.Generic.List<ChatInfo> chatInfo;
        }
    }

    [System.Serializable]
    public class ChatInfo
    {
        public int LeaderChara;
        public string Name;
        public string Message;
        public int Level;
        public int Date;
        public int Talking;
    }
}
