/// <summary>
/// List request keyed by weapon id, which defaults to -1.
/// </summary>
public class DeckGetCompoWeaponDataListSendParam
{
  // 武器のID
  public int wId = (-1);
}
