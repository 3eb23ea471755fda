/*
 * Delays death until a last skill plays. The first Death call drops items, records the kill and
 * starts skill 7, and OnActionEnd carries out the real death when that skill ends.
 */
using UnityEngine;

public class Monster_1033 : Monster_1014
{
    private bool isLastSkill = false;
    
    public override void Death()
    {
        if(isLastSkill)
            return;

        //死亡時、経験値取得
        DropItems(items.ToArray());

        //死亡時、倒した敵をレコードに記録する
        DeathEnemyRecode();
        SetHitMode(false);
        IsTargetable = false;

        if((IsOriginal || IsStandalone))
        {
            if(controller is EnemyAIController)
            {
                controller.isStopThinking = true;
            }

            Idle(false);
            Skill(GetEnemySkillId(7)); // 死亡時スキル
        }
        // The flag is set on every path, so any later Death call returns at once.
        isLastSkill = true;
    }
    
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
        
        if(isLastSkill && skill.skillId == GetEnemySkillId(7))
        {
            base.Death();
        }
    }
}
