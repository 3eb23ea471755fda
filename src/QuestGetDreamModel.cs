/*
 * Holds the decoded response of the getdream quest request: a card, a weapon and a quest, plus a
 * unit built lazily from the first two.
 */
using System;

public class QuestGetDreamModel : BaseModel
{
	public static string URL = "ajax/quest/getdream";
	public QuestGetDreamModel.Param result = new QuestGetDreamModel.Param();
	
	
	[Serializable]
	public class Param
	{
		private UnitModel.Param _unit;
		
		public UnitModel.Param unit {
			get {
				// The unit is built on first read from whatever card and weapon hold at that
				// moment; later replacing those fields does not change the cached unit.
				if (_unit == null) {
					_unit = new UnitModel.Param ();
					_unit.m_CachedCard = card;
					_unit.m_CachedWeapon = weapon;
					_unit.m_CachedTownParam = new UnitModel.Param.TownParamInfo ();
				}
				return _unit;
			}
		}
		public CardModel.Param card = new CardModel.Param ();
		public WeaponModel.Param weapon = new WeaponModel.Param ();
		public QuestModel.Param quest = new QuestModel.Param ();
	}
}
