/*
 * Shows either a clear icon or a new icon on the town mission button, chosen each frame by
 * comparing the local clock with two expiry dates, and opens the town mission menu on click.
 */
using UnityEngine;

public class TownMissionAreaButton : UI_NewIconButtonBase
{
	[SerializeField]
	protected GameObject clearIconObject;

	/// <summary>
	/// The clear icon wins while its date is ahead and hides the new icon. Each icon's pop
	/// animation starts only on the frame it turns on, and after both dates pass both icons are
	/// hidden.
	/// </summary>
	protected override void LateUpdate()
	{
		if (System.DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionClearExpireDate())
		{
			if (!clearIconObject.activeSelf)
			{
				clearIconObject.SetActive(true);

				Vector3 from = new Vector3(0.85f, 0.85f, 1f);
				Vector3 to = new Vector3(0.7f, 0.7f, 1f);
				UI_NewIconButtonBase.NewAnimation(from, to, clearIconObject, null);
			}

			newIconObject.SetActive(false);
		}
		else if (System.DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionNewExpireDate())
		{
			clearIconObject.SetActive(false);

			if (!newIconObject.activeSelf)
			{
				newIconObject.SetActive(true);

				Vector3 from = new Vector3(1.25f, 0.50f, 1f);
				UI_NewIconButtonBase.NewAnimation(from, Vector3.one, newIconObject, newShineIconObject);
			}
		}
		else
		{
			newIconObject.SetActive(false);
			clearIconObject.SetActive(false);
		}
	}

	protected override void OnButton()
	{
		Singleton<OutGameManager>.I.Menu.OpenTownMission(null);
	}

	public void ResetClearIconObject()
	{
		clearIconObject.SetActive(false);
	}
}
