/*
 * Moves an object in a circle around a parent monster every frame, turning gravity, hits,
 * targeting and the minimap off. SetParentMonster picks the anchor transform and stores its offset
 * from the parent's body. Update calls MoveRotation, which turns that offset about the world Y
 * axis by rotateAngle, places the object there and advances the angle. While StartRotate is in
 * effect the object also turns to face the parent.
 */
using UnityEngine;

/// <summary>
/// 親モンスターを中心に回転移動し続ける舞う兵器の基底
/// </summary>
public abstract class RotateFunnel : ObjectMonster
{
    protected Transform parentTrans;
    /// <summary>
    /// Offset from the parent's body to the anchor. X and Z are fixed when the parent is set, so
    /// the orbit radius never changes; only Y is refreshed each frame.
    /// </summary>
    protected Vector3 parentVec;

    protected abstract float GetRotateAngleSpeed { get; }
    /// <summary>
    /// Orbit phase in degrees, kept in [0, 360). It is public, so other code can read or set the
    /// starting phase.
    /// </summary>
    public float rotateAngle;
    /// <summary>
    /// Only controls facing: when false the object keeps orbiting, but TargetRotate keeps its last
    /// value.
    /// </summary>
    bool isRotate = true;

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();
        SetUpParam();
        StartRotate();
    }

    /// <summary>
    /// AIではなく、ずっと親の周りをまわるのでUpdateで動かす
    /// </summary>
    protected override void Update()
    {
        base.Update();
        MoveRotation();
    }
    #endregion

    /// <summary>
    /// 親モンスターの設定
    /// </summary>
    /// <param name="parent">親にしたいモンスター</param>
    /// <param name="parentTransform">親にぶら下げたいトランスフォーム</param>
    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        base.SetParentMonster(parent, parentTransform);
        // With no anchor given, the parent's own transform is used, which makes the offset zero.
        parentTrans = parentTransform == null ? parentMonster.myTransform : parentTransform;
        // Example: anchor at (3,1,0) and parent at (0,0,0) give parentVec (3,1,0), an orbit of
        // radius 3 at height 1.
        parentVec = parentTrans.position - parentMonster.myTransform.position;
        // The result is this component's enabled flag, not the base result.
        return enabled;
    }

    /// <summary>
    /// 親の周りを回るベクトルを計算＆回り続ける
    /// positionを直接触らない物理演算は座標をいじるとみょうちくりんな挙動になる可能性がある
    /// 本来は加速度を与えてAddForce()を使用するのがセオリーですが、そんなにちゃんと計算してるゲームではないので、、、これでもかなり上等にはなったなと思う
    /// </summary>
    public void MoveRotation()
    {
        // Until a parent is set the object does not move.
        if (parentMonster != null)
        {
            // 親のY座標とオブジェクトのY座標を合わせる
            parentVec.y = (parentTrans.position - parentMonster.myTransform.position).y;

            // 座標の更新
            myTransform.position = parentMonster.myTransform.position + Quaternion.AngleAxis(rotateAngle, Vector3.up) * parentVec;
            // 回る
            rotateAngle += Singleton<TimeManager>.I.DeltaTime3D * GetRotateAngleSpeed;
            // Example: 365 wraps to 5, so the angle stays small.
            rotateAngle = Mathf.Repeat(rotateAngle, 360.0f);

            // 角度更新
            if (isRotate == true)
            {
                TargetRotate = Util.LookRotation(myTransform.position, parentMonster.myTransform.position, true);
            }
            // The rotation is applied only when IsEnableRotate allows it, even if a new
            // TargetRotate was set.
            if (IsEnableRotate())
            {
                UpdateRotation();
            }
        }
    }

    /// <summary>
    /// Left empty, so MoveRotation is what moves the object here.
    /// </summary>
    public override void UpdatePosition()
    {
    }

    /// <summary>
    /// 回るのを始める
    /// </summary>
    public void StartRotate()
    {
        isRotate = true;
    }

    /// <summary>
    /// 回るのをやめる
    /// </summary>
    public void EndRotate()
    {
        isRotate = false;
    }

    /// <summary>
    /// 必要パラメーター設定
    /// 親の周辺を回ってさえいれば物体がどうなっても良いと思われるので、重力や当たり判定はカット
    /// </summary>
    protected virtual void SetUpParam()
    {
        IsGravity = false;
        IsNonTarget = true;
        IsTargetable = false;
        SetHitMode(false);
    }
    protected override CharacterController SetupCharacterController() { return null; }
    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac) { return false; }
    public override bool HasAI() { return true; }
    public override bool IsDisplayMinimap() { return false; }
    public override bool IsEnableMultiLockOn(Character owner) { return false; }

    public override StageObject GetHandlingTargetObject()
    {
        return TargetObject;
    }
    public override Transform GetWeakPointTransform(StageObject attacker)
    {
        return myTransform;
    }
}
