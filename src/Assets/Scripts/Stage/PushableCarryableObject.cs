/*
 * A pushable carryable object whose trigger-enter handling is emptied.
 */
using UnityEngine;

public class PushableCarryableObject : PushableCarryableObjectBase
{
	protected override void OnTriggerEnter(Collider collider)
	{
	}
}
