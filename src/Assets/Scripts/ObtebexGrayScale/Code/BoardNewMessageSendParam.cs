 
public class BoardNewMessageSendParam {
}
