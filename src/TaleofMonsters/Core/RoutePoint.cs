/*
 * Hides a route marker at start by scaling it to zero and flattening its local height to zero.
 */
using UnityEngine;

public class RoutePoint : PlacementObject
{
	protected override void Start()
	{
		base.Start();
		myTransform.localScale = Vector3.zero;
		myTransform.localPosition = new Vector3(myTransform.localPosition.x,0.0f, myTransform.localPosition.z);
	}
}
