/*
 * Forwards trigger-stay contacts from this child to the RotatePushingPlane two levels up in the
 * hierarchy.
 */
using UnityEngine;

public class SendCollisionToParent : MonoBehaviour {

	RotatePushingPlane parent;

	// Use this for initialization
	void Start ()
	{
		parent = transform.parent.gameObject.transform.parent.gameObject.GetComponent<RotatePushingPlane>();
	}

	void OnTriggerStay(Collider collider)
	{
		parent.RedirectedOnTriggerStay(collider);
	}
}
