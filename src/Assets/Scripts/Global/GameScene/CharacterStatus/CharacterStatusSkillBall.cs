/*
 * Skill ball status that adds one ball on each Setup, using the ball logic of
 * CharacterStatusSkillBallBase. It ends when the skill with giveEffectSkillId finishes, whether or
 * not it finishes as an action skill. GetEffectIds lists the effect ids a hit may need.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusSkillBall : CharacterStatusSkillBallBase
{
    public CharacterStatusSkillBall()
    {
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit);

        // ステータス付与時に玉を一つ増やす
        AddSkillBall();
    }

    protected override int GetStatusId()
    {
        return (int)Refer.Status.SkillBall;
    }

    #region スキルイベント
    public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
    {
        base.OnActionSkillFinish(skill);
        // メインにセットしたものならスキルボール付与
        if (skill.skillId != giveEffectSkillId) return false;

        End();
        return true;
    }

    public override bool OnNotActionSkillFinish(ActionSkillTable.Data skill)
    {
        base.OnNotActionSkillFinish(skill);

        if (skill.skillId != giveEffectSkillId) return false;

        End();
        return true;
    }

    #region 静的情報アクセス
    /// <summary>
    /// With num1 100 and num2 3 this adds 100, 101 and 102, then 103 and 104; nothing is added when
    /// num1 is not positive.
    /// </summary>
    public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
    {
        int maxBallNum = 1;
        if (0 < hitInfo.num2)
        {
            maxBallNum = hitInfo.num2;
        }

        if (0 < hitInfo.num1)
        {
            // 通常
            for (int i = 0; i < maxBallNum; i++)
            {
                ids.Add(hitInfo.num1 + i);
            }

            // 最終
            ids.Add(hitInfo.num1 + maxBallNum);

            // 最大
            ids.Add(hitInfo.num1 + maxBallNum + 1);
        }
    }
    public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
    {
    }
    #endregion
    #endregion
}
