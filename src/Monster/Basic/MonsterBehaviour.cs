/*
 * Defines the base for monster behaviours. Each subclass reports one BehaviourType and overrides
 * whichever of the empty Setup, Update, OnDead and OnDestroy hooks it needs, acting on the owner
 * fixed at construction. The parameterless constructor leaves owner null.
 */
using UnityEngine;

public abstract class MonsterBehaviour
{
    public enum BehaviourType
    {
        Nothing,
        Partial,
        QTE,
        AtkSpeed,
        MoveSpeed,
        RotateSpeed,
        StageChange,
        Angry,
        Chase,
        PairMonster,
        AvoidInstantDeath,
        AbsorbBuff,
        ChangeMode,

        Max,
    }

    protected readonly Monster owner = null;

    public MonsterBehaviour()
    { }

    public MonsterBehaviour(Monster owner)
    {
        this.owner = owner;
    }

    public abstract BehaviourType GetBehaviourType();
    public virtual void Setup()
    { }
    public virtual void Update()
    { }
    public virtual void OnDead()
    { }
    public virtual void OnDestroy()
    { }
}
