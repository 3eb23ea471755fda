/*
 * Placement data for one effect. Position and angles default to zero and scale defaults to one, so
 * an unset effect keeps its natural size.
 */
using UnityEngine;

public class TownEnvironmentEffect
{
    public int effectId;
    public bool screenEffect;
    public Vector3 position = Vector3.zero;
    public Vector3 angles = Vector3.zero;
    public Vector3 scale = Vector3.one;
}
