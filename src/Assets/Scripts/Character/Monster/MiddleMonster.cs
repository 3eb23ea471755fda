/*
 * A middle-size monster that cannot be attracted, does not push characters and does not move on
 * knockback. Awake creates its telepo collision. In play mode only, Start sets up a shadow of size
 * 1 and the sensor area; the walk speed is fixed at 1.5.
 */
using UnityEngine;
using AISystem;

public class MiddleMonster : Monster
{
    //メリット引き寄せが無効化されているか
    public override bool IsAttractEnabled { get { return false; } }

    protected override void Awake()
    {
        base.Awake();

        sizeType = SizeType.Middle;

        CreateTelepoCollision();
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying)
        {
            SetupShadow();
            SetupSensorArea();
        }
    }

    public override float GetWalkSpeed() { return 1.5f; }

    public override void OnCompleteDead()
    {
        // The animation is stopped before the base death handling completes.
        animation.Stop();
        base.OnCompleteDead();
    }

    //影
    protected virtual void SetupShadow()
    {
        SetupShadow(1.0f, false, false);
    }

    #region 押し出し判定

    /// <summary>
    /// プレイヤーとキャラクターを押し出すか否か
    /// </summary>
    public override bool IsEnablePush()
    {
        return false;
    }

    protected override bool IsKnockBackMove()
    {
        return false;
    }
    #endregion
}
