/*
 * Base for hook-shot bullets: a hook flies out along its forward axis, with a rope drawn back to
 * the shooter's weapon point, then reels back and removes itself. Update moves the hook at Speed
 * times Direction times m_SpeedFact and drags it along with the shooter's horizontal movement.
 * FixedUpdate redraws the rope, turns the hook back past the rope limit and slows it as the rope
 * lengthens. SetupBulletController must run first, since it sets m_ShootPlayer, m_WepTrans and the
 * starting shooter position; without a Player shooter, the rope and the position syncing do
 * nothing. Subclasses override OnHit, IsAttracting and UpdateAttractedEnemy to act on contact.
 */
using UnityEngine;

/// <summary>
/// フックショットの弾エフェクトのコントローラークラス
/// </summary>
public class HookShotBulletControllerBase : BulletController
{
	#region Define

    /// <summary>
    /// スピード係数の最大値
    /// </summary>
    protected const float SPEED_FACT_MAX = 3f;

    /// <summary>
    /// スピード係数の最小値
    /// </summary>
    const float SPEED_FACT_MIN = 0.2f;

    /// <summary>
    /// ロープ長さの制限値
    /// </summary>
    const float ROPE_LENGTH_MAX = 6.5f;

    /// <summary>
    /// 弾エフェクト全体に対する弾ロープの長さの比率
    /// </summary>
    const float DISTANCE = 0.48f;

	#endregion

	#region Variable

    /// <summary>
    /// ロープ先端オブジェクト
    /// </summary>
	protected GameObject m_Cylinder;

    /// <summary>
    /// フックショットのフック
    /// </summary>
    protected GameObject m_Hook;

    /// <summary>
    /// 射手プレイヤー
    /// </summary>
    protected Player m_ShootPlayer;

    /// <summary>
    /// 射出したPlayerの場所
    /// </summary>
    private Vector3 m_PreShooterPos;

    /// <summary>
    /// ロープの始点
    /// </summary>
    protected Transform m_WepTrans;

    /// <summary>
    /// 進行状態
    /// </summary>
    protected bool m_IsGoAhead = true;

    /// <summary>
    /// ロープの最大長さ
    /// </summary>
    protected float m_RopeLengthLimit = ROPE_LENGTH_MAX;

    /// <summary>
    /// スピード係数
    /// </summary>
    protected float m_SpeedFact = SPEED_FACT_MAX;

	#endregion

	#region Property

    /// <summary>
    /// 進行向き
    /// </summary>
    int Direction
    {
        // This flips the velocity once m_IsGoAhead is false, so the same speed drives both the
        // throw and the return.
        get { return !m_IsGoAhead ? -1 : 1; }
    }

    /// <summary>
    /// 引き寄せ処理中か
    /// </summary>
    protected virtual bool IsAttracting
    {
        get { return false; }
    }

	#endregion

	#region Mono

    /// <summary>
    /// 開始
    /// </summary>
    protected override void Start()
	{
        base.Start();

        SetUpRope();

        // The "hook" child must exist, as must "fookShotRope" in SetUpRope; the hook tip's
        // position is what the rope and the end check measure.
        m_Hook = this.gameObject.transform.FindChild("hook").gameObject;
	}

    /// <summary>
    /// フックショットのロープを設定する
    /// </summary>
    private void SetUpRope()
    {
        m_Cylinder = this.gameObject.transform.FindChild("fookShotRope").gameObject;
        m_Cylinder.transform.localPosition = Vector3.zero;
        // The rope starts with zero length. Rotating it 90° about x lines its local y axis up with
        // the bullet's forward, so scaling y stretches it along the flight line.
        m_Cylinder.transform.localScale = new Vector3(0.06f, 0f, 0.06f);
		m_Cylinder.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
    }

    /// <summary>
    /// プレイヤーが回避しても戻っていく処理
    /// </summary>
    protected override void Update()
    {
        CalcTime();

        //発射方向に移動
        if (!rigidbody.isKinematic && speed > 0f)
        {
            // Velocity is rewritten every frame, so a change in m_SpeedFact or Direction takes
            // effect on the next Update.
            rigidbody.velocity = myTransform.forward * Speed * Direction * m_SpeedFact;
        }

        SyncPosition();
    }

    /// <summary>
    /// Playerの座標に弾の座標を同期
    /// </summary>
    protected virtual void SyncPosition()
    {
        if (m_ShootPlayer == null)
        {
            return;
        }

        //Playerの移動差分を求める
        Vector3 diff = m_ShootPlayer.myTransform.position - m_PreShooterPos;
        // Only horizontal movement is copied, so the shooter's jumps or falls do not lift the
        // hook.
        diff.y = 0f;

        //あまりに少ない移動差は更新しない
        if (diff.sqrMagnitude < 0.0004f)
        {
            // Moves under 0.02 units (0.0004 squared) are skipped. Because the stored position is
            // not updated, these small moves add up until they cross the threshold.
            return;
        }

        //Playerの移動差分だけ弾を移動させて射出点からズレないようにする
        transform.position += diff;
        m_PreShooterPos = m_ShootPlayer.myTransform.position;
    }

    /// <summary>
    /// 物理演算処理
    /// </summary>
    protected override void FixedUpdate()
    {
        UpdateShot();
    }

    /// <summary>
    /// ショットの更新処理
    /// </summary>
    private void UpdateShot()
    {
        //シューターがPlayerでない場合は更新しない
        if (m_ShootPlayer == null)
        {
            return;
        }

        //射出中のシューターが有効な状態か
        if (!IsShooterValid())
        {
            // Rolling ends the shot at once.
            RemoveBullet(0f);
            return;
        }

        //射出点が無い場合は処理を中断
        if (m_WepTrans == null)
        {
            return;
        }

        //フックの先端位置と射出地点位置をY:0のフラットで行う。
        Vector3 posHook = m_Hook.transform.position;
        Vector3 posWep = m_WepTrans.position;
        // Both ends use the hook's own height, so the rope lies flat.
        posHook.y = posWep.y = transform.position.y;

        //中間点をロープの中心に
        Vector3 newCylinderPos = (posHook + posWep) / 2;
        m_Cylinder.transform.position = newCylinderPos;

        //Playerとロープの距離差をロープとして表現する
        float distance = Vector3.Distance(posHook, posWep);
        // For example, a hook and weapon point 5 apart give a y scale of 5 * 0.48 = 2.4.
        Vector3 newScale = m_Cylinder.transform.localScale;
        newScale.y = distance * DISTANCE;
        m_Cylinder.transform.localScale = newScale;
        Vector3 newLocalPos = m_Cylinder.transform.localPosition;
        // Local x is zeroed so the rope stays centred on the bullet's own axis sideways.
        newLocalPos.x = 0;
        m_Cylinder.transform.localPosition = newLocalPos;

        //ロープの最大の長さに達していた場合、引き戻し
        if (distance > m_RopeLengthLimit)
        {
            // Beyond 6.5 units the hook turns back, so going out it stops lengthening the rope.
            StartReturn();
        }

        //スピード係数を距離で減らす追尾中のスピードを減らす
        m_SpeedFact = GetSpeedFact(distance);

        //戻りしか判定を行わない
        if (m_IsGoAhead)
        {
            // Only the return checks for the end, so a hook just launched beside the player is not
            // removed.
            return;
        }

        //帰ってきていたら弾を削除する
        if (IsEndLength())
        {
            // Once the hook is behind the shooter, it is removed immediately.
            RemoveBullet(0f);
        }
    }

    /// <summary>
    /// フックショットの戻りの終了距離か(プレイヤー－アイテム)
    /// </summary>
    /// <returns></returns>
    protected virtual bool IsEndLength()
    {
        //プレイヤーから弾へのベクトル
        Vector3 dir = m_Hook.transform.position - m_ShootPlayer.myTransform.position;
        //Playerのベクトルと射出中の弾のベクトルとの内積
        float dot = Vector3.Dot(m_ShootPlayer.myTransform.forward, dir);
        //弾がPlayerの前を越していた場合は、終了としてわかりやすくして置く
        if (dot < 0)
        {
            // A dot product below 0 means the hook tip lies behind the plane facing forward from
            // the shooter, for example after it passes the shooter on the way back.
            return true;
        }
        return false;
    }

    /// <summary>
    /// 現在の攻撃が有効か
    /// </summary>
    /// <returns></returns>
    protected virtual bool IsShooterValid()
    {
        //回避中は攻撃をできないようにする
        if (m_ShootPlayer.IsRolling())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// ロープの長さ状態でスピード設定
    /// </summary>
    /// <param name="distance"></param>
    /// <returns></returns>
    protected virtual float GetSpeedFact(float distance)
    {
        //帰ってくる時は早くする
        if (!m_IsGoAhead)
        {
            //引き寄せ中はスピードを下げる
            return !IsAttracting ? SPEED_FACT_MAX : 1.2f;
        }
        //ロープが伸びるほど遅くする
        float speedFact = SPEED_FACT_MAX * (m_RopeLengthLimit - distance) / m_RopeLengthLimit;
        // Going out, the factor drops linearly with rope length. With limit 6.5, length 0 gives 3
        // and 3.25 gives 1.5, while 6.5 would give 0 but is clamped to 0.2. Returning uses 3, or
        // 1.2 while pulling an enemy.
        return Mathf.Clamp(speedFact, SPEED_FACT_MIN, SPEED_FACT_MAX);
    }

    /// <summary>
    /// フックショットを引き戻す
    /// </summary>
    protected virtual void StartReturn()
    {
        //進行中を止めて、戻りの処理を開始する。
        m_IsGoAhead = false;
    }

    /// <summary>
    /// 当たり判定後処理
    /// </summary>
    /// <param name="colliHitOther"></param>
    protected override void OnHit(Collider colliHitOther)
    {

    }

	#endregion

	#region Bullet Function

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="shooter"></param>
    /// <param name="speed"></param>
    /// <param name="nowAttackValue"></param>
    public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = 10f)
	{
        //距離減衰というものはこの弾にはないので、数値をはじめから設定しておく
        base.SetupBulletController(shooter, speed, nowAttackValue, hitData, 0, 10f);

        if (Shooter == null)
        {
            return;
        }

        //発射地点
        Transform weponTrans = Shooter.SearchTransform("WepPos_R");
        // Falls back to the shooter's own transform when there is no "WepPos_R" child.
        m_WepTrans = weponTrans != null ? weponTrans : Shooter.myTransform;

        //射手がプレイヤーならプレイヤー型で変数確保
        m_ShootPlayer = Shooter as Player;

        // This seeds the last shooter position, so the first SyncPosition copies only movement
        // made after firing.
        m_PreShooterPos = Shooter.myTransform.position;
    }

    /// <summary>
    /// 引き寄せ可能な敵か
    /// </summary>
    /// <param name="enemy"></param>
    /// <returns></returns>
    protected virtual bool IsEnableAttractEnemy(Character enemy)
    {
        if (!IsValidEnemy(enemy))
        {
            return false;
        }

        // 引き寄せ属性がついているか
        if (!enemy.IsAttractEnabled)
        {
            return false;
        }

        //プレイヤーは引き寄せられないようにする。
        var player = enemy as Player;
        // Players are accepted only when IsEnablePush allows it; non-player characters skip this
        // check.
        if (player != null && !player.IsEnablePush())
        {
            return false;
        }

        //射撃者がプレイヤーでない場合、引き寄せない
        if (m_ShootPlayer == null)
        {
            return false;
        }

        // 対象がキャラクターコントローラーを持っているか
        if (enemy.characterController == null)
        {
            // A character controller is required because the pull moves the enemy through it.
            return false;
        }

        return true;
    }

    /// <summary>
    /// 引き寄せ処理
    /// </summary>
    protected virtual void UpdateAttractedEnemy()
    {
    }

    #endregion

}
