/*
 * Finds the player whose shield guard covers the owner and reduces damage through that shield. The
 * guarding player is searched once and cached, together with whether the owner is that player,
 * until Update clears both. A player counts if its shield is not broken and empty, and it is
 * either the owner in state 0 or 2 or another player whose guard field radius reaches the owner.
 * The damage methods split a hit into a part absorbed by the shield value, which is cut by the
 * shield's rate, and an overflow that passes through unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShieldGuard{

    private Player owner;

    /// <summary>
    /// Set by the first lookup after each Update, so repeated queries within one cycle reuse
    /// cacheShieldPlayer, including a null result.
    /// </summary>
    private bool checkedIsShieldGuard = false;

    private Player cacheShieldPlayer = null;

    private bool isShieldOwner = false;

    private bool checkedIsOwner = false;

    public ShieldGuard(Player player){
        owner = player;
        checkedIsShieldGuard = false;
        cacheShieldPlayer = null;
        isShieldOwner = false;
        checkedIsOwner = false;
    }

    /// <summary>
    /// Clearing only when a lookup happened means the next query searches again.
    /// </summary>
    public void Update(){
        if (checkedIsShieldGuard){
            checkedIsShieldGuard = false;
            cacheShieldPlayer = null;
            isShieldOwner = false;
            checkedIsOwner = false;
        }
    }

    private Player CheckShieldGuardPlayer(){

        if (!Singleton<InGameManager>.IsValid())
        {
            return null;
        }

        return GetEnableShieldGuardPlayer(InGameManager.I.HasShieldGuardPlayers);
    }

    private Player GetEnableShieldGuardPlayer(List<Player> playerList){
        // Walks the list from its end, so the last matching player in the list is chosen.
        for (int i = playerList.Count - 1 ; i >= 0 ; i--){
            var p = playerList[i];
            if (p == null){
                continue;
            }

            // A shield is skipped only when broken and at or below zero value.
            if (p.IsShieldBreak && p.ShieldValue <= 0){
                continue;
            }

            if (owner == p){
                // The owner's own shield counts only in state 0 or 2; in any other state, or with
                // no state, it is skipped.
                int stateId = p.StateContext == null || p.StateContext.CurrentState == null ? -1 : p.StateContext.CurrentState.GetID();
                switch(stateId){
                    case 0:
                    case 2:
                        return p;
                    default : 
                        continue;
                }
            }

            // Squared distances ignoring height are compared, so with radius 5 a player 4 units
            // away across the ground (16 <= 25) covers the owner.
            float dist = Util.SqrMagnitudeIgnoreHeight(p.transform.position,owner.transform.position);
            float guardRange = p.GetCurrentGuardFieldData().rad;
            if (dist <= guardRange * guardRange){
                return p;
            }
        }   

        return null;
    }

    public Player GetShieldGuardPlayer(){
        if (checkedIsShieldGuard){
            return cacheShieldPlayer;
        }

        checkedIsShieldGuard = true;
        cacheShieldPlayer = CheckShieldGuardPlayer();
        return cacheShieldPlayer;
    }

    public bool IsShieldGuardActive(){
        Player shieldPlayer = GetShieldGuardPlayer();
        // Also requires the guarding player to be a friend of the owner's team.
        return owner != null && shieldPlayer != null && StageObject.IsMatchedRerationShip(shieldPlayer,Relationship.Type.Friend,owner.TeamID,false);
    }

    public bool IsOwnerShield(){
        if (checkedIsOwner){
            return isShieldOwner;
        }


        checkedIsOwner = true;
        Player shieldPlayer = GetShieldGuardPlayer();


        isShieldOwner = (shieldPlayer == owner);
        return isShieldOwner;
    }

    public int CulcShiledDamage(int damageValue){
        if (!IsShieldGuardActive()){
            return damageValue;
        }

        Player shieldPlayer = GetShieldGuardPlayer();

        // With damage 100, shield value 60 and cut rate 0.5, 60 goes to the shield and 40
        // overflows, giving (int)(60 * 0.5) + 40 = 70.
        int shieldDamage = Mathf.Min(damageValue,shieldPlayer.ShieldValue);
        int hpDamage = Mathf.Max(0,damageValue - shieldPlayer.ShieldValue);

        // The cut rate query is told whether the shield belongs to the owner.
        int resultDamage = (int)(shieldDamage * (1f - shieldPlayer.GetShieldDamageCutRate(owner == shieldPlayer))) + hpDamage ;
        return resultDamage;
    }

    public int CulcShiledElementDamage(int elementDamageValue){
        if (!IsShieldGuardActive()){
            return elementDamageValue;
        }

        Player shieldPlayer = GetShieldGuardPlayer();

        // Same split as CulcShiledDamage, but using the shield's element cut rate.
        int shieldDamage = Mathf.Min(elementDamageValue,shieldPlayer.ShieldValue);
        int hpDamage = Mathf.Max(0,elementDamageValue - shieldPlayer.ShieldValue);

        int resultDamage = (int)(shieldDamage * (1f - shieldPlayer.GetShieldElementDamageCutRate(owner == shieldPlayer))) + hpDamage ;
        return resultDamage;
    }

}
