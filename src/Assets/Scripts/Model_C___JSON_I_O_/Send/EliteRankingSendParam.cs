/// <summary>
/// Request for the elite ranking, keyed by user id.
/// </summary>
public class EliteRankingSendParam
{
	public int userId;
}
