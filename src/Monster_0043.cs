/*
 * A low monster whose walk and run speeds come from its data speed, whose move-to-position
 * requests carry a random move time, and whose poison statuses are strengthened before reaching
 * the base class.
 */
using UnityEngine;

// 不良隊ねずみ: ->0015-ねずみ ベースを変更
public class Monster_0043 : LowMonster
{
	public Monster_0043() : base()
	{
	}

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

	// doAction処理を省略.
	public override float GetWalkSpeed()
	{
		float speed = 1.0f;
		if (null != monsterData)
		{
			speed = monsterData.speed;
		}
		// With no monsterData the base speed is 1.0, so walk returns 0.5 × MoveSpeedCoefficient.
		// For example, speed 4 with coefficient 1 gives 2.0.
		return speed * 0.5f * MoveSpeedCoefficient;
	}
	
	// doAction処理を省略.
	public override float GetRunSpeed()
	{
		float speed = 1.0f;
		if (null != monsterData)
		{
			speed = monsterData.speed;
		}
		// Run is four times walk for the same inputs: speed 4 with coefficient 1 gives 8.0.
		return speed * 2.0f * MoveSpeedCoefficient;
	}
    
    /// <summary>
    /// 指定した座標に移動する。
    /// ステートは自動的に切り替わる。
    /// </summary>
    /// <param name="targetPosition">目標座標</param>
    public override CharacterStateMoveToPos MovePos( Vector3 targetPosition, bool use_path_find, bool forcedRun )
    {
        // 移動ステートに切り替える。
        var next_state = new CharacterStateMoveToPos( this );
        next_state.goalPosition = targetPosition;
        next_state.IsUsePathFinding = use_path_find;
        next_state.IsForcedRun = forcedRun;
        // Each request gets its own duration between 2 and 4 seconds.
        next_state.MoveTime = Random.Range( 2.0f, 4.0f ); // 移動時間を要求.
        // Setting the state puts the character into moving at once. The same state object is
        // returned so callers can read or adjust it.
        this.StateContext.SetState( next_state );

        return next_state;
    }
    
    // ステータス処理の変更.
	public override CharacterStatus AddStatus(CharacterStatus status)
	{
		// 通常ねずみに合わせて、毒のダメージを10(倍)にする.
		if (status is CharacterStatusPoison)
		{
			CharacterStatusPoison poison = status as CharacterStatusPoison;
			// The rate is written onto the incoming status object itself before it is passed to
			// the base class.
			poison.DamageRate = 10.0f;
		}
		
		// 基底クラス処理.
		return base.AddStatus (status);
	}
}
