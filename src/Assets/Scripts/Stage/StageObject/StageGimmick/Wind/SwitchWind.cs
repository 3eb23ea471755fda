/*
 * Makes an attack switch that reverses every Wind stage object whose objectId equals targetId,
 * which is read from the placement's atk field. Start sets the Left/Right animator bools from
 * IsValid and, when valid, turns the matching winds once. Every logic change after the first flips
 * them again, shows a line dialog, and blocks targeting and attacks for ANIM_LENGTH seconds
 * through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwitchWind : AttackSwitchBase
{
    private const string ANIMATOR_PARAM_RIGHT = "Right";
    private const string ANIMATOR_PARAM_LEFT = "Left";
    private const float ANIM_LENGTH = 0.5f;

    [SerializeField]
    private int targetId = -1;

    /// <summary>
    /// Counts OnLogicChange calls so the first one can be ignored.
    /// </summary>
    private int logicChangeCount = 0;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        if (IsValid)
        {
            fwk.SetBool(ANIMATOR_PARAM_LEFT,false);
            fwk.SetBool(ANIMATOR_PARAM_RIGHT,true);
            ChangeWindDirection();
        }
        else
        {
            fwk.SetBool(ANIMATOR_PARAM_LEFT,true);
            fwk.SetBool(ANIMATOR_PARAM_RIGHT,false);
        }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
        // Without generateData, targetId keeps its serialised value (-1 unless set in the
        // inspector); the message is fetched but not shown.
        if (placementObject.generateData == null)
        {
            var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_WINDSWITCH_DONT_SET_STGOBJMASTER);
            return;
        }

        targetId = placementObject.generateData.atk;
    }

    protected override void OnLogicChange()
    {
        ++logicChangeCount;
        // The first call is skipped, so only later calls flip the winds.
        if (logicChangeCount <= 1)
        {
            return;
        }

        IsTargetable = false;
        IsAttackable = false;
        if (IsValid)
        {
            fwk.SetBool(ANIMATOR_PARAM_LEFT,false);
            fwk.SetBool(ANIMATOR_PARAM_RIGHT,true);
        }
        else
        {
            fwk.SetBool(ANIMATOR_PARAM_LEFT,true);
            fwk.SetBool(ANIMATOR_PARAM_RIGHT,false);
        }
        // Started by name; after 0.5 s it allows targeting and attacks again.
        StartCoroutine("OnCompleteAnim");
        ChangeWindDirection();
        Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SWITCH_WIND_ATTACKED), null);

    }

    private IEnumerator OnCompleteAnim()
    {
        yield return new WaitForSeconds(ANIM_LENGTH);
        IsTargetable = true;
        IsAttackable = true;
    }

    private void ChangeWindDirection()
    {
        foreach (StageObject obj in Singleton<StageManager>.I.stageObjects)
        {
            Wind wind = obj as Wind;
            if (wind == null)
            {
                continue;
            }
            if (wind.objectId != targetId)
            {
                continue;
            }
            // Each matching wind is turned 180, reversing it; every matching wind is changed, not
            // just the first.
            wind.ChangeWindDirection(180);
        }
    }
}
