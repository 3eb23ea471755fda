/*
 * A placement object that adds no behavior of its own to its base.
 */
using UnityEngine;

public class InfinitDungeonGoal : PlacementObject
{
}
