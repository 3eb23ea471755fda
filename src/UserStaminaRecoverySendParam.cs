/// <summary>
/// Request body for stamina recovery, carrying the crystal count the client currently shows.
/// </summary>
public class UserStaminaRecoverySendParam {
	public int nowCrystal;
}
