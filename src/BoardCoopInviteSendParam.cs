 
/// <summary>
/// Request fields for a coop invite. roomType defaults to the Global board type, whose value is 1.
/// </summary>
public class BoardCoopInviteSendParam {
    public int roomId;
    public int questId;
    public string lobbyId;
    public string partyId;
    public int hard;
    public int gt;
    public int roomType = (int)BoardMessageModel.BoardType.Global;
}
