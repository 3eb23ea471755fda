/*
 * Holds editor-assigned references for one weapon status row: title sprite, icon, value label and
 * grid.
 */
using UnityEngine;

public class WeaponStatusCell : MonoBehaviour {
	[SerializeField]public UISprite titleSprite;
	[SerializeField]public GameObject titleIconRoot;
	[SerializeField]public UISprite titleIcon;
	[SerializeField]public UILabel valueLabel;
	[SerializeField]public UIGridCustom titleGrid;
}
