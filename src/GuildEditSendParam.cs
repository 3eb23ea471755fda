/// <summary>
/// Editable guild settings sent with the guild id; the name is not among them.
/// </summary>
public class GuildEditSendParam
{
	public int guildId;
	public string description;
	public int acceptType;
	public int needRank;
	public int country;
	public int flagColor;
	public int flagDesign;
	public int flagAccessory;
}
