/*
 * Runs a boss that scales attack speed, drops bullets on players and reacts to a gauge. As an
 * IGaugeEventListner, it turns a filled gauge into an OnGaugeFilled message trigger. It hides the
 * boss-appear logo for one boss-camera skill id and builds its own appear camera path from the
 * model id. CreateBarrier applies the first attack of the current or exiting action to the boss
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster_2074 : BossMonster, IGaugeEventListner
{
    private const int BOSS_APPEAR_SINGLE_ACTION_ID = 12074005;

    /// <summary>
    /// Static, so all instances share one array.
    /// </summary>
    private static readonly string[] execActionObjectName = new[] {
		"SetTargetable",
		"SetHitMode",
		"SetShowRender",
		"SetParameterIntOrdering",
		"AddParameterIntOrdering",
		"SetupAttackSpeedUpByOwnerHp",
		"ResetHitScoreAttackGauge",
        "RemoveStatusAll"
    };
    public override string[] ForceExecActionObjectName()
    {
        return execActionObjectName;
    }

    public override string[] GetSpeedUpMotionNameList()
    {
        return new string[]{
            GetMotionNameWithMotionList(6),
            GetMotionNameWithMotionList(7),
            GetMotionNameWithMotionList(8),
            GetMotionNameWithMotionList(9),
            GetMotionNameWithMotionList(10),
            GetMotionNameWithMotionList(11),
            GetMotionNameWithMotionList(12),
            GetMotionNameWithMotionList(15),
        };
    }

    public override bool IsShowBossAppearLogo()
    {
        // The logo is shown for any boss-camera skill other than 12074005.
        return GetEnemySkillId_BossCamera() != BOSS_APPEAR_SINGLE_ACTION_ID;
    }

    protected override string GetPersonalAppearCamera()
    {
        // ModelId is zero-padded to eight digits, so 2074 gives
        // CameraAnime/mns_00002074_appear_cam.
        return "CameraAnime/mns_" + ModelId.ToString("00000000") + "_appear_cam";
    }

    public override void SetupBehaviour()
    {
        base.SetupBehaviour();

        behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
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
        // All eleven arguments must be present, because indices 7 to 10 are cast directly with no
        // defaults.
        bool isPlayerTarget = (bool)args[7];
        bool isMultiTarget = (bool)args[8]; // player 複数
        float hpRate = (float)args[9]; // スキル発動時の体力を破壊できる閾値
        float maxHpRate = (float)args[10]; // スキル発動時の体力を破壊できる閾値

        if (isMultiTarget)
        {
            List<Character> cs = CharacterManager.I.GetFriends();
            for (int i = 0; i < cs.Count; i++)
            {
                // Only Player friends get bullets; inactive, appearing, returning or stealthed
                // players are skipped.
                Player c = cs[i] as Player;
                if (c == null) continue;

                if (!c.gameObject.activeInHierarchy) continue;

                if (c.IsAppearing || c.IsReturning || c.IsStealth()) continue;

                MonsterDropBullet(c, laneType, height, orderNo, bulletSpeed, colorType, offset, colorAndOption, isPlayerTarget, hpRate: hpRate, maxHpRate: maxHpRate, isUseHitStop: false);
            }
        }
        else
        {
            MonsterDropBullet(TargetObject, laneType, height, orderNo, bulletSpeed, colorType, offset, colorAndOption, isPlayerTarget, hpRate: hpRate, maxHpRate: maxHpRate, isUseHitStop: false);
        }
    }

    protected void CreateBarrier(int orderNo)
    {
        // Falls back to the state being exited, so this still works while an action ends; with
        // neither state present, it does nothing.
        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;
        if (csa == null)
        {
            csa = StateContext.CurrentStateForOnExit as CharacterStateAction;
            if (csa == null) return;
        }
        ActionSkillTable.Data skill = csa.Skill;
        if (skill == null) return;
        AttackTable.Data attackData;
        // Only the skill's first attack id is used; a missing table entry leaves attackData null
        // and stops here.
        AttackTable.Datas.TryGetValue(skill.attackIds[0], out attackData);
        if (attackData == null) return;
        AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
            this, gameObject, attackData, orderNo, Vector3.zero, Vector3.zero, string.Empty);
        // The attack is applied to the boss's own object.
        BeHurt(gameObject, ac);
    }

    public void OnGaugeFilled()
    {
        OnMessageTrriger("OnGaugeFilled");
    }
}
