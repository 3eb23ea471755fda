/*
 * Abstract base for a status that lasts while a skill plays and passes touch input to a subclass.
 * Setup subscribes to the owner's UserController touch delegates, and OnDestroy unsubscribes.
 * Subclasses supply the status id and the touch-down and touch-up handlers. The status has no
 * timer: Update ends it as soon as IsValid fails.
 */
using UnityEngine;

public abstract class CharacterStatusTouchSkill : CharacterStatus
{
    /// <summary>
    /// Null when the owner's controller is not a UserController; no input is wired then.
    /// </summary>
    protected UserController userController;
    /// <summary>
    /// Stops a second subscription, and an unsubscribe when nothing was subscribed.
    /// </summary>
    private bool userInputHundling;
    private bool isTouching;

    protected abstract Refer.Status GetStatusId();
    protected abstract void OnTouchDown(Vector2 pos);
    protected abstract void OnTouchUp(Vector2 pos);


    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit);
        this.statusId = (int)GetStatusId();
        this.userController = owner.controller as UserController;
        StartUserInput();
    }

    protected virtual bool IsValid()
    {
        // A user-controlled or helper owner stays valid only while its skill is playing; any other
        // owner is invalid when standalone.
        if (userController != null || Singleton<CharacterManager>.I.IsHelper(this.owner))
        {
            if( !owner.IsSkillPlaying)
            {
                return false;
            }
        }
        else
        {
            if (owner.IsStandalone)
            {
                return false;
            }
        }

        // クリア演出時
        if(Singleton<StageManager>.IsValid())
        {
            // Any stage state other than ID 3 ends the status; this check is skipped when
            // StageManager is absent.
            if( Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3 )
            {
                return false;
            }
        }

        return true;
    }

    protected override void Update()
    {
        if (!IsValid())
        {
            this.End();
            return;
        }

        base.Update();
    }

    protected override void UpdateTimer()
    {
        // 永続状態異常なのでタイマーはオーバーライドしても無し
    }

    protected override void OnDestroy()
    {
        EndUserInput();

        base.OnDestroy();
    }

    public override bool IsBad()
    {
        return false;
    }

    public override bool IsCancel()
    {
        return false;
    }

    #region users input handling
    private void StartUserInput()
    {
        if (this.userInputHundling)
        {
            return;
        }
        if (this.userController != null)
        {
            this.userController.OnTouchDownDelegate += this.onTouchDown;
            this.userController.OnTouchUpDelegate += this.onTouchUp;
            this.userController.OnTouchDelegate += this.onTouch;
            // The flag is set only when a controller exists, and EndUserInput clears it under the
            // same condition.
            this.userInputHundling = true;
        }
    }
    private void EndUserInput()
    {
        if (!this.userInputHundling)
        {
            return;
        }
        if (this.userController != null)
        {
            this.userController.OnTouchDownDelegate -= this.onTouchDown;
            this.userController.OnTouchUpDelegate -= this.onTouchUp;
            this.userController.OnTouchDelegate -= this.onTouch;
            this.userInputHundling = false;
        }
    }

    private void onTouchDown(Vector2 pos)
    {
        this.OnTouchDown(pos);
        this.isTouching = true;
    }
    private void onTouchUp(Vector2 pos)
    {
        this.OnTouchUp(pos);
        this.isTouching = false;
    }

    private void onTouch(Vector2 pos)
    {
        // A touch already under way with no down event seen yet is turned into a down, so the
        // subclass never sees a move without a down first.
        if (!this.isTouching)
        {
            this.OnTouchDown(pos);
            this.isTouching = true;
        }
    }
    #endregion
}
