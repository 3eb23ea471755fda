/*
 * Runs a boss with quick-time events and attack-speed scaling, and SetupBehaviour creates both
 * behaviours. Either result of a QTE judgement skips to the point given by the QTE's current
 * index. Smoke effect 11349 is placed where destroyed partial monsters were attached and can later
 * be cleared all at once. Other helpers knock the boss back and force the player or other enemies
 * idle. Hits are refused unless hit mode is on, and dropped bullets go to the current target or to
 * every eligible friend.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_2070 : BossMonster
{
    protected override void Start()
    {
        base.Start();
    }

    public override void SetupBehaviour()
    {
        base.SetupBehaviour();

        behaviourQTE = CreateBehaviour(MonsterBehaviour.BehaviourType.QTE) as MonsterBehaviourQTE;
        behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
    }

    /// <summary>
    /// Returns motion list entries 9, 10, 11 and 12 in a new array on each call.
    /// </summary>
    public override string[] GetSpeedUpMotionNameList()
    {
        return new string[]{
            GetMotionNameWithMotionList(9),
            GetMotionNameWithMotionList(10),
            GetMotionNameWithMotionList(11),
            GetMotionNameWithMotionList(12) };
    }

    private string[] execActionObjectName = new[] {
        "SetTargetable",
        "SetHitMode",
        "SetShowRender",
        "SetTimeScale",
        "EndQuickTimeEvent",
        "SetPlayerControl"
    };
    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    /// <summary>
    /// Running reuses the walk motion.
    /// </summary>
    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    /// <summary>
    /// A null monster is ignored; smoke appears only while this boss object is active, at the
    /// parent of the destroyed partial's transform.
    /// </summary>
    public override void OnDestroyPartialMonster(Monster monster)
    {
        if (monster == null) return;

        if (gameObject.activeSelf)
        {
            PlaySmokeEffect(monster.myTransform.parent);
        }
    }

    private void PlaySmokeEffect(Transform trans)
    {
        if (trans == null) return;

        PlayEffect(11349, trans, Vector3.zero);
    }

    /// <summary>
    /// Destroys every playing effect with id 11349, then drops those effects from playingEffects in
    /// a separate RemoveAll, because changing the list inside foreach would throw. When
    /// EffectManager is not valid, nothing is destroyed and the list is left as is.
    /// </summary>
    private void DestroySmokeEffects()
    {
        if (!Singleton<EffectManager>.IsValid()) return;

        foreach (EffectController ef in playingEffects)
        {
            if (ef.Id == 11349)
            {
                Singleton<EffectManager>.I.Destroy(ef);
            }
        }
        playingEffects.RemoveAll((EffectController ef) => ef.Id == 11349);
    }

    /// <summary>
    /// Pushes the boss backward against its own facing; power 2 gives a vector of -2 × forward.
    /// </summary>
    private void KnockBack(float power)
    {
        KnockBack(StatusAilments.KnockBackType.BendBackward, transform.forward * -power);
    }

    /// <summary>
    /// Idles only the local player character, and only while it is alive.
    /// </summary>
    private void PlayerForceIdle()
    {
        Character myChara = CharacterManager.I.myChara;
        if (myChara != null && !myChara.IsDead())
        {
            myChara.Idle(false);
        }
    }

    /// <summary>
    /// Idles every living enemy except this one and sets its controller's isStopThinking flag to
    /// the given value; passing false clears the flag.
    /// </summary>
    private void EnemyForceIdle(bool isStopThinking)
    {
        List<Character> cs = CharacterManager.I.GetEnemies();
        for (int i = 0; i < cs.Count; i++)
        {
            Character c = cs[i];
            if (c == this) continue;
            if (c.IsDead()) continue;

            c.Idle(false);
            if (c.controller != null)
            {
                c.controller.isStopThinking = isStopThinking;
            }
        }
    }

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        // Hits are refused while hit mode is off, before the base checks run.
        if (!IsHitMode()) return false;
        return base.IsDamageableState(hitObj, ac);
    }

    protected override void OnMessageTriggerImpl(string message)
    {
        switch (message)
        {
            // Success and failure are handled alike.
            case "OnJudgeSuccessQTE":
            case "OnJudgeFailedQTE":
                if (behaviourQTE != null)
                {
                    SkipSpecificPoint(behaviourQTE.GetQTECurrentIndex());
                }
                break;
        }
    }

    protected override void MonsterDropBulletOrdering(object[] args)
    {
        int laneType = (int)args[0];
        float height = (float)args[1];
        int orderNo = (int)args[2];
        float bulletSpeed = (float)args[3];
        int colorType = (int)args[4];
        float offset = (float)args[5];
        int colorAndOption = (int)args[6];
        // Arguments 0 to 6 are required and 7 to 10 are optional. With only 7 arguments,
        // isPlayerTarget defaults to true, isMultiTarget to false, and both HP rates to 0.
        bool isPlayerTarget = 7 >= args.Length || (bool)args[7];
        bool isMultiTarget = 8 < args.Length && (bool)args[8]; // player 複数
        float hpRate = 9 >= args.Length ? 0f : (float)args[9]; // スキル発動時の体力を破壊できる閾値
        float maxHpRate = 10 >= args.Length ? 0f : (float)args[10]; // スキル発動時の体力を破壊できる閾値

        // Multi-target mode drops one bullet on each friend active in the hierarchy, skipping
        // players that are appearing or returning; friends that are not a Player are not skipped.
        if (isMultiTarget)
        {
            List<Character> cs = CharacterManager.I.GetFriends();
            for (int i = 0; i < cs.Count; i++)
            {
                Character c = cs[i];

                if (!c.gameObject.activeInHierarchy) continue;

                Player p = c as Player;
                if (p != null && (p.IsAppearing || p.IsReturning)) continue;

                MonsterDropBullet(c, laneType, height, orderNo, bulletSpeed, colorType, offset, colorAndOption, isPlayerTarget, hpRate: hpRate, maxHpRate: maxHpRate, isUseHitStop: false);
            }
        }
        else
        {
            // Single-target mode drops one bullet on the current target.
            MonsterDropBullet(TargetObject, laneType, height, orderNo, bulletSpeed, colorType, offset, colorAndOption, isPlayerTarget, hpRate: hpRate, maxHpRate: maxHpRate, isUseHitStop: false);
        }
    }
}
