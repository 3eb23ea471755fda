/*
 * Response model for the new-message endpoint. result holds only a message list, which starts
 * empty.
 */
using System;
using System.Collections.Generic;
public class BoardNewMessageModel : BaseModel
{
    public Param result = new Param();
    public static string URL = "ajax/board/newmessage";
    [Serializable]
    public class Param
    {
        public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
    }
}
