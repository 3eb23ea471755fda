/// <summary>
/// Send parameter carrying a single monster id for the debug monster request.
/// </summary>
public class DebugMonsterSendParam
{
	public string monsterId;
}
