/*
 * A zone-heal bullet that is kept when the stage or wave changes.
 */
using UnityEngine;

/// <summary>
/// ステージ、WAVEをまたいで維持されるZoneHealBulletController
/// </summary>
public class CarryOverZoneHealBulletController : ZoneHealBulletController
{
    public override bool DoesKeepOnStageChange
    {
        get { return true; }
    }
}
