 
/// <summary>
/// roomType defaults to Global (1) like the other board requests.
/// </summary>
public class BoardListSendParam {
    public int roomId;          // グローバル 1 / 2P=ギルドID / 3P=0中は1 / 4P=0中は1
    public int fromTime;        // UNIX TIMESTAMP 9999上限だが、数十年中は大丈夫
    public int roomType = (int)BoardMessageModel.BoardType.Global; // 掲示板種別 未使用?
}
