/*
 * Dialog that turns its background collider back on before the base UI_Dialog button handling
 * runs.
 */
using UnityEngine;

public class UI_ExploreDialog : UI_Dialog
{
    [SerializeField] GameObject BGColliderDialog;
   
	public void hideBGColliderDialog()
	{
		this.BGColliderDialog.SetActive(false);
	}

	/// <summary>
	/// Declared with new, so it runs only when called through a UI_ExploreDialog reference, not
	/// through a UI_Dialog one.
	/// </summary>
	public new void OnButton(GameObject buttonObj)
	{
		BGColliderDialog.SetActive(true);
		base.OnButton(buttonObj);
	}

}
