/*
 * Runs a boss that takes no damage. Any hit plays the ineffective sound and is passed on as a
 * guarded hit of zero, and hits count only while hit mode is on. It starts untargetable, with hit
 * mode off and its HP bar hidden. During play, it walks straight along its facing at the table
 * speed while the IsMoveForward parameter is true. It stands still and flags IsWait whenever the
 * local player is missing, dead or resurrecting.
 */
using UnityEngine;

/// <summary>
/// 超大型タイタン用処理
/// </summary>
public class Monster_2099 : BossMonster
{
    protected EffectController footFlameAreaControlEffect;
    protected FieldCamera fieldCamera;

    protected bool isMoveForward;
    /// <summary>
    /// Last value written to the IsWait parameter, so the parameter is only rewritten when the
    /// state changes.
    /// </summary>
    protected bool isWait;

    /// <summary>
    /// Table speed used while moving forward; stays 0 if the table entry is null.
    /// </summary>
    protected float moveSpeed;

    // 移動フラグキー
    protected const string MOVE_FLAG_KEY_NAME = "IsMoveForward";
    // 待機フラグキー
    protected const string WAIT_FLAG_KEY_NAME = "IsWait";

	protected override void Start()
	{
		base.Start();

        SetTargetable(false);

        InitializeParameter();

        fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
    }

    public override void UpdatePosition()
    {
        if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
        {
            isMoveForward = this.GetParameter<bool>(MOVE_FLAG_KEY_NAME);

            MoveDirection = myTransform.forward;
            // Outside the playing state, direction and speed keep their previous values.
            MoveSpeed = isMoveForward ? moveSpeed : 0;
        }

        bool waitFlag = false;
        Character myChara = Singleton<CharacterManager>.I.myChara;
        if (myChara == null || myChara.IsDead() || myChara.IsResurrection())
        {
            waitFlag = true;
        }

        if (isWait != waitFlag)
        {
            this.SetParameter<bool>(WAIT_FLAG_KEY_NAME, waitFlag);
            isWait = waitFlag;
        }

        if (isWait)
        {
            // Waiting overrides the forward move in every stage state.
            MoveSpeed = 0;
        }

        base.UpdatePosition();
    }

    public override int Damage(DamageData damage)
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.ineffective);

        // Zeroed and marked guarded before base.Damage, so the hit deals nothing.
        damage.IsGuard = true;
        damage.DamageValue = 0;
        damage.ElementDamageValue = 0;

        return base.Damage(damage);
    }

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        if (!IsHitMode())
        {
            return false;
        }

        return base.IsDamageableState(hitObj, ac);
    }

    protected void InitializeParameter()
    {
        // パラメータ初期化
        this.SetParameter<bool>(MOVE_FLAG_KEY_NAME, false);
        this.SetParameter<bool>(WAIT_FLAG_KEY_NAME, false);

        MonsterTable.Data monsterData = MonsterTable.Datas[MonsterId];
        if (monsterData != null)
        {
            moveSpeed = monsterData.speed;
        }
    }

    private void CameraShake(object[] args)
    {
        if (fieldCamera == null)
        {
            return;
        }

        Vector3 position = (Vector3)args[0];
        float powerRaito = (float)args[1];

        fieldCamera.Shake(position, powerRaito);
    }

    public override void SetTargetable(bool isEnable)
    {
        // Targeting, cage and hit mode switch together; disabling also hides the HP bar, while
        // enabling leaves it as it is.
        IsTargetable = isEnable;
        IsEnableCage = isEnable;
        SetHitMode(isEnable);

        if (!isEnable)
        {
            HideHpBar();
        }
    }

    private void PlayFootFlameAreaControlEffect(object[] args)
    {
        // Played once; while the effect exists, further calls do nothing.
        if (footFlameAreaControlEffect != null)
        {
            return;
        }

        string effectNodeName = (string)args[0];
        Vector3 position = (Vector3)args[1];
        footFlameAreaControlEffect = PlayEffect(
            (int)Monster.Effect.FootFlameArea,
            effectNodeName,
            position);

        if (footFlameAreaControlEffect != null)
        {
            footFlameAreaControlEffect.LocalPosition = Vector3.zero;
            footFlameAreaControlEffect.LocalScale = myTransform.localScale;
            footFlameAreaControlEffect.PlayDefault();
        }
    }
}
