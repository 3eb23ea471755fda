/*
 * Decides whether an attack from a character may land on whatever a collider belongs to, and
 * gathers characters or placement objects within a flat radius of a point. IsHitTargetObject first
 * asks IsAttackable whether the owner may attack at all. It then resolves the collider to a
 * Character, a breakable PlacementObject or a HitListener, and checks it with IsDamageableState or
 * IsBreakebleObject. GetPlacementObjectsInside and GetCharactersInside both filter through
 * IsInside, which compares horizontal distance to the weak point against the search radius plus
 * the weak point radius. The class also builds an attack box collision from table data and counts
 * distinct weapon types in the party for the active co-op mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class InGameSkillUtillty
{
    // 主にワールド座標に配置可能なオブジェクト用
    public static bool IsHitTargetObject(Collider collider, Character owner, Refer.AttackTarget target, bool notHitPlacementObject = false, Func<PlacementObject, bool> checkObjectFunc = null)
    {
        //	攻撃できるか否か
        if (IsAttackable(owner) == false)
        {
            return false;
        }

        // The result starts false, and three branches can set it true. The first is a living,
        // damageable character that is either any target when target is All, or an enemy of owner.
        // The second is a breakable placement object that passes checkObjectFunc when one is
        // given. The third, used only when notHitPlacementObject is true, is a HitListener struck
        // by a user-team owner targeting All or Enemy.
        bool isHit = false;

        // The collider is checked first and then its parents, so a child collider of a character
        // still resolves to that character.
        Character hitCharacter = collider.GetComponent<Character>();
        if (null == hitCharacter)
        {
            hitCharacter = collider.GetComponentInParent<Character>();
        }
        // A collider belonging to the owner itself, or one with no Character above it, is not
        // treated as a character hit and goes to the branches below.
        if (hitCharacter != null && hitCharacter != owner)
        {
            // キャラ
            if (collider.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore"))
            {
                // Colliders on the CharacterIgnore layer never count, even when the character
                // would otherwise be a valid target.
                isHit = false;
            }
            else if (hitCharacter.IsDead() || hitCharacter.Hp == 0
                || InGameSkillUtillty.IsDamageableState(hitCharacter) == false)
            {
                // キャラ無敵の状態ならダメージ即処理で０になるのでやらない
                isHit = false;
            }
            else if (target == Refer.AttackTarget.All ||
                hitCharacter.IsMatchedRerationShip(owner, Relationship.Type.Enemy))
            {
                // When target is not All, the Enemy relationship to owner decides, so allies stay
                // unhit.
                isHit = true;
            }
        }
        else if (notHitPlacementObject == false)
        {
            // 配置物
            PlacementObject hitObj = collider.GetComponent<PlacementObject>();
            // 破壊物
            if (InGameSkillUtillty.IsBreakebleObject(hitObj))
            {
                // A supplied checkObjectFunc must return true for the object to count; without
                // one, every breakable object counts.
                if (checkObjectFunc != null && checkObjectFunc(hitObj))
                {
                    isHit = true;
                }
                else if (checkObjectFunc == null)
                {
                    isHit = true;
                }
            }
        }
        else
        {
            // HitListener
            HitListener hitListener = collider.GetComponent<HitListener>();
            // This branch is reached only when notHitPlacementObject is true and the collider is
            // not another character. The listener counts only for owners on the team given by
            // InGameManager.GetUserTeamId.
            if (hitListener != null)
            {
                if (target == Refer.AttackTarget.All ||
                    target == Refer.AttackTarget.Enemy)
                {
                    if (owner.TeamID == InGameManager.GetUserTeamId())
                    {
                        isHit = true;
                    }
                }
            }
        }

        return isHit;
    }

    /// <summary>
    /// Returns false in four cases: a StageManager exists and is not in its playing state; the
    /// owner is a puppet during co-op; the owner is in predation; or checkFunc returns true. So
    /// checkFunc vetoes an attack rather than permitting it. Without a valid StageManager the stage
    /// check is skipped.
    /// </summary>
    public static bool IsAttackable(Character owner, Func<bool> checkFunc = null)
    {
        // ステージ中でなければ（ボス戦の処理を利用）
        if (StageManager.IsValid() && !(StageManager.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return false;
        }

        // プレイヤーがパペット
        if (CoopManager.IsValid() && CoopManager.I.IsCoop && owner.IsPuppet)
        {
            return false;
        }

        if (owner.IsPredation())
        {
            return false;
        }

        // 上記以外の判定
        if (checkFunc != null && checkFunc())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// ダメージ対象になるか？
    /// </summary>
    public static bool IsDamageableState(Character hitCharacter)
    {
        // ダメージ不可
        if (hitCharacter.IsNoDamage)
        {
            return false;
        }

        // ステート取得
        IStateContext stateContext = hitCharacter.StateContext;
        // A character with no state machine, or no current state, counts as undamageable rather
        // than defaulting to being hit.
        if (stateContext == null || stateContext.CurrentState == null)
        {
            return false;
        }

        // 離脱ダメージ無効
        if (stateContext.CurrentState.GetID() == (int)Character.StateID.MoveOutside)
        {
            return false;
        }

        // スキルにダメージ無効が設定されている
        CharacterStateAction currentState = stateContext.CurrentState as CharacterStateAction;
        // The as-cast yields null for states that are not CharacterStateAction, so only action
        // states can block damage here.
        if (currentState != null && currentState.IsNoDamage)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Accepts either BreakableObjectBase or TreasureBox. The overload below is stricter: it
    /// excludes treasure boxes and also requires IsValidAttackRelationship against the given
    /// collision.
    /// </summary>
    public static bool IsBreakebleObject(PlacementObject hitObj)
    {
        return (
            hitObj != null &&
            !hitObj.IsDead() &&
            (hitObj is BreakableObjectBase || hitObj is TreasureBox)
        );
    }

    public static bool IsBreakebleObject(PlacementObject hitObj, AttackCollision ac)
    {
        return (
            hitObj != null &&
            !hitObj.IsDead() &&
            hitObj is BreakableObjectBase &&
            hitObj.IsValidAttackRelationship(ac)
        );
    }

    /// <summary>
    /// 取得したデータから攻撃コリジョン作成
    /// </summary>
    public static AttackCollision CreateAttackColision(AttackTable.HitData hitdata, Character attacker, int skillId)
    {
        int attackId = hitdata.attackId;
        int orderId = hitdata.orderId;

        // Returns null when attackId is missing from AttackTable.Datas, so callers must check the
        // result for null.
        if (AttackTable.Datas.ContainsKey(attackId) == false)
        {
            return null;
        }

        AttackTable.Data attackTableData = AttackTable.Datas[attackId];

        // The box is built with zero offset vectors, an empty string and 0.1f as passed, then
        // tagged with skillId.
        AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(attacker, attacker.gameObject, attackTableData, orderId, Vector3.zero, Vector3.zero, string.Empty, 0.1f);
        attackCollision.skillId = skillId;

        return attackCollision;
    }

    /// <summary>
    /// 指定した範囲内入っている破壊物を取得する
    /// </summary>
    /// <param name="searchRange">0未満の値の範囲は判定なし扱い（どんな射程でもわりこむ）</param>
    public static List<PlacementObject> GetPlacementObjectsInside(Vector3 centerPoint, float searchRange)
    {
        // Returns null, not an empty list, when no StageManager is valid.
        if (StageManager.IsValid())
        {
            List<PlacementObject> breakableObjs = new List<PlacementObject>();
            foreach (StageObject so in StageManager.I.stageObjects)
            {
                // Only PlacementObject entries are considered, and breakability is not tested
                // here. A negative searchRange becomes positive infinity, so every live, active
                // object passes IsInside.
                PlacementObject placementObj = so as PlacementObject;
                if (placementObj == null)
                {
                    continue;
                }
                else if (IsInside(centerPoint, placementObj, searchRange < 0f ? float.PositiveInfinity : searchRange))
                {
                    breakableObjs.Add(placementObj);
                }
            }

            return breakableObjs;
        }
        return null;
    }

    /// <summary>
    /// 指定した範囲内入っているキャラを取得する
    /// </summary>
    /// <returns>The characters inside.</returns>
    /// <param name="centerPoint">Center point.</param>
    /// <param name="searchRange">0未満の値の範囲は判定なし扱い（どんな射程でもわりこむ）</param>
    public static List<Character> GetCharactersInside(Vector3 centerPoint, int teamId, float searchRange)
    {
        // Picks the opposing side: a user-team teamId gets the enemies, and any other teamId gets
        // the user players.
        List<Character> charactersList = ((teamId == InGameManager.GetUserTeamId()) ? CharacterManager.I.GetEnemies() : CharacterManager.I.GetUserPlayers());

        if (charactersList == null)
            return null;

        // A positive range filters the list through IsInside.
        if (0f < searchRange)
        {
            charactersList = charactersList.FindAll(o => IsInside(centerPoint, o, searchRange));

            return charactersList;
        }

        // A negative range returns the whole list unfiltered, and a range of exactly zero returns
        // null. Example: searchRange -1 gives a user-team caller all enemies.
        return (searchRange < 0f) ? charactersList : null;
    }

    /// <summary>
    /// 指定座標から指定半径内にターゲットがいるか
    /// </summary>
    public static bool IsInside(Vector3 centerPoint, StageObject targetChara, float radius)
    {
        // Dead, missing or inactive targets are never inside.
        if (targetChara == null || targetChara.IsDead() || targetChara.gameObject == null || !targetChara.gameObject.activeInHierarchy)
        {
            return false;
        }

        Vector3 diff = targetChara.GetWeakPointTransform().position - centerPoint;
        // Height is dropped, so the test is a circle on the XZ plane.
        diff.y = 0;

        float sumRadius = radius + targetChara.GetWeakPointRadius();

        // Squared values are compared to avoid a square root, and the test is strict. Example:
        // radius 3 and weak point radius 1 give sumRadius 4. An offset of (3, 0, 2) has
        // sqrMagnitude 13, which is below 16, so it is inside. An offset of (4, 0, 1) gives 17, so
        // it is not.
        if ((diff).sqrMagnitude < sumRadius * sumRadius)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// スキル連発練度上昇用 パーティージョブ取得
    /// </summary>
    public static int GetPartyJobNum(Player player, bool isDead = false, bool isBadStatus = false)
    {
        // A set is used so that members sharing a weapon type count once; the result is the number
        // of distinct weapon types.
        HashSet<Refer.WeaponType> types = new HashSet<Refer.WeaponType>();

        if (CoopManager.IsValid() && CoopManager.I.IsCoop2p)
        {
            // In two-player co-op, the local user's own side uses partyMembers and the other side
            // uses buddyMembers.
            bool isMyChara = CoopManager.I.IsMyChara(player.PlayerSlotNo);
            List<Player> party = null;
            if (isMyChara)
            {
                party = InGameManager.I.partyMembers;
            }
            else
            {
                party = InGameManager.I.buddyMembers;
            }

            if (party != null)
            {
                for (int i = 0, len = party.Count; i < len; ++i)
                {
                    Player p = party[i];
                    if (p == null) continue;
                    // Dead members and members with a bad status are skipped unless isDead or
                    // isBadStatus, respectively, is true.
                    if (isDead == false && !p.IsAlive()) continue;
                    if (isBadStatus == false && p.HaveBadStatus()) continue;
                    types.Add(p.unit.Card.WeaponType);
                }
            }
        }
        else if (CoopManager.IsValid() && CoopManager.I.IsCoop4)
        {
            // Four-player co-op walks the four room slots and keeps only APPLIED ones that have
            // client info. Each one is mapped to a player through slotIndex.
            for (int i = 0; i < 4; ++i)
            {
                if (CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
                {
                    continue;
                }

                CoopManager.ClientInfo ci = CoopManager.I.SlotList[i].clientInfo;

                if (ci == null) continue;

                Player p = InGameManager.I.players[ci.slotIndex];

                if (isDead == false && !p.IsAlive()) continue;
                if (isBadStatus == false && p.HaveBadStatus()) continue;

                types.Add(p.unit.Card.WeaponType);
            }
        }
        else
        {
            // Outside co-op, every non-null entry of InGameManager.I.players is considered.
            for (int i = 0, len = InGameManager.I.players.Length; i < len; ++i)
            {
                Player p = InGameManager.I.players[i];
                if (p == null) continue;
                if (isDead == false && !p.IsAlive()) continue;
                if (isBadStatus == false && p.HaveBadStatus()) continue;
                types.Add(p.unit.Card.WeaponType);
            }
        }

        return types.Count;
    }

    public enum GaugeSkillType
    {
        //ループ制スキルと終了行動スキル 行動終了後にスキルゲージが100以上溜まっていれば使用可能
        LoopAndFinishSkill,
        //単発スキル 行動終了後にスキルゲージが100以上溜まっていても使用不可
        SingleSkill,
    }
}
