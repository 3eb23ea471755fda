/*
 * Adds a shield gauge to the world-space HP gauge. Gauge and MaxValue drive the fill through an
 * animation curve, tweened over 0.5 s. A two-state machine moves from Normal to Empty once the
 * gauge and its drawn fill both reach zero; in synchronized coop only the room owner makes that
 * move. Entering Empty zeroes the gauge and calls the listener's OnGaugeEmpty, and leaving it
 * refills the gauge to the maximum. States update only while the stage is playing, and ResetGauge
 * zeroes the gauge and installs a fresh Normal state.
 */
using UnityEngine;

/// <summary>
/// ワールド座標に配置される盾持ちHPゲージ
/// </summary>
public class UI_InGameHpGaugeShield : UI_InGameHpGauge
{
	private IShieldGaugeEventListner m_gaugeEventListner;

	[SerializeField] protected UISprite               m_shieldGauge               = null; // 盾のゲージ
	[SerializeField] protected AnimationCurve         m_shieldGaugeCurve          = null; // 盾のゲージの補間

	private readonly IStateContext m_StateContext = new StateContext<UI_InGameHpGaugeShield>();

	public abstract class ItemGaugeState : StateBase<UI_InGameHpGaugeShield>
	{
		protected ItemGaugeState(UI_InGameHpGaugeShield owner) : base(owner) { }
	}
	
	public class ItemGaugeNormalState : ItemGaugeState
	{
		public ItemGaugeNormalState(UI_InGameHpGaugeShield owner) : base(owner) { }
		public override IState Update()
		{
			// The drawn fill must also be zero, so the switch waits for the draining tween to
			// finish, not only for Gauge to reach zero.
			if (this.owner.MaxValue > 0.0f && this.owner.Gauge <= 0.0f && this.owner.m_shieldGauge != null && this.owner.m_shieldGauge.fillAmount <= 0.0f)
			{
				// A synchronized non-owner stays Normal.
				if (!CoopManager.IsSynchronize || CoopManager.I.IsRoomOwner())
				{
					return new ItemGaugeEmptyState(this.owner);
				}
				return this;
			}
			return this;
		}
	}
	public class ItemGaugeEmptyState : ItemGaugeState
	{
		public ItemGaugeEmptyState(UI_InGameHpGaugeShield owner) : base(owner) { }
		public override IState Update()
		{
			// Empty never chooses another state itself; only a state set from outside, such as
			// ResetGauge's, replaces it.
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

	/// <summary>
	/// ゲージ最大値
	/// </summary>
	public float MaxValue { get; private set; }

	/// <summary>
	/// ゲージ
	/// </summary>
	public float Gauge { get; private set; }
	/// <summary>
	/// 状態管理
	/// </summary>
	public IStateContext StateContext { get { return this.m_StateContext; } }

	/// <summary>
	/// ゲージイベントリスナー
	/// </summary>
	public IShieldGaugeEventListner GaugeEventListner { get { return this.m_gaugeEventListner; } }

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="target">target.</param>
	public override void Setup(Character target)
	{
		base.Setup(target);

		// 攻撃イベントリスナー登録
		this.SetEventListner(target as IShieldGaugeEventListner);

		// 状態インスタンス生成
		this.SetupStateContext();
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void Update()
	{
		base.Update();

		// Transitions only run while the stage manager is in its playing state.
		if (StageManager.I.StateContext.CurrentState is StageManagerStatePlaying)
		{
			this.m_StateContext.Update();
		}
	}

	/// <summary>
	/// 状態インスタンス生成
	/// </summary>
	void SetupStateContext()
	{
		this.m_StateContext.SetState(new ItemGaugeNormalState(this));
	}

	/// <summary>
	/// ゲージ値セット
	/// </summary>
	/// <param name="value">ゲージ値</param>
	public void SetGaugeValue(float value)
	{
		this.Gauge = value;
		this.DrawGauge();
	}

	/// <summary>
	/// ゲージの最大値セット
	/// </summary>
	/// <param name="value">ゲージの最大値</param>
	public void SetGaugeMaxValue(float value)
	{
		this.MaxValue = value;
		this.DrawGauge();
	}

	/// <summary>
	/// ゲージイベントリスナーのセット
	/// </summary>
	/// <param name="listner">リスナー</param>
	public void SetEventListner(IShieldGaugeEventListner listner)
	{
		this.m_gaugeEventListner = listner;
	}

	/// <summary>
	/// ゲージを減らす
	/// </summary>
	/// <param name="value">減らす値</param>
	public void SubGauge(float value)
	{
		// Calls are ignored until a positive maximum is set. The result is floored at zero, so a
		// gauge of 10 minus 15 gives 0.
		if (this.MaxValue <= 0.0f) { return; }

		this.Gauge = Mathf.Max(0.0f, Mathf.Max(this.Gauge - value, 0.0f));
		this.DrawGauge();
	}

	/// <summary>
	/// ゲージをリセット
	/// </summary>
	public void ResetGauge()
	{
		// The fill is zeroed directly, without a tween. With a positive maximum, the next update
		// on the owner therefore sees both values at zero and enters Empty again unless Gauge is
		// raised first.
		this.Gauge = 0.0f;
		this.m_shieldGauge.fillAmount = 0.0f;

		// 状態を再セットアップ
		this.SetupStateContext();
	}

	#region メソッド
	/// <summary>
	/// ゲージの描画
	/// </summary>
	private void DrawGauge()
	{
		if (this.MaxValue <= 0.0f) { return; }
		float oldFillAmount = m_shieldGauge.fillAmount;
		// The ratio is shaped by the curve, so a gauge of 25 against 100 draws curve(0.25). The
		// tween starts from the fill currently shown, and each call starts another tween on this
		// object.
		float newFillAmount = m_shieldGaugeCurve.Evaluate(this.Gauge/this.MaxValue);

		if( this.m_shieldGauge != null ) {
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", oldFillAmount,
				"to", newFillAmount,
				"time", 0.5f,
				"easetype", iTween.EaseType.easeOutQuad,
				"onupdate", (iTween.OnUpdateDelegate)((float value) => {
					this.m_shieldGauge.fillAmount = value;
				}
				)));
		}
	}

	/// <summary>
	/// ゲージの最大化開始
	/// </summary>
	public void StartGaugeMax()
	{
		// Refills the value only, without redrawing.
		this.Gauge = this.MaxValue;
	}

	/// <summary>
	/// ゲージの最大化終了
	/// </summary>
	public void EndGaugeMax()
	{
		// Zeroes the value without redrawing; the fill is already zero, because Normal only
		// switches here after the fill has reached zero.
		this.Gauge = 0.0f;

		if (this.GaugeEventListner != null)
		{
			this.GaugeEventListner.OnGaugeEmpty();
		}
	}
	#endregion
}
