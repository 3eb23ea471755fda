/*
 * Answers questions about skills from ActionSkillTable and converts a monster's defence into the
 * resistance model used by the monster book. It also holds small in-game helpers for summon
 * placement, AI and player control toggles, and status classification. The skill checks share one
 * pattern: look up the id in ActionSkillTable.Datas and return a neutral value (false, 0 or -1)
 * when it is absent. GetWeakPointElementTypes passes ToMonsterInfo's result to the monster book
 * block data. GetSafetyAppearPosition uses raycasts to pull a spawn point back from obstacles, and
 * falls back to the owner's position when no ground lies below.
 */
using System.Collections.Generic;
using UnityEngine;
using static Refer;

public static class InGameUtility
{
    #region ActionSkill

    public static bool IsNormalAttack(int skillId)
    {
        return IsActionTypeSkillId(skillId, ActionType.NormalAttack);
    }

    public static bool IsSpecialAttack(int skillId)
    {
        return IsActionTypeSkillId(skillId, ActionType.SpecialAttack);
    }

    public static bool IsActionSkill(int skillId)
    {
        return IsActionTypeSkillId(skillId, ActionType.ActionAttack);
    }

    /// <summary>
    /// Excludes skills that IsAllUnitActionSkill accepts, leaving only action skills whose table
    /// entry has allUnitFlag false.
    /// </summary>
    public static bool IsActionSkillIgnoreAllUnit(int skillId)
    {
        if (IsAllUnitActionSkill(skillId))
        {
            return false;
        }

        return IsActionTypeSkillId(skillId, ActionType.ActionAttack);
    }

    public static bool IsAdventureSkill(int skillId)
    {
        return IsActionTypeSkillId(skillId, ActionType.AdventureAttack);
    }

    /// <summary>
    /// Shared lookup for the type predicates above. An unknown id gives false; otherwise the stored
    /// int type is compared with the enum cast to int.
    /// </summary>
    private static bool IsActionTypeSkillId(int skillId, ActionType type)
    {
        return (ActionSkillTable.Datas.ContainsKey(skillId) && ActionSkillTable.Datas[skillId].type == (int)type);
    }

    /// <summary>
    /// 指定のスキルはスペシャルアクションスキルか
    /// </summary>
    public static bool IsCharacterSpecialActionTypeSkillId(int skillId, int type, int subType)
    {
        // Both type and subType must match; an unknown id gives false.
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
            return (skillData.type == type && skillData.subType == subType);
        }
        return false;
    }

    /// <summary>
    /// キャラクタースペシャルアクションのタイプを取得する
    /// </summary>
    public static int GetCharacterSpecialActionType(int skillId)
    {
        // Returns subType only for ActionType.Action skills. It returns 0 both for unknown ids and
        // for other types, so a 0 result does not say which case applied.
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
            if (skillData.type == (int)ActionType.Action)
            {
                return skillData.subType;
            }
        }
        return 0;
    }

    public static bool IsBatonTouchSkill(int skillId)
    {
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
            // Any condition other than NONE makes the skill a baton touch skill.
            return skillData.batonTouchConditionType != (int)BatonTouchConditionType.NONE;
        }
        return false;
    }

    /// <summary>
    /// 起動スキルかどうか
    /// </summary>
    public static bool IsStartUpSkill(int skillId)
    {
        // Reads through Util.GetActionSkillTableData. A null result counts as not a start-up
        // skill, and only a startUpSkillId above zero counts.
        ActionSkillTable.Data skillData = Util.GetActionSkillTableData(skillId);

        if (skillData == null)
        {
            return false;
        }

        return skillData.startUpSkillId > 0;
    }

    /// <summary>
    /// 指定のスキルはスペシャルアクションスキルか
    /// </summary>
    public static bool IsSpecialActionTypeSkillId(int skillId, SpecialActionType type)
    {
        return IsCharacterSpecialActionTypeSkillId(skillId, (int)ActionType.Action, (int)(type));
    }

    /// <summary>
    /// 指定のスキルはモンスタースペシャルアクションスキルか
    /// </summary>
    public static bool IsMonsterSpecialActionTypeSkillId(int skillId, MonsterSpecialActionType type)
    {
        return IsCharacterSpecialActionTypeSkillId(skillId, (int)ActionType.MonsterAction, (int)(type));
    }

    /// <summary>
    /// WeaponTypeを取得する
    /// </summary>
    public static int GetWeaponType(int typeId)
    {
        // Integer division drops the lowest four digits: typeId 30512 gives 3.
        int weaponType = typeId / 10000;

        return weaponType;
    }

    /// <summary>
    /// SPを計算して取得する
    /// </summary>
    public static int GetUseNeedSp(int skillId, Player player)
    {
        // Unknown skill ids cost 0 SP.
        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];

            return GetUseNeedSp(skillData, player);
        }

        return 0;
    }

    public static int GetUseNeedSp(ActionSkillTable.Data data, Player player)
    {
        if (player != null)
        {
            // The unit computes the cost from the skill's base sp and spType against the player's
            // max and current SP, both truncated to int. A null player costs 0.
            return player.unit.GetNeedSp(data.sp, data.spType, (int)player.MaxSp, (int)player.Sp);
        }

        return 0;
    }

    public static bool IsAllUnitActionSkill(int skillId)
    {
        // Non-action skills give false. An action skill gives true unless its table entry is
        // present, non-null and has allUnitFlag false.
        if (!IsActionSkill(skillId))
        {
            return false;
        }

        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data data = ActionSkillTable.Datas[skillId];
            if (data != null && data.allUnitFlag == false)
            {
                return false;
            }
        }

        return true;
    }
    #endregion

    #region QuestTable

    public static bool IsValidAddDestroyedEnemy(QuestGenerateModel.Stage.Enemy data)
    {
        // Null data and appear values 6, 7 and 8 are excluded; any other appear value counts.
        if (data != null && data.appear != 6 && data.appear != 7 && data.appear != 8)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region CharismaSkill

    /// <summary>
    /// スキルがカリスマスキルかどうか
    /// </summary>
    /// <returns><c>true</c>, if charisma skill was hased, <c>false</c> otherwise.</returns>
    public static bool IsCharismaSkill(int skillId)
    {
        // Unknown ids give false; otherwise the entry's IsCharismaSkill decides.
        if (!ActionSkillTable.Datas.ContainsKey(skillId))
        {
            return false;
        }

        ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
        if (!skillData.IsCharismaSkill)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// カリスマスキルを持たせているかどうか
    /// 持たせている場合はカリスマスキルのスキルIDを返す
    /// </summary>
    /// <returns>The charisma skill.</returns>
    /// <param name="skillId">Skill identifier.</param>
    public static int HasCharismaSkill(int skillId)
    {
        // Returns -1 when the skill is unknown, cannot change skill by charge, or has a
        // changeSkillId that is not itself a charisma skill. Otherwise it returns that
        // changeSkillId, so callers test the result against -1.
        if (!ActionSkillTable.Datas.ContainsKey(skillId))
        {
            return -1;
        }

        ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
        if (!skillData.IsChangeSkillCharge())
        {
            return -1;
        }

        if (!IsCharismaSkill(skillData.changeSkillId))
        {
            return -1;
        }

        return skillData.changeSkillId;
    }

    #endregion CharismaSkill

    /// <summary>
    /// 状態異常テーブルの属性情報に変換する
    /// QuestModel.Param.MonsterInfo が残っている間は必須
    /// </summary>
    public static QuestModel.Param.MonsterInfo ToMonsterInfo(this StageObject.Defence defence)
    {
        // defencer is cast to Monster only to copy its id; a non-monster defencer leaves id at its
        // default.
        Monster monster = defence.defencer as Monster;
        QuestModel.Param.MonsterInfo monsterInfo = new QuestModel.Param.MonsterInfo();

        // 物理耐性
        monsterInfo.slashBlock = defence.WeaponAttributeBlock.SlashBlock;
        monsterInfo.beatBlock = defence.WeaponAttributeBlock.BeatBlock;
        monsterInfo.stabBlock = defence.WeaponAttributeBlock.StabBlock;

        // 魔法耐性
        monsterInfo.magicBlock = defence.WeaponAttributeBlock.MagicBlock;

        // 属性耐性
        monsterInfo.fireBlock = defence.AttributeBlock.FireBlock;
        monsterInfo.waterBlock = defence.AttributeBlock.WaterBlock;
        monsterInfo.thunderBlock = defence.AttributeBlock.ThunderBlock;
        // DarkBlock is stored in bb and LightBlock in wb.
        monsterInfo.bb = defence.AttributeBlock.DarkBlock;
        monsterInfo.wb = defence.AttributeBlock.LightBlock;

        if (monster != null)
        {
            monsterInfo.id = monster.MonsterId;
        }
        return monsterInfo;
    }

    public static List<Refer.ElementType> GetWeakPointElementTypes(StageObject.Defence defence)
    {
        QuestModel.Param.MonsterInfo info = ToMonsterInfo(defence);
        // The weak point element types are read from the converted info under
        // ConditionType.WeakPoint.
        return MonsterBookHelper.MonsterData.BlockData.GetElementTypes(info, MonsterBookHelper.MonsterData.BlockData.ConditionType.WeakPoint);
    }

    /// <summary>
    /// 単数対象へのエフェクトか？
    /// </summary>
    public static bool IsSingleHitEffect(AttackTable.HitData hit)
    {
        // Null hit data is not single-target; only the three listed effects are.
        if (hit == null) return false;

        if (
           hit.effect == (int)Refer.Status.SingleHit ||
           hit.effect == (int)Refer.Status.CriticalSingleHit ||
           hit.effect == (int)Refer.Status.SingleGiantKiller
           )
        {
            return true;
        }

        return false;
    }

    public static Vector3 GetSafetyAppearPosition(Vector3 centerPos, Character appearCharacter, Character ownerCharacter)
    {
        // Starts from the appearing character's current position, and returns it unchanged when
        // the character has no CharacterController.
        Vector3 appearPos = appearCharacter.myTransform.position;

        if (appearCharacter.characterController != null)
        {
            //分身呼べる地面レイ
            {
                int layerMask = 0;
                // Each layer index is masked with 31 before shifting, so the bit stays inside the
                // 32-bit mask. A name NameToLayer cannot find returns -1, which the mask turns
                // into bit 31.
                layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
                layerMask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
                layerMask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
                layerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
                layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
                layerMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);
                layerMask |= 1 << (LayerMask.NameToLayer("Monster") & 31);

                // The ray runs from centerPos toward the intended position and only as far as that
                // position, so only obstacles between the two move the result.
                Vector3 appearDir = (appearPos - centerPos);
                Ray ray = new Ray(centerPos, appearDir);

                RaycastHit hitInfo = new RaycastHit();
                if (Physics.Raycast(ray, out hitInfo, appearDir.magnitude, layerMask))
                {
                    // On a hit, the point is pulled back toward centerPos by twice the controller
                    // radius plus 0.1; a radius of 0.5 gives 1.1 units. Height is then clamped to
                    // at least 0.
                    Vector3 hitPos = hitInfo.point - appearDir.normalized * ((appearCharacter.characterController.radius * 2) + 0.1f);
                    hitPos.y = Mathf.Max(0f, hitPos.y);

                    appearPos = hitPos;
                }

                // A downward ray over Stage and StageCharaHit checks only for ground beneath; if
                // none is found, the owner's position is used instead.
                int layerMaskNearby = 0;
                layerMaskNearby |= 1 << (LayerMask.NameToLayer("Stage") & 31);
                layerMaskNearby |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);

                if (!Physics.Raycast(new Ray(appearPos, Vector3.down), float.PositiveInfinity, layerMaskNearby))
                {
                    appearPos = ownerCharacter.myTransform.position;
                }
            }
        }

        return appearPos;
    }

    /// <summary>
    /// 指定したキャラクターたちのAIの稼働状態を変更する
    /// </summary>
    public static void SetCharacterAIEnable<T>(List<Character> characters, bool enable) where T : ControllerBase
    {
        // Only live, self-active characters whose controller is of type T change. isStopThinking
        // is set to the opposite of enable, and Idle is called whether enabling or disabling.
        for (int i = 0, end = Util.Size(characters); i < end; ++i)
        {
            Character chara = characters[i];
            if (chara == null || chara.IsDead() || !chara.gameObject.activeSelf) continue;

            if (chara.controller != null)
            {
                T aiBase = chara.controller as T;
                if (aiBase != null)
                {
                    aiBase.isStopThinking = !enable;
                    chara.Idle();
                }
            }
        }
    }

    /// <summary>
    /// 自分の操作の有効状態を変更する
    /// </summary>
    public static void SetUserControllEnable(bool enable)
    {
        // Does nothing without a valid CharacterManager, or when myChara is not a Player with a
        // UserController.
        if (!CharacterManager.IsValid()) return;

        Player player = CharacterManager.I.myChara as Player;
        if (player != null)
        {
            UserController userController = player.controller as UserController;
            if (userController != null)
            {
                userController.enabled = enable;
            }
        }
    }

    /// <summary>
    /// Only the three heal statuses give true; every other status falls through to false.
    /// </summary>
    public static bool IsHealStatus(Refer.Status status)
    {
        switch (status)
        {
            case Refer.Status.Heal:
            case Refer.Status.HealOverFlow:
            case Refer.Status.Heal_StageEnemyParam: return true;
        }
        return false;
    }
}
