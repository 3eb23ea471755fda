
/// <summary>
/// Request body for a weapon appearance update, carrying userId, uwId and awId.
/// </summary>
public class UpdateWeaponAppearanceSendParam
{
    public int userId;
    public int uwId;
    public int awId;
}
