/*
 * Temporarily changes the owner's attack speed rate and restores it when a timer runs out. Setup
 * loads the motion names that the speed-up applies to, and IsSpeedUpEnableMotion checks against
 * them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MonsterBehaviourAtkSpeed : MonsterBehaviour
{
    private List<string> motionNameList = new List<string>();
    private float? beforeSpeedRate = null;
    private float timer;

    public MonsterBehaviourAtkSpeed(Monster owner) : base(owner)
    { }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.AtkSpeed;
    }

    public override void Setup()
    {
        motionNameList.Clear();
        string[] list = owner.GetSpeedUpMotionNameList();
        if (list != null)
        {
            motionNameList.AddRange(list);
        }
    }

    public override void Update()
    {
        if (timer > 0)
        {
            timer -= Singleton<TimeManager>.I.DeltaTime3D;
            if (timer <= 0)
            {
                Reset();
            }
        }
    }

    public override void OnDestroy()
    {
        motionNameList.Clear();
    }

    public void SpeedUp(float speedRate, float time)
    {
        // The rate is saved only when no timer is running, so stacked calls restore the first
        // original. With rate 1.0, SpeedUp(1.5, 3) followed by SpeedUp(2.0, 5) saves 1.0, and 5
        // seconds later Reset returns the rate to 1.0.
        if (timer <= 0)
        {
            beforeSpeedRate = owner.AttackSpeedRate;
        }
        owner.SetupAttackSpeedRate(speedRate);
        timer = time;
    }

    public void Reset()
    {
        owner.SetupAttackSpeedRate((float)beforeSpeedRate);
        beforeSpeedRate = null;
    }

    public bool IsSpeedUpEnableMotion(string name)
    {
        return motionNameList.Contains(name);
    }

    public bool IsSpeedUpActionEffect()
    {
        return true;
    }

    /// <summary>
    /// Returns true from a SpeedUp until Reset clears the saved rate.
    /// </summary>
    public bool isSpeedChanging()
    {
        return beforeSpeedRate != null;
    }
}
