/// <summary>
/// Behaves exactly as Monster_1061; the class adds no members.
/// </summary>
public class Monster_1069 : Monster_1061
{
}
