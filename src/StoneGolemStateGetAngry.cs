/*
 * Angry-expression action state. Setup stores a duration and an action name and prepares the skill
 * path in normal mode. OnEnter sets a completion callback that sends BaseAngry with the duration
 * to the owner's components, with no error if no component receives it.
 */
using UnityEngine;

public class StoneGolemStateGetAngry : CharacterStateAction
{
	private float angryTime;
	private string actName;

	public StoneGolemStateGetAngry( Character p ) : base(p)
	{
		
	}
	
	public override int GetID() { return CharacterState.ID.AngryExpression; }

	public float AngryTime{
		get{ return angryTime; }
	}

	public string ActionName{
		get{ return actName; }
	}

	public void Setup( float angryTime, string actionName )
	{
		this.angryTime = angryTime;
		actName = actionName;
		SetupSkillPath (actionName, Character.ActingActionMode.Normal, null);
	}
	
	public override void OnEnter( IState prev_state )
	{
		base.OnEnter(prev_state);

		// Assigned after base OnEnter, so this callback takes the place of any set there.
		onCompleteAction = delegate(){
			owner.SendMessage("BaseAngry", angryTime, SendMessageOptions.DontRequireReceiver);
		};
	}

}
