/*
 * Inherits Monster_2079's stationary boss behaviour and changes nothing.
 */
using UnityEngine;

public class Monster_2086 : Monster_2079
{
}
