/*
 * Drives a partial monster joined to a parent boss. SetupBehaviour finds the parent at cluster id
 * offset 1, attaches to the parent transform named by GetAttachTransformName, and creates the
 * attack-speed behaviour. Start hides the model; if the parent is in the middle of its boss-camera
 * skill, Start runs this monster's own boss-camera skill and reapplies the parent's first motion.
 * The parent object is passed to the AI's Parent parameter, retried each Update until the AI
 * controller exists.
 */
using UnityEngine;

public class Monster_2071 : BossMonster
{
    /// <summary>
    /// Assigned only in SetupBehaviour; Start and FetchAIParam dereference it, so SetupBehaviour
    /// must run first.
    /// </summary>
    protected MonsterBehaviourPartial behaviourPartial;

    protected string[] execActionObjectName = new[] {
        "SetTargetable",
        "SetHitMode",
        "SetShowRender",
        "SetTimeScale",
        "EndQuickTimeEvent",
        "SetPlayerControl"
    };

    public override string[] GetSpeedUpMotionNameList()
    {
        // Motion list entries 5 to 8 and 10; entry 9 is left out.
        return new string[]{
            GetMotionNameWithMotionList(5),
            GetMotionNameWithMotionList(6),
            GetMotionNameWithMotionList(7),
            GetMotionNameWithMotionList(8),
            GetMotionNameWithMotionList(10) };
    }

    private AIRuntimeController aiRuntimeController;
    private AISystem.GameObjectParameter aiParamParent;

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    protected override void Start()
    {
        base.Start();

        // Hidden at start; SetShowRender is one of the forced action objects above.
        SetShowRender(false);
        if (behaviourPartial.ParentMonster != null)
        {
            Monster parent = behaviourPartial.ParentMonster;
            var csa = parent.StateContext.CurrentState as CharacterStateAction;
            // Only when the parent's current action is its boss-camera skill does this monster run
            // its own and restart the parent's first motion.
            if (csa != null && csa.SkillId == parent.GetEnemySkillId_BossCamera())
            {
                Skill(monsterData.bossCameraSkillId);
                csa.ApplyFirstMotion();
            }
        }

        FetchAIParam();
    }

    public override void SetupBehaviour()
    {
        base.SetupBehaviour();

        behaviourPartial = CreateBehaviour(MonsterBehaviour.BehaviourType.Partial) as MonsterBehaviourPartial;
        behaviourPartial.SetParentMonster(MonsterUtility.GetMonsterFromOffsetClusterId(stageEnemyData, 1));

        if (behaviourPartial.ParentMonster != null)
        {
            // Without a parent the monster stays unjoined.
            Transform trans = behaviourPartial.ParentMonster.SearchTransform(GetAttachTransformName());
            JointParent(trans);
        }
        behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
    }

    protected override void Update()
    {
        base.Update();

        // FetchAIParam is retried every frame until the runtime controller is found.
        if (aiRuntimeController == null)
        {
            FetchAIParam();
        }
    }

    private void FetchAIParam()
    {
        EnemyAIController ai = controller as EnemyAIController;
        if (ai == null) return;

        aiRuntimeController = ai.aiRuntimeController;
        if (aiRuntimeController == null) return;

        aiParamParent = (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("Parent");
        if (aiParamParent != null)
        {
            // A destroyed or missing parent is passed as null through Unity's object truth test.
            aiParamParent.Value = behaviourPartial.ParentMonster ? behaviourPartial.ParentMonster.gameObject : null;
        }
    }

    /// <summary>
    /// Subclasses override this to pick the parent's attach point.
    /// </summary>
    public virtual string GetAttachTransformName()
    {
        return "L_arm_pos";
    }

    /// <summary>
    /// No CharacterController is created for this monster.
    /// </summary>
    protected override CharacterController SetupCharacterController()
    {
        return null;
    }

    /// <summary>
    /// Every attacker is pointed at this object's own transform.
    /// </summary>
    public override Transform GetWeakPointTransform(StageObject attacker)
    {
        return myTransform;
    }

    protected override BulletController ShootImpl(params object[] args)
    {
        int shootAttackId = (int)args[0];
        int maxTarget = (int)args[1];
        float accuracy = (float)args[2];
        float diffusion = (float)args[3];
        string edgeName = (string)args[4];
        Vector3 offset = (Vector3)args[5];
        bool isForward = (bool)args[6];
        bool isPlayerType = (bool)args[7];

        // Fixed values passed to Shoot on every shot: no diffusion rotation, scale 0 and
        // scaleDelay2 10.
        bool diffusionRotate = false;
        float scale = 0f;
        float scaleDelay2 = 10f;
        BulletController bc = Shoot(shootAttackId, maxTarget, accuracy, diffusion, edgeName, offset,
            diffusionRotate, scale, scaleDelay2, isPlayerType, false);

        if (bc != null)
        {
            // Forward shots are moved to y = 0 and given identity rotation, so the bullet faces
            // world +Z from ground height whatever the arm's pose.
            if (isForward)
            {
                bc.myTransform.position = new Vector3(bc.myTransform.position.x, 0f, bc.myTransform.position.z);
                bc.myTransform.rotation = Quaternion.identity;
            }
        }
        return bc;
    }

    /// <summary>
    /// Knocks back against its facing; power 2 gives -2 × forward.
    /// </summary>
    private void KnockBack(float power)
    {
        KnockBack(StatusAilments.KnockBackType.BendBackward, transform.forward * -power);
    }
}
