/// <summary>
/// Request payload carrying dn plus the crystals to use and the crystals currently held.
/// </summary>
public class ExploreShortenSendParam
{
	public int dn;

	public int useCrystal;

	public int nowCrystal;
}
