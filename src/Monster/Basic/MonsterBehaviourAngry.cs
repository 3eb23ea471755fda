/*
 * Tracks the owner's angry state with an optional countdown and holds at most one angry effect.
 * Angry starts the state and sets the AI controller's isAngry flag. Update counts the timer down
 * with the 3D delta time and notifies the owner when it expires. OnCoolDownAngry clears the timer,
 * the flag, the effect and the AI flag.
 */
using UnityEngine;

public class MonsterBehaviourAngry : MonsterBehaviour
{
	protected const string ANGRY_KEY_NAME = "isAngry";

    private float timer;
    protected EffectController effect = null;

    public MonsterBehaviourAngry(Monster owner) : base(owner)
    { }

    public override BehaviourType GetBehaviourType()
    {
        return BehaviourType.Angry;
    }

    public override void  OnDestroy()
    {
        DestroyEffect();

        base.OnDestroy();
    }

    public override void Update()
    {
        // The owner's angry update runs every frame, whether or not the timer is active.
        owner.UpdateAngry();

        if (IsUpdateTimer && timer > 0)
        {
            timer -= Singleton<TimeManager>.I.DeltaTime3D;
            // This fires only once, on the frame the timer crosses zero, because the timer > 0
            // guard stops it from repeating on later frames.
            if (timer <= 0)
            {
                owner.OnCoolDownAngry();
                owner.OnMessageTrriger("OnCoolDownAngry");
            }
        }

    }

    /// <summary>
    /// 怒り状態開始.
    /// </summary>
    /// <param name="time">Time.</param>
    public void Angry(float time)
    {
        // A time of zero or less leaves the countdown off, so the state lasts until
        // OnCoolDownAngry is called. For example, Angry(0) sets IsAngry with IsUpdateTimer false.
        timer = time;
        IsUpdateTimer = (timer > 0);
        IsAngry = true;

		var aiCont = owner.controller as EnemyAIController;
		if (aiCont != null) {
			aiCont.aiRuntimeController.SetBool (ANGRY_KEY_NAME, true);
		}
    }

    /// <summary>
    /// 怒り状態終了.
    /// </summary>
    public void OnCoolDownAngry()
    {
        timer = 0;
        IsAngry = false;
        DestroyEffect();

		var aiCont = owner.controller as EnemyAIController;
		if (aiCont != null) {
			aiCont.aiRuntimeController.SetBool (ANGRY_KEY_NAME, false);
		}
    }

    public float AngryTime { get { return timer; } }
    public EffectController AngryEffect { get { return effect; } }

    public bool IsAngry { get; private set; }
    public bool IsUpdateTimer { get; set; }

    #region Effect

    /// <summary>
    /// 怒りエフェクト再生.
    /// </summary>
    /// <returns>The effect.</returns>
    public EffectController PlayEffect()
    {
        // Any current effect is destroyed first, so only one angry effect is held at a time.
        DestroyEffect();

        effect = Singleton<EffectManager>.I.Create(owner.AngryEffectId, owner.AngryEffectParent);
        if (effect != null)
        {
            effect.Parent = owner.AngryEffectParent;
        }

        return effect;
    }

    /// <summary>
    /// 怒りエフェクト削除.
    /// </summary>
    public void DestroyEffect()
    {
        if (effect != null)
        {
            Singleton<EffectManager>.I.Destroy(effect, true);
            effect = null;
        }
    }


    #endregion
}
