/*
 * Runs a boss with two defence parameter sets and drops one bullet on every targetable friend. The
 * second set is built from the boss's monster and stage data and has IsDeterminedCritical set.
 */
using System.Collections.Generic;

public class Monster_2076 : BossMonster
{
    private string[] execActionObjectName = new[] {
        "SetDefenceDataParamCurrentKey",
        "SetBGMVolumeRate"
    };

    /// <summary>
    /// The slow camera is turned off for this boss.
    /// </summary>
    protected override bool IsSlowCamera()
    {
        return false;
    }

    protected override void Start()
    {
        base.Start();

        // Slot 0 is set up with 0; slot 1 gets the built defence with IsDeterminedCritical set to
        // true.
        SetupDefenceDataParam(0, 0);
        StageObject.Defence defence = Character.CreateDefenceParam(this, monsterData, stageEnemyData);
        defence.IsDeterminedCritical = true;
        SetupDefenceDataParam(1, defence);
    }

    protected override void MonsterDropBulletOrdering(object[] args)
    {
        int laneType = (int)args[0];
        float height = (float)args[1];
        int orderNo = (int)args[2];
        float bulletSpeed = (float)args[3];
        int colorType = (int)args[4];
        float offset = (float)args[5];
        int colorAndOption = (int)args[6];
        List<Character> cs = CharacterManager.I.GetFriends();
        for (int i = 0; i < cs.Count; i++)
        {
            Character c = cs[i];
            // Friends that MonsterUtility does not deem targettable get no bullet.
            if (!MonsterUtility.IsTargettableCharacter(c)) continue;

            MonsterDropBullet(c, laneType, height, orderNo, bulletSpeed, colorType, offset, colorAndOption, true, 0f, 0f, false);
        }
    }

    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }
}
