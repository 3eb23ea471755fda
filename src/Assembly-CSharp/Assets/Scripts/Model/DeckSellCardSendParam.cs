/*
 * Card sell request holding ten fixed ucid slots, each defaulting to "-1".
 */
using System.Collections.Generic;

// カード編成: カード売却実行送信用パラメータクラス
public class DeckSellCardSendParam
{
  /// <summary>
  /// "-1" marks an empty slot.
  /// </summary>
  public string ucid0 = (-1).ToString();
  public string ucid1 = (-1).ToString();
  public string ucid2 = (-1).ToString();
  public string ucid3 = (-1).ToString();
  public string ucid4 = (-1).ToString();
  public string ucid5 = (-1).ToString();
  public string ucid6 = (-1).ToString();
  public string ucid7 = (-1).ToString();
  public string ucid8 = (-1).ToString();
  public string ucid9 = (-1).ToString();

  /// <summary>
  /// Copies the ucId of up to the first ten units into ucid0–ucid9 in order. With four units,
  /// ucid0–ucid3 are set and ucid4–ucid9 keep their earlier value. Units past the tenth are
  /// dropped. units must not be null.
  /// </summary>
  public void SetUcIds(List<UnitModel.Param> units)
  {
    int length = units.Count;

    if (0 < length)
    {
      ucid0 = units[0].ucId;
    }
    if (1 < length)
    {
      ucid1 = units[1].ucId;
    }
    if (2 < length)
    {
      ucid2 = units[2].ucId;
    }
    if (3 < length)
    {
      ucid3 = units[3].ucId;
    }
    if (4 < length)
    {
      ucid4 = units[4].ucId;
    }
    if (5 < length)
    {
      ucid5 = units[5].ucId;
    }
    if (6 < length)
    {
      ucid6 = units[6].ucId;
    }
    if (7 < length)
    {
      ucid7 = units[7].ucId;
    }
    if (8 < length)
    {
      ucid8 = units[8].ucId;
    }
    if (9 < length)
    {
      ucid9 = units[9].ucId;
    }
  }
}
