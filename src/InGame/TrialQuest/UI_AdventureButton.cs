/*
 * Makes the skill status widget clickable and runs the skill it holds. Start caches the
 * BoxCollider on the same object, and SetEnable toggles it together with the base class's colours.
 * Update first runs the base recast display, then ends aim-to-target skills once the field camera
 * stops force-looking. A click calls PlayAdventureSkill, which checks the local Player, its
 * UserController and its state before asking the controller to run the skill.
 */
using UnityEngine;

public class UI_AdventureButton : UI_AdventureSkillStatus
{
    public UITexture AdventureIcon;

    /// <summary>
    /// Found in Start, so SetEnable must not run before Start.
    /// </summary>
    private BoxCollider AdventureButton;

    protected override void Start()
    {
        base.Start();

        AdventureButton = transform.GetComponent<BoxCollider>();
    }

    protected override void Update()
    {
        base.Update();

        UpdateAimToTarget();
    }

    // 対象視認系スキルを完了されたか
    protected virtual void UpdateAimToTarget()
    {
        // Returns early when no InGameManager exists.
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        if (IsAimToTargetSkill())
        {
            // The aim ends when the camera stops force-looking or its target object is gone; both
            // camera fields are then cleared together and the icon goes back to the main texture.
            if (!Singleton<InGameManager>.I.FieldCamera.IsForceLookTarget ||
                Singleton<InGameManager>.I.FieldCamera.ForceLookTargetObject == null)
            {
                ChangeMode(Mode.ON);

                Singleton<InGameManager>.I.FieldCamera.IsForceLookTarget = false;
                Singleton<InGameManager>.I.FieldCamera.ForceLookTargetObject = null;
            }
        }
    }

    protected virtual void OnClickAdventureBtn(GameObject buttonObj)
    {
        PlayAdventureSkill();
    }

    /// <summary>
    /// Shared with UI_AdventureAttackButton's click path; a null character or an invalid state
    /// context counts as valid.
    /// </summary>
    protected bool IsValidState(Character chara)
    {
        // 特定の状態では冒険スキルは使えない
        if (chara != null && Util.IsValid(chara.StateContext))
        {
            int stateId = chara.StateContext.CurrentState.GetID();

            switch (stateId)
            {
                // Character state id 40 blocks adventure skills.
                case 40:
                    return false;
            }
        }

        return true;
    }

    public void PlayAdventureSkill()
    {
        if (!Singleton<CharacterManager>.IsValid())
            return;

        Player player = Singleton<CharacterManager>.I.myChara as Player;
        if (player == null)
        {
            return;
        }

        UserController controller = player.controller as UserController;
        if (controller == null)
        {
            return;
        }

        // 状態チェック
        if (!IsValidState(player))
        {
            return;
        }

        // A missing skill or a negative adSkillId means there is nothing to run; the weapon type
        // comes from the player's card.
        if (AdventureSkill != null && AdventureSkill.adSkillId >= 0)
        {
            controller.TryToAdventureSkill(AdventureSkill, player.unit.Card.WeaponType);
        }
    }

    public override void SetEnable(bool enable)
    {
        base.SetEnable(enable);
        AdventureButton.enabled = enable;
    }
}
