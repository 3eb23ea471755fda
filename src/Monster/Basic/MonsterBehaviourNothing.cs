/*
 * Every hook is empty and owner is never read, so an instance created with a null owner can be
 * used safely.
 */
using UnityEngine;

public class MonsterBehaviourNothing : MonsterBehaviour
{
    public MonsterBehaviourNothing(Monster owner) : base(owner)
    { }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.Nothing;
    }

    public override void Setup()
    { }

    public override void Update()
    { }

    public override void OnDead()
    { }

    public override void OnDestroy()
    { }
}
