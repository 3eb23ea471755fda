/*
 * Defers the barrier effect: play and destroy requests only set AI bool parameters, and the
 * parameter-change handler registered in Start does the actual PlayBarrierEffect or
 * DestroyBarrier. The handler is removed in OnDestroy before base teardown. The rest fixes
 * movement and physics: walk speed 1.5, no push, no knockback movement, attraction disabled, and
 * an effect scale enlarged from the enemy's scale.
 */
using UnityEngine;
using AISystem;

public class Monster_1084 : Monster_0025
{
	// 全部のパラメータのキー.
	// NOTE: AIController.cs と同じキー値.
	private const string PARAM_KEY_IS_PLAY_EFFECT = "ParameterKey_IsPlayEffect";
	private const string PARAM_KEY_IS_STOP_EFFECT = "ParameterKey_IsStopEffect";

	/// <summary>
	/// Scales with the stage enemy scale; for example, 1.0 gives 1.8 and 0.5 gives 0.9.
	/// </summary>
	protected override float EffectScale {
		get {
			// スケールが適用されると素材が見にくいので大きくしておく.
			return 1.8f * stageEnemyData.param.scale;
		}
	}

	protected override void OnPlayBarrierEffect ()
	{
		// エフェクトを遅延起動するようAIControllerに伝達.
		this.SetParameterBool (PARAM_KEY_IS_PLAY_EFFECT, true);
	}

	protected override void OnDestroyBarrierEffect ()
	{
		// エフェクトの削除を遅延処理するようAIControllerに伝達.
		this.SetParameterBool (PARAM_KEY_IS_STOP_EFFECT, true);
	}

	protected override void Start ()
	{
		base.Start ();

		// パラメータの値変更をハンドルする.
		OnParameterChanged += OnParameterChanged_this;
	}

	protected override void OnDestroy ()
	{
		// パラメータの値変更をハンドルするのをやめる.
		OnParameterChanged -= OnParameterChanged_this;

		base.OnDestroy ();
	}

	/// <summary>
	/// パラメータの値が変更されたことをハンドルする.
	/// </summary>
	void OnParameterChanged_this( string key, object value )
	{
		// Only the key is checked, so the value that was set is not inspected.
		switch ( key )
		{
		case PARAM_KEY_IS_PLAY_EFFECT:
			// (遅延の)適切なタイミングでエフェクトの起動.
			this.PlayBarrierEffect ();
			break;

		case PARAM_KEY_IS_STOP_EFFECT:
			// (遅延の)適切なタイミングでエフェクトの破棄.
			this.DestroyBarrier ();
			break;
		}
	}


	/// <summary>
	///  角笛の吹拭きモードでの引き付け
	/// 時間停止中は、decoyParameterのActiveプロパティが変更できず、ダミーが出ない制御になっとる
	/// 続：アーティファクトを止めると、かなり面倒なのでscaleをドアップさせて、反則気味だが弱点隠してしまえってのが狙い!
	/// </summary>
	public override bool IsAttractEnabled {
		get { return false; }
	}


	protected override void Awake()
	{
		base.Awake();
		// Set after base.Awake so that it overrides any size the base assigned.
		sizeType = SizeType.Middle;
		CreateTelepoCollision();

	}

	public override float GetWalkSpeed()
	{
		return 1.5f;
	}


	public override void OnCompleteDead()
	{
		// Animation is stopped before base death completion runs.
		animation.Stop();
		base.OnCompleteDead();
	}

	// 影の設定、足は本体の二番目、上半身から出る影は各スキルで出す
	protected override void SetupShadow()
	{
		// 影の設定
		SetupShadow (1.0f, false, false);
	}
	public override bool IsEnablePush()
	{
		return false;
	}

	protected override bool IsKnockBackMove()
	{
		return false;
	}
}
