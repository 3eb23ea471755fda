/*
 * Runs an item gauge UI that fills as quest items are caught. GaugeSetup stores the display
 * direction and can call Setup, which parents the gauge under the in-game UI and starts the state
 * machine in the normal state. It also registers this object with the InGameManager's quest event
 * controller. OnCatchItem either runs the stored callback or adds m_addValue through AddGauge,
 * which clamps the value and redraws the bar through a curve. UpdateStateContext advances the
 * states: a full gauge enters the max state (effect spawned, listener told), and an empty gauge
 * returns to normal (effect removed, listener told).
 */
using System;
using UnityEngine;

public class UI_IngameItemGauge : QuestTypeEventListener
{
  [SerializeField] protected Transform rootObj;    // ゲージルートオブジェクト
  [SerializeField] protected UISprite scoreBar;    // ゲージ
  [SerializeField] protected AnimationCurve scoreBarCurve;  // ゲージ表示值のアニメーションカーブ
  [SerializeField] protected Animation gaugeAddAnimation;  // ゲージ增加时动画
  [SerializeField] protected Transform gaugeMaxRoot;     // 最大时特效的Root
  [SerializeField] protected GameObject itemTargetObject;  // 道具对象
  [SerializeField] protected GameObject gaugeMaxObj;     // 最大时特效预置对象
  private GameObject m_gaugeMaxObj;            // 最大时特效对象
  private float m_MaxGauge;                  // 最大值
  private float m_Gauge;                    // 当前值
  private float m_addValue;
  /// <summary>
  /// When true, fillAmount is the curve value itself; when false, it is one minus that value.
  /// </summary>
  private bool m_isGaugeMaxInvert;             // ゲージ表示を反転する（溜まるほど伸びる）

  /// <summary>
  /// Holds the current ItemGaugeNormalState or ItemGaugeMaxState; it advances only when
  /// UpdateStateContext is called.
  /// </summary>
  private readonly IStateContext m_StateContext = new StateContext<UI_IngameItemGauge>();

  private IItemGaugeEventListner m_gaugeEventListner;

  private System.Action<Character> onGetItemCallBack;


  public float MaxGauge
  {
    get { return m_MaxGauge; }
  }

  public float Gauge
  {
    get { return m_Gauge; }
  }

  /// <summary>
  /// Write-only; the amount OnCatchItem adds when no callback is set.
  /// </summary>
  public float SetAddValue
  {
    set { m_addValue = value; }
  }

  public IStateContext StateContext
  {
    get { return m_StateContext; }
  }

  public IItemGaugeEventListner GaugeEventListner
  {
    get { return m_gaugeEventListner; }
  }

  /// <summary>
  /// ゲージを増やすイベントの種類をFeverか道具かに分ける為に道具ゲージ系はこれを返す
  /// </summary>
  public GameObject GetEventObject()
  {
    return itemTargetObject;
  }

  public void GaugeSetup(Action<Character> onGetItemAction, bool isEventController = false, bool isGaugeMaxInvert = false)
  {
    m_isGaugeMaxInvert = isGaugeMaxInvert;

    // When isEventController is true, Setup is not called here, so this call neither reparents the
    // gauge nor starts the state machine.
    if (isEventController == false)
      Setup(null);

    //onGetItemActionに値が何かしら入っていたらEvent処理で別関数を呼んでもらうようにこのクラスのイベントを差し替える
    //ここでのkeyはitemTargetObject
    if (Singleton<InGameManager>.IsValid())
    {
      Singleton<InGameManager>.I.CreateQuestTypeEventListener();
      Singleton<InGameManager>.I.QuestTypeEventController.SetupExtend(null, this.gameObject);
    }

    // A non-null callback makes OnCatchItem run it instead of adding to the gauge.
    onGetItemCallBack = onGetItemAction;
  }

  // 生成
  public override void Setup(QuestGenerateModel.Param generate)
  {
    if (Singleton<InGameManager>.IsValid())
    {
      this.gameObject.transform.SetParent(Singleton<InGameManager>.I.InGameUI.transform, false);
    }

    SetupStateContext();
  }

  void SetupStateContext()
  {
    m_StateContext.SetState(new ItemGaugeNormalState(this), true);
  }

  // 最大值セット
  public void SetGaugeMax(float value)
  {
    m_MaxGauge = (float)value;
  }

  public void SetEnemy(Character enemy)
  {
    // Characters that do not implement the listener interface leave any earlier listener in place.
    var listener = enemy as IItemGaugeEventListner;

    if (listener == null)
      return;

    m_gaugeEventListner = listener;
  }

  public void UpdateStateContext()
  {
    m_StateContext.Update();
  }

  /// <summary>
  /// 左右入れ替え時の処理
  /// </summary>
  /// <param name="ev"></param>
  public override void OnHandnessTypeChanged(InGameEventChangeHandednessType ev)
  {
    Vector3 currentPosition = rootObj.localPosition;
    // Moves the gauge root to x 60 for left-handed layout and 0 otherwise, keeping y and z.
    currentPosition.x = ev.IsLeft == true ? 60 : 0;
    rootObj.localPosition = currentPosition;
  }

  public void AddGauge(float value)
  {
    // Ignored until SetGaugeMax gives a positive maximum.
    if (m_MaxGauge <= 0)
      return;

    // 値を加算
    m_Gauge = Mathf.Max(0, Mathf.Min(m_Gauge + value, m_MaxGauge));

    DrawGauge();

    // The add animation plays only for positive amounts; Stop then Play restarts it if it is
    // already running.
    if (value <= 0)
      return;

    if (gaugeAddAnimation != null)
    {
      gaugeAddAnimation.Stop();
      gaugeAddAnimation.Play();
    }
  }
  public void SetGauge(float value)
  {
    // Only the upper bound is clamped here, unlike AddGauge.
    if (value > m_MaxGauge)
      value = m_MaxGauge;

    m_Gauge = value;
    DrawGauge();
  }

  public void ResetGauge()
  {
    m_Gauge = 0.0f;
    // Removes any max effect directly; the state machine still leaves the max state only on its
    // next update.
    FinishGaugeMaxEffect();
    DrawGauge();
  }

  // ゲージ表示
  private void DrawGauge()
  {
    if (m_MaxGauge <= 0)
      return;

    // 残り割合を計算
    float gaugeRate = scoreBarCurve.Evaluate(m_Gauge / m_MaxGauge);
    if (scoreBar != null)
      scoreBar.fillAmount = m_isGaugeMaxInvert ? gaugeRate : 1.0f - gaugeRate;
  }

  // アイテムを落とす( アイテムIDは値で表す　ゲージ達成度によって)
  public void DropItem(string path, Vector3 dropPos)
  {
    // 敵アイテムのエフェクトを生成
    GameObject itemObject = Instantiate(Singleton<ResourceManager>.I.Load(path)) as GameObject;

    // 位置を設定
    itemObject.transform.position = dropPos;
    itemObject.transform.rotation = Quaternion.identity;

    // 親を設定
    itemObject.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;

    // ドロップアイテム初期化
    DropItem item = itemObject.GetComponent<DropItem>();
    if (item != null)
    {
      // アイテム設定
      item.m_Item = new Item()
      {
        type = Refer.ItemType.EventPoint,
        name = string.Empty,
        id = (int)this.m_Gauge,
      };

      // The item id carries the gauge truncated to an int, e.g. 42.7 becomes 42.
      item.SetState = global::DropItem.State.Idle;
    }
  }

  // イベント処理
  public override void OnCatchItem(Item value)
  {
    //処理を関数呼び出しで置き換えるようにしている
    if (onGetItemCallBack != null)
    {
      // The callback receives a null character and the gauge is not changed.
      onGetItemCallBack(null);
      return;
    }
    //onGetItemCallBackがnullだった時は置き換えられていないのでデフォルトのゲージを增加させる
    AddGauge(m_addValue);

  }


  /// ゲージ最大イベント 開始（エフェクト生成）
  public void StartGaugeMax()
  {
    // ゲージを満タンにしておく
    m_Gauge = m_MaxGauge;

    // Destroys any existing effect first, so entering max twice leaves only one effect instance.
    FinishGaugeMaxEffect();

    m_gaugeMaxObj = (GameObject)Instantiate(gaugeMaxObj);
    m_gaugeMaxObj.transform.parent = gaugeMaxRoot;
    m_gaugeMaxObj.transform.localScale = Vector3.one;
    m_gaugeMaxObj.transform.localPosition = Vector3.zero;
  }

  /// ゲージ最大イベント 終了（エフェクト削除）
  public void EndGaugeMax()
  {
    m_Gauge = 0.0f;

    FinishGaugeMaxEffect();
  }

  private void FinishGaugeMaxEffect()
  {
    if (m_gaugeMaxObj != null)
    {
      GameObject.Destroy(m_gaugeMaxObj);
      m_gaugeMaxObj = null;
    }
  }

  /// <summary>
  /// Base for the two gauge states; IsGaugeMax reports which one is active.
  /// </summary>
  public abstract class ItemGaugeState : StateBase<UI_IngameItemGauge>
  {
    protected ItemGaugeState(UI_IngameItemGauge owner)
      : base(owner) { }

    public abstract bool IsGaugeMax();

  }

  public class ItemGaugeNormalState : ItemGaugeState
  {
    public ItemGaugeNormalState(UI_IngameItemGauge owner)
      : base(owner) { }

    public override bool IsGaugeMax()
    {
      return false;
    }

    public override IState Update()
    {
      // Requires a positive maximum, so an unset gauge never counts as full.
      if (owner.MaxGauge > 0.0f && owner.Gauge >= owner.MaxGauge)
      {
        // Outside synchronized co-op any client switches states; in synchronized co-op only the
        // room owner switches.
        if (!(CoopManager.IsSynchronize)
          || Singleton<CoopManager>.I.IsRoomOwner())
        {
          return new ItemGaugeMaxState(owner);
        }
      }
      return this;
    }

  }
  public class ItemGaugeMaxState : ItemGaugeState
  {
    public ItemGaugeMaxState(UI_IngameItemGauge owner)
      : base(owner) { }

    public override bool IsGaugeMax()
    {
      return true;
    }

    public override IState Update()
    {
      // Leaves the max state only after the gauge has been brought to zero or below.
      if (owner.Gauge <= 0.0f)
      {
        if (!(CoopManager.IsSynchronize)
          || Singleton<CoopManager>.I.IsRoomOwner())
        {
          return new ItemGaugeNormalState(owner);
        }
      }
      return this;
    }

    /// <summary>
    /// Entering the max state fills the gauge, spawns the effect and tells the listener from
    /// SetEnemy.
    /// </summary>
    public override void OnEnter(IState prev_state)
    {
      // ゲージ最大イベント 開始（エフェクト生成）
      owner.StartGaugeMax();

      if (owner.GaugeEventListner != null)
      {
        owner.GaugeEventListner.OnGaugeFilled();
      }
    }

    /// <summary>
    /// Leaving the max state empties the gauge, removes the effect and tells the listener.
    /// </summary>
    public override void OnExit(IState next_state)
    {
      // ゲージ最大イベント 終了（エフェクト削除）
      owner.EndGaugeMax();

      if (owner.GaugeEventListner != null)
      {
        owner.GaugeEventListner.OnGaugeEmpty();
      }
    }
  }
}
