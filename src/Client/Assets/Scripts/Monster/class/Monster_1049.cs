using UnityEngine;

/// <summary>
/// MonsterID. 1049
/// </summary>
public class Monster_1049 : Monster_1004
{
	// NOP
}
