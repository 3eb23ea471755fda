/*
 * Drives an enemy's runtime AI: thinking runs every other frame, offset by a per-instance counter,
 * then the sensor area is scanned with a temporarily enlarged radius, hate is updated, a target is
 * chosen and written into the AI's Target parameter. A dominated enemy, when one exists, is
 * targeted before anything else. In ActingActionSkill mode, which Start picks when the enemy's
 * stageParam equals 6, the enemy keeps its highest-hate target if that target holds high hate or
 * IsUsing is set; otherwise it prefers a player using an action skill within sensor range who is
 * in its hate map. Game events are forwarded to the runtime AI before the base handler runs.
 */
using UnityEngine;
using FriendAI;

public partial class EnemyAIController : AIControllerBase {
    /// <summary>
    /// Shared by all enemy controllers; each Start takes the next value, so neighbouring enemies
    /// land on alternating frame parities.
    /// </summary>
    static uint EnemyAICounter = 0;
    uint selfCounter = 0;
    /// <summary>
    /// Remembered action-skill user; it carries over between target choices until it becomes
    /// stealthed, dies or goes inactive.
    /// </summary>
    StageObject actSkillPlayer = null;

    protected override void Start() {
        if(this.owner != null && this.owner.stageEnemyData != null && this.owner.stageEnemyData.data.stageParam == 6)
        {
            this.targetMode = ControllerBase.TargetMode.ActingActionSkill;
        }
        else
        {
            this.targetMode = ControllerBase.TargetMode.MaxHate;
        }

        base.Start();
        selfCounter = EnemyAICounter++;

        if (this.aiRuntimeController != null) {
            // Thinking starts switched off for an enemy whose thinking is disabled at start.
            this.aiRuntimeController.enabled = !this.IsDisableThinking();
        }
    }

    // update robot
    public override bool Thinking() {
        // Returns early on every other frame, e.g. selfCounter 3 skips odd frames and thinks on
        // even ones.
        if ((selfCounter % 2) == Time.frameCount % 2) return true;
        if (this.IsDisableThinking()) {
            if (this.aiRuntimeController != null) {
                this.aiRuntimeController.enabled = false;
            }
            return true;
        }

        if (this.owner.SensorArea != null) {
            // The sneak bonus applies only to this scan, e.g. radius 8 plus 2 gives 10 for
            // UpdateSensorInside, then 8 again.
            float backup = this.owner.SensorArea.radius;
            this.owner.SensorArea.radius = backup + this.owner.SensorUpValueForSneak;
            this.UpdateSensorInside();
            this.owner.SensorArea.radius = backup;
        }

        this.UpdateHate();

        StageObject target = this.ChoiceTarget();
        this.UpdateTarget(target);

        if (this.aiRuntimeController != null) {
            // Turns the runtime AI back on after a pass in which thinking was disabled.
            this.aiRuntimeController.enabled = true;
            if (this.aiRuntimeController.controller != null) {
                // The AI must define a Target parameter of game-object type, since t is used
                // without a null check.
                var t = this.aiRuntimeController.controller.GetParameter("Target") as AISystem.GameObjectParameter;
                // Unity's object test treats a destroyed target as absent, so the parameter is set
                // to null.
                if (this.owner.TargetObject) {
                    t.Value = this.owner.TargetObject.gameObject;
                } else {
                    t.Value = null;
                }
            }
        }
        return false;
    }

    public override void OnDamage(DamageData damage) {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeDamage(damage);
        }
        base.OnDamage(damage);

        // Any damage taken during an Action state sends the enemy back to Idle, cutting the action
        // short.
        if (this.owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Action) {
            this.owner.Idle(false);
        }
    }

    public override void OnForceCharacterToIdle() {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeForceCharacterToIdle();
        }
        base.OnForceCharacterToIdle();
    }

    public override void OnSetIntoGround() {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeSetIntoGround();
        }
        base.OnSetIntoGround();
    }

    public override void OnSetOnGround() {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeSetOnGround();
        }
        base.OnSetOnGround();
    }

    public override void OnMessageTrriger(string message) {
        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.InvokeMessageTrriger(message);
        }
        base.OnMessageTrriger(message);
    }

    protected override void OnDestroy() {
        if (this.aiRuntimeController != null) {
            // Destroys the runtime AI component together with this controller.
            Object.Destroy(this.aiRuntimeController);
            this.aiRuntimeController = null;
        }
    }

    protected override bool IsValidChoiceTarget() {
        // Every target is accepted.
        return true;
    }

    protected override StageObject ChoiceTarget() {
        // ドミネートボスが出ていればターゲットにする
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.DominatedEnemy != null) {
            var chara = Singleton<InGameManager>.I.DominatedEnemy;
            var dominant = chara.GetStatus(Refer.Status.Dominant) as CharacterStatusDominant;
            // The dominated enemy is targeted only if its Dominant status is valid for this owner
            // and it is not the owner itself.
            if (dominant != null && dominant.IsValid(this.owner) && chara != this.owner) {
                return chara;
            }
        }

        // The base choice is always computed, but in ActingActionSkill mode it is replaced by the
        // action-skill choice.
        var target = base.ChoiceTarget();
        switch (this.targetMode) {
        case ControllerBase.TargetMode.ActingActionSkill:
        {
            var _target = GetPlayerActingActionSkill(IsHaterCheck);
            return _target;
        }
        default:
            break;
        }
    
        return target;
    }

    private StageObject GetPlayerActingActionSkill(System.Func<Character.HateWrapper, bool> checker)
    {
        StageObject chara         = GetCharacterWithHighestHate(checker);

        // ヘイトが高い人に対象を固定しつつ、途中でアクティブスキルを使用した場合は変更させる
        //　ヘイトが高い　私をッ見てぇ！
        if (chara != null)
        {
            // Keeps the highest-hate target, ignoring any action-skill user, while it is a
            // high-hate target for this owner or IsUsing is set.
            if (chara.IsHighHateTarget(this.owner)
                || chara.IsUsing == true)
            {
                // 終了
                return chara;
            }
        }

        if (actSkillPlayer != null)
        {
            // Drops a remembered user who can no longer be targeted, so an earlier pick does not
            // stick after its target becomes stealthed, dies or goes inactive.
            if (actSkillPlayer.IsStealth()
                || actSkillPlayer.IsDead()
                || actSkillPlayer.gameObject.activeInHierarchy == false )
            {
                actSkillPlayer = null;
            }
        }


        // 現在アクションスキルの発動中の味方のリストを用意
        // 発動しているものがあるかを探す
        //  　無いのであればターゲット無し
        //    有るのであればループ
        //      自身の索敵範囲内に居る？
        //      　居ない場合はループ続行
        //      　居る場合
        //        ヘイトリストから発動しているキャラを取って、
        //        そのヘイト値を代入して、見る。
        if (Singleton<CharacterManager>.IsValid())
        {
            // Later matches in the list overwrite earlier ones, so the last action-skill user in
            // range who appears in the hate map wins.
            for (int i = 0; i < Singleton<CharacterManager>.I.actingActionSkillPlayers.Count; i++)
            {
                Character character = Singleton<CharacterManager>.I.actingActionSkillPlayers[i];

                //  自身の索敵範囲内に居るか？
                float searchRadius = this.owner.GetSensorRadius();
                Vector3 pos1 = character.gameObject.transform.position;
                pos1.y = 0;
                Vector3 pos2 = this.owner.gameObject.transform.position;
                pos2.y = 0;
                // Compares squared horizontal distances, e.g. radius 10 with a squared distance of
                // 100 is skipped, because the edge counts as outside.
                float targetRadius = (pos1 - pos2).sqrMagnitude;

                // ターゲットにタゲられない場合はスキップ
                if(searchRadius * searchRadius <= targetRadius)
                {
                    continue;
                }


                // 居る。
                // ヘイトからそのキャラクターのヘイト値を取って来て、比べる。
                for (int hateIndex = 0; hateIndex < this.owner.HateMap.Count; hateIndex++)
                {
                    StageObject targetObject = this.owner.HateMap[hateIndex].Key;
                    // Only a character already in the owner's hate map can become the action-skill
                    // target.
                    if (character == targetObject)
                    {
                        // ターゲットを上書き
                        actSkillPlayer = targetObject;
                    }
                }
            }
        }


        // With no new match, a user remembered from an earlier call still overrides the
        // highest-hate choice, which may be null.
        if (actSkillPlayer != null) {
            // アクティブスキル使用者が居る場合はそちらを優先
            chara = actSkillPlayer;
        }
        // MaxHateそのままの場合と、アクティブスキルを使っている人が出来た場合
        return chara;
    }

    public void ForceChoiceTarget() {
        if (this.owner.SensorArea != null) {
            // Resets the sensor area's last calculation frame count before a target is chosen
            // outside the normal thinking cycle.
            this.owner.SensorArea.ResetLastCalcFrameCount();
        }
        // Unlike Thinking, this skips the frame-parity check, the sensor scan and the hate update.
        StageObject target = this.ChoiceTarget();
        this.UpdateTarget(target);

        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.enabled = true;
            if (this.aiRuntimeController.controller != null) {
                var t = this.aiRuntimeController.controller.GetParameter("Target") as AISystem.GameObjectParameter;
                if (this.owner.TargetObject) {
                    t.Value = this.owner.TargetObject.gameObject;
                } else {
                    t.Value = null;
                }
            }
        }
    }
}
