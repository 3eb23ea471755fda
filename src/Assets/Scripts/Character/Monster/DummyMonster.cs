/*
 * A monster variant whose setup creates no character controller.
 */
using UnityEngine;

/// <summary>
/// 非戦闘中インGameのダミーモンスター
/// </summary>
public class DummyMonster : Monster
{
    protected override CharacterController SetupCharacterController()
    {
        return null;
    }
}
