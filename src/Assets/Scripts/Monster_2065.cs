
/// <summary>
/// Adds no members and behaves exactly like the non-main part Monster_2063.
/// </summary>
public class Monster_2065 : Monster_2063
{
}
