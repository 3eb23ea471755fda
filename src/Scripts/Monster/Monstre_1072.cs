/// <summary>
/// Behaves exactly as Monster_1062; the class adds no members.
/// </summary>
public class Monster_1072 : Monster_1062
{
}
