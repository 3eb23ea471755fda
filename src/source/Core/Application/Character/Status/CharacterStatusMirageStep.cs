/// <summary>
/// A status with no behaviour beyond what CharacterStatus provides.
/// </summary>
public class CharacterStatusMirageStep : CharacterStatus
{
}
