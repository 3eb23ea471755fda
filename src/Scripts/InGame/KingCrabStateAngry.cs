/// <summary>
/// Runs a skill action that puts a character into an angry state when it completes. Setup must come
/// first, since it stores AngryTime and the skill path. OnEnter then replaces the completion
/// callback so that it sends BaseAngry with AngryTime.
/// </summary>
public class KingCrabStateAngry : CharacterStateAction
{
    public string skillName;

    public KingCrabStateAngry(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 47;
    }

    public float AngryTime { get; private set; }

    public void Setup(float angryTime, string skillName)
    {
        AngryTime = angryTime;
        this.skillName = skillName;
        SetupSkillPath(skillName, Character.ActingActionMode.Normal);
    }

    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);

        // Assigned after base.OnEnter, so this callback replaces any set there; a negative
        // AngryTime skips the message.
        onCompleteAction = () =>
        {
            if (0 <= AngryTime)
            {
                owner.SendMessage("BaseAngry", AngryTime);
            }
        };
    }
}
