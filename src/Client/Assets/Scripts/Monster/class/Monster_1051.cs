/// <summary>
/// MonsterID. 1051
/// </summary>
public class Monster_1051 : Monster_1004
{
	// NOP
}
