/*
 * Holds the revival gacha entries together with one shared description text.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaRevivalModel 
{
	public List<GachaRevivalGachaModel> gachaList;
	public string description;
}
