/*
 * Holds one card-trade material: its kind and, by kind, a unit or item.
 */
using UnityEngine;

// カードトレードの素材
public class CardTradeMaterial {
	public enum TypeIndex {
		None,
		Card,
		Gold,
		Eather,
		Mate,
		Crystal,
		Weapon,
		Building,
		Item,
		Soul,
	}
	public TypeIndex type;
	public UnitModel.Param Unit;
	public ItemModel.Param Item;
}
