/*
 * Displays a shield gauge for one target character on a slider, easing the shown value toward a
 * curve-mapped ratio of Gauge over MaxValue whenever either changes. A nested state machine, set
 * up by Setup and ticked from Update only while the stage is playing, switches from the normal
 * state to the empty state once both the logical gauge and the slider reach zero. Entering the
 * empty state zeroes Gauge and tells the listener the gauge ran out, and leaving it refills Gauge
 * to MaxValue. The component registers with the in-game event observer in Awake, moves sideways on
 * handedness changes and destroys itself when its target monster is destroyed.
 */
using UnityEngine;

public class UI_InGameShieldGauge : MonoBehaviour, IInGameEventObserve
{

	[SerializeField]
	protected Transform m_rootObj;
	[SerializeField]
	protected UISlider m_gauge;
  [SerializeField]
  protected AnimationCurve m_gaugeCurve;

  /// <summary>
  /// Compared with the destroyed-monster event's target to decide whether this gauge should remove
  /// itself.
  /// </summary>
  private Character m_target;
  /// <summary>
  /// Set from the target in Setup; null when the target does not implement the listener interface,
  /// in which case EndGaugeMax notifies nobody.
  /// </summary>
  private IShieldGaugeEventListner m_gaugeEventListner;

  public float MaxValue
  {
    get; private set;
  }

	public float Gauge
	{
          get; private set;
	}

  #region state

  public abstract class ItemGaugeState : StateBase<UI_InGameShieldGauge>
  {
    protected ItemGaugeState(UI_InGameShieldGauge owner) : base(owner)
    {
    }
  }

  public class ItemGaugeNormalState : ItemGaugeState
  {
    public ItemGaugeNormalState(UI_InGameShieldGauge owner) : base(owner)
    {
    }

    /// <summary>
    /// Returning this keeps the normal state; returning a new state asks the context to switch to
    /// it.
    /// </summary>
    public override IState Update()
    {
      // ゲージがゼロになったら専用ステートへ移行
      if (owner.MaxValue > 0 && owner.Gauge <= 0 && owner.m_gauge != null && owner.m_gauge.value <= 0)
      {
        // With coop synchronization on, only the room owner makes the switch, so other clients
        // stay in the normal state and never fire the empty notification from here.
        if (!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
        {
          return new ItemGaugeEmptyState(owner);
        }
      }
      return this;
    }
  }

  public class ItemGaugeEmptyState : ItemGaugeState
  {
    public ItemGaugeEmptyState(UI_InGameShieldGauge owner) : base(owner)
    {
    }

    /// <summary>
    /// The empty state never leaves by itself; it stays until the context is given another state,
    /// as ResetGauge does through SetupStateContext.
    /// </summary>
    public override IState Update()
    {
      return this;
    }

    public override void OnEnter(IState prev_state)
    {
      owner.EndGaugeMax();
    }

    public override void OnExit(IState next_state)
    {
      owner.StartGaugeMax();
    }
  }

  #endregion state


  public IStateContext StateContext
  {
    get { return m_StateContext; }
  }

  private readonly IStateContext m_StateContext = new StateContext<UI_InGameShieldGauge>();

  public IShieldGaugeEventListner GaugeEventListner
  {
    get { return m_gaugeEventListner; }
  }

  #region MonoBehaviour methods

  /// <summary>
  /// The observer is created through InGameManager first if it does not exist yet, so Register
  /// always has an instance to add to.
  /// </summary>
  private void Awake()
  {
    if (!Singleton<InGameEventObserver>.IsValid())
    {
      Singleton<InGameManager>.I.CreateInGameEventObserver();
    }
    Singleton<InGameEventObserver>.I.Register(this);
  }

  private void OnDestroy()
  {
    if (Singleton<InGameEventObserver>.IsValid())
    {
      Singleton<InGameEventObserver>.I.Unregister(this);
    }
  }

  #endregion MonoBehaviour methods

  /// <summary>
  /// シールド共通ゲージのセットアップ
  /// </summary>
  public void Setup(Character target)
  {
    // The `as` cast yields null for characters without the listener interface rather than
    // throwing.
    SetEventListner(target as IShieldGaugeEventListner);
    // Each Setup restarts the state machine in the normal state, dropping any empty state left
    // from an earlier target.
    SetupStateContext();

    m_target = target;
  }

  public void Update()
  {
    // InGame以外の場合、処理しない
    if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
    {
      m_StateContext.Update();
    }
  }

  /// <summary>
  /// シールドステートセットアップ
  /// </summary>
  private void SetupStateContext()
  {
    m_StateContext.SetState(new ItemGaugeNormalState(this),true);
  }

  /// <summary>
  /// ゲージ現在値セット
  /// </summary>
	public void SetGaugeValue(float value)
	{
          Gauge = value;
          DrawGauge();
	}

  /// <summary>
  /// ゲージ最大値セット
  /// </summary>
  public void SetGaugeMaxValue(float value)
  {
    MaxValue = value;
    DrawGauge();
  }

  /// <summary>
  /// ゲージイベントリスナーのセット
  /// </summary>
  public void SetEventListner(IShieldGaugeEventListner listner)
  {
          m_gaugeEventListner = listner;
  }
    
	/// <summary>
	/// ゲージを減らす
	/// </summary>
	public void SubGauge(float value)
	{
    // No change is made until a positive maximum has been set; the result is clamped at zero, so
    // Gauge 30 minus 50 gives 0.
    if (MaxValue <= 0)
    {
      return;
    }

    Gauge = Mathf.Max(0, Mathf.Max(Gauge - value, 0));

    DrawGauge();
	}

  /// <summary>
  /// ゲージを空にする
  /// </summary>
	public void ResetGauge()
	{
          // The slider is written directly instead of tweened, so with a positive MaxValue the new
          // normal state can switch to the empty state on its next playing Update and fire
          // OnGaugeEmpty, unless a running tween writes the slider again.
          Gauge = 0.0f;
          m_gauge.value = 0.0f;

          SetupStateContext();
	}

  /// <summary>
  /// ゲージ描画
  /// </summary>
  private void DrawGauge()
  {
    // Skipping when MaxValue is not positive keeps Gauge / MaxValue from dividing by zero.
    if (MaxValue <= 0)
    {
      return;
    }

    float beforeValue = m_gauge.value;
    // Example: Gauge 25 and MaxValue 100 give Evaluate(0.25), and the slider then eases from its
    // current value to that result over 0.5 seconds.
    float toValue = m_gaugeCurve.Evaluate(Gauge / MaxValue);

    if (m_gauge != null)
    {
      iTween.ValueTo(gameObject, iTween.Hash("from", beforeValue, "to", toValue,
                                             "time", 0.5f,
                                             "easetype", iTween.EaseType.easeOutQuad,
                                             "onupdate", new iTween.OnUpdateDelegate((float value) =>
                                             {
																								 m_gauge.value = value;
                                             })));
    }
  }

  #region EventListerMethods

  /// <summary>
	/// 満タンゲージに到達
	/// </summary>
	public void StartGaugeMax()
	{
    Gauge = MaxValue;
	}

	/// <summary>
	/// ゲージが空になった
	/// </summary>
	public void EndGaugeMax()
	{
    Gauge = 0;

    if (GaugeEventListner != null)
    {
      GaugeEventListner.OnGaugeEmpty();
    }
	}

  #endregion EventListerMethods

  #region EventMethods

  private void OnHandednessTypeChanged(InGameEventChangeHandednessType ev)
	{
          Vector3 pos = m_rootObj.localPosition;
          // Left-handed layout puts the root at x 33, otherwise at -33; y and z are kept.
          pos.x = ev.IsLeft ? 33 : -33;
          m_rootObj.localPosition = pos;
	}

	private void OnDestroyedMonster(InGameEventDestroyedMonster ev)
	{
          Character character = ev.Target;

          if (character != m_target)
          {
            return;
          }

          // OnDestroy then unregisters this gauge from the observer.
          Destroy(gameObject);
	}

  #endregion EventMethods

  #region InGameEventMethods

  /// <summary>
  /// Only the two listed event ids are handled and others are ignored; each cast relies on the id
  /// matching the concrete event class.
  /// </summary>
  public void RecvEvent(InGameEventBase ev)
	{
          switch (ev.EventId)
          {
		case InGameEventBase.Id.ChangeHandednessType:
			OnHandednessTypeChanged((InGameEventChangeHandednessType)ev);
			break;
		case InGameEventBase.Id.DestroyedMonster:
			OnDestroyedMonster((InGameEventDestroyedMonster)ev);
			break;
          }
	}

  /// <summary>
  /// 現在実行中のイベントの有無を返します。
  /// </summary>
  /// <returns>実行中のイベントがなければ true</returns>
  public bool IsIdle()
  {
    // 常に返却
    return true;
  }
  
  #endregion InGameEventMethods
}
