/// <summary>
/// Same fields as InfiniteRetireSendParam; both ints default to 0.
/// </summary>
public class InfiniteQuestCompleteSendParam
{
    /// <summary>
    /// 通信データ
    /// </summary>
    public int dn;
    /// <summary>
    /// 通信データ
    /// </summary>
    public int cancel;  
}
