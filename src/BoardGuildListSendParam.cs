/// <summary>
/// Request for the guild board list. It carries no fields.
/// </summary>
public class BoardGuildListSendParam
{
}
