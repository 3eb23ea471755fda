/*
 * Drives a character with an AI runtime controller while touch gestures still act on it. A swipe
 * triggers a roll through the player's UserController, and holding a touch builds charge time.
 * Thinking picks a target when none is set and pushes it into the AI's Target parameter.
 * OnActionEnd chooses the next attack id and hands it to the AI through SetSkillId. Character
 * notifications reach the runtime controller before the base handlers run.
 */
using UnityEngine;

public class AutoModeAIController : AIControllerBase
{
    private const float ChargeShortTime = 0.18f;

    private int nowConboIndex = 0;
    private int specialSkillId = -1;
    private float chargeTime = 0f;

    /// <summary>
    /// Reports itself as a User controller even though the AI drives it.
    /// </summary>
    public override ControllerBase.Identity GetIdentity()
    {
        return ControllerBase.Identity.User;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        targetMode = TargetMode.NearEnemy;

        base.Start();
    }

    #region EventHandler

    protected override void OnEnable()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.enabled = true;
        }

        // Gesture handlers are added here and removed in OnDisable, so a disabled controller no
        // longer reacts to touches.
        Gesture.onSwipeE += OnSwipe;
        Gesture.onTouchUpE += OnTouchUp;
        Gesture.onTouchE += OnTouch;
    }

    protected override void OnDisable()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.enabled = false;
        }

        Gesture.onSwipeE -= OnSwipe;
        Gesture.onTouchUpE -= OnTouchUp;
        Gesture.onTouchE -= OnTouch;
    }

    // スワイプで回避
    private void OnSwipe(SwipeInfo sw)
    {
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause)
        {
            return;
        }

        Player runningPlayer = owner as Player;
        if (runningPlayer != null)
        {
            UserController controller = runningPlayer.gameObject.GetComponent<UserController>();
            if (controller != null)
            {
                controller.SetRollingDirection(sw.direction);
                controller.TryToRolling();
            }
        }
    }

    // タッチアップ
    private void OnTouchUp(Vector2 pos)
    {
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause)
        {
            return;
        }

        VirtualStick _virtualStick = Singleton<InGameManager>.I.virtualStick;
        if (_virtualStick != null)
        {
            _virtualStick.SetVirtualStickDisp(false);
            _virtualStick.HideMoveCircleForced();
        }

        // Charge counts only while the touch is held; releasing it resets the charge to 0.
        chargeTime = 0f;
    }

    // タッチ
    private void OnTouch(Vector2 pos)
    {
        if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsDuringPause)
        {
            return;
        }

        // Charge grows by the frame delta only while it is below ChargeShortTime, so it stops one
        // frame past the limit. With 0.1-second frames it reads 0.1, then 0.2, and stays there.
        if (chargeTime < ChargeShortTime)
        {
            chargeTime += Singleton<TimeManager>.I.DeltaTime3D;
        }

    }

    public void SetSkillId(int skillId)
    {
        if (aiRuntimeController != null)
        {
            // Nothing is set when the AI graph has no AttackId parameter.
            AISystem.IntParameter attackidParam =
                (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("AttackId");

            if (attackidParam != null)
            {
                attackidParam.Value = skillId;
            }
        }
    }

    #endregion

    #region Action Method

    public override bool Thinking()
    {
        if (aiRuntimeController == null)
        {
            return false;
        }

        if (IsDisableThinking())
        {
            aiRuntimeController.enabled = false;
            return false;
        }

        // ターゲットチョイス
        if (owner.targetObject == null)
        {
            // A new target is chosen only when none is set. Sensor and hate data are refreshed
            // first so ChoiceTarget sees current values.
            UpdateSensorInside();
            UpdateHate();
            StageObject target = ChoiceTarget();
            UpdateTarget(target);
        }

        // タグでAI分岐
        if (aiRuntimeController != null)
        {
            aiRuntimeController.enabled = true;

            AISystem.GameObjectParameter targetParam =
                (AISystem.GameObjectParameter)aiRuntimeController.controller.GetParameter("Target");

            // The Target parameter is rewritten on every call and set to null when the owner's
            // target is gone.
            if ((bool)owner.TargetObject)
            {
                targetParam.Value = owner.TargetObject.gameObject;
            }
            else
            {
                targetParam.Value = null;
            }
        }

        return true;
    }

    public override bool IsEnableAction(bool is_attack, int nextSkillId)
    {
        if (base.IsEnableAction(is_attack, nextSkillId))
        {
            // ターゲット判定
            if (owner.EquipWeapon != null &&
            owner.EquipWeapon.IsFar &&
            owner.IsHitRaycastTarget())
            {
                return false;
            }
            return true;
        }

        return false;
    }

    private void OnDrawGizmos()
    {

    }

    #endregion


    #region Character Notification

    public override void Dead()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.enabled = false;
        }
    }

    // キャラからの通知
    public override void OnDamage(DamageData damage)
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.InvokeDamage(damage);
        }
        base.OnDamage(damage);
    }

    public override void OnForceCharacterToIdle()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.InvokeForceCharacterToIdle();
        }
        base.OnForceCharacterToIdle();
    }

    public override void OnSetOnGround()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.InvokeSetOnGround();
        }
        base.OnSetOnGround();
    }

    public override void OnSetIntoGround()
    {
        if (aiRuntimeController != null)
        {
            aiRuntimeController.InvokeSetIntoGround();
        }
        base.OnSetIntoGround();
    }

    protected override void OnDestroy()
    {
        if (aiRuntimeController != null)
        {
            Destroy(aiRuntimeController);
            aiRuntimeController = null;
        }
    }

    #endregion

    public override void OnActionEnd(ActionSkillTable.Data endskill)
    {
        if (InGameUtility.IsNormalAttack(endskill.skillId))
        {
            int nextSkillId = -1;
            Player player = owner as Player;

            if (player != null)
            {
                // チャージの長さで取得するのが違う
                if (chargeTime > ChargeShortTime)
                {
                    // A charge held past ChargeShortTime takes the first special action with a
                    // positive charge start id for the current combo step, and stores that id in
                    // specialSkillId.
                    for (int i = 0; i < player.specialActions.Count; i++)
                    {
                        SpecialAction action = player.specialActions[i];
                        if (action.GetChargeStartActionId(nowConboIndex) > 0)
                        {
                            nextSkillId = action.GetChargeStartActionId(nowConboIndex);
                            specialSkillId = nextSkillId;
                            break;
                        }
                    }
                }

                // 通常攻撃
                if (player.ComboNum != 0)
                {
                    // The combo step wraps around: with ComboNum 3, step 2 becomes 0. The step
                    // advances before the normal attack lookup, so the next normal attack uses the
                    // following step.
                    nowConboIndex = (nowConboIndex + 1) % player.ComboNum;
                }

                if (nextSkillId < 0)
                {
                    nextSkillId = player.GetNormalAttackSkillId(nowConboIndex);
                }
            }

            // Non-positive results leave the AI's AttackId unchanged.
            if (nextSkillId > 0)
            {
                SetSkillId(nextSkillId);
            }

            chargeTime = 0f;
        }
        else if (endskill.skillId == specialSkillId)
        {
            // AIに戻す
            CharacterStatusAutoMode status = owner.GetStatus(Refer.Status.AutoMode) as CharacterStatusAutoMode;
            // When the stored special skill ends, auto mode ends with it: the status is ended and
            // then removed from the owner.
            if (status != null)
            {
                status.End();
                owner.RemoveStatus(status);
            }
        }
    }
}
