/*
 * Receives enter, stay and exit notifications from a TriggerObject, each with the trigger and the
 * collider involved.
 */
using UnityEngine;

/// <summary>
/// TriggerObject の範囲に入った・いる・出たことを受け取るもの
/// </summary>
public interface ITriggerReceiver
{
	void TriggerEnter(TriggerObject trigger, Collider collider);

	void TriggerStay(TriggerObject trigger, Collider collider);

	void TriggerExit(TriggerObject trigger, Collider collider);
}
