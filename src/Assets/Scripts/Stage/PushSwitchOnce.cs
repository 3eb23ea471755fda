/*
 * A latching switch: Invalidate does nothing, so once valid it stays valid.
 */
using UnityEngine;

public class PushSwitchOnce : PushSwitch
{
	protected override void Invalidate()
	{
	}

	protected override void OnTriggerStay(Collider collider)
	{
		// New characters are added only while the count is still 0.
		if (Singleton<StageManager>.I.IsPlaying() && pushingCount == 0)
		{
			AddCharaFromCollider(collider);
		}
	}
}
