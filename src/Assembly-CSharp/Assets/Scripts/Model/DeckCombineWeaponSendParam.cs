/*
 * Request values for combining weapons: the base weapon uwId, plus material weapon and accessory
 * ids that are filled from model lists.
 */
using System.Collections.Generic;

public class DeckCombineWeaponSendParam
{
  public string            uwId      = (-1).ToString();
  public List<string>      cwIds     = new List<string>();

  public List<string> caIds = new List<string>();

  public bool isCombineSuccessUp;

  /// <summary>
  /// Replaces cwIds with each weapon's uwId in list order; a null list returns early and leaves the
  /// earlier ids untouched.
  /// </summary>
  public void SetMaterialUwIds(List<WeaponModel.Param> weapons)
  {
    if (weapons == null)
    {
      return;
    }

    int length = weapons.Count;
    cwIds.Clear();
    for (int i = 0; i < length; i++)
    {
      cwIds.Add(weapons[i].uwId);
    }
  }

  /// <summary>
  /// Same rule for accessories: caIds is cleared and refilled from uaId, or left as is on null.
  /// </summary>
  public void SetMaterialUaIds(List<AccessoryModel.Param> accessory)
  {
	  if (accessory == null)
	  {
		  return;
	  }

	  int length = accessory.Count;
	  caIds.Clear();
	  for (int i = 0; i < length; i++)
	  {
		  caIds.Add(accessory[i].uaId);
	  }
  }
}
