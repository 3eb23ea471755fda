/// <summary>
/// Request body for creating a guild: current crystal count, name, description, join rules and flag
/// look.
/// </summary>
public class GuildCreateSendParam
{
	public int nowCrystal;
	public string name;
	public string description;
	public int acceptType;
	public int needRank;
	public int country;
	public int flagColor;
	public int flagDesign;
	public int flagAccessory;
}
