/*
 * Adds nothing to BulletController; MeteorStrike derives from it.
 */
using UnityEngine;

public class MagicBulletController : BulletController
{
}
