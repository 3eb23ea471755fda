/// <summary>
/// Skill-action state for a monster move that adds only a settable IsSync flag.
/// </summary>
public class MonsterStateMoveAction : CharacterStateAction
{
	public MonsterStateMoveAction(Monster m) : base(m) { }

	public override int GetID() { return 34; }

	public bool IsSync { get; set; }
}
