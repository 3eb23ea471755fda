/*
 * A large monster that cannot be cursed or attracted, does not push characters and does not move
 * on knockback. Awake creates its telepo collision. In play mode only, Start sets up a shadow of
 * size 4 and the sensor area.
 */
using UnityEngine;

/// <summary>
/// ボスモンスター
/// </summary>
public class BossMonster : Monster
{
    ////呪い無効
    public override bool IsDebuffEnabled { get { return false; } }

    ////メリット引き寄せが無効化されているか
    public override bool IsAttractEnabled { get { return false; } }
    protected override void Awake()
    {
        base.Awake();

        sizeType = SizeType.Large;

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

    //影
    protected virtual void SetupShadow()
    {
        SetupShadow(4.0f, false, false);
    }

    public override void OnCompleteDead()
    {
        // The animation is stopped before the base death handling completes.
        animation.Stop();
        base.OnCompleteDead();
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
