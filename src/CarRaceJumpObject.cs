/*
 * Trigger that starts a car jump for a player who touches it through their character pusher while
 * riding a car.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class CarRaceJumpObject : PlacementObject
{
    private List<Player> m_PlayingPlayer = new List<Player>();
    protected override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);
        if (collider.gameObject.layer == LayerMask.NameToLayer("CharacterPusher"))
        {
            var player = collider.gameObject.GetComponent<CharacterPushListener>().parentChara as Player;
            if (player == null)
                return;

            // A player is recorded only after a jump starts, and the list is never cleared, so
            // each player jumps from this object at most once. Touching it while not in the car
            // state does not use up that chance.
            if (this.m_PlayingPlayer.Contains(player))
                return;

            var parentState = player.StateContext.CurrentState as CharacterStateMountableCar;
            if (parentState != null)
            {
                this.m_PlayingPlayer.Add(player);
                parentState.StartJump();
            }
        }
    }
}
