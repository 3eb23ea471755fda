/*
 * Empty Open and Close methods for a portal lobby slot component.
 */
using UnityEngine;

public class UI_PortalLobbySlotItem : MonoBehaviour {


	#region Method

	public void Open()
	{
	
	}

	public void Close()
	{

	}

	#endregion

}
