/// <summary>
/// Plays a skill action chosen by Setup, which must run before entry; when that action completes,
/// the owner receives a BaseAngry message carrying the stored AngryTime.
/// </summary>
public class MonsterStateAngryExpression : CharacterStateAction
{
	public MonsterStateAngryExpression(Character p) : base(p) { }

	public override int GetID() { return 21; }

	public float AngryTime { get; private set; }

	public string ActionName { get; private set; }

	public void Setup(float angryTime, string actionName)
	{
		AngryTime = angryTime;
		ActionName = actionName;

		SetupSkillPath(actionName);
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
		onCompleteAction = () => owner.SendMessage("BaseAngry", AngryTime);
	}
}
