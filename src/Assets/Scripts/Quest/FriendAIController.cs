/*
 * Drives a friend character's runtime AI from a static friendAIInfo shared by every instance, or
 * from the escort-helper asset. Each thinking pass sends the leader into the AI's Leader
 * parameter, updates the sensor area and hate, chooses a target and writes it to Target. When no
 * target is found, the leader's character target is taken over. The runtime AI's enabled state
 * follows this component's enabling, and game events reach the runtime AI before the base
 * handlers.
 */
using UnityEngine;
using FriendAI;

public class FriendAIController : AIControllerBase {
    /// <summary>
    /// Static and shared by all friend controllers; DirectiveAIController also reads its
    /// sensorAreaUpRate.
    /// </summary>
    public static QuestGenerateModel.FriendAIInfo friendAIInfo = new QuestGenerateModel.FriendAIInfo();

    protected Character leader;
    public FriendAIModel aiModel = null;

    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        // Set before base.Start, so the base start-up sees InsideHate mode.
        this.targetMode = ControllerBase.TargetMode.InsideHate;
        base.Start();
    }

    protected override void OnEnable() {
        // Keeps the runtime AI's enabled state in step with this component's.
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.enabled = true;
        }
    }

    protected override void OnDisable() {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.enabled = false;
        }
    }

    // AI設定
    public virtual void SetupAIController(Refer.WeaponType weaponType, int aiid) {
        // Builds the AI from "AISystem/Player/" plus the shared asset name.
        this.SetupAIController("AISystem/Player/" + FriendAIController.friendAIInfo.aiAssetName);
    }

    public void SetupEscortHelperAIController() {
        this.SetupAIController("AISystem/Player/EscortHelperAI");
    }

    public override void SetLeaderCharacter(Character chara) {
        this.leader = chara;
    }

    public override Character GetLeaderCharacter() {
        return this.leader;
    }

    // update robot
    public override bool Thinking() {
        if (this.aiRuntimeController == null) {
            // Without a runtime AI nothing is updated and false is returned; a complete pass
            // returns true.
            return false;
        }
        if (this.IsDisableThinking()) {
            this.aiRuntimeController.enabled = false;
            return false;
        }

        // Update runtime paramters.
        var type = this.aiRuntimeController.controller.GetParameter("Leader") as AISystem.GameObjectParameter;
        // The AI must define a Leader parameter when a leader is set; with no leader, the
        // parameter keeps its last value.
        if (this.leader != null) {
            type.Value = this.leader.gameObject;
        } else {
            this.leader = null;
        }

        this.UpdateSensorInside();

        this.UpdateHate();

        StageObject target = this.ChoiceTarget();
        this.UpdateTarget(target);

        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.enabled = true;
            // Update AI targets.
            var t = this.aiRuntimeController.controller.GetParameter("Target") as AISystem.GameObjectParameter;
            if (this.owner.TargetObject) {
                t.Value = this.owner.TargetObject.gameObject;
            } else {
                t.Value = null;
            }
        }
        return true;
    }

    protected override StageObject ChoiceTarget() {
        StageObject target = base.ChoiceTarget();
        // Only used when the base choice finds nothing and the leader's target is a Character that
        // is not mimicking toward this owner; a non-character leader target is never taken over.
        if (target == null && this.leader != null && this.leader.TargetObject != null) {
            var targetCharacter = this.leader.TargetObject as Character;
            if (targetCharacter != null && !targetCharacter.IsMimicry(this.owner)) {
                target = this.leader.TargetObject;
            }
        }
        return target;
    }

    // 攻撃をする際の許可を返します
    public override bool IsEnableAction(bool is_attack, int nextSkillId) {
        if (base.IsEnableAction(is_attack, nextSkillId)) {
            //　遠距離武器持ちで直線状に障害物がなければ
            if (this.owner.EquipWeapon != null && this.owner.EquipWeapon.IsFar && this.owner.IsHitRaycastTarget()) {
                return false;
            }
            return true;
        }
        return false;
    }

    void OnDrawGizmos() {
    }

    public override void Dead() {
        if (this.aiRuntimeController != null) {
            // Only stops the runtime AI; base Dead handling is not invoked here.
            this.aiRuntimeController.enabled = false;
        }
    }

    // 近距離から順に倒しに行く
    private void AttackCloseEnemy() {
        // Acts only when Idle: it attacks the nearest enemy inside the sensor area, or drops the
        // target when there is none.
        if (this.owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle) {
            var enemy = this.owner.GetNearestCharacterInsideSensorArea(Relationship.Type.Enemy);
            if (enemy != null) {
                this.owner.SetTargetObject(enemy);
                this.owner.MoveToTarget();
            } else {
                this.owner.LostTarget();
            }
        }
    }

    // フレンドAIは初撃と討伐後の攻撃は異なるモーションを利用するため
    public override int GetNextSkillId() {
        int idx = 0;
        var player = this.owner as Player;
        // Players that have already made their first attack get the next skill id, e.g. base 100
        // gives 101; non-players always use the base id.
        if (player != null && player.IsFirstAttack == false) {
            idx = 1;
        }
        return base.GetAttackSkillID() + idx;
    }

    public override void OnDamage(DamageData damage) {
        if (this.aiRuntimeController != null) {
            // The runtime AI is told of the damage before the base handling runs.
            this.aiRuntimeController.InvokeDamage(damage);
        }
        base.OnDamage(damage);
    }

    public override void OnForceCharacterToIdle() {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeForceCharacterToIdle();
        }
        base.OnForceCharacterToIdle();
    }

    public override void OnSetOnGround() {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeSetOnGround();
        }
        base.OnSetOnGround();
    }

    public override void OnSetIntoGround() {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeSetIntoGround();
        }
        base.OnSetIntoGround();
    }

    public override void OnStageIn(bool isFirstStage) {
        if (this.aiRuntimeController != null) {
            // Sends stage entry to the runtime AI before the base handling.
            this.aiRuntimeController.InvokeStageIn();
        }
        base.OnStageIn(isFirstStage);
    }

    protected override void OnDestroy() {
        if (this.aiRuntimeController != null) {
            // Destroys the runtime AI component together with this controller.
            Object.Destroy(this.aiRuntimeController);
            this.aiRuntimeController = null;
        }
    }
}
