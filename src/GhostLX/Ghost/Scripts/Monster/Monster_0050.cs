/*
 * Declares a monster type that inherits Monster_0001 without changes.
 */
using UnityEngine;

public class Monster_0050 : Monster_0001
{
	public Monster_0050()
	{
	}
}
