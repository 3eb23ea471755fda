/*
 * Lists skip action kinds; REVENGE_ATTACK, set to zero, is the only one.
 */
using UnityEngine;

public enum SkipActionType {
	REVENGE_ATTACK = 0 ,
}
