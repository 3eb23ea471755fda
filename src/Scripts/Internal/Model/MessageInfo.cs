/// <summary>
/// One posted message: sender id, name, level, text and creation time string.
/// </summary>
public class MessageInfo
{
    public int userId;
    public string name;
    public int level;
    public string message;
    public string createdAt;
}
