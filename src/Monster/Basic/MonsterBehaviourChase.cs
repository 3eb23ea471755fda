/*
 * Marks the owner as not targetable at Setup and adds no other behaviour.
 */
using UnityEngine;

public class MonsterBehaviourChase : MonsterBehaviour
{
    public MonsterBehaviourChase(Monster owner) : base(owner)
    { }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.Chase;
    }

    public override void Setup()
    {
        owner.IsTargetable = false;
    }
}
