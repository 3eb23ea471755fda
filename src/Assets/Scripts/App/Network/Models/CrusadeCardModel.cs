/*
 * Holds per-card hp, sp and a death flag, keyed by the userCardId string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 討伐遠征中のカード状態
[Serializable]
public class CrusadeCardModel
{
	public float hp;
	public bool isDead;
	public float sp;
	public string userCardId;
}
