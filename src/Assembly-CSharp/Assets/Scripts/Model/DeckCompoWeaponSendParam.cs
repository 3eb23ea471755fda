/// <summary>
/// Weapon compo request: uwId defaults to "-1", up to 1.
/// </summary>
public class DeckCompoWeaponSendParam
{
  public string uwId   = (-1).ToString();
  public int    up = 1; // 強化回数
}
