/*
 * Turns a bullet on the horizontal plane toward the target its shooter had when the bullet
 * started. It does so only while that target is farther from the shooter than the bullet is. Once
 * the bullet passes the target's distance, or the target dies, the bullet flies straight.
 */
using UnityEngine;

public class DarkTeacherBulletController : BulletController
{
    // === 定数定義 ===
    const float rotateSpeed = 5f;//回転スピード

    // ターゲットオブジェクト
    private StageObject target;

    // === Unity Events ===
    // 開始時処理
    protected void Start()
    {
        if (null != shooter)
        {
            // The target is read only once here, so later target changes by the shooter do not
            // redirect the bullet.
            target = shooter.TargetObject;
        }
    }

    protected override void Update()
    {
        base.Update();

        // ターゲットオブジェクトが存在しなければ終了
        if (null != target && target.IsDead()) 
        {
            target = null;
        }

        if (null == target)
        {
            return;
        }
        // ターゲットが更新されるならば、方向更新しない
        if (!this.checkHoming()) 
        {
            return;
        }

        // 弾をターゲット方向に回転させる
        var deltaTime3D = Singleton<TimeManager>.I.DeltaTime3D;
        Vector3 targetPos = target.myTransform.position;
        targetPos.y = myTransform.position.y;   // 高さはあわせます。

        var toDir = targetPos - myTransform.position;   // 目標方向のベクトルを作る
        toDir.y = 0;
        Quaternion toRot = Util.LookRotation(toDir);          // ターゲット方向へのQuaternionを取得

        // t is 5 × DeltaTime3D. At 0.02 seconds per frame, the rotation covers a tenth of the
        // remaining angle each frame.
        this.myTransform.rotation = Quaternion.Lerp(this.myTransform.rotation, toRot, rotateSpeed * deltaTime3D);       // 補間させる
	}

    /// <summary>
    /// 弾のホーミング処理の継続を確認
    /// </summary>
    private  bool checkHoming()
    {
        if (target == null || shooter == null)
        {
            return false;
        }

        // ターゲットが変化しているかチェック
        var shot2Target = target.myTransform.position - shooter.myTransform.position;
        var shot2Bullet = this.myTransform.position - shooter.myTransform.position;

        // Squared lengths are compared to avoid square roots, and equal distances count as passed.
        if (shot2Target.sqrMagnitude > shot2Bullet.sqrMagnitude)
        {
            return true;
        }

        return false;
    }
}
