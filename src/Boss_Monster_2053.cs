/*
 * Summoned monster that plays its appear motion and appear skill on Start, then sends the Appeal
 * message to its AI. With AI type DependOwner, it drops its own HP to zero once the parent stored
 * by SetParentMonster has none left. Stun, walk, run, damage and guard motions all fall back to
 * idle. It shows no exclamation mark and no boss name, and it cannot be knocked back.
 */
using System;
using UnityEngine;

public class Monster_2053 : BossMonster
{
    private Monster parentMonster;

    enum AiType
    {
        DependOwner = 1,
    }

    enum eSkillNoType
    {
        Appear = 0,
    }

    protected override void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] names =
            {
                "Root",
            };
            SearchShadows(names, myTransform, ref shadows);
        }

        base.SetupShadow(0.4f);
    }

    protected override void Start()
    {
        base.Start();

        currentAnimationName = GetAppearAnimationName();
        Motion.Play(animation, currentAnimationName);

        // Appear maps to enemy skill slot 0.
        Skill(GetEnemySkillId((int)eSkillNoType.Appear));

        var ctrl = controller as EnemyAIController;
        if (ctrl != null)
        {
            ctrl.OnMessageTrriger("Appeal");
        }
    }

    protected override void Update()
    {
        base.Update();

        // Checked every frame. Without a parent, or with another AI type, HP is left alone.
        if (MonsterAi == (int)AiType.DependOwner &&
            parentMonster != null &&
            parentMonster.Hp <= 0)
        {
            Hp = 0;
        }
    }

    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        // Stored before the base call so that Update can watch the parent's HP.
        parentMonster = parent;

        return base.SetParentMonster(parent, parentTransform);
    }

    private void SetStateCautionIdle()
    {
        this.StateContext.SetState(new MonsterStateCautionIdle(this, 1.5f, 3, GetRunSpeed(), false), true);
    }

    private string GetAppearAnimationName()
    {
        return GetMotionNameWithMotionList(Motion.Type.APPEAR);
    }


    // ########################################################
    //
    // Motion functions ...
    // Motion Event들은 overide 해주는 게 좋을 것 같습니다.
    //
    // ########################################################
    public override void PlayMotionIdleStun()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionWalk()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionRun()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionDamage()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionGuard()
    {
        // override
        PlayMotionIdle();
    }

    public override void ShowExplamationMark()
    {
    }

    protected override bool CanKnockBack()
    {
        return false;
    }

    public override bool IsShowNameBossAppear()
    {
        return false;
    }
}
