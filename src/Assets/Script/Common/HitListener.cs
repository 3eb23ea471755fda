/*
 * Relays trigger entries to the assigned character, calling its observer hook first and then
 * BeHurt with this GameObject; nothing happens before SetSendCharacter.
 */
using UnityEngine;

public class HitListener : MonoBehaviour
{
	private Character sendCharacter;
	private IHitListenerObserver observer;

	public void SetSendCharacter(Character chara)
	{
		this.sendCharacter = chara;
		this.observer = chara as IHitListenerObserver;
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (sendCharacter != null)
		{
			if (observer != null)
				observer.OnHitListenerTriggerEnter(collider);

			sendCharacter.BeHurt(this.gameObject, collider);
		}
	}
}
