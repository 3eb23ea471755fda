/*
 * Makes a chasing bullet fired from the MonsterAction layer reversible. If it touches a player who
 * is using a DEFENSE-type action skill, either directly or through the player's attack collider,
 * the bullet switches sides instead of hitting. OnTriggerEnter runs the counter check first and
 * the normal hit check after it. CounterBullet swaps target and shooter and moves the bullet to
 * the PlayerAction layer, and isCounter stops any further counter check.
 */
using UnityEngine;


public class CounterChaseBulletController : ChaseBulletController
{
    /// <summary>
    /// Once CounterBullet sets this, OnTriggerEnter skips the counter check for every later
    /// contact.
    /// </summary>
    protected bool isCounter = false;

    // Event
    // Trigger
    override protected void OnTriggerEnter(Collider collider)
    {
        if (IsInvalidStageCollision(collider))
        {
            return;
        }
        
        if (!isCounter)
        {
            // 跳ね返り判定
            if(IsCounterCollision(collider))
            {
                // A countered bullet returns here without the normal hit check, so the defending
                // player takes no hit from that contact.
                return;
            }
        }

        // 通常のヒット判定
        if (IsValidCollision(collider))
        {
            OnHit(collider);
        }
    }

    /// <summary>
    /// 跳ね返り判定とカウンターの発動を行う
    /// PlayerLayerの場合は true を返す
    /// </summary>
    virtual protected bool IsCounterCollision(Collider collider)
    {
        // Only a bullet still on the MonsterAction layer can be countered. After CounterBullet
        // moves it to PlayerAction this test fails, and a bullet on any other layer also returns
        // false.
        if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
        {
            int layer = collider.gameObject.layer;
            // Player LayerにHitした時の跳ね返り判定
            if (layer == LayerMask.NameToLayer("Player"))
            {
                return CounterCheckOnPlayerLayer(collider);
            }
            // PlayerAction LayerにHitした時の跳ね返り判定
            else if (layer == LayerMask.NameToLayer("PlayerAction"))
            {
                return CounterCheckOnPlayerActionLayer(collider);
            }
        }
        return false;
    }

    // Util
    // Player Layerとの跳ね返り判定
    virtual protected bool CounterCheckOnPlayerLayer(Collider collider)
    {
        var player = collider.gameObject.GetComponent<Player>();
        if (player == null)
        {
            return false;
        }

        // The player must currently be in an action state; any other state returns false.
        var playerStateAction = player.StateContext.CurrentState as PlayerStateAction;
        if (playerStateAction == null)
        {
            return false;
        }
        var skillId = playerStateAction.SkillId;
        // The skill must exist in ActionSkillTable and be of DEFENSE type; an unknown skill id
        // returns false rather than throwing.
        if(ActionSkillTable.Datas.ContainsKey(skillId) &&
           ActionSkillTable.Datas[skillId].type == (int)ActionSkillTable.TYPE.DEFENSE)
        {
            // 発動条件が付いてたら跳ね返す
            CounterBullet(player, collider.gameObject);
            return true;
        }
        return false;
    }

    // 跳ね返り判定とカウンターの発動を行う
    // Player ActionLayerの場合は true を返す
    virtual protected  bool CounterCheckOnPlayerActionLayer(Collider collider)
    {
        var ac = collider.gameObject.GetComponent<AttackCollision>();
        if (ac == null)
        {
            return false;
        }

        // The attack collider counts only when its attacker is a Player.
        var player = ac.Attacker as Player;        
        if(player == null)
        {
            return false;
        }
        
        var skillId = ac.skillId;
        if (ActionSkillTable.Datas.ContainsKey(ac.skillId) &&
           ActionSkillTable.Datas[skillId].type == (int)ActionSkillTable.TYPE.DEFENSE) 
        {
            // 発動条件が付いてたら跳ね返す
            CounterBullet(player, collider.gameObject);
            return true;
        }
        return false;
    }

    // カウンター成功時に弾の所属と飛ぶ位置を入れ替える
    virtual protected void CounterBullet(Player player, GameObject playerObject)
    {
        // target takes the previous shooter and shooter becomes the defending player. The layer
        // change makes the bullet collide as a player attack from now on.
        isCounter = true;
        target = shooter;
        shooter = player;
        gameObject.layer = LayerMask.NameToLayer("PlayerAction");
    }
}
