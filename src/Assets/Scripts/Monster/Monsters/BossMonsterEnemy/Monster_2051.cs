/*
 * Runs a boss whose metamorphose type, set through SetMetamorphose, decides which attack
 * collisions, effects and sounds of an action play. During the MetamorphoseSpider skill, hits from
 * an attacker deal at most 1 damage until the action ends. A move speed rate scales walk and run
 * speed, and a separate attack rate goes to SetupAttackSpeedRate. Start records which motions may
 * run at double speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 変形ボスの虫
/// </summary>
public class Monster_2051 : BossMonster
{
    public enum eSkillNoType
    {
        Appeal              = 3,
        MetamorphoseSpider  = 10,
        MetamorphoseNone    = 11,
    }

    public enum eClusterIdType
    {
        None            = 0,
        PopEnemy        = 1,
        Defence         = 2,
    }

    public enum eMetamorphoseType
    {
        None            = 0,
        Spider          = 1,
    }
    private eMetamorphoseType metamorphoseType;
    private List<String> speedUpAnimationNameList = new List<string>();
    /// <summary>
    /// A multiplier on walk and run speed; with a base run speed of 4 and a rate of 1.5,
    /// GetRunSpeed returns 6.
    /// </summary>
    private float mooveSpeedRate = 1f;
    /// <summary>
    /// True only while the skill started last is MetamorphoseSpider; OnActionEnd clears it.
    /// </summary>
    private bool IsDamageDown;


    /// <summary>
    /// The setter casts any int to the enum, so undefined values are stored as they are. Only 1
    /// counts as Spider.
    /// </summary>
    private int MetamorphoseType { get { return (int)this.metamorphoseType; } set { this.metamorphoseType = (eMetamorphoseType)value; } }
    private bool IsMetamorphose { get { return this.metamorphoseType == eMetamorphoseType.Spider; } }


    protected override void Start()
    {
        base.Start();

        this.speedUpAnimationNameList.Add( this.GetMotionNameWithMotionList( 5 ) );
        this.speedUpAnimationNameList.Add( this.GetMotionNameWithMotionList( 6 ) );
        this.speedUpAnimationNameList.Add( this.GetMotionNameWithMotionList( 7 ) );
        this.speedUpAnimationNameList.Add( this.GetMotionNameWithMotionList( 9 ) );
        this.speedUpAnimationNameList.Add( this.GetMotionNameWithMotionList( 10 ) );
    }

    protected override void SetupShadow()
    {
        if (0 == this.shadows.Count)
        {
            // Shadows are set up for the root, both hands and both feet, and only when none exist
            // yet.
            string[] bones = new string[]{ "Root", "Hand_R", "Hand_L", "Foot_R", "Foot_L", };
            this.SearchShadows(bones, this.myTransform, ref this.shadows);
        }

        base.SetupShadow(1.0f, false, false);
    }

    /// <summary>
    /// 出現アピール開始アクション
    /// </summary>
    public override void StartAppeal()
    {
        this.Skill( this.GetEnemySkillId( (int)eSkillNoType.Appeal ) );
    }

    /// <summary>
    /// 出現アピール終了アクション
    /// </summary>
    public override void StopAppeal()
    {
        this.Idle(false);
    }

    /// <summary>
    /// 移動 / 攻撃の速度倍率を設定
    /// </summary>
    protected void SetSpeedRate( float rate )
    {
        // Sets one rate for both movement and attacks.
        this.SetMooveSpeedRate( rate );
        this.SetAttackSpeedRate( rate );
    }

    /// <summary>
    /// 移動の速度倍率を設定
    /// </summary>
    protected void SetMooveSpeedRate( float rate )
    {
        this.mooveSpeedRate = rate;
    }

    /// <summary>
    /// 攻撃の速度倍率を設定
    /// </summary>
    protected void SetAttackSpeedRate( float rate )
    {
        this.SetupAttackSpeedRate( rate );
    }

    /// <summary>
    /// 変態タイプ
    /// </summary>
    protected void SetMetamorphose(int type)
    {
        this.MetamorphoseType = type;
    }

    /// <summary>
    /// 指定されたモーションは倍速にして良いか
    /// </summary>
    public override bool IsSpeedUpEnableMotion(string name)
    {
        return ( this.speedUpAnimationNameList.Contains( name ) );
    }

    private void CautionIdle()
    {
        // CautionIdle uses the run speed, which already includes the move speed rate.
        this.StateContext.SetState( new MonsterStateCautionIdle( (Character)this, 1.5f, 2f, this.GetRunSpeed(), false ), true );
    }

    /// <summary>
    /// 変態タイプを反映
    /// </summary>
    private void SetMetamorphoseType()
    {
        EnemyAIController ai = this.controller as EnemyAIController;
        if ( ai == null ) return;
        if ( ai.aiRuntimeController == null ) return;

        // The type is pushed into the AI's MetamorphoseType parameter. Nothing happens if the AI
        // controller or the parameter is missing.
        AISystem.IntParameter paramMetamorphose = ai.aiRuntimeController.controller.GetParameter("MetamorphoseType") as AISystem.IntParameter;
        if( paramMetamorphose == null )
        {
            return;
        }

        paramMetamorphose.Value = this.MetamorphoseType;
    }


    /// <summary>
    /// 歩き速度を取得
    /// </summary>
    public override float GetWalkSpeed()
    {
        return( base.GetWalkSpeed() * this.mooveSpeedRate );
    }

    /// <summary>
    /// 走り速度を取得
    /// </summary>
    public override float GetRunSpeed()
    {
        return( base.GetRunSpeed() * this.mooveSpeedRate );
    }

    /// <summary>
    /// HP減少の増減処理
    /// </summary>
    public override int Damage(DamageData damage)
    {
        // Damage from a non-null attacker during the spider skill is capped; 350 becomes 1 and 0
        // stays 0. Element damage is capped the same way.
        if ( this.IsDamageDown && damage.Attacker != null )
        {
            damage.DamageValue = Mathf.Min( 1, damage.DamageValue );
            damage.ElementDamageValue = Mathf.Min( 1, damage.ElementDamageValue );
        }

        return( base.Damage(damage) );
    }

    /// <summary>
    /// スキル実行
    /// </summary>
    public override CharacterStateAction Skill( int skillId )
    {
        // Starting any other skill turns the cap off.
        this.IsDamageDown = this.GetEnemySkillNo( skillId ) == (int)eSkillNoType.MetamorphoseSpider;
        return (base.Skill( skillId ));
    }

    /// <summary>
    /// リクエストが来たアクションが終わったら
    /// </summary>
    public override void OnActionEnd( ActionSkillTable.Data skill )
    {
        this.IsDamageDown = false;

        // 攻撃できるように戻す
        this.SetHitMode( true );

        base.OnActionEnd( skill );
    }

    /// <summary>
    /// 走り再生
    /// </summary>
    public override void PlayMotionRun()
    {
        this.PlayMotionWalk();
    }




    // ======================================================================

    /// <summary>
    /// 攻撃コリジョン生成
    /// </summary>
    protected override bool CreateAttackActionOfConditionJudg(object[] args)
    {
        // The condition arguments sit at different indices for each action kind: 5 and 6 for
        // attacks, 4 and 5 for effects, and 1 and 2 for sounds.
        int metamorPhoseTypeIndex = (int)args[5];
        bool invert = (bool)args[6];

        return( this.Judg( metamorPhoseTypeIndex, invert ) );
    }

    /// <summary>
    /// エフェクトの再生
    /// </summary>
    protected override bool PlayEffectActionOfConditionJudg(object[] args)
    {
        int metamorPhoseTypeIndex = (int)args[4];
        bool invert = (bool)args[5];

        return( this.Judg( metamorPhoseTypeIndex, invert ) );
    }

    /// <summary>
    /// SEの再生
    /// </summary>
    protected override bool PlaySeActionOfconditionJudg(object[] args)
    {
        int metamorPhoseTypeIndex = (int)args[1];
        bool invert = (bool)args[2];

        return( this.Judg( metamorPhoseTypeIndex, invert ) );
    }

    /// <summary>
    /// 判定
    /// </summary>
    private bool Judg( int m, bool invert )
    {
        // The condition holds when m is 0 or below, or when m equals the current type; invert
        // flips the result. For example, m = 1 passes only in Spider form, m = 1 with invert
        // passes only outside it, and m = 0 with invert never passes.
        if ( ( m <= 0 || this.MetamorphoseType == m ) == invert ) return (false);
        return (true);
    }
}
