/*
 * Drives a moving floor through a list of MoveFloorTarget stage objects. Setup parses a
 * '|'-separated variable string into Param, resets progress and picks the next-index rule for
 * Once, Repeat or Round. StartMove then begins the first leg. Update runs a Move and Wait cycle:
 * Move interpolates the position over distance divided by speed, and on arrival the next leg is
 * prepared so that Wait can turn the rotate target toward it. When auto-move is off, Wait ends in
 * Idle until ResumeMove, and running out of targets ends in Stop. IsPenetrateCollider separately
 * tests whether a player stands well inside the floor's horizontal bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 移動する床のMonobehaviourのコンポーネント
/// </summary>
public class PlacementObjComp_Move : MonoBehaviour
{
    ///////////////////////////////////////////////////////////// define
	 		
	///////////////////////////////////////////////////////////// delegate
	
	///////////////////////////////////////////////////////////// const
	/// <summary> AnimatorパラメータのMove名 </summary>
	private const string ANIMATOR_PARAM_NAME_MOVE = "Move";

    /// <summary> 移動床のステータスパラメータ変数読み取り用のName一覧 </summary>
    private const string VARIABLE_PARAM_NAME_WAITTIME = "wt";       //待機時間（単位:秒）
    /// <summary>
    /// wt is in whole seconds while wtf is in hundredths, so wtf:150 gives 1.5 seconds. The same
    /// split holds for s and sf, so sf:250 gives speed 2.5.
    /// </summary>
    private const string VARIABLE_PARAM_NAME_WAITTIME_F = "wtf";    //待機時間（単位:1/100秒）
    private const string VARIABLE_PARAM_NAME_SPEED = "s";           //移動スピード
    private const string VARIABLE_PARAM_NAME_SPEED_F = "sf";        //移動スピード（1/100単位）
    private const string VARIABLE_PARAM_NAME_TYPE = "t";            //移動方法
    /// <summary>
    /// auto and r count as true only for the value 1. Any other integer sets them false.
    /// </summary>
    private const string VARIABLE_PARAM_NAME_AUTOMOVE = "auto";     //自動で移動するかどうかのフラグ
    private const string VARIABLE_PARAM_NAME_ROTATE = "r";         //ターゲットを向いて回転を行うかどうかのフラグ
    /// <summary>
    /// ids and idsf both append to the same targetIds list, so giving both joins their ids in the
    /// order they appear.
    /// </summary>
    private const string VARIABLE_PARAM_NAME_IDS = "ids";           //ターゲットとなるオブジェクトをカンマ区切りで複数設定。IDを指定で任意のオブジェクトを狙える
    private const string VARIABLE_PARAM_NAME_IDS_FIX = "idsf";           //ターゲットとなるオブジェクトを「_」区切りで複数設定。IDを指定で任意のオブジェクトを狙える

	///////////////////////////////////////////////////////////// static
	
	///////////////////////////////////////////////////////////// variable
	/// <summary> 初期パラメータ </summary>
    private Param m_InitParam = new Param();

	/// <summary> 前回のターゲットの位置 </summary>
    private Vector3 m_LastTargetPos;
	/// <summary> 次のターゲットの位置 </summary>
	private Vector3 m_NextTargetPos;

	/// <summary> 前回のターゲットの向き </summary>
	private Quaternion m_LastRot;
	/// <summary> 次のターゲットの向き </summary>
	private Quaternion m_NextRot;

	/// <summary> 目的地の配列を走査するindex </summary>
	private int m_CurrentTargetIndex;

	/// <summary> 移動してる時間 </summary>
	private float m_MoveTimer;
	/// <summary> 待機してる時間 </summary>
	private float m_WaitTimer;
	/// <summary> 目的地までの移動時間 </summary>
	private float m_MoveTime;
	/// <summary> 目的地にたどり着いた時待機する時間 </summary>
	private float m_WaitTime;

	/// <summary> 往復フラグ </summary>
	private bool m_IsRepeatReturn;

	/// <summary> 現在のステート </summary>
	private State m_State;

	/// <summary> 移動させる本体 </summary>
	private Transform m_Target;
	/// <summary> 次のターゲットのindexを得るデリゲート </summary>
	private Func<int> GetNextTargetIndex;
	/// <summary> 回転させるオブジェクト </summary>
	private Transform m_RotateTarget;
	/// <summary>Animator</summary>
	private Animator m_Animator;

	/// <summary> 移動床の状態 </summary>
	public enum State
	{
	    Idle,
	    Move,
	    Wait,
	    /// <summary>
	    /// Stop is reached through EndMove. Update does nothing in Idle or Stop.
	    /// </summary>
	    Stop,
	    Max,
	}
	
	/// <summary> 移動方法 </summary>
	public enum MoveType
	{
		Once,		// 目的地を移動したら後はそこにとどまる
		Repeat,		// 目的地を往復する
		Round,		// 目的地をループする
		Max,
	}

	/// <summary> パラメータ群 </summary>
	public class Param
	{
		public float waitTime;                      //待機時間
		public float speed;                         //スピード
		public bool rotateToNextTarget;             //回転するかどうか
		public bool autoMoveToNextTarget;           //自動で移動を行うかどうか
		public MoveType type;						//移動タイプ
	    public List<int> targetIds;                 //ターゲット

	    public Param()
	    {
			// These defaults apply when a key is missing or fails to parse: a 1 second wait, speed
			// 1, rotation and auto-move on, Once, and no targets.
			waitTime = 1.0f;
			speed = 1.0f;
			rotateToNextTarget = true;
			autoMoveToNextTarget = true;
		    type = MoveType.Once;
		    targetIds = new List<int>();
	    }
	}
	
	///////////////////////////////////////////////////////////// function
	/// <summary>
	/// ステータスセットアップ
	/// </summary>
	/// <param name="variable"></param>
	public void Setup( string variable, Transform moveTarget, Transform rotateTarget = null,Animator animator = null)
	{
	    // Setup must run before StartMove. It resets progress but keeps an earlier rotate target
	    // or animator when null is passed for them.
	    m_InitParam = GetParam( variable );
		m_Target = moveTarget;
		if( rotateTarget != null )
		    m_RotateTarget = rotateTarget;
        if( animator != null )
            m_Animator = animator;
		m_LastTargetPos = m_NextTargetPos = Vector3.zero;
		m_LastRot = m_NextRot = Quaternion.identity;
		m_CurrentTargetIndex = 0;
		m_MoveTimer = m_WaitTimer = 0.0f;
		m_IsRepeatReturn = false;
	    m_WaitTime = m_InitParam.waitTime;
		m_State = State.Idle;
		// A type outside these three leaves GetNextTargetIndex as it was, which is null on the
		// first setup. GetNextTarget then returns null, and the floor stops after its first leg.
		switch( m_InitParam.type )
		{
			case MoveType.Once :
				GetNextTargetIndex = GetNextTargetIndex_Once;
				break;
			case MoveType.Repeat :
				GetNextTargetIndex = GetNextTargetIndex_Repeat;
				break;
			case MoveType.Round :
				GetNextTargetIndex = GetNextTargetIndex_Round;
				break;
		}
	}

    /// <summary>
    /// variableをパースしてパラメータを取得する
    /// </summary>
    /// <returns>The parameters.</returns>
    private Param GetParam( string variable )
    {
        Param param = new Param();

        string[] paramInfo = variable.Split( '|' );

        // The first '|' piece is never read because the loop starts at 1, and empty pieces are
        // skipped. Unknown keys and values that fail int.TryParse leave the defaults. Example:
        // x|t:1|ids:10,11,12|wtf:50 gives Repeat over targets 10, 11 and 12 with a 0.5 second
        // wait.
        for( int i = 1; i < paramInfo.Length; ++i )
        {
            string p = paramInfo[i];
            if( string.IsNullOrEmpty( p ) )
            {
                continue;
            }
            
            string[] data = p.Split( ':' );
           
            int value = 0;
            string key = data[0];
           
            string word = data[1];
            switch( key )
            {
                case VARIABLE_PARAM_NAME_WAITTIME:      //wt
                    if( int.TryParse( word, out value ) )
                    {
                        param.waitTime = value;
                    }
                    break;
                case VARIABLE_PARAM_NAME_WAITTIME_F:    //wtf
                    if( int.TryParse( word, out value ) )
                    {
                        param.waitTime = value * 0.01f;
                    }
                    break;
                case VARIABLE_PARAM_NAME_SPEED:         //s
                    if( int.TryParse( word, out value ) )
                    {
                        param.speed = value;
                    }
                    break;
                case VARIABLE_PARAM_NAME_SPEED_F:       //sf
                    if( int.TryParse( word, out value ) )
                    {
                        param.speed = value * 0.01f;
                    }
                    break;
				case VARIABLE_PARAM_NAME_TYPE:			//t
					if( int.TryParse( word, out value ) )
					{
						// Any integer is cast here, including values outside Once, Repeat and
						// Round. Setup assigns no rule for those values.
						param.type = (MoveType)value;
					}
					break;
                case VARIABLE_PARAM_NAME_AUTOMOVE:      //auto
                    if( int.TryParse( word, out value) )
                    {
                        param.autoMoveToNextTarget = value == 1;
                    }
                    break;
                case VARIABLE_PARAM_NAME_ROTATE:       //r
                    if( int.TryParse( word, out value) )
                    {
                        param.rotateToNextTarget = value == 1;
                    }
                    break;
                case VARIABLE_PARAM_NAME_IDS:           //ids
                    {
                        string[] splittedIds = word.Split( ',' );
                        for( int idCountFromInit = 0; idCountFromInit < splittedIds.Length; ++idCountFromInit )
                        {
                            if( int.TryParse( splittedIds[idCountFromInit], out value ) )
                            {
                                param.targetIds.Add( value );
                            }
                        }
                    }
                    break;

                case VARIABLE_PARAM_NAME_IDS_FIX:       //idsf
                    {
                        string[] splittedIds = word.Split( '_' );
                        for( int idCount = 0; idCount < splittedIds.Length; ++idCount )
                        {
                            if( int.TryParse( splittedIds[idCount], out value ) )
                            {
                                param.targetIds.Add( value );
                            }
                        }
                    }
                    break;
            }
        }

        return param;
    }

	/// <summary>
	/// 移動開始
	/// </summary>
	public void StartMove()
	{
        //指定したタグの数より走査用index大きかったらだめ
		if( m_CurrentTargetIndex >= m_InitParam.targetIds.Count ) 
		{
			// After a Once run ends, m_CurrentTargetIndex equals the target count, so a later
			// StartMove returns here without change. An empty target list returns here too.
			return;
		}

        //ターゲットを取得する
	    var targetObj = GetTargetObj( m_InitParam.targetIds[ m_CurrentTargetIndex ] );
        //ターゲットが有効だったら
		if( targetObj != null && m_Target != null )
		{
			m_State = State.Move;
            //次のターゲットに進む
			SetupForNextTarget( targetObj );
		}
        //ターゲットは無効 -> 終了
        else
        {
            // If the target is not found in StageManager, or no move target was given, the floor
            // goes straight to Stop.
            EndMove();
        }
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// Only Move and Wait advance anything. Idle and Stop stay as they are until StartMove,
		// ResumeMove or EndMove change the state.
		switch( m_State )
		{
			case State.Move :
				Move();
				break;
			case State.Wait :
				Wait();
				break;
		}
	}

	/// <summary>
	/// 移動する
	/// </summary>
	private void Move()
	{
		m_MoveTimer += Singleton<TimeManager>.I.DeltaTime3D ;
		if( m_MoveTimer < m_MoveTime )
		{
			// Example: a distance of 6 at speed 2 gives an m_MoveTime of 3, so after 1.5 seconds
			// the floor sits halfway between the two points.
			float delta = m_MoveTimer/m_MoveTime;
			m_Target.position = Vector3.Lerp( m_LastTargetPos, m_NextTargetPos, delta );
		}
		else
		{
			// 移動床の状態が移動から待機に映る
			m_State = State.Wait;
			m_MoveTimer = 0.0f;
            if (m_Animator != null)
                m_Animator.SetBool( ANIMATOR_PARAM_NAME_MOVE, false );

            //次の目的地
			var target = GetNextTarget();
            //目的地に到着
			if( target != null && m_Target != null )
			{
				SetupForNextTarget( target );
			}
            //目的地不明
            else
            {
                EndMove();
            }
		}
	}

	/// <summary>
	/// 待機する
	/// </summary>
	private void Wait()
	{
		m_WaitTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if( m_WaitTimer < m_WaitTime )
		{
			// 回転用のオブジェクトがあって回転フラグが立っていたら
			if( m_InitParam.rotateToNextTarget && m_RotateTarget != null )
			{
				// The turn is spread over the whole wait. Example: with a 2 second wait, the floor
				// is half turned after 1 second.
				float delta = m_WaitTimer/m_WaitTime;
				m_RotateTarget.rotation = Quaternion.Lerp( m_LastRot, m_NextRot, delta );
			}
		}
		else
		{
			// With auto-move off, the floor rests in Idle with the next leg already prepared, and
			// ResumeMove carries on with that leg.
			m_State = ( m_InitParam.autoMoveToNextTarget ? State.Move : State.Idle );
			m_WaitTimer = 0.0f;

			// ステータスが移動中になったら
			if( m_Animator != null && m_State == State.Move )
			{
				m_Animator.SetBool( ANIMATOR_PARAM_NAME_MOVE, true );
			}
		}
	}

	/// <summary>
	/// 次のターゲットへの情報をセットアップ
	/// </summary>
	/// <param name="target"></param>
	private void SetupForNextTarget( MoveFloorTarget target )
	{
		// 今のスクリプトの地面のpositionの記録
		m_LastTargetPos    = m_Target.position;
		// 目的地では高さyを固定する -> 死に戻り回避
		m_NextTargetPos    = new Vector3( target.myTransform.position.x, m_Target.position.y, target.myTransform.position.z );
		// Leg time is distance divided by speed. A zero distance gives zero time, so Move finishes
		// on its next frame.
		m_MoveTime         = Vector3.Distance( m_LastTargetPos, m_NextTargetPos )/m_InitParam.speed;
		// A target WaitTime above zero overrides the wait from the parameters.
		m_WaitTime         = ( target.WaitTime > 0.0f ? target.WaitTime : m_InitParam.waitTime );

		if( m_InitParam.rotateToNextTarget && m_RotateTarget != null )
		{
			m_LastRot = m_RotateTarget.rotation;
			m_NextRot = Quaternion.LookRotation( m_NextTargetPos - m_LastTargetPos );
			// Zeroing x and z keeps only the y and w parts, so the turn performed during Wait
			// stays about the vertical axis.
			m_LastRot.x = m_NextRot.x = m_LastRot.z = m_NextRot.z = 0.0f;
		}
		// Both timers restart, so Move and Wait begin from zero for the new leg.
		m_MoveTimer = m_WaitTimer = 0.0f;
	}

	/// <summary>
	/// 次の目的地取得
	/// </summary>
	private MoveFloorTarget GetNextTarget()
	{
		int count = m_InitParam.targetIds.Count;
		int next = -1;
		if( GetNextTargetIndex != null )
			next = GetNextTargetIndex();
		// The index is stored even when it is out of range. That is why StartMove refuses to
		// restart a finished Once run.
		m_CurrentTargetIndex = next;
        //目的地の範囲を超えてたら -> 処理終了
		if( next < 0 || next > count - 1 )
		{
			return null;
		}

	    return GetTargetObj( m_InitParam.targetIds[ next ] );//目的地取得
	}

	/// <summary>
	/// 次の目的地を取得(最後まで移動して終了)
	/// </summary>
	/// <returns></returns>
	private int GetNextTargetIndex_Once()
	{
		// Once only steps forward, so past the last target GetNextTarget returns null and the
		// floor stops there.
		int next = m_CurrentTargetIndex + 1;
		return next;
	}

	/// <summary>
	/// 次の目的地を取得(端の目的地で折り返す)
	/// </summary>
	/// <returns></returns>
	private int GetNextTargetIndex_Repeat()
	{
		int count = m_InitParam.targetIds.Count;
		// Repeat bounces at the ends: with three targets the indices run 0, 1, 2, 1, 0, 1, 2. With
		// a single target, next becomes -1 and the floor stops.
		int next = ( !m_IsRepeatReturn ? m_CurrentTargetIndex + 1 : m_CurrentTargetIndex - 1 );
		if( next > count - 1 )
		{
			m_IsRepeatReturn = true;
			next = count - 2;
		}
		else if( next < 0 )
		{
			m_IsRepeatReturn = false;
			next = 1;
		}
		return next;
	}

    /// <summary>
    /// 次の目的地を取得(コースをループする)
    /// </summary>
    /// <returns></returns>
    private int GetNextTargetIndex_Round()
    {
        var count = m_InitParam.targetIds.Count;
        var next = m_CurrentTargetIndex + 1;
        //目的地が存在していない -> 最初の目的地から開始
        if( next > count - 1 )
        {
            // Round wraps back to the first target: with three targets the indices run 0, 1, 2, 0,
            // 1.
            next = 0;
        }
        return next;
    }

	/// <summary>
	/// idから本体を取ってくる
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	private MoveFloorTarget GetTargetObj( int id )
	{
		MoveFloorTarget targetObj = null;

		if( Singleton<StageManager>.I == null )
		{
			return null;
		}

		// This is a linear scan over all stage objects. The first MoveFloorTarget with a matching
		// objectId is returned, and null means there was no match.
		for( int i = 0; i < Singleton<StageManager>.I.stageObjects.Count; i++ )
		{
			PlacementObject p = ( Singleton<StageManager>.I.stageObjects[i] as PlacementObject );
			MoveFloorTarget candidate = ( p as MoveFloorTarget );
			if( candidate != null && candidate.objectId == id )
			{
				targetObj = candidate;
				break;
			}
		}
		return targetObj;
	}

	/// <summary>
	/// 移動を開始する
	/// </summary>
	public void ResumeMove()
	{
		if( m_Animator != null )
		{
			m_Animator.SetBool( ANIMATOR_PARAM_NAME_MOVE, true );
		}
		// ResumeMove resets no timer or target, so it continues the leg that is already set up.
		m_State = State.Move;
	}

	/// <summary>
	/// 移動を終了する
	/// </summary>
	public void EndMove()
	{
		if( m_Animator != null )
		{
			m_Animator.SetBool( ANIMATOR_PARAM_NAME_MOVE, false );
		}
		m_State = State.Stop;
	}

	#region Colliderがめり込んでいるか判定する関数
	/// <summary>
	/// Colliderがめり込んでいるか判定する
	/// </summary>
	/// <param name="myCollider"></param>
	/// <param name="playerCollider"></param>
	/// <returns></returns>
	public bool IsPenetrateCollider( Collider myCollider, Collider playerCollider, CharacterPushListener pushListener )
	{
		// 前提条件をクリアしているか判定
		if( !IsPenetrateColliderSize( myCollider, playerCollider ) )
		{
			// The player must be smaller than the floor in both horizontal directions before any
			// distance is tested.
			return false;
		}

		float maxRadius;
		// maxRadius is half the larger of the floor's x and z sizes. Example: a 4 by 6 floor gives
		// 3, so a player counts as inside when horizontally within 3 units of the floor's bounds
		// center.
		maxRadius = ( myCollider.bounds.size.x < myCollider.bounds.size.z )? ( myCollider.bounds.size.z * 0.5f ) : ( myCollider.bounds.size.x * 0.5f );

		return ( getCenterDistanceSqr( myCollider, pushListener ) < ( maxRadius * maxRadius ) );
	}

	/// <summary>
	/// Colliderがめり込んでいるか判定する関数の前提条件
	/// </summary>
	/// <returns></returns>
	private bool IsPenetrateColliderSize( Collider myCollider, Collider playerCollider )
	{
		float subjectRadius;
		// The player's larger horizontal bound size is compared in full against both floor sizes.
		// Example: a player 1 unit wide passes on a 4 by 6 floor.
		subjectRadius = ( playerCollider.bounds.size.x < playerCollider.bounds.size.z )? playerCollider.bounds.size.z : playerCollider.bounds.size.x;

		return subjectRadius < myCollider.bounds.size.x && subjectRadius < myCollider.bounds.size.z;
	}

	/// <summary>
	/// Colliderがめり込んでいるか判定する関数のサブメソッド　オブジェクト間の距離を求める
	/// </summary>
	/// <param name="myCollider"></param>
	/// <param name="pushListener"></param>
	/// <returns></returns>
	private float getCenterDistanceSqr( Collider myCollider, CharacterPushListener pushListener )
	{
		Vector3 playerColliderPos = Vector3.zero;
		// The player's transform position is measured, not its collider; without a Player
		// component the origin is used. Heights are zeroed, so only x and z count. Example: a
		// player at (1,0,2) and a center at (0,5,0) give 5.
		Player player = pushListener.parentChara.gameObject.GetComponent<Player>();
		if( player != null )
			playerColliderPos = player.transform.position;
		playerColliderPos.y = 0;

		Vector3 myColliderPos = myCollider.bounds.center;
		myColliderPos.y = 0;

		return ( playerColliderPos - myColliderPos ).sqrMagnitude;
	}
	#endregion
}
