/*
 * Controls an enemy attached to a parent monster. SetParentMonster stores the parent, adds the
 * parent's OnDeadPopedEnemy to this enemy's OnDead, and sets IsHit by comparing this enemy's
 * cluster id with the parent's hit cluster id parameter. FetchAIParam pushes the parent object and
 * IsHit into the AI runtime's "Parent" and "IsHit" parameters. That fetch is retried every Update
 * until a runtime controller is found. While the look-up parameter is true, LookupTarget runs
 * every frame, and damage is taken only in hit mode.
 */
using UnityEngine;

public class Monster_2123 : BossMonster {
    private static readonly string ParameterKey_IsLookupTarget = "ParameterKey_IsLookupTarget";

    protected Monster parentMonster = null;

    private bool IsHit;

    /// <summary>
    /// Action names returned by ForceExecActionObjectName.
    /// </summary>
    private string[] execActionObjectName = new string[] {
        "SetTargetable",
        "SetHitMode",
        "SetNoDamage",
        "Visible",
        "SetupRotateSpeed",
    };

    #region AI

    AIRuntimeController aiRuntimeController = null;
    AISystem.GameObjectParameter aiParamParent = null;
    AISystem.BoolParameter aiParamIsHit = null;

    #endregion AI

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    #region Mono

    protected override void Start()
    {
        base.Start ();
        FetchAIParam ();
    }

    protected override void Update()
    {
        base.Update ();

        // The parameter is read every frame, so changing it starts or stops LookupTarget from the
        // next Update.
        if (GetParameter<bool>(ParameterKey_IsLookupTarget)) {
            LookupTarget();
        }

        // Until an EnemyAIController with a runtime controller is found, aiRuntimeController stays
        // null and the fetch repeats each frame.
        if (aiRuntimeController == null) {
            FetchAIParam ();
        }
    }
    #endregion

    #region AI

    void FetchAIParam()
    {
        // A missing AI controller or runtime controller returns early and leaves the AI parameters
        // unset.
        var ai_cont = controller as EnemyAIController;
        if (ai_cont == null) {
            return;
        }

        aiRuntimeController = ai_cont.aiRuntimeController;
        if (aiRuntimeController == null) {
            return;
        }

        aiParamParent = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter ("Parent");
        if (aiParamParent != null) {
            // With no parent stored yet, null is pushed as the parent object.
            aiParamParent.Value = (parentMonster != null) ? parentMonster.gameObject : null;
        }

        aiParamIsHit = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter ("IsHit");
        if (aiParamIsHit != null) {
            // IsHit stays false until SetParentMonster sets it, so fetches before attachment push
            // false. The fetch at the end of SetParentMonster then pushes the real value.
            aiParamIsHit.Value = this.IsHit;
        }
    }

    #endregion AI

    /// <summary>
    /// 親モンスターの設定.
    /// </summary>
    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        base.SetParentMonster (parent, parentTransform);

        this.parentMonster = parent;
        // The parent is dereferenced without a null check, so a parent is required. Each call adds
        // one more handler to OnDead.
        this.OnDead += parent.OnDeadPopedEnemy;

        // ヒットクラウドIDの分岐.
        int hitClusterId = parent.GetParameter<int> ("ParameterKey_HitClusterId");
        // For example, if the parent's hit cluster id is 2, IsHit is true only when this enemy's
        // cluster id is also 2.
        this.IsHit = stageEnemyData.data.clusterId == hitClusterId;

        FetchAIParam ();

        // Returns true whatever the base attach returned.
        return true;
    }

    #region DamegedDown

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        if (!IsHitMode()) return false;

        return base.IsDamageableState(hitObj, ac);
    }

    #endregion
}
