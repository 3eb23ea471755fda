/*
 * Implements a switch that, when its logic turns valid, starts the idle moving floors whose object
 * IDs are in its target list, then invalidates itself once every floor it started has finished
 * moving. The targets come from the placement variable as colon-separated integers, and an
 * activation message is loaded only when generateData.num is not positive. The animator bools
 * "Left" and "Right" mirror the valid state. Hits from action skills play a guard sound and effect
 * in place of the normal hit reaction, and the first logic change after start is ignored.
 */
using UnityEngine;
using System.Collections.Generic;


public class MoveFloorSwitch : AttackSwitchBase {

	const string ANIMATOR_PARAM_RIGHT = "Right";
	const string ANIMATOR_PARAM_LEFT = "Left";

	private string msg;

    /// <summary>
    /// This counts OnLogicChange calls so that the first one can be skipped.
    /// </summary>
    private int logicChangeCount;

    private List<int> targetIdList = new List<int>();

    /// <summary>
    /// The count goes up for each floor started and down in that floor's onMoveEnd callback.
    /// </summary>
    private int activeFloorCount;  //現在動いているフロアーの数

    private EffectController guardEffect;


    protected override void Awake() {
		base.Awake();

		// When either manager singleton is missing, fwk is disabled.
		if ( !Singleton<InGameManager>.IsValid() || !Singleton<StageManager>.IsValid() ) {
			fwk.enabled = false;
		}
	}

	protected override void Start() {
		// IsValid is cleared before base.Start, which may set it, so the animator bools below
		// reflect only the result of the base setup.
		IsValid = false;
		
		base.Start();

		if ( IsValid ) {
			fwk.SetBool(ANIMATOR_PARAM_LEFT,  false);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT, true);
		}
		else {
			fwk.SetBool(ANIMATOR_PARAM_LEFT,  true);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT, false);
		}

        activeFloorCount = 0;
	}

    protected override void HitReaction(Collider collider)
    {

        var ac = collider.GetComponent<AttackCollision>();
        if (ac != null)
        {
            // An action skill never triggers the switch; it only plays the guard reaction.
            if (InGameUtility.IsActionSkill(ac.skillId))
            {
                PlaySkillReaction();
                return;
            }
        }

        base.HitReaction(collider);
    }

    protected override void HitReaction(AttackCollision ac)
    {

        if (InGameUtility.IsActionSkill(ac.skillId))
        {
            PlaySkillReaction();
            return;
        }


        base.HitReaction(ac);
    }

    void PlaySkillReaction()
    {
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard);

		// Any earlier guard effect is destroyed first, so at most one exists at a time.
		if (guardEffect != null) {
			Singleton<EffectManager>.I.Destroy(guardEffect, true);
			guardEffect = null;
		}

		guardEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, transform);
		guardEffect.LocalScale = Vector3.one;
    }

    public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;

		if ( po.generateData == null )
		{
			return;
		}

		string val = po.generateData.variable;
		if ( string.IsNullOrEmpty(val) )
		{
			return;
		}

		// For example, "5:7:x" gives targets 5 and 7, and non-numeric parts are dropped; clearing
		// the list first makes a repeated setup replace the targets rather than add to them.
		string[] vals = val.Split(':');
        targetIdList.Clear();
		foreach (var one in vals) {
            int s = 0;
			if ( int.TryParse(one , out s) ) {
				targetIdList.Add(s);
			}
		}

		// A positive num suppresses the activation message.
		if (po.generateData.num > 0) {
			msg = "";
		} else {
			msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MOVE_FLOOR_START);
		}
	}

	protected override void OnLogicChange() {
        
        this.logicChangeCount++;
        // The first change after start is ignored.
        if (logicChangeCount == 1)
        {

            return;
        }

        // While valid, the switch cannot be targeted or attacked; once invalid, it can be hit
        // again.
        if (IsValid) {
			fwk.SetBool(ANIMATOR_PARAM_LEFT,  false);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT, true);
			IsTargetable = false;
			IsAttackable = false;
		}
		else {
			fwk.SetBool(ANIMATOR_PARAM_LEFT,  true);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT, false);
			IsTargetable = true;
			IsAttackable = true;
		}

		if (IsValid) {
			StartMoveFloor();

			if (string.IsNullOrEmpty(msg) == false) {
				Singleton<UIManager>.I.CommonUI.OpenLineDialog(msg);
			}
		}
	}

	private void StartMoveFloor() {
        foreach (StageObject stageObject in Singleton<StageManager>.I.stageObjects)
        {
            MoveFloor obj = stageObject as MoveFloor;
            if (obj == null) continue;
 
            if (!targetIdList.Contains(obj.objectId)) continue;
            // Floors that are already moving are skipped, so the count only includes floors that
            // this switch started.
            if (obj.moveFloorState != MoveFloor.MoveFloorState.Idle) continue;

            obj.OnSwitchOn();

            activeFloorCount++;
            // Assigning the callback replaces any earlier onMoveEnd on that floor, and the switch
            // invalidates itself when the last started floor finishes.
            obj.onMoveEnd = () =>
            {
                activeFloorCount--;
                if (activeFloorCount <= 0) {
                    //移動フロアが残りなくなったら自身を無効に
                    Invalidate();
                }
            };
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		if (guardEffect != null) {
			Singleton<EffectManager>.I.Destroy(guardEffect, true);
		}
	}
}
