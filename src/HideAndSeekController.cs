/*
 * Placement object that shows and hides a set of other placement objects, driven by rule strings
 * parsed from its generate data. SetParam splits the data on '|' into a start-hidden flag, target
 * placement ids and checker keys. On the first Update the target ids are resolved to stage object
 * ids and each checker is set up. Each Playing frame the checkers are polled, and the first to
 * report a change calls HideAndSeek, which flips isValid, updates the targets and minimap marks
 * and resets every checker through LogicChange. Trigger events reach the checkers only while the
 * stage is Playing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HideAndSeekController : PlacementObject
{
    /// <summary>
    /// Token whose comma list after the colon names the placement object ids to toggle, e.g.
    /// hs_trg:12,15.
    /// </summary>
    private const string Key_PlacementObjectId = "hs_trg";
    private const string Key_DefaultOff = "dfOff";


    /// <summary>
    /// Base of the toggle rules: subclasses override Check to gate on the controller state, and
    /// Update to report once per Playing frame whether a toggle is due now.
    /// </summary>
    abstract class Checker
    {
        private const string Key_OnEnemyGroup = "on_enGp";
        private const string Key_OnEnemyGroupOffTouch = "on_enGp_off_touch";
        private const string Key_OffEnemyGroup = "off_enGp";
        private const string Key_OnTouch = "on_touch";
        private const string Key_OffTouch = "off_touch";
        private const string Key_OnTime = "on_time";
        private const string Key_OffTime = "off_time";


        public HideAndSeekController owner;

        public string Key { get; set; }


        /// <summary>
        /// Picks the subclass by key prefix and stores the full key, including any data after ':',
        /// for Setup to parse; an unknown prefix returns null and SetParam drops it.
        /// </summary>
        public static Checker Create( HideAndSeekController owner, string key )
        {
            Checker chk = null;

            // The longer on_enGp_off_touch prefix must be tested before on_enGp, since on_enGp
            // also matches it; swapping them would build the plain group checker for both.
            if( key.StartsWith( Key_OnEnemyGroupOffTouch ) )
            {
                chk = new CheckerEnemyGroupOnTouchOff();
            }
            else if( key.StartsWith( Key_OnEnemyGroup ) )
            {
                chk = new CheckerEnemyGroupOn();
            }
            else if( key.StartsWith( Key_OffEnemyGroup ) )
            {
                chk = new CheckerEnemyGroupOff();
            }
            else if( key.StartsWith( Key_OnTouch ) )
            {
                chk = new CheckerTouchOn();
            }
            else if( key.StartsWith( Key_OffTouch ) )
            {
                chk = new CheckerTouchOff();
            }
            else if ( key.StartsWith( Key_OnTime ) )
            {
                chk = new CheckTimeOn();
            }
            else if ( key.StartsWith( Key_OffTime ) )
            {
                chk = new CheckTimeOff();
            }


            if( chk != null )
            {
                chk.Key = key;
                chk.owner = owner;
            }

            return chk;

        }

        public virtual void Setup() {}
        public virtual void Destroy() {}

        public virtual void LogicChange( bool valid ){}

        protected virtual bool Check()
        {
            return false;
        }

        public virtual bool Update( float time )
        {
            return false;
        }

        public virtual void OnTriggerEnter( Collider col ){}
        public virtual void OnTriggerStay( Collider col ){}
        public virtual void OnTriggerExit( Collider col ){}
    }


    abstract class CheckerEnemyGroup : Checker
    {
        protected List<int> enemyGroupIds = new List<int>();

        /// <summary>
        /// Reads the group ids after the first colon, e.g. on_enGp:3,4 gives [3, 4]; a key without
        /// a colon or with a non-integer entry throws here.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            string[] data01 = Key.Split( ':' );
            string[] groups = data01[1].Split( ',' );

            for( int i = 0; i < groups.Count(); i++ )
            {
                enemyGroupIds.Add( int.Parse( groups[i] ) );
            }
        }
    }

    class CheckerEnemyGroupOn : CheckerEnemyGroup
    {
        /// <summary>
        /// Latched by OnPopEnemy and cleared only by LogicChange.
        /// </summary>
        private bool touchValid = false;

        public override void Destroy()
        {
            if( Singleton<StageManager>.IsValid() )
            {
                Singleton<StageManager>.I.OnPopEnemy -= OnPopEnemy;
            }

            base.Destroy();
        }

        public override void Setup()
        {
            base.Setup();

            if( Singleton<StageManager>.IsValid() )
            {
                Singleton<StageManager>.I.OnPopEnemy += OnPopEnemy;
            }
        }

        /// <summary>
        /// Active only in the default state, so this rule can move the controller away from default
        /// but never back.
        /// </summary>
        protected override bool Check()
        {
            return owner.IsDefault;
        }

        public override bool Update( float time )
        {
            return Check() && touchValid;
        }

        /// <summary>
        /// Sets the latch when a popped enemy's group id is in enemyGroupIds, ignoring pops outside
        /// the default state or once latched.
        /// </summary>
        public virtual void OnPopEnemy( Character enemy )
        {
            if( !Check() )
            {
                return;
            }
            if( touchValid ) { return; }
            for( int i = 0; i < enemyGroupIds.Count; i++ )
            {
                if( enemyGroupIds[i] == enemy.stageEnemyData.data.group )
                {
                    touchValid = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the latch, then unsubscribes after a toggle to isValid true and subscribes after
        /// a toggle to false.
        /// </summary>
        public override void LogicChange( bool valid )
        {
            touchValid = false;
            if( Singleton<StageManager>.IsValid() )
            {

                if( valid )
                {
                    //Now Valid touch dont need
                    Singleton<StageManager>.I.OnPopEnemy -= OnPopEnemy;
                }
                else
                {
                    //Not valid is will try wait for touch
                    Singleton<StageManager>.I.OnPopEnemy += OnPopEnemy;
                }
            }
        }
    }

    /// <summary>
    /// Same group rule, but pops are ignored while a non-enemy, non-helper character is inside this
    /// trigger.
    /// </summary>
    class CheckerEnemyGroupOnTouchOff : CheckerEnemyGroupOn
    {
        private List<int> touchCharaStgObjId = new List<int>( 10 );

        public override void OnPopEnemy( Character enemy )
        {
            if( IsTouchChara ) { return; }

            base.OnPopEnemy( enemy );
        }

        public override void OnTriggerEnter( Collider col )
        {
            OnTrigger( col );
        }

        public override void OnTriggerStay( Collider col )
        {
            OnTrigger( col );
        }

        public override void OnTriggerExit( Collider col )
        {
            int charaSobjId = TouchableCharaStgObjId( col );
            if( 0 < charaSobjId )
            {
                touchCharaStgObjId.Remove( charaSobjId );
            }
        }

        /// <summary>
        /// Drops ids whose stage object is gone, inactive or dead before the base check, so a
        /// character that dies or vanishes inside stops blocking without an exit event;
        /// StageManager.I is used unchecked because the controller polls only after
        /// IsValidStageState confirms it exists.
        /// </summary>
        public override bool Update( float time )
        {
            //死亡チェック
            touchCharaStgObjId.RemoveAll( id => 
            {
                var obj = Singleton<StageManager>.I.GetStageObject( id );
                return obj == null || !obj.gameObject.activeInHierarchy || obj.IsDead();
            } );

            return base.Update( time );
        }

        private bool IsTouchChara
        {
            get
            {
                return 0 < touchCharaStgObjId.Count;
            }
        }

        /// <summary>
        /// Returns -1 for colliders without a qualifying character; callers accept only ids above
        /// 0, so an id of 0 counts as no character too.
        /// </summary>
        private int TouchableCharaStgObjId( Collider col )
        {
            var chara = col.gameObject.GetComponent<Character>();
            if( chara != null && !chara.IsEnemy() && !Singleton<CharacterManager>.I.IsHelper( chara ) )
            {
                return Singleton<StageManager>.I.GetStageObjectId( chara );
            }

            return -1;
        }

        private void OnTrigger( Collider col )
        {
            int charaSobjId = TouchableCharaStgObjId( col );
            if( 0 < charaSobjId && !touchCharaStgObjId.Contains( charaSobjId ) )
            {
                touchCharaStgObjId.Add( charaSobjId );
            }
        }

        /// <summary>
        /// Forgets who was inside; characters still in the trigger are added back by the next
        /// OnTriggerStay.
        /// </summary>
        public override void LogicChange( bool valid )
        {
            touchCharaStgObjId.Clear();
            base.LogicChange( valid );
        }
    }

    class CheckerEnemyGroupOff : CheckerEnemyGroup
    {
        private HashSet<InGameManager.Enemy> enemies = new HashSet<InGameManager.Enemy>();
        protected override bool Check()
        {
            return !owner.IsDefault;
        }

        /// <summary>
        /// Stops at the first group for which GetEnemiesFromGroupForCheckEnemyNum leaves the set
        /// non-empty; with an empty group list it returns true on the first frame Check passes.
        /// </summary>
        public override bool Update( float time )
        {
            if( !Check() )
            {
                return false;
            }

            for( int i = 0; i < enemyGroupIds.Count; i++ )
            {
                Singleton<CharacterManager>.I.GetEnemiesFromGroupForCheckEnemyNum( ref enemies, enemyGroupIds[i] );
                
                //生存者がいたら処理を終わる
                if( 0 < enemies.Count )
                {
                    return false;
                }
            }

            return true;
        }

    }

    /// <summary>
    /// Latches when a non-enemy, non-helper character enters or stays while Check passes; leaving
    /// does not clear it, only LogicChange does.
    /// </summary>
    class CheckerTouch : Checker
    {
        private bool valid = false;

        public override void OnTriggerEnter( Collider col )
        {
            OnTrigger( col );
        }

        public override void OnTriggerStay( Collider col )
        {
            OnTrigger( col );
        }

        public override bool Update( float time )
        {
            return Check() && valid;
        }

        public override void LogicChange( bool valid )
        {
            this.valid = false;
        }

        private void OnTrigger( Collider col )
        {
            if( !Check() )
            {
                return;
            }

            var chara = col.gameObject.GetComponent<Character>();
            if( chara != null && !chara.IsEnemy() && !Singleton<CharacterManager>.I.IsHelper( chara ) )
            {
                valid = true;
            }
        }

    }

    class CheckerTouchOn : CheckerTouch
    {
        protected override bool Check()
        {
            return owner.IsDefault;
        }
    }

    class CheckerTouchOff : CheckerTouch
    {
        protected override bool Check()
        {
            return !owner.IsDefault;
        }
    }

    /// <summary>
    /// Counts down the seconds after the colon, e.g. on_time:5 fires after 5 s of accumulated
    /// DeltaTime3D while Check passes.
    /// </summary>
    class CheckTime : Checker
    {
        float defaultTime;
        float countDownTimer;

        public override void Setup()
        {
            base.Setup();

            string[] dataAfterColon = Key.Split( ':' );
            string timeOnVal = dataAfterColon[ 1 ];
            defaultTime = float.Parse( timeOnVal );
            countDownTimer = defaultTime;
        }

        /// <summary>
        /// Time advances only on frames where Check passes and the stage is Playing.
        /// </summary>
        public override bool Update( float time )
        {
            if( !Check() )
            {
                return false;
            }

            countDownTimer -= time;

            return countDownTimer <= 0.0f;
        }

        /// <summary>
        /// Rearms the full countdown after every toggle, so an on_time:5 and off_time:2 pair keeps
        /// the targets 5 s in the default state, then 2 s in the other, repeating.
        /// </summary>
        public override void LogicChange( bool valid )
        {
            base.LogicChange( valid );
            countDownTimer = defaultTime;
        }
    }

    class CheckTimeOn : CheckTime
    {
        protected override bool Check()
        {
            return owner.IsDefault;
        }
    }

    class CheckTimeOff : CheckTime
    {
        protected override bool Check()
        {
            return !owner.IsDefault;
        }
    }

    private bool isFirstUpdate = true;
    /// <summary>
    /// Placement ids from hs_trg tokens; the first Update resolves them into trgStgObjId, the stage
    /// object ids HideAndSeek toggles.
    /// </summary>
    private List<int> trgPlcObjId = new List<int>();
    private List<int> trgStgObjId = new List<int>();
    private bool isDefaultValid = true;
    private bool isValid = true;

    List<Checker> checkers = new List<Checker>();

    public bool IsDefaultValid { get { return isDefaultValid; } }
    public bool IsValid { get { return isValid; } }
    /// <summary>
    /// True while the targets are in their load-time state; with dfOff, isDefaultValid is false, so
    /// the state reached by the first toggle to isValid false counts as default.
    /// </summary>
    public bool IsDefault { get { return isDefaultValid == isValid; } }

    public override void SetupQuestData( InGameManager.PlacementObject data )
    {
        base.SetupQuestData( data );
        SetParam();
    }

    /// <summary>
    /// Each token is tried as the bare dfOff flag, then by its text before ':' as hs_trg, and
    /// otherwise given to Checker.Create, so checkers are polled in token order. Example:
    /// dfOff|hs_trg:7|on_time:5 starts hidden, targets placement 7 and adds one timer.
    /// </summary>
    private void SetParam()
    {
        var genData = baseData as InGameManager.PlacementObject;
        if( genData == null ){ return; }
        if( genData.generateData == null ){ return; }

        string paramStr = genData.generateData.variable;
        if( string.IsNullOrEmpty( paramStr ) ){ return; }

        string[] prms = paramStr.Split( '|' );
        for( int i = 0; i < prms.Count(); i++ )
        {
            string prmStr = prms[i];

            if( string.IsNullOrEmpty( prmStr ) ) { continue; }

            switch( prmStr )
            {
            case Key_DefaultOff:
                isDefaultValid = false;
                continue;
            }

            string[] dataBeforeColon = prmStr.Split( ':' );
            string tk = dataBeforeColon[ 0 ];
            switch( tk )
            {
            case Key_PlacementObjectId:
                string[] ids = dataBeforeColon[ 1 ].Split( ',' );
                for( int j = 0; j < ids.Count(); j++ )
                {
                    trgPlcObjId.Add( int.Parse( ids[ j ] ) );
                }
                continue;
            }

            //①何の種類かを判定しインスタンスを生成し
            //②パラメタを渡し
            //③チェッカリストに登録
            //①
            var chk = Checker.Create( this , prmStr );
            //②
            if( chk != null )
            {
                //③
                checkers.Add( chk );
            }

        }
    }

    protected override void Update()
    {
        base.Update();
        // Ids are matched only against the stage objects present on this first frame, so targets
        // added later are never toggled.
        if( isFirstUpdate )
        {
            isFirstUpdate = false;
            //PlacementId->StageObjectId
            {
                for( int i = 0; i < Singleton<StageManager>.I.stageObjects.Count; i++ )
                {
                    var plcObj = Singleton<StageManager>.I.stageObjects[i] as PlacementObject;

                    if( plcObj == null ){ continue; }
                    if( trgPlcObjId.Contains( plcObj.objectId ) )
                    {
                        trgStgObjId.Add( Singleton<StageManager>.I.GetStageObjectId( plcObj ) );
                    }
                }
            }

            for( int i = 0; i < checkers.Count; i++ )
            {
                checkers[i].Setup();
            }

            // With dfOff this first HideAndSeek hides the targets and makes IsDefault true before
            // any checker is polled.
            if( !IsDefault )
            {
                HideAndSeek();
            }
        }

        // At most one toggle per frame: the loop stops at the first checker returning true, so
        // later checkers skip Update that frame, and HideAndSeek has already reset them.
        if ( IsValidStageState() )
        {
            var delta = Singleton<TimeManager>.I.DeltaTime3D;

            for( int i = 0; i < checkers.Count; i++ )
            {
                var chk = checkers[i];
                bool isLogicChange = chk.Update( delta ); 
                if( !isLogicChange )
                {
                    continue;
                }

                HideAndSeek();
                break;
           }
        }

    }

    protected override void OnDestroy()
    {
        for( int i = 0; i < checkers.Count; i++ )
        {
            checkers[i].Destroy();
        }
        base.OnDestroy();
    }

    protected override void OnTriggerEnter( Collider collider )
    {
        if ( IsValidStageState() )
        {
            for( int i=0;i<checkers.Count;i++)
            {
                checkers[i].OnTriggerEnter( collider );
            }
        }
    }

    void OnTriggerStay( Collider collider )
    {
        if ( IsValidStageState() )
        {
            for( int i=0;i<checkers.Count;i++)
            {
                checkers[i].OnTriggerStay( collider );
            }
        }
    }

    void OnTriggerExit( Collider collider )
    {
        if ( IsValidStageState() )
        {
            for( int i=0;i<checkers.Count;i++)
            {
                checkers[i].OnTriggerExit( collider );
            }
        }
    }


    /// <summary>
    /// Flips isValid, applies it to each target and its minimap mark, skipping ids that no longer
    /// resolve to a PlacementObject, then passes the new value to every checker's LogicChange.
    /// </summary>
    protected void HideAndSeek()
    {
        isValid = !isValid;
        for( int i = 0; i < trgStgObjId.Count; i++ )
        {
            var plcObj = Singleton<StageManager>.I.GetStageObject( trgStgObjId[i] ) as PlacementObject;

            if( plcObj == null )
            {
                continue;
            }

            plcObj.gameObject.SetActive( isValid );
            Singleton<InGameManager>.I.InGameUI.MiniMap.SetMarkVisible( plcObj, isValid );
        }

        for( int i = 0; i < checkers.Count; i++ )
        {
            checkers[i].LogicChange( isValid );
        }
    }

    /// <summary>
    /// True only when the StageManager exists and is Playing; gates both checker polling and
    /// trigger forwarding.
    /// </summary>
    private bool IsValidStageState()
    {
        if ( !Singleton<StageManager>.IsValid() ) { return false; }
        StageManager.StateID state = Singleton<StageManager>.I.GetStageStateId();
        switch( state )
        {
        case StageManager.StateID.Playing:
            return true;
        }
        
        return false;
    }
}
