/*
 * Send parameter that carries a single event list id.
 */
using UnityEngine;

public class LocationEventListSendParam
{
	public int eventListId;
}
