/*
 * Request that sets a unit's accessories, built by Create from a unit and its accessory list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DeckUpdateAttachmentSendParam : CoopUpdateSendParamBase
{
	public string ueid;
	public string[] uaids;

	public DeckUpdateAttachmentSendParam()
	{
	}

	public static DeckUpdateAttachmentSendParam Create(UnitModel.Param unit, List<AccessoryModel.Param> accessories)
	{
		return new DeckUpdateAttachmentSendParam
		{
			ueid = unit.ueId,
			uaids = ((accessories.Count <= 0) ? new string[]
			{
				"0"
			} : accessories.Select((AccessoryModel.Param a) => a.uaId).ToArray<string>())
		};
	}
}
