/// <summary>
/// Single compo data request: wId defaults to -1, level to 1.
/// </summary>
public class DeckGetCompoWeaponDataSendParam
{
  public int wId  = (-1);
  public int level = 1;
}
