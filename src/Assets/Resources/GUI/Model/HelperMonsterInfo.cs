/*
 * Bundles a helper monster's quest-model monster record, its leader-skill values and its enemy
 * parameters, and turns them into an in-game enemy through CreateEnemy. The leader-skill values
 * are held in XorInt fields, with -1 or 0 defaults for identifiers and types that are not set.
 */
using UnityEngine;

public class HelperMonsterInfo
{
    public class Monster : QuestGenerateModel.Monster
    {
        private int leaderSkillId;
    }
    public class LeaderSkill
    {
        public XorInt lsId = -1;
        public XorInt lsType = 1;

        public XorInt lsWType = -1;
        public XorInt lsTType = -1;

        public XorInt lsElementType = 0;
        public XorInt lsEventType = 0;

        public XorInt lsEffect = -1;

        public XorInt lsNum1;

        public XorInt lsNum2;

        public XorInt lsNum3;

        public XorInt lsNum4;

        public string lsName = string.Empty;
        public string lsDesc = string.Empty;
    }

    public class Param : QuestGenerateModel.Stage.EnemyParam
    {
        public int effectSize = 0;
    }

    public QuestModel.Param.MonsterInfo monster;
    public LeaderSkill leaderSkill;                     // ヘルパーリーダースキルのパラメータ群を保持するクラスのオブジェクト
    public Param param;

    /// <summary>
    /// The monster's id replaces whatever monsterId the param held. hp and maxHp both start at
    /// param.hp, and the enemy is fixed as a non-boss with group -1 and team 0. monster must be
    /// set, because its id is read directly.
    /// </summary>
    public InGameManager.Enemy CreateEnemy()
    {
        InGameManager.Enemy enemy = new InGameManager.Enemy();
        enemy.param = param;
        enemy.param.monsterId = monster.id;     // モンスターIDを正しく入れ直す

        enemy.data.boss = 0;
        enemy.data.group = -1;
        enemy.data.usingType = 1;

        enemy.questData.hp = enemy.param.hp;
        enemy.questData.maxHp = enemy.param.hp;

        enemy.questData.teamID = 0;

        return enemy;
    }
}
