/*
 * A homing bullet that locks onto one enemy character and keeps it until that target becomes
 * unusable. The target counts as unusable when it is dead, inactive in the hierarchy, hidden by
 * stealth or in predation. Only then is a new target chosen from the valid characters on other
 * teams. Start clears the inherited target, so the first UpdateTarget call always picks a fresh
 * one through ChoiceTarget.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChaseFixBulletController : ChaseBulletController
{
    protected override void Start()
    {
        base.Start();
        this.target = null;
    }

    protected override void UpdateTarget()
    {
        if (this.target != null)
        {
            // Each check is ORed in, so any single failing condition drops the current target.
            bool flag = false;
            flag |= target.IsDead();
            flag |= !this.target.gameObject.activeInHierarchy;
            flag |= this.CheckStealthTarget(this.target);
            flag |= (this.target is Character && (this.target as Character).IsPredation());
            if (flag)
            {
                this.target = null;
            }
        }
        if (this.target == null)
        {
            this.target = this.ChoiceTarget();
        }
    }

    protected override StageObject ChoiceTarget()
    {
        if (!Singleton<CharacterManager>.IsValid() )
        {
            return null;
        }
        if (this.shooter == null)
        {
            return null;
        }
        // Candidates skip the shooter itself, its teammates, and characters that are inactive,
        // dead, in predation, stealthed or not targetable.
        List<Character> list = new List<Character>();
        foreach (Character current in Singleton<CharacterManager>.I.GetValidCharas())
        {
            if (current == null)
                continue;

            if (this.shooter.gameObject == current.gameObject)
                continue;
            if (this.shooter.TeamID == current.TeamID)
                continue;
            if (!current.gameObject.activeInHierarchy)
                continue;
            if (current.IsDead())
                continue;
            if (current.IsPredation())
            {
                continue;
            }
            if (CheckStealthTarget(current))
            {
                continue;
            }
            if (!current.IsTargetable)
            {
                continue;
            }
            list.Add(current);
        }

        if (list.Count == 0)
        {
            return null;
        }
        if (list.Count == 1)
        {
            return list[0];
        }
        // Sorts by ascending TargetPriority, scaled by 100 and cast to int, so gaps under 0.01
        // compare as equal: 0.5 against 1.2 gives -70, putting the 0.5 character first.
        list.Sort((Character a, Character b) => (int)((a.TargetPriority - b.TargetPriority) * 100f));
        // The chosen character's priority becomes 3, so later sorts place it after any candidates
        // whose values are below 3.
        list[0].TargetPriority = 3f;
        return list[0];
    }
}
