/*
 * Forwards this object's trigger enter and exit events to callbacks given through Setup. Either
 * callback may be null, and until Setup is called both events are ignored.
 */
using System;
using UnityEngine;

/// <summary>
/// このオブジェクトのコライダーに入った・出たことを、別のオブジェクトへ知らせる
/// </summary>
public class SendHitCollider : MonoBehaviour
{
    private Action<Collider> onEnter;
    private Action<Collider> onExit;

    public void Setup(Action<Collider> onEnter, Action<Collider> onExit)
    {
        this.onEnter = onEnter;
        this.onExit = onExit;
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (onEnter != null) {
            onEnter(collider);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (onExit != null) {
            onExit(collider);
        }
    }
}
