/*
 * Turns a classroom door into a breakable object that shows no break effect, registers no items
 * and plays the door sound. Death switches to its own crush state. That state's Start disables
 * targeting, optionally turns off the collider, plays the break animation or sets the Animator
 * death parameters, plays the sound and may shrink the door. IsDead depends only on that state
 * being current, while the state's IsEnd waits for the owner's isBreaked flag.
 */
using UnityEngine;


/// <summary>
/// 教室の扉.
/// </summary>
public class ClassroomDoor : BreakableObjectBase
{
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
		// Reports dead as soon as Death has installed the crush state, even before the break
		// animation ends.
		return StateContext.CurrentState is BreakableObjectStateCrushClassRoomDoor;
	}

	/// <summary>
	/// 該当物が壊れる時の処理.
	/// </summary>
	public override void Death()
	{
		PlayBreakEffect();

		// クラッシュ待機用ステートを作成.
		int explosionId = -1;
		// Explosion id 111 is used only when IsRenderingAll is set; -1 is passed otherwise.
		if (GlobalDataManager.I.m_Config.IsRenderingAll)
		{
			explosionId = 111;
		}
		base.Death(explosionId, new BreakableObjectStateCrushClassRoomDoor(this));
	}

	/// <summary>
	/// 壊れるステート.
	/// </summary>
	public class BreakableObjectStateCrushClassRoomDoor : BreakableObjectBase.BreakableObjectStateCrush
	{
		public BreakableObjectStateCrushClassRoomDoor(PlacementObject p) : base(p)
		{

		}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
		}

		/// <summary>
		/// Replaces the base Start entirely and repeats its steps here.
		/// </summary>
		public override void Start()
		{
			// 操作できないようにする
			owner.IsTargetable = false;

			BreakableObjectBase breakableObjectBase = owner as BreakableObjectBase;

			// Owners that are not breakable objects get only the targeting lockout.
			if (breakableObjectBase == null)
			{
				return;
			}

			// 破壊時コライダーを消す場合
			if (breakableObjectBase.isColliderBreak)
			{
				// UpdateBounds on dgo runs while the collider is still enabled; DoUpdateGraphs
				// runs later, after the sound.
				if (breakableObjectBase.dgo != null) { breakableObjectBase.dgo.UpdateBounds(); }
				breakableObjectBase.collider.enabled = false;
			}

			// アニメーション再生
			if (breakableObjectBase.animation != null)
			{
				// The legacy Animation plays BREAK once and then queues BREAK_IDLE to follow it.
				breakableObjectBase.animation.Play("BREAK");
				breakableObjectBase.animation.PlayQueued("BREAK_IDLE");
			}
			if (breakableObjectBase.animator != null)
			{
				// Animator-driven doors get both a persistent isDead flag and a one-shot onDead
				// trigger.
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
				// Shrinks the door to 0.01 local scale over 0.3s after a 0.5s delay, then iTween
				// calls OnCompleteScale by name on the door's GameObject.
				iTween.ScaleTo(breakableObjectBase.gameObject, iTween.Hash(
					"scale", new Vector3(0.01f, 0.01f, 0.01f), "delay", 0.5f, "time", 0.3f, "islocal", true, "oncomplete", "OnCompleteScale", "easetype", iTween.EaseType.easeInBack));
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
