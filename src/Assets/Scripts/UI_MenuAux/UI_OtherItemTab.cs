/// <summary>
/// Adds nothing to UI_ItemTab and exists only as a separate tab type.
/// </summary>
public class UI_OtherItemTab : UI_ItemTab 
{

}
