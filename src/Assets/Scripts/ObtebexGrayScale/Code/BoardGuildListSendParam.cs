public class BoardGuildListSendParam
{
}
