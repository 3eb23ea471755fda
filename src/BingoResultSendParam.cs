/// <summary>
/// Request body for a bingo result, carrying only the bingo id.
/// </summary>
public class BingoResultSendParam
{
    public int bingoId;
}
