/// <summary>
/// Request for an event board list; lid defaults to 1 when not set.
/// </summary>
public class EventBoardListSendParam
{
	public int hard;
	public int lid = 1;
}
