/// <summary>
/// Behaves exactly as Monster_1063; the class adds no members.
/// </summary>
public class Monster_1089 : Monster_1063
{
}
