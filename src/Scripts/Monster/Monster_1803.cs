/// <summary>
/// Behaves exactly as Monster_1004; the class adds no members.
/// </summary>
public class Monster_1803 : Monster_1004
{
}
