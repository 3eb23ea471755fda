/*
 * Location object that opens as an OK dialog showing a configured message. Pressing OK runs
 * onClose, if present, and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShingekiLocationLockDialog : UI_EventLocationObject
{
	public override void Open(LocationModel.Param item, List<UI_AreaLocation> areaLocations, Action<int, List<SpecialLocationActionParam>> onEvent, Action onClose)
	{
		base.Open(item, areaLocations, onEvent, onClose);
		UI_Dialog component = base.gameObject.GetComponent<UI_Dialog>();
		if (component != null)
		{
			component.Init();
			// Reads the "message" key from baseInfo, defaulting to empty. Without a UI_Dialog
			// component, no dialog is shown at all.
			string @string = item.locationDialogParam.baseInfo.GetString("message", string.Empty);
			component.Open(Dialog.Type.OK, @string, delegate(Dialog.Result result)
			{
				if (onClose != null)
				{
					onClose();
				}
				UnityEngine.Object.Destroy(base.gameObject);
			}, false);
		}
	}
}
