/*
 * Each frame, once the StageManager singleton exists, it puts the count of flag switches returned
 * by GetInvalidFlagSwitchObject into the label and into the inherited currentCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagCounter : TargetCounterBase
{
    [SerializeField]
    private UILabel label;

    public override UI_InGame.CounterType GetTargetType()
    {
        return UI_InGame.CounterType.Flag;
    }

    void Start()
    {

    }

    void Update()
    {
        if (!Singleton<StageManager>.IsValid()) return;

        List<FlagSwitch> targets = 
            Singleton<StageManager>.I.GetInvalidFlagSwitchObject();

        if (targets == null) return;

        currentCount = targets.Count;
        label.text = targets.Count.ToString();
    }
}
