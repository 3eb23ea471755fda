/*
 * Forwards trigger contacts with colliders on the Stage or StageObject layers to one registered
 * callback. A later SetHitDelegete call replaces the earlier callback, and contacts made before
 * any registration are dropped.
 */
using UnityEngine;
using System;
/// <summary>
/// bulletの接触判定に引っかかったStageにあたった(かもしれない)ことを知らせるためのクラス
/// PhysicsのOnCollisionに引っかかったやつをRigidBodyを挟んで伝達する
/// </summary>
public class BulletStageHitListener : MonoBehaviour {

    private Action<Collider> onHitDelegete;

    //登録
    public void SetHitDelegete(Action<Collider> onHit) {
        this.onHitDelegete = onHit;
    }

    //bullet側のコライダーに通知が飛んでくる
    void OnTriggerEnter(Collider collider) {

        //未登録なら無視する
        if (onHitDelegete == null)
            return;

        if (collider.gameObject.layer == LayerMask.NameToLayer("Stage") || collider.gameObject.layer == LayerMask.NameToLayer("StageObject"))
        {
            //bulletに自分の接触を知らせる
            
            onHitDelegete.Invoke(collider);
        }

    }

}
