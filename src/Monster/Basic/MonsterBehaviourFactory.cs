/*
 * Maps a BehaviourType to a new behaviour instance bound to the given monster.
 */
using UnityEngine;

public static class MonsterBehaviourFactory
{
    /// <summary>
    /// This is one shared instance with a null owner. None of its hooks read owner, so it can stand
    /// in for any monster.
    /// </summary>
    private static MonsterBehaviour nothing = new MonsterBehaviourNothing(null);

    public static MonsterBehaviour Create(MonsterBehaviour.BehaviourType type, Monster owner)
    {
        switch(type)
        {
            case MonsterBehaviour.BehaviourType.Partial: return new MonsterBehaviourPartial(owner);
            case MonsterBehaviour.BehaviourType.QTE: return new MonsterBehaviourQTE(owner);
            case MonsterBehaviour.BehaviourType.AtkSpeed: return new MonsterBehaviourAtkSpeed(owner);
            case MonsterBehaviour.BehaviourType.MoveSpeed: return new MonsterBehaviourMoveSpeed(owner);
            case MonsterBehaviour.BehaviourType.RotateSpeed: return new MonsterBehaviourRotateSpeed(owner);
            case MonsterBehaviour.BehaviourType.StageChange: return new MonsterBehaviourStageChange(owner);
            case MonsterBehaviour.BehaviourType.Angry: return new MonsterBehaviourAngry(owner);
            case MonsterBehaviour.BehaviourType.Chase: return new MonsterBehaviourChase(owner);
            case MonsterBehaviour.BehaviourType.PairMonster: return new MonsterBehaviourPairMonster(owner);
            case MonsterBehaviour.BehaviourType.AvoidInstantDeath: return new MonsterBehaviourAvoidInstantDeath(owner);
            case MonsterBehaviour.BehaviourType.AbsorbBuff: return new MonsterBehaviourAbsorbBuff(owner);
            case MonsterBehaviour.BehaviourType.ChangeMode: return new MonsterBehaviourChangeMode(owner);
        }

        // Nothing, Max and any unlisted value fall through to here. Callers then get the same
        // shared object rather than a fresh one, and never get null.
        return nothing;
    }
}
