 
/// <summary>
/// Request for new board messages. It carries no fields.
/// </summary>
public class BoardNewMessageSendParam {
}
