/*
 * Lifts a character vertically over flyingTime seconds while playing the start-flying motion, then
 * stops the animation and sends it idle. The four public fields must be set from outside; nothing
 * here resets flyingTimer.
 */
using UnityEngine;

public class DragonStateStartFlying : CharacterState
{
    public float startPosition;
    public float endPosition;

    public float flyingTimer;
    public float flyingTime;

    public DragonStateStartFlying(Character p) : base(p) { }

    public override int GetID()
    {
        return 46;
    }

    public override void Start()
    {
        base.Start();
        owner.PlayMotionStartFlying();
    }

    public override IState Update()
    {
        // Once flyingTimer reaches flyingTime, Update does nothing, so a flyingTime of zero means
        // the state never moves.
        if (flyingTimer < flyingTime)
        {
            flyingTimer += TimeManager.I.DeltaTime3D;

            Vector3 startPos = owner.myTransform.position;
            startPos.y = startPosition;

            Vector3 endPos = owner.myTransform.position;
            endPos.y = endPosition;

            // Both endpoints take the current x and z, so only the height changes. With start 0,
            // end 4 and flyingTime 2, a timer of 0.5 gives y = 1.
            owner.myTransform.position = Vector3.Lerp(startPos, endPos, flyingTimer / flyingTime);

            if (flyingTimer >= flyingTime)
            {
                // Snaps to the exact end height because the last frame's step can overshoot
                // flyingTime.
                owner.myTransform.position = new Vector3(owner.myTransform.position.x, endPos.y, owner.myTransform.position.z);
                owner.animation.Stop();
                owner.Idle(false);
            }
        }

        return this;
    }

    public override void OnExit(IState next_state)
    { }

}
