/*
 * Steers its Owner toward targetPosition each frame with CharacterController.SimpleMove at
 * moveSpeed, and snaps the owner onto the target once it is within nearDistance. When the timer
 * runs out or the component is disabled, it removes itself, first placing the owner on the target
 * if isPromise is set. Owner must be set before the first Update.
 */
using UnityEngine;

public class CharacterSimpleMove : MonoBehaviour
{
    [SerializeField]
    Vector3 targetPosition;
    [SerializeField]
    float moveSpeed;
    [SerializeField]
    float nearDistance;

    [SerializeField]
    float timer;

    [SerializeField]
    bool isPromise;

    //--------------------------- アクセサ ---------------------------

    public Character Owner { get; set; }

    public Vector3 TargetPosition { get { return targetPosition; } set { targetPosition = value; } }

    public float MoveSpeed { get { return moveSpeed; } set { moveSpeed = value; } }

    public float NearDistance { get {return nearDistance;} set { nearDistance = value;} }

    public float Timer { get { return timer; } set { timer = value; } }

    public bool IsPromise { get { return isPromise; } set { isPromise = value; } }

    //--------------------------- Unity ---------------------------

    void OnDisable()
    {
        OnFinish();
    }

    void Update()
    {
        UpdatePosition();
        UpdateTimer();
    }

    //--------------------------- 独自メソッド ---------------------------

    void UpdatePosition()
    {
        Vector3 diff = targetPosition - Owner.myTransform.position;

        // Squared lengths are compared, so a near distance of 0.5 snaps at sqrMagnitude 0.25 or
        // less. A near distance of 0 or less never snaps.
        if(0.0f < NearDistance && diff.sqrMagnitude <= NearDistance * NearDistance)
        {
            Owner.myTransform.position = targetPosition;
        }
        else
        {
            // The direction is normalized, so speed does not depend on distance. SimpleMove
            // ignores the y part of the velocity and applies gravity.
            Owner.characterController.SimpleMove(diff.normalized * moveSpeed);
        }
    }

    void UpdateTimer()
    {
        timer -= Singleton<TimeManager>.I.DeltaTime3D;

        if(timer <= 0.0f)
        {
            OnFinish();
        }
    }

    //--------------------------- 起動イベントタイミング用 ---------------------------

    void OnFinish()
    {
        if (isPromise)
        {
            Owner.myTransform.position = targetPosition;
        }
        // Destroys only this component, not the owner's GameObject.
        Destroy(this);
    }
}
