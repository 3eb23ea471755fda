/*
 * Implements a non-main dummy part that circles its parent monster. SetParentMonster stores the
 * offset from the parent to the given transform. Each Update turns that offset a small step about
 * the Y axis, places the part at the parent plus the offset, and sets its yaw only. The part dies
 * as soon as its parent is dead. Most motions map to idle, it cannot be knocked back, it plays no
 * death effect or sound, and it is hidden from the minimap and the boss name display.
 */
using UnityEngine;

//=============================================================================
//　エネミー定義（No.2857 / デルデイラ右）
//=============================================================================
public class Monster_2857 : DummyMonster
{
	#region Field declaration

	//=================================================================
	//!	const/static.
	//=================================================================
	private const float rotateSpeedRate = 0.05f;

	//=================================================================
	//!	メンバ変数.
	//=================================================================

	// 親モンスター.
	private Monster parentMonster;
	/// <summary>
	/// Offset from the parent monster. It stays zero until SetParentMonster receives a non-null
	/// transform, so the part would sit on the parent.
	/// </summary>
	private Vector3		parentVec = Vector3.zero;

	#endregion

	/// <summary>
	/// メイン本体かどうか
	/// </summary>
	public override bool IsMainBody
	{
		get { return false; }
	}

	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.sizeType = Monster.SizeType.Large;
	}

	protected override void Start()
	{
		base.Start();
		// The shadow is only set up while the game is playing.
		if( Application.isPlaying )
		{
			this.SetupShadow();
		}
	}

	//! 影のセットアップ.
	public void SetupShadow()
	{
		// 影検索.
		if( this.shadows.Count == 0 )
		{
			string[] rootbones = { "Root" };

			this.SearchShadows( rootbones, this.myTransform, ref this.shadows );
		}

		base.SetupShadow( 0.8f, false, false );
	}

	//! モンスターキャラクターの親の設定
	public override bool SetParentMonster( Monster parent, Transform parentTransform )
	{
		base.SetParentMonster( parent, parentTransform );

		this.parentMonster = parent;

		if( parentTransform != null )
		{
			// This reads parentMonster.myTransform, so a non-null parentTransform needs a non-null
			// parent.
			this.parentVec = parentTransform.position - this.parentMonster.myTransform.position;
		}

		// The result reports whether this component is enabled.
		return this.enabled;
	}

	/// <summary>
	/// ステータス計算.
	/// </summary>
	/// <param name="status"></param>
	public override void Status( StatusData status )
	{
	}

	/// <summary>
	/// Update
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// 常に本体の自分と反対の位置にいるようにする.
		if( this.parentMonster != null )
		{
			// 死亡
			if( parentMonster.IsDead() )
			{
				// Returns right after Death, so the orbit is not updated in the frame the parent
				// dies.
				Death();
				return;
			}

			// Slerp covers a fraction DeltaTime3D × 0.05 of a 180-degree turn. A DeltaTime3D of
			// 0.02 therefore turns the offset by 0.18 degrees.
			this.parentVec = Quaternion.Slerp( Quaternion.Euler( Vector3.zero ), Quaternion.Euler( 0f, 180f, 0f ), Singleton<TimeManager>.I.DeltaTime3D * rotateSpeedRate ) * this.parentVec;
			
			this.myTransform.position = this.parentVec + this.parentMonster.myTransform.position;

			Vector3 myPos     = this.myTransform.position;
			
			myPos.y     = 0.0f;
			
			Vector3 parentPos = this.parentMonster.myTransform.position;

			parentPos.y = 0.0f;

			// Both positions are flattened to y = 0, so only the horizontal direction affects the
			// rotation.
			Vector3 lookAtPos = ( myPos - parentPos - this.myTransform.forward ).normalized;

			var fromToRot	= Quaternion.FromToRotation( Vector3.forward, lookAtPos );
			// Only the yaw of the from-to rotation is kept, so the part never tilts.
			var euler		= Quaternion.Euler( 0f, fromToRot.eulerAngles.y, 0f );

			this.myTransform.rotation = euler;
		}
	}

	//! 待機スタンモーション再生.
	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}

	//! 歩きモーション再生.
	public override void PlayMotionWalk()
	{
		PlayMotionIdle();
	}

	//! 走りモーション再生.
	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}

	//! ダメージモーション再生.
	public override void PlayMotionDamage()
	{
		PlayMotionIdle();
	}

	//! ガードモーション再生.
	public override void PlayMotionGuard()
	{
		PlayMotionIdle();
	}

	/// <summary>
	/// Left empty; the part's position comes only from the orbit in Update.
	/// </summary>
	public override void UpdatePosition()
	{
	}

	//! エネミーの発見時のマーク処理.
	public override void ShowExplamationMark()
	{
	}

	/// <summary>
	/// 死んだ時に再生されるエフェクト
	/// </summary>
	protected override void DeadPlayEffect()
	{
	}

	/// <summary>
	/// 死んだ時の赤玉演出
	/// </summary>
	protected override void DeadPlaySE()
	{
	}

	/// <summary>
	/// ノックバック可能かどうか
	/// </summary>
	/// <returns></returns>
	protected override bool CanKnockBack()
	{
		return false;
	}

	//! モンスターのボス演出時の名前表示をするかどうか.
	public override bool IsShowNameBossAppear()
	{
		return false;
	}

	//! 自分がミニマップに映るかどうか.
	public override bool IsDisplayMinimap()
	{
		return false;
	}
}
