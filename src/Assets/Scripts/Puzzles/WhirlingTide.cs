/*
 * A whirlpool that attracts players in timed cycles. UpdateAttract steps a three-state machine
 * that is mirrored in the animator's integer "State" parameter. ON waits until the animator
 * reaches its IDLE state and then enables attraction. IDLE attracts players until the on-time
 * elapses, and OFF clears the attracted players and waits out the off-time before returning to ON.
 * Quest data can override both times and the attract speed.
 */
using UnityEngine;
using System.Xml.Schema;

/// <summary>
/// 回る渦のギミック
/// </summary>
public class WhirlingTide : AttractPlayerObjectBase
{
    #region Constants

    private const string ANIMATOR_PARAM_STATE   = "State";
    private const string ANIMATION_NAME_IDLE    = "IDLE";

    #endregion

    #region Member

    [SerializeField]
    private State   m_State;
    private float   m_Timer;
    private Animator m_Animator;
    private float m_OnTimeLimit = 5.0f;
    private float m_OffTimeLimit = 5.0f;


    #endregion

    /// <summary>
    /// クエストデータの設定
    /// </summary>
    /// <param name="data"></param>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        var placementData = this.baseData as InGameManager.PlacementObject;
        if (placementData == null || placementData.generateData == null)
        {
            return;
        }
        var generateData = placementData.generateData;
        if (0 < generateData.atk)
        {
            // Quest values are in hundredths: atk 250 gives an on-time of 2.5 s. Values of 0 or
            // below keep the 5 s defaults.
            this.m_OnTimeLimit = generateData.atk * 0.01f;
        }
        if (0 < generateData.def)
        {
            this.m_OffTimeLimit = generateData.def * 0.01f;
        }
        if (0 < generateData.lv)
        {
            // lv 150 gives an AttractSpeed of 1.5; 0 or less leaves the inherited value unchanged.
            this.AttractSpeed = generateData.lv * 0.01f;
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        // 継承元
        base.Start();

        this.m_Animator = GetComponent<Animator>();
        if (this.m_Animator == null)
        {
            // Without an Animator the states cannot advance, so the object is deactivated.
            gameObject.SetActive(false);
            return;
        }

        this.m_Timer = 0.0f;
        // 起動時はONから
        this.m_State = State.ON;
        // The enum's int value is what the animator receives (OFF 0, ON 1, IDLE 2), so reordering
        // the enum changes which animator state is chosen.
        this.m_Animator.SetInteger(ANIMATOR_PARAM_STATE, (int)this.m_State);
    }

    /// <summary>
    /// プレイヤー吸い込み更新処理
    /// </summary>
    protected override void UpdateAttract()
    {
        switch (this.m_State)
        {
            case State.ON:
                // アニメーション完了確認
                if (this.m_Animator.GetCurrentAnimatorStateInfo(0).IsName(ANIMATION_NAME_IDLE))
                {
                    this.m_State = State.IDLE;
                    this.m_Animator.SetInteger(ANIMATOR_PARAM_STATE, (int)this.m_State);

                    // アトラクト有効化
                    this.isAttractable = true;
                }
                break;

            // Time advances by TimeManager's DeltaTime3D. The ON state counts no time and waits
            // only on the animation.
            case State.IDLE:
                // タイマー進行
                this.m_Timer += Singleton<TimeManager>.I.DeltaTime3D;

                // 時間切れ
                if (this.m_Timer >= this.m_OnTimeLimit)
                {
                    // The timer restarts at 0, so any overshoot past the limit is dropped. This is
                    // true of both IDLE and OFF.
                    this.m_Timer = 0;
                    this.m_State = State.OFF;
                    this.m_Animator.SetInteger(ANIMATOR_PARAM_STATE, (int)this.m_State);

                    // アトラクト無効化
                    this.isAttractable = false;
                    // 引き寄せ解除
                    this.attractedPlayers.Clear();
                }
                else
                {
                    UpdateAttractPlayers();
                }
                break;

            case State.OFF:
                // タイマー進行
                this.m_Timer += Singleton<TimeManager>.I.DeltaTime3D;

                // 時間切れ
                if (this.m_Timer >= this.m_OffTimeLimit)
                {
                    this.m_Timer = 0;
                    this.m_State = State.ON;
                    this.m_Animator.SetInteger(ANIMATOR_PARAM_STATE, (int)this.m_State);
                }
                break;
        }
    }

    //***** 列挙型 *****

    // 状態
    public enum State {
        OFF,
        ON,
        IDLE,
        MAX,
    }
}
