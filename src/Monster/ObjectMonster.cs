/*
 * A Monster for static objects. Every motion override falls back to idle. Debuffs, attract, push,
 * knockback, status, position updates, the exclamation mark, the boss name and the death effect
 * and sound are all switched off. The AI's "Parent" GameObject parameter is looked up at Start and
 * on each Update until the AI runtime controller exists, and SetParentMonster writes the parent's
 * GameObject into it. A parent set before that parameter is found is not written in later.
 */
using UnityEngine;

/// <summary>
/// Objectのモンスター用クラス.
/// </summary>
public class ObjectMonster : Monster
{
	#region Property
	// モーションをもたない親モンスター.
	protected Monster parentMonster;

	// AIコントローラ.
	AIRuntimeController aiRuntimeController;
	// AIに設定する親への参照パラメータ.
	AISystem.GameObjectParameter aiParamParent;
	#endregion

	#region public
	/// <summary>
	/// 特定モーションの任意処理.
	/// </summary>
	public override void PlayMotionWalk()
	{
		// Walk, run, stun, damage and guard all play idle.
		this.PlayMotionIdle();
	}

	public override void PlayMotionRun()
	{
		this.PlayMotionIdle();
	}

	public override void PlayMotionIdleStun()
	{
		this.PlayMotionIdle();
	}

	public override void PlayMotionDamage()
	{
		this.PlayMotionIdle();
	}

	public override void PlayMotionGuard()
	{
		this.PlayMotionIdle();
	}

	/// <summary>
	/// デバフの受付.以下継承して
	/// </summary>
	public override bool IsDebuffEnabled
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// アトラクトの受付.
	/// </summary>
	public override bool IsAttractEnabled
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// 押し出しの受付可能確認.
	/// </summary>
	public override bool IsEnablePush()
	{
		return false;
	}

	/// <summary>
	/// ノックバック許可.
	/// </summary>
	protected override bool IsKnockBackMove()
	{
		return false;
	}

	/// <summary>
	/// 状態異常許可.
	/// </summary>
	protected virtual bool IsEnableStatus
	{
		get
		{
			// Subclasses return true to let Status reach the base.
			return false;
		}
	}

	/// <summary>
	/// 座標情報更新.
	/// </summary>
	public override void UpdatePosition()
	{
	}

	/// <summary>
	/// ステータスの設定.
	/// </summary>
	/// <param name="status"> ステータス情報.</param>
	public override void Status(StatusData status)
	{
		// When disabled, the status data is dropped entirely.
		if(this.IsEnableStatus)
		{
			base.Status(status);
		}
		else
		{
			// ステータス処理を無効にする.
			return;
		}
	}

	/// <summary>
	/// 驚いたマークを表示させます.
	/// </summary>
	public override void ShowExplamationMark()
	{
	}

	protected override bool CanKnockBack()
	{
		return false;
	}

	#region BossGUI Methods

	public override bool IsShowNameBossAppear()
	{
		return false;
	}

	#endregion

	#endregion

	#region private
	/// <summary>
	/// 死亡時エフェクト.
	/// </summary>
	protected override void DeadPlayEffect()
	{
	}

	/// <summary>
	/// 死亡時サウンド.
	/// </summary>
	protected override void DeadPlaySE()
	{
	}

	/// <summary>
	/// Start.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		this.FetchAIParam();
	}

	protected override void Update()
	{
		base.Update();
		// Retries stop once the controller is found, even if the "Parent" parameter was not.
		if(aiRuntimeController == null)
		{
			FetchAIParam();
		}
	}

	/// <summary>
	/// AIパラメータを取得する.
	/// </summary>
	private void FetchAIParam()
	{
		var enemyController = this.controller as EnemyAIController;
		if(enemyController == null)
		{
			return;
		}

		this.aiRuntimeController = enemyController.aiRuntimeController;
		if(this.aiRuntimeController == null)
		{
			return;
		}

		// Null when the AI has no "Parent" parameter or it is of another type.
		this.aiParamParent = this.aiRuntimeController.controller.GetParameter("Parent") as AISystem.GameObjectParameter;
	}
	#endregion


	#region interfaces
	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		// The base result is ignored; this always returns true.
		base.SetParentMonster(parent, parentTransform);
		this.parentMonster = parent;

		// Written only when the AI parameter was already fetched.
		if(this.aiParamParent != null && this.parentMonster != null)
		{
			this.aiParamParent.Value = this.parentMonster.gameObject;
		}

		return true;
	}
	#endregion
}
