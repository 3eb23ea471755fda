/*
 * Keeps a bullet pinned to a moving point, either the shooter's target cursor or a given
 * transform, with its height clamped to at most 0.02. Update removes this component when the
 * bullet is gone, there is nothing to follow, or the followed Player is dead. When isDestroy is
 * set, removing or disabling the component also destroys the bullet's GameObject.
 */
using UnityEngine;


public class FollowBulletListener : MonoBehaviour
{
    StageObject stageObject;
    Transform followTransform;
    public BulletController bullet;
    public bool isDestroy;


    public void Setup(StageObject shooter, BulletController bullet, bool isDestroy)
    {
        stageObject = shooter;
        this.followTransform = null;
        this.bullet = bullet;
        this.isDestroy = isDestroy;
    }

    public void Setup(Transform trans, BulletController bullet, bool isDestroy)
    {
        stageObject = null;
        this.followTransform = trans;
        this.bullet = bullet;
        this.isDestroy = isDestroy;
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
        // Disabling removes the component, which through OnDestroy also removes the bullet when
        // isDestroy is set.
        Destroy();
    }

    void OnDestroy()
    {
        if (isDestroy && bullet != null)
        {
            Destroy(bullet.gameObject);
        }
    }

    void Update()
    {
        if (DestroyCheck())
        {
            Destroy();
            return;
        }

        if (bullet != null && bullet.myTransform != null)
        {
            // The fixed transform is used when one was given. Otherwise stageObject is used, which
            // DestroyCheck has just ensured is not null.
            var targetCursor = this.followTransform == null ? stageObject.GetTargetCursorTransform() : this.followTransform;

            if (targetCursor != null)
            {
                var pos = targetCursor.position;

                // Positions higher than 0.02 are pulled down to it, and lower ones are left as
                // they are.
                if (pos.y > 0.02f)
                {
                    pos.y = 0.02f;
                }

                bullet.myTransform.position = pos;
            }
        }
    }

    bool DestroyCheck()
    {
        if (bullet == null)
        {
            return true;
        }

        if( this.followTransform == null && this.stageObject == null)
        {
            return true;
        }

        if(this.stageObject != null)
        {
            var player = this.stageObject as Player;
            if( player != null && player.IsDead())
            { 
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes only this component, not its GameObject.
    /// </summary>
    void Destroy()
    {
        UnityEngine.Object.Destroy(this);
    }
}
