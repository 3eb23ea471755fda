/*
 * Resets enemy targeting and thinking: enemies whose stage parameter is 6 target by acting action
 * skill, others by max hate; the skill player is cleared, and the AI runtime is enabled unless
 * thinking is disabled.
 */
using UnityEngine;

public partial class EnemyAIController {
    // 狙い方と思考の有無を初期状態（Start と同じ決め方）に戻す
    public void SetDefault() {
        if (this.owner != null && this.owner.stageEnemyData != null && this.owner.stageEnemyData.data.stageParam == 6) {
            this.targetMode = ControllerBase.TargetMode.ActingActionSkill;
        } else {
            this.targetMode = ControllerBase.TargetMode.MaxHate;
        }
        this.actSkillPlayer = null;

        if (this.aiRuntimeController != null) {
            this.aiRuntimeController.enabled = !this.IsDisableThinking();
        }
    }
}
