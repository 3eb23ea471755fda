/// <summary>
/// Request body holding the new profile comment, starting empty.
/// </summary>
public class UserUpadateCommentSendParam {
	public string comment = string.Empty;
}
