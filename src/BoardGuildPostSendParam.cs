 
/// <summary>
/// Request body for a guild board post. message defaults to an empty string.
/// </summary>
public class BoardGuildPostSendParam
{
    public string message = string.Empty;
}
