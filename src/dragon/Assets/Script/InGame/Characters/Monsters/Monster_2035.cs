/*
 * A boss that fires three orbiting satellite bullets, grabs characters near a catch point and
 * links to a partner of the same class. UpdateMonster finds that partner in its group by matching
 * stage data to m_PairMonsterData. Each Update fetches the AI parameters, retrying until the AI
 * controller exists. It then writes the current state into those parameters: bullets active, main
 * flag, summed double-attack state, target near, and target shocked. It also catches characters
 * inside catcherRadius and sets the angry parameter once the partner is absent or dead. The
 * non-main partner copies the main partner's target. Angry mode forces attack mode and a 1.5x
 * attack speed until cool-down undoes them.
 */
using Message;
using System.Collections.Generic;
using UnityEngine;

/**
 * 2035
 * <summary>
 * 衛星砲:3方向に衛星砲弾を出す
 * </summary>
 */
public class Monster_2035 : BossMonster {
    /// <summary>
    /// Computed by SetMainMonsterFlag. It decides who shares its target, where IsTargetNear
    /// measures distance from, and whether target shock is reported.
    /// </summary>
    private bool isMainMonster;
    private AIRuntimeController aiRuntimeController;
    /// <summary>
    /// Each AI parameter below may be null when the AI has no parameter of that name, so every use
    /// checks it first.
    /// </summary>
    private AISystem.BoolParameter isValidSateliteBulletsParameter;
    private AISystem.BoolParameter isValidAngryParameter;
    private AISystem.BoolParameter isValidMainMonsterParameter;
    private AISystem.IntParameter intValidDoubleAttackParameter;
    private AISystem.BoolParameter isValidNearFlagParameter;
    private AISystem.BoolParameter isValidTargetShockParameter;

    private Monster_2035 pairMonster;
    /// <summary>
    /// Filled by CreateSatelliteBullet. UpdateParameter clears it under a bad status or TimeStop.
    /// </summary>
    private List<SatelliteBulletController> sateliteBullets = new List<SatelliteBulletController>();
    /// <summary>
    /// Set by StartCatch. A value of 0 turns UpdateCatchChara off.
    /// </summary>
    private float catcherRadius;
    /// <summary>
    /// Added to the partner's value to feed IntValidDoubleAttack.
    /// </summary>
    private int doubleAttackState;
    private int doubleNeerState;
    public int DoubleAttackState {
        get { return this.doubleAttackState; }
        set { this.doubleAttackState = value; }
    }
    public int DoubleNeerState {
        get { return this.doubleNeerState; }
        set { this.doubleNeerState = value; }
    }
    /// <summary>
    /// Returned as the same array instance by ForceExecActionObjectName.
    /// </summary>
    private string[] execActionObjectName = { "SetupRotateSpeed", "SetParameterIntOrdering", "AddParameterIntOrdering" };

    #region MonoBehaviour function

    protected override void Start() {
        base.Start();
        // The flag is set before FetchAIParam because FetchAIParam writes it into
        // isValidMainMonster.
        this.isMainMonster = this.SetMainMonsterFlag();
        this.FetchAIParam();
        this.UpdateMonster();
    }

    public override void SetupBehaviour() {
        base.SetupBehaviour();

        // behaviourAtkSpeed is later used by OnStartAngry and OnCoolDownAngry.
        this.behaviourAtkSpeed = this.CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
        this.behaviourPairMonster = this.CreateBehaviour(MonsterBehaviour.BehaviourType.PairMonster) as MonsterBehaviourPairMonster;
    }

    private void FetchAIParam() {
        EnemyAIController eai = this.controller as EnemyAIController;
        if ( eai == null )
            return;

        this.aiRuntimeController = eai.aiRuntimeController;
        if ( this.aiRuntimeController == null )
            return;

        // Each parameter is looked up by exact name and reset to its starting value.
        this.isValidSateliteBulletsParameter = this.aiRuntimeController.controller.GetParameter("IsValidSateliteBullets") as AISystem.BoolParameter;
        if ( this.isValidSateliteBulletsParameter != null )
            this.isValidSateliteBulletsParameter.Value = false;

        this.isValidAngryParameter = this.aiRuntimeController.controller.GetParameter("IsValidAngry") as AISystem.BoolParameter;
        if ( this.isValidAngryParameter != null )
            this.isValidAngryParameter.Value = false;

        this.intValidDoubleAttackParameter = this.aiRuntimeController.controller.GetParameter("IntValidDoubleAttack") as AISystem.IntParameter;
        if ( this.intValidDoubleAttackParameter != null )
            this.intValidDoubleAttackParameter.Value = 0;

        this.isValidMainMonsterParameter = this.aiRuntimeController.controller.GetParameter("isValidMainMonster") as AISystem.BoolParameter;
        if ( this.isValidMainMonsterParameter != null )
            this.isValidMainMonsterParameter.Value = this.isMainMonster;

        this.isValidNearFlagParameter = this.aiRuntimeController.controller.GetParameter("isValidNearFlag") as AISystem.BoolParameter;
        if ( this.isValidNearFlagParameter != null )
            this.isValidNearFlagParameter.Value = false;

        this.isValidTargetShockParameter = this.aiRuntimeController.controller.GetParameter("isValidTargetShock") as AISystem.BoolParameter;
        if ( this.isValidTargetShockParameter != null )
            this.isValidTargetShockParameter.Value = false;
    }

    protected override void Update() {
        base.Update();
        this.UpdateMonster();

        // The AI controller may not exist yet at Start. Once it appears, the main flag is
        // recomputed, catches are released, and the monster is made visible, hittable and idle.
        if (this.aiRuntimeController == null )
        {
            this.FetchAIParam();
            if( this.aiRuntimeController != null )
            {
                this.isMainMonster = this.SetMainMonsterFlag();
                this.ReleaseAllCatchCharacter(false);
                this.SetShowRender(true);
                this.SetHitMode(true);
                this.Idle(false);
            }
        }

        this.UpdateParameter();
        this.UpdateCatchChara();
        this.JudgeAngry();
    }
    
    private void UpdateParameter() {
        bool sateliteValid = this.sateliteBullets.Count > 0;
        if ( sateliteValid )
        {
            // Bullets are dropped while the monster has a bad status or TimeStop, so the AI sees
            // no bullets.
            if( this.HaveBadStatus() || this.IsStatusActive( Refer.Status.TimeStop ) )
            {
                this.ClearSatelliteBullet();
                sateliteValid = false;
            }
        }

        if ( this.isValidSateliteBulletsParameter != null )
            this.isValidSateliteBulletsParameter.Value = sateliteValid;

        if ( this.isValidMainMonsterParameter != null )
            this.isValidMainMonsterParameter.Value = this.isMainMonster;

        if ( this.intValidDoubleAttackParameter != null ) {
            this.intValidDoubleAttackParameter.Value = 0;
            // Example: own state 1 plus partner state 2 gives 3. The value is 0 when the partner
            // is missing or dead.
            if ( this.pairMonster != null && this.pairMonster.IsAlive() ) {                
                this.intValidDoubleAttackParameter.Value = this.DoubleAttackState + this.pairMonster.DoubleAttackState;
            }
        }

        if ( this.isValidNearFlagParameter != null )
            this.isValidNearFlagParameter.Value = this.IsTargetNear();

        if ( this.isValidTargetShockParameter != null ) {
            this.isValidTargetShockParameter.Value = false;
            // Only the main monster reports whether its target is shocked.
            if( this.TargetObject != null && this.isMainMonster )
            {
                Character target = this.TargetObject as Character;
                if ( target != null )
                {
                    var targetShockStatus = target.GetStatus( Refer.Status.Shock );
                    this.isValidTargetShockParameter.Value = targetShockStatus != null;
                }
            }
        }
    }

    protected void UpdateMonster()
    {
        // Without pair data the monster acts alone.
        if( this.m_PairMonsterData == null )
        {
            return;
        }

        if( this.PairMonster == null )
        {
            // The search repeats every frame while PairMonster is null. A match is handed to
            // SetPairMosnterData.
            this.pairMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup( this.GroupID ).Find( o=>o.stageEnemyData == this.m_PairMonsterData ) as Monster_2035;
            if( this.pairMonster != null )
            {
                this.SetPairMosnterData( this.pairMonster );
            }
        }
    }

    #endregion

    public override string[] GetSpeedUpMotionNameList() {
        return new string[] {
            this.GetMotionNameWithMotionList(1),
            this.GetMotionNameWithMotionList(5),
            this.GetMotionNameWithMotionList(6),
            this.GetMotionNameWithMotionList(8),
            this.GetMotionNameWithMotionList(9),
            this.GetMotionNameWithMotionList(10),
            this.GetMotionNameWithMotionList(15)
        };
    }

    protected void SetStateCautionIdle() {
        this.StateContext.SetState(new MonsterStateCautionIdle(this, 7.0f, 10.0f, 2.0f, false), true);
    }

    protected void SetDoubleAttackState(int state) {
        this.DoubleAttackState = state;
    }
    
    public override void PlayMotionRun() {
        this.PlayMotionWalk();
    }

    #region Death
    public override void PlayMotionDieLoop() {
        this.currentAnimationName = this.GetMotionName(MotionList.DieLoop);
        Motion.CrossFade(this.animation, this.currentAnimationName, -1);
    }
    #endregion

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    protected void CreateSatelliteBullet( int actId ) {
        // Old bullets are cleared first, so at most three exist.
        this.ClearSatelliteBullet();

        for ( int cnt = 0; 3 > cnt; cnt++ )
        {
            BulletController bullet = Shoot( actId, 463, 2.0f, 0.0f, string.Empty, Vector3.zero, false, 0.0f, 10.0f, false, false );
            SatelliteBulletController satellite = bullet as SatelliteBulletController;
            if ( null != satellite ) {
                // The bullets are spread at 0, 120 and 240 degrees. A shot that is not a
                // SatelliteBulletController is not tracked.
                satellite.DefaultAngle = 120.0f * cnt;
                satellite.MinDistance = 2.0f;
                satellite.MaxDistance = 4.0f;
                satellite.Offset = Vector3.up * 0.8f;
                this.sateliteBullets.Add( satellite );
            }
        }
    }

    protected void ClearSatelliteBullet() {
        foreach ( var satellite in this.sateliteBullets )
        {
            satellite.Release();
        }

        this.sateliteBullets.Clear();
    }

    #region Status

    public override CharacterStatus AddStatus( CharacterStatus status ) {
        if ( status is CharacterStatusPoison ) {
            var poison = status as CharacterStatusPoison;
            // Every poison added to this monster has its DamageRate overwritten before the base
            // adds it.
            poison.DamageRate = 10.0f;
        }

        return base.AddStatus( status );
    }

    #endregion

    #region Attack
    protected void UpdateCatchChara() {
        // Catching is off while the radius is 0 or there is no catch transform.
        if ( 0.0f == this.catcherRadius || null == CatchTransform ) {
            return;
        }

        Vector3 position = CatchTransform.position;
        List<Character> playerList = Singleton<CharacterManager>.I.SearchValidFriends();
        foreach ( Character chara in playerList ) {
            if ( !chara.IsOriginal && !chara.IsStandalone ) {
                continue;
            }

            if ( chara.IsPredation() ) {
                continue;
            }

            // Squared distances are compared. Example: radius 2 means sqrMagnitude must be below
            // 4.
            if ( ( chara.GetCenterPosition() - position ).sqrMagnitude < this.catcherRadius * this.catcherRadius ) {
                this.CatchCharacter( chara );
            }
        }
    }

    /// <summary>
    /// キャッチ範囲強制計算
    /// </summary>
    /// <param name="args">[0]Transform名,[1]range(0.0～)</param>
    protected void StartCatch( object[] args ) {
        // Expects args of transform name (string) and range (float). Fewer than two args are
        // ignored.
        if ( 2 > args.Length )
            return;

        string transformName = (string)args[0];
        float inRange = (float)args[1];

        // Previously caught characters are released before a new catch point is set. If the
        // transform is missing, the old radius stays.
        this.ReleaseAllCatchCharacter( false );

        Transform transform = this.SearchTransform( transformName, false );
        if ( null == transform ) {
            return;
        }

        this.SetCatchTransform( transform );

        float unit = 1.0f;
        if ( stageEnemyData != null ) {
            unit = stageEnemyData.param.scale;
        }

        // The range is scaled by stage scale, e.g. scale 1.5 and range 2 give radius 3. Without
        // stage data the scale is 1.
        this.catcherRadius = unit * inRange;
    }

    protected void EndCatch() {
        // New catches stop, but characters already held stay caught. ReleaseChara also releases
        // them.
        this.catcherRadius = 0.0f;
    }

    protected void ReleaseChara() {
        this.EndCatch();
        this.ReleaseAllCatchCharacter(true);
    }

    /// <summary>
    /// Hurts every caught character plus any valid friend inside the scaled radius, using hit index
    /// args[0] of the current attack.
    /// </summary>
    public void CatchDamage( object[] args ) {
        if ( this.currentAttack == null ) {
            return;
        }

        if ( null == CatchTransform )
            return;

        if ( 2 > args.Length )
            return;

        int hitIndex = (int)args[0];
        float inRange = (float)args[1];

        Vector3 position = CatchTransform.position;
        float unitRadius = stageEnemyData.param.scale * inRange;

        // Caught characters come first, and the Contains check keeps each character to one hit.
        List<Character> hitChara = new List<Character>( this.GetCatchCharacters() );

        List<Character> playerList = Singleton<CharacterManager>.I.SearchValidFriends();
        foreach ( Character chara in playerList ) {
            if ( !chara.IsOriginal && !chara.IsStandalone ) {
                continue;
            }

            if ( hitChara.Contains( chara ) ) {
                continue;
            }

            if ( ( chara.GetCenterPosition() - position ).sqrMagnitude < unitRadius * unitRadius ) {
                hitChara.Add( chara );
            }
        }

        // One collision is built and reused for every target.
        AttackCollision atkColl = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, this.currentAttack, hitIndex, Vector3.zero, Vector3.one, string.Empty, 0.1f);
        
        foreach ( Character chara in hitChara ) {
            // The hit source is each target's weak-point transform for this attacker.
            chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, atkColl );
        }
    }

    #endregion

    protected void StatusEnd( Refer.Status stId ) {
        // Ends and removes the status only if it is present.
        var status = this.GetStatus( stId );
        if ( null != status ) {
            status.End();
            this.RemoveStatus( stId );
        }
    }

    protected override void TargetSync() {
        if( this.pairMonster == null )
            return;
        if( this.IsDead() || this.pairMonster.IsDead() )
            return;

        // The non-main monster takes over the main monster's target.
        if ( !this.isMainMonster && this.pairMonster.TargetObject != null )
            this.TargetObject = this.pairMonster.TargetObject;
    }

    /// <summary>
    /// The main monster measures from itself to its target. The other measures from its partner to
    /// the partner's target. Without a partner the distance stays 3.0, which gives false.
    /// </summary>
    protected override bool IsTargetNear() {
        float distance = 3.0f;

        if ( this.IsDead() )
        {
            return false;
        }
        if ( this.isMainMonster )
        {
            if ( this.TargetObject == null )
            {
                return false;
            }
            distance = UnityEngine.Vector3.Distance(this.TargetObject.myTransform.position, this.myTransform.position);
        }
        else if( this.pairMonster != null )
        {
            if ( this.pairMonster.TargetObject == null )
            {
                return false;
            }
            distance = UnityEngine.Vector3.Distance(this.pairMonster.TargetObject.myTransform.position, this.pairMonster.myTransform.position);
        }

        return distance < 3.0f;
    }

    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        // Criticals are turned off on the defence data before each damage calculation.
        defence.IsInvalidCritical = true;
        DamageData data = ac.CreateDamageData(defence, isBackAttack);
        data.HitObjName = hitObj.name;
        return data;
    }

    public override int AngryEffectId {
        get { return 5034; }
    }

    public override Transform AngryEffectParent {
        get {
            // The angry effect is placed on the Root node when it exists.
            Transform parent = this.SearchTransform( "Root", false );
            if ( parent != null )
                return parent;

            return base.AngryEffectParent;
        }
    }

    protected override void OnStartAngry() {
        base.OnStartAngry();

        this.IsForceAttackMode = true;
        this.behaviourAtkSpeed.SpeedUp( 1.50f, -1.0f );
    }

    public override void OnCoolDownAngry() {
        base.OnCoolDownAngry();

        // Cool-down clears forced attack, speed, the AtkUp, DefUp and SpeedUp statuses and the
        // angry parameter, so JudgeAngry can set it again.
        this.IsForceAttackMode = false;
        this.behaviourAtkSpeed.Reset();
        this.StatusEnd( Refer.Status.AtkUp );
        this.StatusEnd( Refer.Status.DefUp );
        this.StatusEnd( Refer.Status.SpeedUp );

        if( this.isValidAngryParameter != null )
            this.isValidAngryParameter.Value = false;
    }

    private void JudgeAngry()
    {
        if ( this.IsAngry )
            return;

        // The angry parameter is raised once there is no partner or the partner is dead, and only
        // while not already angry.
        if (this.isValidAngryParameter != null && ! this.isValidAngryParameter.Value )
        {
            if( this.pairMonster == null )
            {
                this.isValidAngryParameter.Value = true;
            }
            else
            {
                if ( this.pairMonster.IsDead() )
                    this.isValidAngryParameter.Value = true;
            }
        }
    }

    public override void OnActionEnd( ActionSkillTable.Data skill )
    {
        base.OnActionEnd( skill );
        // The default rotate speed is restored after every action.
        this.RotateSpeed = this.GetDefaultRotateSpeed();
    }

    public override string[] ForceExecActionObjectName()
    {
        return this.execActionObjectName;
    }
}
