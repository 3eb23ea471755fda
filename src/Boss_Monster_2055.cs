/*
 * Dummy part attached to a parent monster. It is never the main body, is large-sized, and skips
 * status, position updates, knockback, minimap display and boss name display. SetParentMonster
 * parents its transform to the given bone at zero offset and base scale. Each Update checks the
 * parent, and the original or standalone instance kills this part once a recorded parent is null
 * or dead.
 */
using UnityEngine;

public class Monster_2055 : DummyMonster
{
    /// <summary>
    /// Becomes true after SetParentMonster even when the parent passed is null; IsParentAlive then
    /// reports false.
    /// </summary>
    private bool isParent = false;
    private Monster parentMonster;

    public override bool IsMainBody
    {
        get { return false; }
    }

    protected override void Awake()
    {
        base.Awake();

        sizeType = SizeType.Large;
    }

    protected override void Start()
    {
        base.Start();

        // Shadows are built only in play mode.
        if (Application.isPlaying == true)
        {
            SetupShadow();
        }
    }

    public void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] names =
            {
                "Root",
            };
            SearchShadows(names, myTransform, ref shadows);
        }

        base.SetupShadow(0.8f);
    }

    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        base.SetParentMonster(parent, parentTransform);

        isParent = true;
        parentMonster = parent;

        if (parentMonster != null)
        {
            myTransform.parent = parentTransform;
            myTransform.localPosition = Vector3.zero;
            myTransform.localRotation = Quaternion.identity;
            myTransform.localScale = Vector3.one * baseScale;
        }

        // Reports success whatever the base call returns.
        return true;
    }

    /// <summary>
    /// An unparented part counts as alive, so this check never kills it.
    /// </summary>
    bool IsParentAlive()
    {
        if (isParent == true)
        {
            if (parentMonster == null)
            {
                return false;
            }

            if (parentMonster.IsDead() == true)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Empty, so status data applied to this part has no effect here.
    /// </summary>
    public override void Status(StatusData status)
    {
    }

    protected override void Update()
    {
        base.Update();

        if (IsParentAlive() == false)
        {
            if (IsOriginal || IsStandalone)
            {
                Death();
            }
        }
    }

    // ########################################################
    //
    // Motion functions ...
    // Motion Event들은 overide 해주는 게 좋을 것 같습니다.
    //
    // ########################################################

    public override void PlayMotionIdleStun()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionWalk()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionRun()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionDamage()
    {
        // override
        PlayMotionIdle();
    }

    public override void PlayMotionGuard()
    {
        // override
        PlayMotionIdle();
    }

    /// <summary>
    /// Empty; when parented, the transform follows the parent bone.
    /// </summary>
    public override void UpdatePosition()
    {

    }

    public override void ShowExplamationMark()
    {
    }

    protected override bool CanKnockBack()
    {
        return false;
    }

    public override bool IsShowNameBossAppear()
    {
        return false;
    }

    public override bool IsDisplayMinimap()
    {
        return false;
    }
}
