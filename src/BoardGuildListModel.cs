/*
 * Response model for the guild board list endpoint. result holds the guild's id, name, flag color,
 * design and accessory, the guild and party unread counts, and a message list that starts empty.
 */
using System;
using System.Collections.Generic;

public class BoardGuildListModel : BaseModel
{
    public Param result = new Param();
    public static string URL = "ajax/board/guildlist";
    [Serializable]
    public class Param
    {
        public int guildId;
        public string guildName;
        public int guildFlagColor;
        public int guildFlagDesign;
        public int guildFlagAccessory;
        public int guildUnreadCount;     // 自ギルドの未読(グローバルのそれではない)
        public int partyUnreadCount;     // 自ギルドのパーティ募集までの未読(グローバルのそれではない)
        public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
    }
}
