/*
 * Knock-down state driven through SendMessage, where a missing receiver is not an error. On entry
 * it sends SetupKnockDown, and Start plays the motion and sets a 10-second timer. Update counts
 * the timer down, then plays the recovery motion and idles once the animation stops.
 * OnDamageReaction can skip straight to standing up at low health, and OnExit sends
 * RecoverStandUp.
 */
using UnityEngine;

public class StoneGolemStateKnockDown : CharacterState
{
	enum Step{
		Down,
		StundUp
	}
	
	private Step step;
	[HideInInspector] public float time;

	public StoneGolemStateKnockDown( Character p ) : base(p)
	{}
	
	public override int GetID() { return CharacterState.ID.Down; }
	
	public override void OnEnter( IState prev_state )
	{
		owner.SendMessage("SetupKnockDown", SendMessageOptions.DontRequireReceiver);
	}

	public override void Start()
	{
		owner.SendMessage("PlayMotionKnockDown", SendMessageOptions.DontRequireReceiver);
		time = 10f;
	}

	public override IState Update()
	{
		switch(step){
		case Step.Down:
			time -= Singleton<TimeManager>.I.DeltaTime3D;
			if(time <= 0){
				owner.SendMessage("PlayMotionKnockDownRecovery", SendMessageOptions.DontRequireReceiver);
				step = Step.StundUp;
			}
			break;
		case Step.StundUp:
			// Idle is requested on each update once the animation stops, until the state changes.
			if(!owner.animation.isPlaying){
				owner.Idle(false);
			}
			break;
		}
		
		return this;
	}
	
	public void OnDamageReaction()
	{
		if( step != Step.Down ) return;
		// The ratio is computed in floats. For example, Hp 150 of MaxHp 1000 is 0.15, which is at
		// most 0.2, so the owner stands up early; reactions after the Down step are ignored.
		if(0.2f >= (float)(owner.Hp)/(float)(owner.MaxHp)){
			owner.SendMessage("PlayMotionKnockDownDamageReaction", SendMessageOptions.DontRequireReceiver);
			step = Step.StundUp;
		}
	}
	
	public override void OnExit( IState next_state )
	{
		owner.SendMessage("RecoverStandUp", SendMessageOptions.DontRequireReceiver);
	}
}
