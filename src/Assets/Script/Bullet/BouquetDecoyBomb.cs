/*
 * Rolling decoy bomb. After the throw it moves forward along an arc until its first contact, then
 * stops flat at height 0 and waits to burst. Start counts the shooter's live bombs of this type,
 * deletes the first one listed when the count exceeds eto, otherwise takes the count minus one as
 * its id, and enables its collider. Stage colliders always count as valid hits, and bursting
 * broadcasts a crush event carrying that id in co-op.
 */
using UnityEngine;

/// <summary>
/// 転がるおとり爆弾コントローラ
/// </summary>
public class BouquetDecoyBomb : DecoyBomb
{
    /// <summary>投げてからの経過時間</summary>
    private float elapsedTimeFromThrow;

    /// <summary>移動するかどうか</summary>
    private bool isMove = true;

    #region Unityイベント

    /// <summary>
    /// 開始時処理
    /// </summary>
    private void Start()
    {
        int count = 0;  // 現存カウントする
        BouquetDecoyBomb remove = null;  // 削除対象

        // プレイヤーが発射している現存リストを見て自分のid(この中での識別番号)を決める
        foreach (GameObject obj in shooter.bullets)
        {
            if (obj == null) continue;

            BouquetDecoyBomb bomb = obj.GetComponent<BouquetDecoyBomb>();
            if (bomb != null)
            {
                if (remove == null) remove = bomb;
                count++;
            }
        }

        //個数オーバーなら最初のものを削除する
        if (eto < count)
        {
            // For example, with eto 3 and four bombs listed, the first one listed is deleted.
            DeleteBullet(remove);
        }
        else
        {
            // For example, a count of 3 gives id 2.
            id = count - 1;
        }

        //コリジョンを有効にする
        collider.enabled = true;
    }

    /// <summary>
    /// 更新時処理
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // 移動
        if (!rigidbody.isKinematic && isMove)
        {
            elapsedTimeFromThrow += Singleton<TimeManager>.I.DeltaTime3D;
            // Velocity is rebuilt every frame from forward speed plus a vertical part that starts
            // at speed and drops by gravity times elapsed time. For example, with speed 5, gravity
            // (0,−9.81,0) and t 0.5, the vertical part is about 0.1.
            rigidbody.velocity = myTransform.forward * speed + (Vector3.up * speed + Physics.gravity * elapsedTimeFromThrow);
        }

        // 落下保険
        if (-10 > myTransform.position.y)
        {
            // A bomb that falls below y = −10 is removed.
            RemoveBullet(0);
        }
    }

    /// <summary>
    /// 追跡可能/有効判定を更新する
    /// </summary>
    protected override void UpdateEnableHit()
    {
    }
    #endregion

    /// <summary>
    /// コリジョンが有効かどうかを判定する
    /// </summary>
    protected override bool IsValidCollision(Collider collider)
    {
        // ステージは当たってOK、既存で動作する
        if (IsStageCollision(collider))
        {
            return true;
        }

        return base.IsValidCollision(collider);
    }

    /// <summary>
    /// 命中/着弾時の処理
    /// </summary>
    protected override void OnHit(Collider colliHitOther)
    {
        // 速度消失と停止
        speed = 0f;  // 並進速度が軌道修正に反映されるので必要
        // This stops the per-frame velocity rebuild in Update, so the bomb stays where it landed.
        isMove = false;

        // 高さ0にくっつける
        var tPos = myTransform.position;
        // Snaps the bomb to the ground plane at y 0.
        tPos.y = 0;
        myTransform.position = tPos;

        // 慣性を0に
        if (!rigidbody.isKinematic)
        {
            rigidbody.velocity = Vector3.zero;
        }

        // Before burstLimitTime has passed, or with no limit set, the base hit handling is skipped
        // and contact only stops the bomb.
        if (burstLimitTime > 0 && burstLimitTime < timer)
        {
            // 爆破まで経過しているなら即爆破
            base.OnHit(colliHitOther);
        }
    }

    /// <summary>
    /// 爆破されたときの処理
    /// </summary>
    protected override void OnBursted()
    {
        if (CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsCoop)
        {
            Coop_Model_PumpkinBomCrush crushModel = new Coop_Model_PumpkinBomCrush();
            crushModel.bodyId = id;
            crushModel.dest_object_id = 1001;
            crushModel.shooterId = Singleton<StageManager>.I.GetStageObjectId(shooter);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush>(crushModel, true, null);
        }
    }
}
