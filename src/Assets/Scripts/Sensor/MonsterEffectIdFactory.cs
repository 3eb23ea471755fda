/*
 * Gathers effect IDs needed by a quest's stages. Each enemy param that is not human and has a
 * creatable model is mapped to an EffectIdGetter by its monster's script number. IDs from the
 * chosen getters are added in stage and param order, without removing duplicates. Only script
 * numbers 2026, 2027 and 2028 yield a getter, each a Val2EffectIdGetter with its own default ID.
 */
using System.Collections.Generic;

public static class MonsterEffectIdFactory
{
    public static List<int> CreateEffectIdGetterList(List<QuestGenerateModel.Stage> stages)
    {
        var idList = new List<int>();

        for (int i = 0, ii = stages.Count; i < ii; i++)
        {
            var stage = stages[i];

            for (int j = 0, jj = stage.stageEnemyParams.Count; j < jj; j++)
            {
                var enemyParam = stage.stageEnemyParams[j];

                // Humans and monsters whose model would not be created are skipped, so they add no
                // IDs.
                if (enemyParam.IsHuman) { continue; }

                if (!Monster.IsCreateModel((int)enemyParam.monsterId))
                {
                    continue;
                }

                // A null getter means the script number has no effect rule, and the param is
                // skipped.
                EffectIdGetter effectIdGetter = Create(enemyParam, stage.stageEnemies);
                if (effectIdGetter == null)
                {
                    continue;
                }

                idList.AddRange(effectIdGetter.GetEffectIds());
            }
        }

        return idList;
    }

    static EffectIdGetter Create(QuestGenerateModel.Stage.EnemyParam enemyParam, List<QuestGenerateModel.Stage.Enemy> enemyList)
    {
        int monsterScriptNo = Monster.GetScriptNo((int)enemyParam.monsterId);

        switch (monsterScriptNo)
        {
            case 2026:
                {
                    // Matches the stage enemy by smonId. List.Find returns null when none matches,
                    // and the getter then falls back to its default ID.
                    QuestGenerateModel.Stage.Enemy enemy = enemyList.Find((e) => { return e.smonId == (int)enemyParam.smonId; });   //特定のエネミー

                    var getter = new Val2EffectIdGetter(enemyParam, enemy, 2137);    //火柱
                    return getter;
                }
            case 2027:
                {
                    QuestGenerateModel.Stage.Enemy enemy = enemyList.Find((e) => { return e.smonId == (int)enemyParam.smonId; });   //特定のエネミー

                    var getter = new Val2EffectIdGetter(enemyParam, enemy, 2136);    //氷柱
                    return getter;
                }
            case 2028:
                {
                    QuestGenerateModel.Stage.Enemy enemy = enemyList.Find((e) => { return e.smonId == (int)enemyParam.smonId; });   //特定のエネミー

                    var getter = new Val2EffectIdGetter(enemyParam, enemy, 2138);    //雷柱
                    return getter;
                }
            default:
                {
                    return null;
                }
        }
    }
}

/// <summary>
/// Base getter holding the enemy param and the matching stage enemy; the base version returns an
/// empty list.
/// </summary>
public abstract class EffectIdGetter
{
    protected QuestGenerateModel.Stage.EnemyParam m_enemyParam;
    protected QuestGenerateModel.Stage.Enemy m_enemy;

    protected EffectIdGetter(QuestGenerateModel.Stage.EnemyParam enemyParam, QuestGenerateModel.Stage.Enemy enemy)
    {
        m_enemyParam = enemyParam;
        m_enemy = enemy;
    }

    public virtual List<int> GetEffectIds()
    {
        return new List<int>();
    }
}

public class Val2EffectIdGetter : EffectIdGetter
{
    private int m_defaultId;

    public Val2EffectIdGetter(QuestGenerateModel.Stage.EnemyParam enemyParam, QuestGenerateModel.Stage.Enemy enemy, int defaultId)
        : base(enemyParam, enemy)
    {
        m_defaultId = defaultId;
    }

    public override List<int> GetEffectIds()
    {
        List<int> ids = new List<int>();

        // A positive val2 on the stage enemy replaces the default ID. If both are 0 or below, the
        // list is empty.
        if (m_enemy != null && m_enemy.val2 > 0)
        {
            ids.Add(m_enemy.val2);
        }
        else if(m_defaultId > 0)
        {
            ids.Add(m_defaultId);
        }

        return ids;
    }
}
