/// <summary>
/// Plain data holding a page number, a filters string and an integer sort order.
/// </summary>
public class PresentListSendParam
{
	public int page;

	public string filters;

	public int sortOrder;
}
