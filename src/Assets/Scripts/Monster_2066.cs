/*
 * Runs a boss that marks every valid friend's position as a catch point with an effect. It pulls
 * each friend toward its own point, catches those near any point, and can damage them while
 * caught. CreateCatchPos must run before CatchChara, which does nothing when no points exist.
 * Ending any action removes all points and the roulette effect. Warp moves the boss in a random
 * horizontal direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2066 : BossMonster
{
    /// <summary>
    /// Skill index compared through GetEnemySkillId in OnActionEndRelease.
    /// </summary>
    private const int ATTACK_ID_INDEX_CATCH = 8;    //!< 掴み判定のattackId

    /// <summary>
    /// True only while catch points exist; CreateCatchPos sets it and DeleteCatchPos resets it.
    /// </summary>
    private bool isAttracted = false;
    /// <summary>
    /// Pull speed for SimpleMove; 3.0 until CreateCatchPos overwrites it from args.
    /// </summary>
    private float suckPower = 3.0f;

    /// <summary>
    /// Catch points are tied to characters by name only.
    /// </summary>
    private class CatchPos
    {
        public EffectController efc = null;
        public Vector3 pos = Vector3.zero;
        public string charaName = string.Empty;
    }
    private List<CatchPos> catchPosList = new List<CatchPos>();

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (isAttracted)
        {
            // Friends that are inactive, dead or have their character controller disabled are
            // skipped.
            foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
            {
                if (!chara.gameObject.activeInHierarchy || chara.IsDead() || !chara.characterController.enabled)
                {
                    continue;
                }

                // The first point whose name matches is used; a friend with no point of its own is
                // not pulled.
                CatchPos cPos = catchPosList.Find(cp => cp.charaName == chara.name);
                if (cPos == null)
                {
                    continue;
                }
                // The direction runs from the point to the friend, flattened and then negated, so
                // the friend moves toward the point at suckPower units per second.
                Vector3 suckVec = chara.myTransform.position - cPos.pos;
                suckVec.y = 0f;
                suckVec.Normalize();
                chara.characterController.SimpleMove(-suckVec * suckPower);
            }
        }
    }
    override public void OnActionEnd(ActionSkillTable.Data skill)
    {
        DeleteCatchPos();
        DeleteRouletteEffect();

        base.OnActionEnd(skill);
    }

    public void Warp(int type)
    {
        MonsterStateWarp nextWarpState = new MonsterStateWarp(this);
        // Type 0 uses motion 4 and any other type uses motion 5; the end motion is always 6.
        nextWarpState.startAnimationName = GetMotionNameWithMotionList(type == 0 ? 4 : 5);
        nextWarpState.endAnimationName = GetMotionNameWithMotionList(6);
        nextWarpState.moveTime = 2.0f;
        // With a moveTime of 2.0 this gives a moveSpeed of 4.0.
        nextWarpState.moveSpeed = nextWarpState.moveTime * 2f;
        nextWarpState.stepMove = true;
        // Picks a random horizontal direction from a full turn around the up axis.
        nextWarpState.moveDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
        nextWarpState.moveDirection.y = 0f;

        StateContext.SetState(nextWarpState);
    }
    private void PlaySmokeEffect()
    {
        PlayEffect(Effect.DarkTeacherWarpStart, name, Vector3.zero);
    }
    public override void OnWarpStartAnimationBegin()
    {
        PlaySmokeEffect();
        base.OnWarpStartAnimationBegin();
    }

    public void CreateCatchPos(object[] args)
    {
        // Expected args: an int effect id and a float pull power.
        int effectId = (int)args[0];
        suckPower = (float)args[1];

        // Each call adds new points without removing old ones, so calling twice gives each friend
        // two points.
        List<Character> list = CharacterManager.I.SearchValidFriends();
        foreach (Character chara in list)
        {
            CatchPos cPos = new CatchPos();
            cPos.pos = chara.myTransform.position;
            cPos.efc = EffectManager.I.Create(effectId, cPos.pos, Quaternion.identity);
            cPos.charaName = chara.name;
            catchPosList.Add(cPos);
        }
        // Stays false when no valid friends are found.
        isAttracted = catchPosList.Count > 0;
    }
    public void DeleteCatchPos()
    {
        // Null entries are skipped, and each effect is destroyed before the list is cleared.
        foreach (CatchPos cPos in catchPosList)
        {
            if (cPos == null)
            {
                continue;
            }
            if (cPos.efc != null)
            {
                EffectManager.I.Destroy(cPos.efc, true);
            }
        }
        catchPosList.Clear();
        isAttracted = false;
    }

    public void ReleaseCatch()
    {
        DeleteCatchPos();
        ReleaseAllCatchCharacter(true);
    }

    /// <summary>
    /// AttackTableで掴み判定を持っていてもネットワーク上では相手のIDがあるのでステートがキャッチに初期化されない現象の防止.
    /// </summary>
    /// <param name="skill">アクションで指定した状態スキル.</param>
    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
        // The catch skill skips the base release only while no action is running.
        if (skill != null && !IsActingAction() && GetEnemySkillId(ATTACK_ID_INDEX_CATCH) == skill.skillId)
        {
            return;
        }

        base.OnActionEndRelease(skill);
    }

    public void CatchChara(object[] args)
    {   
        // Earlier catches are released first, so an early return below still leaves nobody held.
        ReleaseAllCatchCharacter(false);
        if (catchPosList.Count <= 0)
        {
            return;
        }
        // Expected args: catch range as float and the name of the node to hold characters on.
        float catchRange = (float)args[0];
        string nodeName = (string)args[1];

        Transform sTransform = SearchTransform(nodeName);
        if (sTransform == null)
        {
            return;
        }

        SetCatchTransform(sTransform);
        List<Character> list = CharacterManager.I.SearchValidFriends();
        foreach (Character chara in list)
        {
            // Only characters that are original or standalone can be caught.
            if (!chara.IsOriginal && !chara.IsStandalone)
            {
                continue;
            }
            if (chara.IsPredation())
            {
                continue;
            }
            foreach (CatchPos catchPos in catchPosList)
            {
                // Compares squared distances: a range of 2 means under 4. The search stops at the
                // first point where CatchCharacter succeeds.
                if ((chara.GetCenterPosition() - catchPos.pos).sqrMagnitude < catchRange * catchRange)
                {
                    if (CatchCharacter(chara))
                    {
                        break;
                    }
                }
            }
        }
    }

    public void CatchDamage(int attackId)
    {
        Character[] chara = GetCatchCharacters();

        if (chara != null)
        {
            // One collision is made per call and applied to every caught character through its
            // weak point.
            AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
            foreach (Character target in chara)
            {
                target.BeHurt(target.GetWeakPointTransform(this).gameObject, attackCollision);
            }
        }
    }

    public override int[] GetBarrierEffectIds()
    {
        // Fixed barrier effect ids; a new array is returned on each call.
        int[] ids = new int[] { 1950, 1951, 1952 };
        return ids;
    }
}
