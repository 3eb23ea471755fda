/// <summary>
/// Behaves exactly as Monster_1062; the class adds no members.
/// </summary>
public class Monster_1071 : Monster_1062
{
}
