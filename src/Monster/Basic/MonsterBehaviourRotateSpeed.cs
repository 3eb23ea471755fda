/*
 * Saves the owner's rotate speed at Setup and lets SetupRotateSpeed override it. Any negative
 * speed restores the saved value: -1 gives back the default, while 0 is applied as 0.
 */
using UnityEngine;

public class MonsterBehaviourRotateSpeed : MonsterBehaviour
{
    private float defaultRotateSpeed;

    public MonsterBehaviourRotateSpeed(Monster owner) : base(owner)
    { }

    public float DefaultRotateSpeed { get { return defaultRotateSpeed; } }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.RotateSpeed;
    }

    public override void Setup()
    {
        defaultRotateSpeed = owner.RotateSpeed;
    }

    public void SetupRotateSpeed(float speed)
    {
        owner.RotateSpeed = (speed >= 0) ? speed : defaultRotateSpeed;
    }
}
