/// <summary>
/// Behaves exactly as Monster_1061; the class adds no members.
/// </summary>
public class Monster_1070 : Monster_1061
{
}
