/// <summary>
/// Request that equips the weapon uwid on the unit ueid.
/// </summary>
public class DeckUpdateEquipmentSendParam : CoopUpdateSendParamBase
{
	public string ueid;
	public string uwid;
}
