/*
 * An abstract monster that holds caught characters. It cannot be damaged, targeted, multi-locked,
 * shown on the minimap or given statuses, and it keeps the parent monster passed to
 * SetParentMonster. Each Update forces the catch-aware target mode and releases any caught
 * character that has died.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CatchMonster : Monster
{
    protected Monster parent = null;

    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        // The parent is always accepted; CheckEnd uses it to end the catch.
        this.parent = parent;
        return true;
    }

    public override bool IsAttractEnabled { get { return false; } }

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        return false;
    }

    protected override bool BackAttack(Player p, AttackTable.HitData hit)
    {
        return false;
    }

    public override bool IsEnableMultiLockOn(Character owner)
    {
        return false;
    }

    public override bool IsDisplayMinimap()
    {
        return false;
    }

    public override CharacterStatus AddStatus(CharacterStatus status)
    {
        return null;
    }

    public override void Status(StatusData status) { }

    public override bool IsStealth()
    {
        return true;
    }

    public override void ShowExplamationMark() { }

    protected virtual void SetupParams()
    {
        IsGravity = false;
        IsNonTarget = true;
        IsTargetable = false;

        SetHitMode(false);
        HideHpBar();
    }

    protected override void Start()
    {
        // Parameters are set before base.Start, so the base start-up already sees the gravity,
        // targeting and hit settings.
        SetupParams();

        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        controller.targetMode = ControllerBase.TargetMode.NearEnemyCheckCatch;

        DeadCharaRelease();
    }

    protected virtual bool CheckEnd()
    {
        // Returns true only when a parent is set and dead; with no parent, the catch never ends
        // here.
        if (parent && parent.IsDead())
        {
            return true;
        }
        return false;
    }

    private void DeadCharaRelease()
    {
        CatchParam catchParam = GetCatchParam(0);
        if (catchParam == null)
        {
            return;
        }
        List<Character> list = catchParam.Characters;
        for (int i = 0; i < Util.Size(list); i++)
        {
            // A character is released when it is flagged dead or when its HP is already zero or
            // below.
            if (list[i].IsDead() || list[i].Hp <= 0)
            {
                catchParam.Release(list[i]);
            }
        }
    }
}
