/*
 * Response model for the board list endpoint. result gives the room id, a timestamp, the guild and
 * party unread counts, and a message list that starts empty.
 */
using System;
using System.Collections.Generic;

public class BoardListModel : BaseModel
{
    public Param         result = new Param();
    public static string URL    = "ajax/board/list";
    [Serializable]
    public class Param {
        public int roomId;
        public int timestamp;  // UNIX TIMESTAMP
        public int guildUnreadCount;     // 自ギルドの未読(グローバルのそれではない)
        public int partyUnreadCount;     // 自ギルドのパーティ募集までの未読(グローバルのそれではない)
        public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
    }
}
