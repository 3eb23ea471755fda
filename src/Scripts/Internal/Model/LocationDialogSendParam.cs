/// <summary>
/// Request fields for a location dialog: a location id and an integer hard value.
/// </summary>
public class LocationDialogSendParam
{
    public int locationId;
    public int hard;
}
