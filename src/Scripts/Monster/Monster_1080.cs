/// <summary>
/// Reuses Monster_1026's behaviour as is and adds no members.
/// </summary>
public class Monster_1080 : Monster_1026
{
}
