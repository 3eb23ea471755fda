/*
 * Turns a classroom door into a trap that strikes after it is broken. Start finds the child effect
 * hierarchy and adds an AttackCollision that uses that child's box and a hit from AttackTable.
 * Death enters a crush state whose shrink tween calls OnCompleteScaleTrap, which hides the
 * children and sets trapped. Update then counts 3D time from that point: after 0.5s it shows the
 * trap effect, and after 1.5s it switches to a plain PlacementObjectStateCrush. The trap sequence
 * depends on isPlayScaleDestroyEffect, because only the shrink tween sets trapped.
 */
using UnityEngine;

public class ClassroomDoorTrap : BreakableObjectBase
{
	/// <summary>
	/// Key into AttackTable.Datas; only its first hit data is used.
	/// </summary>
	[SerializeField]
	private int atkId = 30003000;

	public EffectController breakEffect;

	public GameObject trapEffect;
	public Transform collisionBase;
	public BoxCollider boxCollider;

	public AttackCollision attackCollision;

	private bool trapped = false;

	private float trapTimer = 0;

	/// <summary>
	/// Seconds since trapped became true, measured with TimeManager's DeltaTime3D.
	/// </summary>
	private float trapStartTime = 0.5f;
	private float trapEndTime = 1.5f;

	protected override void Start()
	{
		base.Start();
		// The prefab must have these child names; if one is missing, FindChild returns null and
		// Start throws.
		trapEffect = transform.FindChild("ef_00001735").gameObject;
		collisionBase = myTransform.FindChild("ef_00001735").transform.FindChild("kokubankesi").transform.FindChild("kokubankesi");
		boxCollider = collisionBase.gameObject.GetComponent<BoxCollider>();
		attackCollision = collisionBase.gameObject.AddComponent<AttackCollision>();

		// 上の Collider コンポーネントを消す必要があるので、
		// 自分の Collider をこっちからセットする
		attackCollision.SetCollisionData(
			float.PositiveInfinity,
			boxCollider.center,
			boxCollider.size,
			GetAttackValueFromGenerateData(100),
			100
		);
		// The door is the attacker, and every hit is a sure hit that uses the table's hit data
		// instead of the default.
		attackCollision.SetupAttacker(this);
		// 確定ヒットさせる
		attackCollision.attack.IsSurehit = true;

		attackCollision.hit = AttackTable.Datas[atkId].hitDatas[0];
	}

	/// <summary>
	/// 破壊エフェクト再生.
	/// </summary>
	public override void PlayBreakEffect()
	{

	}

	/// <summary>
	/// 破壊音再生.
	/// </summary>
	public override void PlayBreakSE()
	{
		SoundManager.I.Play(SoundManager.SE.classRoomDoor);
	}

	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);
	}

	protected override void Update()
	{
		base.Update();
		if (trapped)
		{
			// Restores full scale each frame while trapped, undoing the tween's shrink to 0.01.
			this.transform.localScale = Vector3.one;
			trapTimer += Singleton<TimeManager>.I.DeltaTime3D;
			// At 60 fps the effect appears about 31 frames after trapped is set, since 31/60
			// exceeds 0.5.
			if (trapTimer > trapStartTime)
			{
				trapEffect.SetActive(true);
			}
			if (trapTimer > trapEndTime)
			{
				// Clearing trapped stops the timer before the state switch, so the switch happens
				// only once.
				trapped = false;
				PlacementObjectStateCrush stateCrush;
				stateCrush = new PlacementObjectStateCrush(this);
				StateContext.SetState(stateCrush, true);
			}
		}
		if (collisionBase == null)
		{
			return;
		}
	}


	/// <summary>
	/// アイテム登録（初期化前）.
	/// </summary>
	protected override void SetupItems()
	{
		// 何もしない.
	}

	/// <summary>
	/// 該当物が壊れているか判定.
	/// </summary>
	/// <returns>継続不要ならばtrue.</returns>
	public override bool IsDead()
	{
		// True only while the trap crush state is current.
		return StateContext.CurrentState is BreakableObjectStateCrushTrap;
	}

	/// <summary>
	/// 該当物が壊れる時の処理.
	/// </summary>
	public override void Death()
	{
		PlayBreakEffect();
		// クラッシュ待機用ステートを作成.
		int explosionId = -1;
		// Uses the Quality graphics mode check, where ClassroomDoor uses IsRenderingAll.
		if (GlobalDataManager.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
		{
			explosionId = 111;
		}
		base.Death(explosionId, new BreakableObjectStateCrushTrap(this));
		// Trap状態にして、その後に消す
	}

	/// <summary>
	/// Called by name from the shrink tween. It hides every direct child, including trapEffect,
	/// which Update turns back on after trapStartTime.
	/// </summary>
	private void OnCompleteScaleTrap()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		trapped = true;
	}

	/// <summary>
	/// 壊れるステート.
	/// </summary>
	public class BreakableObjectStateCrushTrap : BreakableObjectBase.BreakableObjectStateCrush
	{
		public BreakableObjectStateCrushTrap(PlacementObject p) : base(p)
		{

		}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
		}

		/// <summary>
		/// Same sequence as ClassroomDoor's crush state; only the tween's completion callback
		/// differs.
		/// </summary>
		public override void Start()
		{
			// 操作できないようにする
			owner.IsTargetable = false;

			BreakableObjectBase breakableObjectBase = owner as BreakableObjectBase;

			if (breakableObjectBase == null)
			{
				return;
			}

			// 破壊時コライダーを消す場合
			if (breakableObjectBase.isColliderBreak)
			{
				if (breakableObjectBase.dgo != null) { breakableObjectBase.dgo.UpdateBounds(); }
				breakableObjectBase.collider.enabled = false;
			}

			// アニメーション再生
			if (breakableObjectBase.animation != null)
			{
				breakableObjectBase.animation.Play("BREAK");
				breakableObjectBase.animation.PlayQueued("BREAK_IDLE");
			}
			if (breakableObjectBase.animator != null)
			{
				breakableObjectBase.animator.SetBool("isDead", true);
				breakableObjectBase.animator.SetTrigger("onDead");
			}
			// サウンド再生
			breakableObjectBase.PlayBreakSE();

			if (breakableObjectBase.isColliderBreak && breakableObjectBase.dgo != null)
			{
				breakableObjectBase.dgo.DoUpdateGraphs();
			}

			// 縮小しながら破棄する
			if (breakableObjectBase.isPlayScaleDestroyEffect)
			{
				// The oncomplete name must match the private OnCompleteScaleTrap, because iTween
				// finds the method by name.
				iTween.ScaleTo(breakableObjectBase.gameObject, iTween.Hash(
					"scale", new Vector3(0.01f, 0.01f, 0.01f), "delay", 0.5f, "time", 0.3f, "islocal", true, "oncomplete", "OnCompleteScaleTrap", "easetype", iTween.EaseType.easeInBack));
				isIgnoreScaleDestroyEffect = true;
			}
		}

		// =========================================

		/// <summary>
		/// 終了しているか判定.
		/// </summary>
		/// <returns>終了ならば true.</returns>
		public override bool IsEnd()
		{
			// The state finishes only when the owner sets isBreaked.
			return ((BreakableObjectBase)owner).isBreaked;
		}
	}
}
