/*
 * Runs a lightning strike hazard as a three-state loop driven by Update. It first waits a random
 * time in GENERATE_WAIT, then stays in SET_TARGET_WAIT until a caller, which can poll
 * IsSetTargetWait, calls SetTarget. SetTarget moves the bolt to a random point in a ring around a
 * position and enters FALL_WAIT, which shows the warning circle. After a random fall delay it
 * creates an effect, a sound and a box attack collision, then returns to GENERATE_WAIT. Initialize
 * stores the parameters and builds the hidden warning circle. Entering GENERATE_WAIT or FALL_WAIT,
 * and calling SetTarget, all read those parameters.
 */
using UnityEngine;

public class Thunderbolt : PlacementObject
{
    // 初期化パラメータ
    public class InitParam
    {
        /// <summary>
        /// Each Min/Max pair is passed to Random.Range, so every cycle draws a fresh value between
        /// them.
        /// </summary>
        public float generateTimeMin;	// 発生待機時間MIN
        public float generateTimeMax;	// 発生待機時間MAX
        public float fallTimeMin;		// 落下待機時間MIN
        public float fallTimeMax;		// 落下待機時間MAX
        public float fallAreaMin;		// 落下範囲MIN
        public float fallAreaMax;		// 落下範囲MAX
        public int defaultAtk;			// 攻撃力
        public int atkId;				// 攻撃ID
        public int effectId;			// 演出IDs
        public int teamId;				// チームID
        public string seName;			// SE名

        public InitParam()
        {
            Init();
        }

        public void Init()
        {
            generateTimeMin = 0.0f;
            generateTimeMax = 0.0f;
            fallTimeMin = 0.0f;
            fallTimeMax = 0.0f;
            fallAreaMin = 0.0f;
            fallAreaMax = 0.0f;
            defaultAtk = 0;
            atkId = 0;
            // Defaults for the ids are -1, and all times, areas and attack values are 0.
            effectId = -1;
            teamId = -1;
            seName = string.Empty;
        }
    }

    // 状態タイプ
    public enum StateType
    {
        /// <summary>
        /// The states follow this order in a cycle; only SetTarget leaves SET_TARGET_WAIT.
        /// </summary>
        GENERATE_WAIT,     // 発生待機
        SET_TARGET_WAIT,   // ターゲット設定待機
        FALL_WAIT          // 落下待機
    };

    // 設定
    [System.Serializable]
    private class Setting
    {
        /// <summary>
        /// Serialised per prefab, so these values come from the inspector, not from InitParam.
        /// </summary>
        public Color m_warningAreaColor = Color.red;					// 警戒範囲色
        public float m_warningAreaRadius = 0.0f;						// 警戒範囲半径
        public Vector3 m_attackSize = Vector3.zero;						// 攻撃サイズ(当たり判定)
        public float m_attackLife = 0.0f;								// 攻撃持続時間
    }

    /// <summary>判定に与えられる値</summary>
    protected static readonly int HIT_VALUE = 100;

	/// <summary>
	/// Assigned in Initialize; the parameter branches of ChangeState and SetTarget dereference it.
	/// </summary>
	private InitParam m_initParam;				// 初期化パラメータ
	/// <summary>
	/// Both waits are redrawn each time their state is entered.
	/// </summary>
	private float m_generateTime;				// 落下発生待機時間
    private float m_fallTime;					// 落下待機時間
    private StateType m_stateType;				// 現在状態
    /// <summary>
    /// Reset to 0 by every ChangeState and capped at the current state's wait by UpdateStateTimer.
    /// </summary>
    private float m_stateTimer;					// 状態タイマー
	private AngleArea m_effectArea;				// 演出用警告エフェクト(エリア)

	[SerializeField]
    private Setting m_thunderboltSetting = new Setting();

    /// <summary>拡張するときはStageObjectBaseなどを参考に</summary>
    private Thunderbolt() {}

    // Public Method --------------------------------

    //----------------------------------------------------------------
    // セットターゲット待機状態か判定
    //----------------------------------------------------------------
    public bool IsSetTargetWait()
    {
        return m_stateType == StateType.SET_TARGET_WAIT;
    }

    //----------------------------------------------------------------
    // 更新
    //----------------------------------------------------------------
    protected override void Update()
    {
        base.Update();

        UpdateByState();
    }

    //----------------------------------------------------------------
    // 初期化
    //----------------------------------------------------------------
    public void Initialize( InitParam initPrm )
    {
        // 初期化パラメータを保持
        m_initParam = initPrm;

		// チームID
		TeamID = initPrm.teamId;

        // 警戒範囲の生成
        CreateWarningArea( initPrm );

        // 状態を更新
        ChangeState( StateType.GENERATE_WAIT );
    }

    //----------------------------------------------------------------
    // ターゲット設定
    //----------------------------------------------------------------
    public void SetTarget( Vector3 targetPos )
    {
        // 落下ポイント
        Vector3 rndVec = Quaternion.Euler(0.0f, Random.Range(0.0f, 360.0f), 0.0f) * Vector3.forward;
        // A random yaw turns forward into a random horizontal direction, then the point is pushed
        // out by a distance between fallAreaMin and fallAreaMax. With 3 and 5, the bolt lands 3–5
        // units from the target at the target's height. The warning area is a child, so it moves
        // with the bolt.
        myTransform.position = targetPos + rndVec * Random.Range( m_initParam.fallAreaMin, m_initParam.fallAreaMax );

        // 状態を更新
        ChangeState( StateType.FALL_WAIT );
    }

    // Private Method --------------------------------

    // 状態別更新
    private void UpdateByState()
    {
        switch( m_stateType )
        {
        case StateType.GENERATE_WAIT:
            UpdateGenerateWaitState();
            break;
        // Time is not counted here; the bolt waits for SetTarget however long that takes.
        case StateType.SET_TARGET_WAIT:
            // 何もしない
            break;
        case StateType.FALL_WAIT:
            UpdateFallWaitState();
            break;
        }
    }

    // 状態更新：発生待機
    private void UpdateGenerateWaitState()
    {
        // Because the timer is capped at the wait, the >= test fires when the wait is reached. A
        // wait of 0 fires on the first update.
        UpdateStateTimer( m_generateTime );

        if( m_stateTimer >= m_generateTime )
        {
            // 状態を更新：ターゲット設定待機
            ChangeState( StateType.SET_TARGET_WAIT );
        }
    }

    // 状態更新：落下待機
    private void UpdateFallWaitState()
    {
        UpdateStateTimer( m_fallTime );

        if( m_stateTimer >= m_fallTime )
        {
            // 攻撃判定の生成
            CreateAttackCollision();

            // 状態を更新：発生待機
            ChangeState( StateType.GENERATE_WAIT );
        }
    }

    // 状態タイマー更新
    private void UpdateStateTimer(float max)
    {
        // タイマー加算
        m_stateTimer = Mathf.Min( m_stateTimer + Singleton<TimeManager>.I.DeltaTime3D, max );
    }

    // 状態を更新
    private void ChangeState( StateType nextState )
    {
        m_stateType = nextState;
        // Every transition restarts the timer, including GENERATE_WAIT after a strike.
        m_stateTimer = 0;

        switch( nextState )
        {
        case StateType.GENERATE_WAIT:
            // 警戒エリア表示設定：非表示
            SetActiveWarningArea( false );
            // 発生待機時間
            m_generateTime = Random.Range(m_initParam.generateTimeMin, m_initParam.generateTimeMax);

            break;
        case StateType.SET_TARGET_WAIT:
            // 何もしない
            break;
        case StateType.FALL_WAIT:
            // 警戒エリア表示設定：表示
            SetActiveWarningArea( true );
            // 落下待機時間
            m_fallTime = Random.Range(m_initParam.fallTimeMin, m_initParam.fallTimeMax);

            break;
        }
    }

    // 警戒エリア表示設定
    private void SetActiveWarningArea( bool isActive )
    {
        // CreateWarningArea leaves this null when the prefab has no AngleArea, so showing or
        // hiding is skipped.
        if( m_effectArea == null )
        {
            return;
        }

        m_effectArea.gameObject.SetActive( isActive );
    }

    // 警戒エリア生成
    private void CreateWarningArea(InitParam initPrm)
    {
		GameObject objEffectArea = Instantiate(Resources.Load("Common/Prefabs/AngleArea")) as GameObject;
        m_effectArea = objEffectArea.GetComponent<AngleArea>();

        if( m_effectArea == null )
        {
            return;
        }

        m_effectArea.owner = this;
        m_effectArea.color = m_thunderboltSetting.m_warningAreaColor;

        // Parenting to the bolt makes the circle follow later moves from SetTarget.
        m_effectArea.transform.parent = myTransform;
        m_effectArea.transform.localRotation = Quaternion.identity;
        m_effectArea.radius = m_thunderboltSetting.m_warningAreaRadius;
        // A full circle; the scale is set to the diameter, so radius 1.5 gives scale 3.
        m_effectArea.degree = 360.0f;
        m_effectArea.endValue = 360.0f;
		m_effectArea.transform.localScale = Vector3.one * m_effectArea.radius * 2;
        m_effectArea.GetComponent<Renderer>().material.color = m_thunderboltSetting.m_warningAreaColor;
        m_effectArea.GetComponent<Renderer>().material.SetFloat( "_Angle", m_effectArea.degree );
		// Placed at world height 0.005 under the bolt's current XZ; because it is already a child,
		// it keeps that offset afterwards.
		m_effectArea.transform.position = new Vector3(this.transform.position.x, 0.005f, this.transform.position.z);
        m_effectArea.gameObject.SetActive( false );
    }

    // 攻撃判定生成
    private void CreateAttackCollision()
    {
        // 攻撃データ取得
        AttackTable.Data atkData = AttackTable.Datas[m_initParam.atkId];

        // nullチェック
        if( atkData == null
			|| 0 >= atkData.hitDatas.Count )
        {
            return;
        }

        // 演出
        Singleton<EffectManager>.I.Create(m_initParam.effectId, myTransform.position, Quaternion.identity);
        Singleton<SoundManager>.I.PlaySplitSE(m_initParam.seName, false, 0.0f, false, false, -1f);

        // 攻撃判定生成
        AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, atkData.hitDatas[0], Vector3.zero, m_thunderboltSetting.m_attackSize, string.Empty, m_thunderboltSetting.m_attackLife);

		if(ac == null)
		{
			return;
		}

		// Applies defaultAtk and HIT_VALUE to the collision for the same life as above.
		ac.SetCollisionData(m_thunderboltSetting.m_attackLife, Vector3.zero, Vector3.one, m_initParam.defaultAtk, HIT_VALUE);
    }
}
