/*
 * Turtle knock-down state. On entry it casts the owner to Monster_0014, which throws for any other
 * type. Start stops movement, plays one clip and queues a second. Update counts time down,
 * cross-fades a third clip, then idles once the animation stops. OnExit calls ClearKnockDown
 * before base cleanup.
 */
using UnityEngine;

public class TurtleStateKnockDown : CharacterState
{
	enum Step{
		Down,
		StundUp
	}
	
	private Step step;
	private Monster_0014 turtle;
	/// <summary>
	/// Starts at 10 seconds and is counted down by the TimeManager's DeltaTime3D.
	/// </summary>
	[HideInInspector] public float time = 10f;

	public TurtleStateKnockDown( Character p ) : base(p)
	{}
	
	public override int GetID() { return CharacterState.ID.Down; }
	
	public override void OnEnter( IState prev_state )
	{
		turtle = (Monster_0014)owner;
	}

	public override void Start()
	{
		owner.MoveSpeed = 0;
		// Stopping first makes the new clip start from its beginning, and CrossFadeQueued begins
		// the second clip after it ends.
		owner.animation.Stop();
		owner.animation.Play("anm_10014005_s");
		owner.animation.CrossFadeQueued("anm_10014005_l");
	}

	public override IState Update()
	{
		switch(step){
		case Step.Down:
			time -= Singleton<TimeManager>.I.DeltaTime3D;
			if(time <= 0){
				owner.animation.CrossFade("anm_10014005_e");
				step = Step.StundUp;
			}
			break;
		case Step.StundUp:
			if(!owner.animation.isPlaying){
				owner.Idle(false);
			}
			break;
		}
		
		return this;
	}

	public override void OnExit( IState next_state )
	{
		turtle.ClearKnockDown();
		base.OnExit(next_state);
	}
}
