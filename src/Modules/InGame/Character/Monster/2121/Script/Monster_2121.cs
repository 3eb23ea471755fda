/*
 * Adds nothing to Monster_2122; Monster_2120 checks this type to spot its right hand.
 */
using UnityEngine;
using UnityEngine.UI;

public class Monster_2121 : Monster_2122
{
}
