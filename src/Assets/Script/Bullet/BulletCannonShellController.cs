/*
 * Cannon-shell bullet that flies a ballistic arc. Update adds downward gravity to the rigidbody
 * velocity each frame using TimeManager's 3D delta time, and the setup methods choose the launch
 * velocity. SetupTidemark targets a peak height and a landing point and places a ground drop-point
 * effect once. The XAngle variants derive speed from a flight time and set the vertical part from
 * a tangent. SetEndPositionYAngleLimit clamps a target's horizontal direction to a yaw range
 * around the current facing. Only stage colliders count as valid hits.
 */
using UnityEngine;

/// <summary>
/// 砲弾風の弾コントローラ
/// </summary>
public class BulletCannonShellController : BulletController
{
    #region メンバ変数
    /// <summary> 着弾時に出すエフェクトのControllerのキャッシュ </summary>
    private EffectController dropPointEffect;
    /// <summary>
    /// Shared by Update and the SetupTidemark formula; changing it after setup changes the arc
    /// already in flight.
    /// </summary>
    private float gravity = 9.81f;
    #endregion

    #region プロパティ
    public float Gravity { get { return gravity; } set { gravity = value; } }
    #endregion

    #region Unityイベント
    /// <summary>
    /// 更新時処理
    /// </summary>
    private void Update()
    {
        CalcTime();

        // 重力を再現する
        rigidbody.velocity += Vector3.down * gravity * Singleton<TimeManager>.I.DeltaTime3D;
    }
    #endregion

    #region メソッド
    /// <summary>
    /// 弾の打ち上げ速度と方向を指定の最高点に到達するように設定します
    /// </summary>
    /// <param name="_tidemark">到達させたい最高点の高さ</param>
    /// <param name="_endPos">飛んで行きたい場所</param>
    public void SetupTidemark(float _tidemark, Vector3 _endPos)
    {
        Vector3 startPos = myTransform.position;     // 弾の始点
        Vector3 E = _endPos - startPos;               // 弾の始点から終点までのベクトル
        float H = _tidemark;                          // 弾が到達する最高点
        float h = Mathf.Abs(startPos.y);              // 弾を放つ位置の高さ

        // 水平方向のベクトルを取る
        Vector3 flat = new Vector3(E.x, 0, E.z);

        // Dividing by the flight time gives the horizontal velocity: rise time sqrt(2H/g) plus
        // fall time sqrt(2(H+h)/g). With g 9.81, H 5 and h 0, the total is about 2.02 s, so 20
        // units needs about 9.9 per second.
        flat /= Mathf.Sqrt(2f / gravity * H) + Mathf.Sqrt(2f / gravity * (H + h));

        // 水平方向のベクトルを使用して垂直方向のベクトルを求める
        Vector3 upper = new Vector3(0, gravity * Mathf.Sqrt(2f / gravity * H), 0);

        // 水平方向のベクトルと垂直方向のベクトルを足して放物線を表す式とする
        Vector3 velo = flat + upper;

        // The vertical launch speed g·sqrt(2H/g) equals sqrt(2gH), which reaches height H; H 5
        // gives about 9.9.
        rigidbody.velocity = velo;

        // The drop-point effect is created only on the first call, so later calls leave it at the
        // first target.
        if (null == dropPointEffect) {
            Vector3 dropPoint = new Vector3(_endPos.x, 0, _endPos.z);
            dropPointEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.BulletDropPoint, dropPoint, Quaternion.identity);
        }
    }

    /// <summary>
    /// 指定のXangle角(x=ターゲットまでの直線距離傾き=Tan(θ))で飛び、指定の到達時間でターゲットまでの直線距離を飛行するように初速を決定する
    /// </summary>
    /// <param name="_xAngle"></param>
    /// <param name="_flyingTimeRate">移動時間に対する比</param>
    /// <param name="_endPos"></param>
    public void SetupSpecifiesXAngleFlyingTimeRate(float _xAngle, float _flyingTimeRate, Vector3 _endPos)
    {
        // Flight time is distance divided by the rate, so the rate acts as a speed: 20 units at
        // rate 10 gives 2 s.
        SetupSpecifiesXAngleFlyingTime(_xAngle, (_endPos - myTransform.position).magnitude / _flyingTimeRate, _endPos);
    }

    /// <summary>
    /// 指定のXangle角(x=ターゲットまでの直線距離傾き=Tan(θ))で飛び、指定の到達時間でターゲットまでの直線距離を飛行するように初速を決定する
    /// </summary>
    /// <param name="_xAngle"></param>
    /// <param name="_flyingTime">移動時間</param>
    /// <param name="_endPos"></param>
    public void SetupSpecifiesXAngleFlyingTime(float _xAngle, float _flyingTime, Vector3 _endPos)
    {
        Vector3 startPos = myTransform.position;     // 弾の始点
        Vector3 E = _endPos - startPos;               // 弾の始点から終点までのベクトル

        // 移動時間で割って速度にする
        E /= _flyingTime;
        // 水平方向のベクトルを取る
        Vector3 flat = new Vector3(E.x, 0, E.z);

        // 水平方向のベクトルを使用して垂直方向のベクトルを求める
        Vector3 upper = new Vector3(0f, flat.magnitude * Mathf.Tan(_xAngle), 0f);

        // 水平方向のベクトルと垂直方向のベクトルを足して放物線を表す式とする
        Vector3 velo = flat + upper;

        // The vertical component of E is discarded. Vertical speed is horizontal speed times
        // Mathf.Tan of the angle in radians, and Update's gravity then bends the path.
        rigidbody.velocity = velo;
    }

    /// <summary>
    /// Returns endPos with its horizontal direction clamped to [minYAngle, maxYAngle] degrees of
    /// yaw from the current flat forward, keeping the horizontal distance and endPos.y.
    /// </summary>
    public Vector3 SetEndPositionYAngleLimit(float minYAngle, float maxYAngle, Vector3 endPos) {
        // 移動可能Y軸を水平にした平面上でのベクトルとして計算
        Vector3 myFlatPosition = myTransform.position;
        myFlatPosition.y = 0;
        Vector3 endFlatPosition = endPos;
        endFlatPosition.y = 0;
        Vector3 inputVector = endFlatPosition - myFlatPosition;
        Vector3 inputNormalVec = inputVector.normalized;

        Vector3 currentVec = myTransform.forward;
        Vector3 currentFlatVec = new Vector3(currentVec.x, 0, currentVec.z);
        Vector3 currentNormalVec = currentFlatVec.normalized;

        float inputAngle = Vector3.Angle(currentNormalVec, inputNormalVec);
        Vector3 cross = Vector3.Cross(currentNormalVec, inputNormalVec);
        // Vector3.Angle is unsigned, so a negative cross.y marks a turn to the left and becomes a
        // negative angle. For example, a target 30° left with limits −20..20 clamps to −20.
        if (cross.y < 0) {
            inputAngle = -inputAngle;
        }

        inputAngle = Mathf.Clamp(inputAngle, minYAngle, maxYAngle);
        // The current flat forward is rotated by the clamped angle and scaled to the original
        // horizontal distance.
        Vector3 flatMovableVec = Quaternion.Euler(0, inputAngle, 0) * currentNormalVec * inputVector.magnitude;
        Vector3 reflectedPosition = flatMovableVec + myFlatPosition;

        return new Vector3(reflectedPosition.x, endPos.y, reflectedPosition.z);
    }

    /// <summary>
    /// コリジョンが有効かどうかを判定する
    /// </summary>
    protected override bool IsValidCollision(Collider collider)
    {
        //ステージとのみ当たる
        if (IsStageCollision(collider))
        {
            return true;
        }
        return false;
    }

    #endregion
}
