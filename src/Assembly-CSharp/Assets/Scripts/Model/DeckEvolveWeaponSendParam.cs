/// <summary>
/// Evolve request: uwId defaults to "-1", with an auto-level-up flag.
/// </summary>
public class DeckEvolveWeaponSendParam
{
  public string uwId = (-1).ToString();
  public bool isAutoLevelUp;
}
