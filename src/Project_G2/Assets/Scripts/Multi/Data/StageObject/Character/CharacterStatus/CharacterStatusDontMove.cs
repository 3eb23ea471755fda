/*
 * Pins a character in place for the duration of a shock-type status. The owner's position is
 * recorded at setup and written back every LateUpdate, and the owner is not sent to idle.
 */
using UnityEngine;

public class CharacterStatusDontMove : CharacterStatusShock
{
    public static int EffectId = 12306;
    /// <summary>
    /// Owner position recorded at setup.
    /// </summary>
    private Vector3 position;

    /// <summary>
    /// The effect is kept alive instead of removing itself, so it lasts as long as the status.
    /// </summary>
    protected override void Setup(Character owner, float time)
	{
        base.Setup(owner, time);
		if (null != effect)
		{
			effect.IsAutoDestroy = false;
		}

        position = owner.myTransform.position;
	}

    protected override Refer.Status GetStatusId()
    {
		return Refer.Status.DontMove;
    }

    protected override int GetEffectId()
    {
        return CharacterStatusDontMove.EffectId;
    }

    /// <summary>
    /// Left empty so the owner keeps its current state and is only held in place.
    /// </summary>
    protected override void SetOwnerIdle()
    {
        // Do nothing.
    }

    /// <summary>
    /// LateUpdate runs after other Update movement in the frame, so the owner ends the frame at the
    /// stored position.
    /// </summary>
    protected void LateUpdate()
    {
        owner.myTransform.position = this.position;
    }
}
