/*
 * Boss that turns parries and just guards into stuns, drags nearby players using per-player
 * force-move markers, drops bullets on nearby players and delays its death until a death skill
 * finishes. Hits matching a registered damage parameter add to a score; every 10 points triggers
 * StunStart, for up to three stuns. Death drops items, records the kill and starts the death
 * skill, while isLastSkill blocks further damage and repeat deaths. OnActionEnd performs the real
 * base death once that skill ends. Start creates eight marker transforms, which
 * StartForceMovePlayer activates, CatchPlayer uses and every action end deactivates.
 */
using System;
using UnityEngine;

public class Monster_2054 : BossMonster
{
    /// <summary>
    /// Keys 0 and 1 for the two damage parameters registered in Start.
    /// </summary>
    enum eDamageDataParamKey
    {
        DoubleSwordParry,
        SpearJustGuard,
    }
    private const string ParameterKey_DamageScore = "DamageScore";
    private const string ParameterKey_StunCount = "StunCount";
    private const string AIMessageKye_StunStart = "StunStart";
    private const string DamageDataParamMessage_DoubleSwordParry = "DoubleSwordParry";
    private const string DamageDataParamMessage_SpearJustGuard = "SpearJustGuard";
    /// <summary>
    /// A double sword parry adds 1 and a spear just guard adds 2. Reaching DamageScoreMax resets
    /// the score and counts one stun, up to StunCountMax stuns.
    /// </summary>
    private const int DamageScore_DoubleSwordParry = 1;
    private const int DamageScore_SpearJustGuard = 2;
    private const int DamageScoreMax = 10;
    private const int StunCountMax = 3;

    enum eSkillNoType
    {
        PlayersMeteo = 6,
        ForceMoveAndCatchPlayer = 9,
        Death = 10,
    }

    /// <summary>
    /// Set once death starts. It blocks damage and repeat death handling until the death skill
    /// ends.
    /// </summary>
    private bool isLastSkill = false;

    /// <summary>
    /// Up to eight players can be marked for force move at once.
    /// </summary>
    private Transform[] forceMoveAndCatchPlayerTransforms = new Transform[8];
    /// <summary>
    /// Start replaces these defaults with the skill ranges of slots 9 and 6.
    /// </summary>
    private float forceMoveAndCatchPlayerRange = 5f;
    private float meteoRange = 5f;

    protected override void Start()
    {
        base.Start();

        DamageDataParam param0 = SetupDamageDataParam((int)eDamageDataParamKey.DoubleSwordParry);
        param0.SetWeaponType(Refer.WeaponType.DoubleSword);
        param0.SetSpecialActionType(Refer.SpecialActionType.Parry);
        param0.Message = DamageDataParamMessage_DoubleSwordParry;

        DamageDataParam param1 = SetupDamageDataParam((int) eDamageDataParamKey.SpearJustGuard);
        param1.SetWeaponType(Refer.WeaponType.Spear);
        param1.SetSpecialActionType(Refer.SpecialActionType.JustGuard);
        param1.Message = DamageDataParamMessage_SpearJustGuard;

        // Force Move And Catch Player
        for (int i = 0;i < forceMoveAndCatchPlayerTransforms.Length;++i)
        {
            // Each marker is a child of the boss with an identity local transform and is
            // registered as force-move parameter i.
            var gameObj = new GameObject(string.Format("ForceMoveAndCatchPlayer_pos_{0}",(i + 1)));
            Transform trans = gameObj.transform;
            trans.parent = myTransform;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
            trans.localScale = Vector3.one;

            forceMoveAndCatchPlayerTransforms[i] = gameObj.transform;
            SetupForceMovePlayerParam(i);
        }
        // Init Player Catch Pos
        InitForceMoveAndCatchPlayer();
        meteoRange = GetEnemySkillRangeWithEnemySkillNo((int)eSkillNoType.PlayersMeteo);
        forceMoveAndCatchPlayerRange = GetEnemySkillRangeWithEnemySkillNo((int)eSkillNoType.ForceMoveAndCatchPlayer);
    }

    void InitForceMoveAndCatchPlayer()
    {
        for (int i = 0;i < forceMoveAndCatchPlayerTransforms.Length; ++i)
        {
            forceMoveAndCatchPlayerTransforms[i].gameObject.SetActive(false);
        }
    }

    protected override void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] names =
            {
                "Root",

                "R_Weapon",
                "L_Weapon",

                "R_Leg",
                "L_Leg",
            };
            SearchShadows(names, myTransform, ref shadows);
        }

        base.SetupShadow(0.8f);
    }

    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        SetHitMode(true);
        // Force Move 때문에 Init
        InitForceMoveAndCatchPlayer();
        // Resets rotation speed to its default after every action.
        RotateSpeed = GetDefaultRotateSpeed();

        // Only the end of the death skill, after Death has run, performs the real base death.
        if (isLastSkill == true && skill.skillId == GetEnemySkillId((int)eSkillNoType.Death))
        {
            base.Death();
        }
    }

    // ########################################################
    //
    // Motion functions ...
    // Motion Event들은 overide 해주는 게 좋을 것 같습니다.
    //
    // ########################################################

    public override void PlayMotionRun()
    {
        // override
        PlayMotionWalk();
    }

    /// <summary>
    /// Returns 0 once the death sequence has started.
    /// </summary>
    public override int Damage(DamageData damage)
    {
        if (isLastSkill == true)
        {
            return 0;
        }

        return base.Damage(damage);
    }

    public override void DamageDataParamCallBack(DamageDataParam param, DamageData damageData)
    {
        base.DamageDataParamCallBack(param, damageData);
        // The score accumulates only while fewer than three stuns have happened. For example, five
        // spear just guards reach 10, which resets the score to 0, raises the stun count to 1 and
        // sends StunStart; after the third stun, further hits add nothing.
        var isCharge = this.GetParameter<int>(ParameterKey_StunCount);
        if (isCharge < StunCountMax)
        {
            AddParameterInt(ParameterKey_DamageScore, GetDamageScore(param));
            var damageScore = this.GetParameter<int>(ParameterKey_DamageScore);
            if (DamageScoreMax <= damageScore)
            {
                this.SetParameter<int>(ParameterKey_DamageScore, 0);
                AddParameterInt(ParameterKey_StunCount, 1);
                OnMessageTrriger(AIMessageKye_StunStart);
            }
        }
    }

    /// <summary>
    /// Messages that match neither case score 0.
    /// </summary>
    int GetDamageScore(DamageDataParam param)
    {
        switch (param.Message)
        {
            case DamageDataParamMessage_DoubleSwordParry:
                return DamageScore_DoubleSwordParry;
            case DamageDataParamMessage_SpearJustGuard:
                return DamageScore_SpearJustGuard;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Runs once; a second call returns at the isLastSkill check. Only the original or standalone
    /// instance stops AI thinking and casts the death skill, but every instance sets isLastSkill.
    /// </summary>
    public override void Death()
    {
        if (isLastSkill == true)
        {
            return;
        }

        // 몬스터 아이템 뿌림
        DropItems(items.ToArray());
        // 몬스터 사망 기록
        DeathEnemyRecode();

        SetHitMode(false);
        IsTargetable = false;

        if (IsOriginal || IsStandalone)
        {
            controller.isStopThinking = true;
            Skill(GetEnemySkillId((int)eSkillNoType.Death));
        }

        isLastSkill = true;
    }

    /// <summary>
    /// The args are radius, degree and move speed, as floats in that order.
    /// </summary>
    void StartForceMovePlayerOrdering(object[] args)
    {
        //radius, degree, moveSpeed
        float radius = (float)args[0];
        float degree = (float)args[1];
        float moveSpeed = (float)args[2];

        //Player 대상 날라가는 처리
        StartForceMovePlayer(radius, degree, moveSpeed);
    }

    /// <summary>
    /// Player 대상 날라가기
    /// </summary>
    /// <param name="radius"></param>
    /// <param name="degree"></param>
    /// <param name="moveSpeed"></param>
    void StartForceMovePlayer(float radius, float degree, float moveSpeed)
    {
        //init
        InitForceMoveAndCatchPlayer();

        if (CharacterManager.IsValid() == false)
        {
            return;
        }

        // Compares squared horizontal distance, so a range of 5 gives 25, and a player offset by 3
        // and 4 on the ground (25) still qualifies.
        float sqrRange = Mathf.Pow(forceMoveAndCatchPlayerRange, 2f);
        int setCount = 0;
        var friends = CharacterManager.I.GetFriends();
        // Stops after eight markers. Players that are null, inactive, appearing or returning are
        // skipped.
        for (int i = 0; i < friends.Count && setCount < forceMoveAndCatchPlayerTransforms.Length; ++i)
        {
            var player = friends[i] as Player;

            if (player == null ||
                player.gameObject.activeInHierarchy == false ||
                player.IsAppearing ||
                player.IsReturning
                )
            {
                continue;
            }
            else
            {
                var distance = player.myTransform.position - myTransform.position;
                distance.y = 0;
                if (sqrRange < distance.sqrMagnitude)
                {
                    continue;
                }

                // Markers are filled in order, so marker setCount belongs to the setCount-th
                // qualifying player.
                Transform trans = forceMoveAndCatchPlayerTransforms[setCount];
                trans.gameObject.SetActive(true);
                trans.position = player.myTransform.position;

                SetForceMovePlayerParam(setCount, radius, moveSpeed, degree, trans, 0.0f);
                StartForceMovePlayerParam(setCount);

                ++setCount;
            }
        }
    }

    /// <summary>
    /// Moves the catch transform to each active marker in turn and triggers one catch there, then
    /// restores its position and clears all markers. Returns at once if key has no catch parameter.
    /// </summary>
    void CatchPlayer(int key)
    {
        var catchParam = GetCatchParam(key);
        if (catchParam == null)
        {
            return;
        }

        var originalPos = catchParam.CatchTransform.position;
        for (int i = 0;i < forceMoveAndCatchPlayerTransforms.Length;++i)
        {
            Transform trans = forceMoveAndCatchPlayerTransforms[i];
            if (trans.gameObject.activeInHierarchy == false)
            {
                continue;
            }

            catchParam.CatchTransform.position = trans.position;
            CatchParamOnse(key);
        }
        catchParam.CatchTransform.position = originalPos;

        InitForceMoveAndCatchPlayer();
    }

    /// <summary>
    /// Uses the same horizontal range test as force move, but with the PlayersMeteo skill range and
    /// no limit on the number of players.
    /// </summary>
    protected override void MonsterDropBulletOrdering(object[] args)
    {
        int bulletKey = (int)args[0];
        float maxAngle = (float)args[1]; // ExBullet MonsterDropBullet에서 사용
        int bulletNum = (int)args[2];
        float firstDelay = (float)args[3];
        int skillId = (int)args[4];
        float bulletSpeed = (float)args[5];
        int val = (int)args[6];

        float sqrRange = Mathf.Pow(meteoRange, 2f);
        var friends = CharacterManager.I.GetFriends();
        for (int i = 0; i < friends.Count; ++i)
        {
            var player = friends[i] as Player;

            if (player == null ||
                player.gameObject.activeInHierarchy == false ||
                player.IsAppearing ||
                player.IsReturning
                )
            {
                continue;
            }

            var distance = player.myTransform.position - myTransform.position;
            distance.y = 0;
            if (sqrRange < distance.sqrMagnitude)
            {
                continue;
            }

            MonsterDropBullet(player
                    , bulletKey        // 사용하는 키값
                    , maxAngle
                    , bulletNum        // 떨어트릴 탄
                    , firstDelay       // 첫 날라가기 시간
                    , skillId          // 연계 스킬
                    , bulletSpeed           // 투사체 날라가는 속도
                    , val               //  Num Type
                );
        }
    }

}
