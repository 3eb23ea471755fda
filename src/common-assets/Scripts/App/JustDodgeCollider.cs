/*
 * Forwards Unity trigger entries on this object to the onTriggerEnter callback, doing nothing when
 * none is set.
 */
using System;
using UnityEngine;

/// <summary>
/// ジャスト回避の判定範囲. 攻撃が入ってきたら onTriggerEnter で知らせる.
/// </summary>
public class JustDodgeCollider : MonoBehaviour
{
    public Action<Collider> onTriggerEnter;

    private void OnTriggerEnter(Collider collider)
    {
        if (onTriggerEnter != null) {
            onTriggerEnter(collider);
        }
    }
}
