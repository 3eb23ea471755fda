/*
 * Pairs each hand unit in a deck with its own order value, used as the unit's slot position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class DeckModel
{
  public partial class Param
  {
    // 編成済みのユニットと、その編成位置
    public List<Tuple<UnitModel.Param, int>> SetUnitsWithIndex()
    {
      return HandUnits.Select(p => Tuple.Create(p, p.order)).ToList();
    }
  }
}
