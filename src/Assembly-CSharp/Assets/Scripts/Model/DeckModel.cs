/*
 * Deck model whose Param holds units and derives the hand from their order values; result has no
 * initializer and stays null until it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

//カード編成: モデルクラス
public partial class DeckModel : BaseModel
{
  [Serializable]
  public partial class Param
  {
    public List<UnitModel.Param> units = new List<UnitModel.Param>();

    public List<UnitModel.Param> HandUnits
    {
      get
      {
		  // Hand units are those with order 0–3, sorted ascending; orders 2, 5 and 0 give [0, 2].
		  var tmpList = units.Where(p => { return p.order >= 0 && p.order < 4; }).OrderBy(p => p.order);
		  return tmpList.ToList();
      }
    }

    public UnitModel.Param HandLeaderUnit
    {
      get
      {
        // Order 0 marks the leader; returns null when no unit has it.
        return units.Where(p => p.order == 0).FirstOrDefault();
      }
    }

    public bool ExistsHandUnit(Predicate<UnitModel.Param> condition)
    {
      // Tests only the order 0–3 subset, built fresh on each call.
      return HandUnits.Exists(condition);
    }
  }

  public Param result;
}
