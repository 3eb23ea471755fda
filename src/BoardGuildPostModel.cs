/*
 * Response model for a guild board post. result reports success, the guild and party unread
 * counts, and a message list that starts empty.
 */
using System;
using System.Collections.Generic;

public class BoardGuildPostModel : BaseModel
{
    public Param result = new Param();
    public static string URL = "ajax/board/guildpost";
    [Serializable]
    public class Param
    {
        public bool success;
        public int guildUnreadCount;     // 自ギルドの未読(グローバルのそれではない)
        public int partyUnreadCount;     // 自ギルドのパーティ募集までの未読(グローバルのそれではない)
        public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
    }
}
