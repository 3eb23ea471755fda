/*
 * Response model for the board coop invite endpoint at URL. Its result carries no fields.
 */
using System;
public class BoardCoopInviteModel : BaseModel
{
    public Param result = new Param();
    public static string URL = "ajax/board/coopinvite";
    [Serializable]
    public class Param
    {

    }
}
