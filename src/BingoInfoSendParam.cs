/// <summary>
/// Request body for bingo info, carrying only the bingo id.
/// </summary>
public class BingoInfoSendParam
{
    public int bingoId;
}
