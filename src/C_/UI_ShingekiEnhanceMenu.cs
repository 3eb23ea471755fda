/*
 * Event location menu that loads a prefab from the chosen path when an option is selected. It
 * places the prefab under the system GUI parent, opens its UI_ShingekiEnhanceDialog with the
 * menu's stored location state plus the selection, and then removes the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShingekiEnhanceMenu : UI_EventLocationMenu
{
	public override void Open(LocationModel.Param item, List<UI_AreaLocation> areaLocations, Action<int, List<SpecialLocationActionParam>> onEvent, Action onClose)
	{
		base.Open(item, areaLocations, onEvent, onClose);
	}

	public override void Selected(int sel, string path)
	{
		base.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, delegate(AssetModel asset)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(asset.asset) as GameObject;
			if (gameObject == null)
			{
				return;
			}
			gameObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localRotation = Quaternion.identity;
			UI_ShingekiEnhanceDialog component = gameObject.GetComponent<UI_ShingekiEnhanceDialog>();
			if (component == null)
			{
				return;
			}
			component.Open(item, areaLocations, onEvent, onClose, sel);
			// The menu is destroyed only after the dialog has opened. If instantiation or the
			// component lookup fails, the menu stays.
			UnityEngine.Object.Destroy(base.gameObject);
		}, true, false, true, false));
	}
}
