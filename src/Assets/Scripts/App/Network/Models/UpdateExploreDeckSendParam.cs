
/// <summary>
/// Request body for an explore deck update. SetUeids copies the ueId of up to four hand units into
/// slots that otherwise keep "-1".
/// </summary>
public class UpdateExploreDeckSendParam
{
    public int dn;

    public string ueid0 = (-1).ToString();
    public string ueid1 = (-1).ToString();
    public string ueid2 = (-1).ToString();
    public string ueid3 = (-1).ToString();

    public void SetUeids( UnitModel.Param[] handUnits )
    {
        // handUnits must not be null. A null entry or a short array leaves that slot at "-1", and
        // units past index 3 are ignored.
        int l = handUnits.Length;
        if ( l > 0 && handUnits[0] != null )
        {
            ueid0 = handUnits[0].ueId;
        }
        if ( l > 1 && handUnits[1] != null )
        {
            ueid1 = handUnits[1].ueId;
        }
        if ( l > 2 && handUnits[2] != null )
        {
            ueid2 = handUnits[2].ueId;
        }
        if ( l > 3 && handUnits[3] != null )
        {
            ueid3 = handUnits[3].ueId;
        }
    }
}
