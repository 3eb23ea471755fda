/*
 * Holds a movement speed multiplier for the owner, starting at 1.0 after Setup, with an optional
 * timed change that reverts when its countdown ends.
 */
using UnityEngine;

public class MonsterBehaviourMoveSpeed : MonsterBehaviour
{
    private float speedRate;
    private float beforeSpeedRate;
    float timer;

    public MonsterBehaviourMoveSpeed(Monster owner) : base(owner)
    { }

    public float GetSpeedRate()
    {
        return speedRate;
    }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.MoveSpeed;
    }

    public override void Setup()
    {
        speedRate = 1.0f;
    }

    public override void Update()
    {
        if (timer > 0)
        {
            timer -= Singleton<TimeManager>.I.DeltaTime3D;
            if (timer <= 0)
            {
                ResetSpeedRate();
            }
        }
    }

    public void SetSpeedRate(float rate, float time)
    {
        // The previous rate is saved only when no timer is running. The untimed overload below
        // always saves it and leaves the timer alone, and ResetSpeedRate goes back one level.
        if (timer <= 0)
        {
            beforeSpeedRate = speedRate;
        }
        speedRate = rate;
        timer = time;
    }

    public void SetSpeedRate(float rate)
    {
        beforeSpeedRate = speedRate;
        speedRate = rate;
    }

    public void ResetSpeedRate()
    {
        speedRate = beforeSpeedRate;
    }
}
