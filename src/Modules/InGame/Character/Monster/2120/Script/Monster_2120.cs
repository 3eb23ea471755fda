/*
 * Extends Monster_2067 with parameters that the set-up methods below write: hand speed
 * multipliers, a randomly chosen gravity-field id, a hado count and a down-motion flag.
 * SetIntParam and SetBoolParam are the write path for all of them. Outside coop they set the value
 * locally. In coop only the room owner sets it and broadcasts the key and value in a packet, and
 * other clients change nothing here. IsSpeedUpHand, the hand speed getters, PlayMotionIdle and
 * ShootImpl then read the stored values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Monster_2120 : Monster_2067
{
    private const string PARAM_KEY_ENABLE_GRAVITY_FIELD_ID = "ParameterKey_EnableGravityFieldId";
    private const string PARAM_KEY_HADO_COUNT = "ParameterKey_HadoCount";
    private const string PARAM_KEY_ONCE_DOWN_RECOVERY = "ParameterKey_OnceDownRecovery";        // 一度ダウンしていたらtrue
    private const string PARAM_KEY_HAND_SPEED_UP_ATK_SPEED = "ParameterKey_HandSpeedUpAtkSpeed"; // 左右速度変化(攻撃速度)
    private const string PARAM_KEY_HAND_SPEED_UP_MOVE_SPEED = "ParameterKey_HandSpeedUpMoveSpeed"; // 左右速度変化(移動速度)
    private const string PARAM_KEY_PLAY_DOWM_MOTION = "ParameterKey_PlayDownMotion";            // ダウンモーションを再生中or不能演出中
    
    private const string COUNTDOWN_TIMER_07_COOL_TIME = "07_CountDownTimer";                    // 一定確率で転倒複合技になるスキルのクールタイム

    /// <summary>
    /// Shot id, taken from the second shot argument, that marks a gravity-field bullet.
    /// </summary>
    private const int BULLET_TYPE_GRAVITY_FIELD = 1656;    // 重力場に使われてるタイプ

    // --------------------------------
    // 重力弾についての内部パラメータ
    // --------------------------------
    private int m_CurrentGravityFieldShotId;

    // --------------------------------
    // 計算するために参照する値
    // --------------------------------
    public bool IsSpeedUpHand() { return !this.GetParameter<bool>( PARAM_KEY_ONCE_DOWN_RECOVERY ); }
    /// <summary>
    /// Stored in thousandths: 1500 gives 1.5, and 1000 gives 1.0.
    /// </summary>
    public float GetHandSpeedUpAtkSpeed() { return this.GetParameter<int>( PARAM_KEY_HAND_SPEED_UP_ATK_SPEED ) / 1000f; }
    public float GetHandSpeedUpMoveSpeed() { return this.GetParameter<int>( PARAM_KEY_HAND_SPEED_UP_MOVE_SPEED ) / 1000f; }

    override protected void Start()
    {
        base.Start();

        // Clears the down-motion flag after base start-up; on a coop client that isn't room owner,
        // SetBoolParam leaves it unchanged.
        SetPlayDownMotionFlag( false );
    }

    public override void PlayMotionIdle()
    {
        // While the down motion or disabled sequence plays, idle requests are ignored so they
        // don't cut it off.
        if ( this.GetParameter<bool>( PARAM_KEY_PLAY_DOWM_MOTION ) )
        {
            return;
        }

        // Motion 0 is cross-faded directly instead of through the base idle.
        currentAnimationName = GetMotionName( 0 );
        Motion.CrossFade( this.animation, currentAnimationName );
    }

    override protected bool IsRightHand( Character enemy )
    {
        // Only a Monster_2121 counts as the right hand.
        return ( enemy as Monster_2121 ) != null;
    }

    // ダメージ出来るか
    override protected bool IsDamageableState( GameObject hitObj, AttackCollision ac )
    {
        if ( !IsHitMode() )
        {
            return false;
        }

        return base.IsDamageableState( hitObj, ac );
    }

    override protected BulletController ShootImpl( object[] args )
    {
        // 弾を取得
        int shotID = (int)args[ 1 ];

        // 重力弾の場合は、有効な場合のみシュート
        if ( ( shotID == BULLET_TYPE_GRAVITY_FIELD ) && ( this.m_CurrentGravityFieldShotId != this.GetParameter<int>( PARAM_KEY_ENABLE_GRAVITY_FIELD_ID ) ) )
        {
            return null;
        }

        return base.ShootImpl( args );
    }

    public override void SetTargetable( bool enable )
    {
        // Skips base when the state already matches.
        if ( this.IsTargetable == enable )
        {
            return;
        }

        base.SetTargetable( enable );
    }

    /************************************************************************/
    /* IL用設定メソッドここから
    /************************************************************************/
    /// <summary>
    /// 重力場のIDを上書き
    /// </summary>
    /// <param name="id"></param>
    protected void SetGravityFieldShotId( int id )
    {
        this.m_CurrentGravityFieldShotId = id;
    }

    /// <summary>
    /// パラメータ初期化
    /// </summary>
    protected void InitializeParams()
    {
        // AIフラグの初期化
        EnemyAIController controller = this.controller as EnemyAIController;
        // The cool-time timer is added at 0 only when missing, so a repeated call keeps its
        // running value.
        if ( controller != null )
        {
            AIRuntimeController runtime_controller = controller.aiRuntimeController;
            if ( ( runtime_controller != null ) && ( !runtime_controller.timers.ContainsKey( COUNTDOWN_TIMER_07_COOL_TIME ) ) ) 
            {
                runtime_controller.timers.Add( COUNTDOWN_TIMER_07_COOL_TIME, 0f );
            }
        }
        
        // 一度ダウンしていたら、再びダウンしてしまうと回復演出のとき腕部分が動いてしまうため
        if ( !this.IsParameter<bool>( PARAM_KEY_ONCE_DOWN_RECOVERY ) )
        {
            // Set only when IsParameter reports false; once it is true, IsSpeedUpHand returns
            // false.
            SetBoolParam( PARAM_KEY_ONCE_DOWN_RECOVERY, true );
        }
    }

    /// <summary>
    /// 速報化の初期化
    /// </summary>
    /// <param name="val"> 1000で1倍 </param>
    protected void InitializeHandSpeedUpAtkSpeed( int val )
    {
        SetIntParam( PARAM_KEY_HAND_SPEED_UP_ATK_SPEED, val );
    }

    /// <summary>
    /// 速度化の初期化
    /// </summary>
    /// <param name="val"> 1000で1倍 </param>
    protected void InitializeHandSpeedUpMoveSpeed( int val )
    {
        SetIntParam( PARAM_KEY_HAND_SPEED_UP_MOVE_SPEED, val );
    }

    /// <summary>
    /// 重力場のID
    /// </summary>
    /// <param name="maxIndex"></param>
    protected void InitializeGravityFieldId( int maxIndex )
    {
        // Unity's integer Random.Range excludes the max, so maxIndex 3 yields 0, 1 or 2.
        SetIntParam( PARAM_KEY_ENABLE_GRAVITY_FIELD_ID, UnityEngine.Random.Range( 0, maxIndex ) );
    }

    /// <summary>
    /// 補助具を呼ぶ回数
    /// </summary>
    /// <param name="str"></param>
    protected void InitializeHadoCount( string str )
    {
        // Expects "min:max": "2:5" gives Range(2, 6), so 2 to 5. Any other shape, or a part that
        // fails to parse, leaves that bound at 0, so "abc" yields Range(0, 1), which is always 0.
        string[] splitData = str.Split( ':' );
        int min = 0;
        int max = 0;
        if ( splitData.Length == 2 )
        {
            int.TryParse( splitData[ 0 ], out min );
            int.TryParse( splitData[ 1 ], out max );
        }
        SetIntParam( PARAM_KEY_HADO_COUNT, UnityEngine.Random.Range( min, max + 1 ) ); // +1しないと最大値がとれない
    }

    /// <summary>
    /// 補助具を呼ぶ回数の検知
    /// </summary>
    protected void CountDownHadoCount()
    {
        // Decrements only an existing parameter, through SetIntParam, so coop non-owners don't
        // change it.
        if ( this.IsParameter<int>( PARAM_KEY_HADO_COUNT ) )
        {
            int count = this.GetParameter<int>( PARAM_KEY_HADO_COUNT );
            SetIntParam( PARAM_KEY_HADO_COUNT, count - 1 ); 
        }
    }

    /// <summary>
    /// ダウンモーション再生中かのフラグを立てる
    /// </summary>
    /// <param name="flg"></param>
    protected void SetPlayDownMotionFlag( bool flg )
    {
        SetBoolParam( PARAM_KEY_PLAY_DOWM_MOTION, flg );
    }

    //################################################# ここから共通関数 #################################################//
    /// <summary>
    /// こっちがSetParameterを呼ぶ機能的な方
    /// 各キーが設定されていないとダメなので、それぞれの子クラスで初期化（仮で子クラスのみなってます）
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    protected void SetIntParam( string key, int value )
    {
        // In coop the room owner both sets and broadcasts, and non-owners do nothing.
        if ( CoopManager.IsSynchronize )
        {
            // 協力プレイ時はルームオーナーの敵が管理
            if ( Singleton<CoopManager>.I.IsRoomOwner() )
            {
                this.SetParameter<int>( key, value );
                SendIntParam( key, value );
            }
        }
        else
        {
            // 協力プレイ時以外は無条件で行う
            this.SetParameter<int>( key, value );
        }
    }

    /// <summary>
    /// こっちが協力プレイ用のByte配列を送信する物
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    protected void SendIntParam( string key, int value )
    {
        Coop_Model_MonsterParameterInt monster_parameter = new Coop_Model_MonsterParameterInt();
        // The receiver finds the target by this object's stage object id.
        monster_parameter.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
        monster_parameter.Key = key;
        monster_parameter.IntegerValue = value;

        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterInt>( monster_parameter );
    }

    /// <summary>
    /// こっちがSetParameterを呼ぶ機能的な方
    /// 各キーが設定されていないとダメなので、それぞれの子クラスで初期化（仮で子クラスのみなってます）
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    protected void SetBoolParam( string key, bool value )
    {
        if ( CoopManager.IsSynchronize )
        {
            // 協力プレイ時はルームオーナーの敵が管理
            if ( Singleton<CoopManager>.I.IsRoomOwner() )
            {
                this.SetParameter<bool>( key, value );
                SendBoolParam( key, value );
            }
        }
        else
        {
            // 協力プレイ時以外は無条件で行う
            this.SetParameter<bool>( key, value );
        }
    }

    /// <summary>
    /// こっちが協力プレイ用のByte配列を送信する物
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    protected void SendBoolParam( string key, bool value )
    {
        Coop_Model_MonsterParameterBool monster_parameter = new Coop_Model_MonsterParameterBool();
        monster_parameter.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
        monster_parameter.Key = key;
        monster_parameter.BoolValue = value;

        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterBool>( monster_parameter );
    }

}
