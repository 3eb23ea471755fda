/*
 * Turns screen taps into area attacks for a player. Setup unpacks an argument array and, for a
 * UserController owner only, subscribes to tap release. Each tap that passes the cooldown, count,
 * multi-touch and pause checks is projected to a ground point. There a bullet from owner.Shoot is
 * burst, the hit is broadcast to co-op peers, and a quadrant effect plus camera shake may start.
 * Update ticks the cooldown and shake timers and passes the shake offset to onUpdate every frame.
 * EndAttack unsubscribes and fires onComplete, and peers replay bursts through HandleCoopEvent.
 */
using UnityEngine;

/// <summary>
/// タップ範囲攻撃　UI制御
/// </summary>
public class TapAreaAttack : MonoBehaviour
{
	private Player m_owner                            = null;       // プレイヤー
	private System.Action<Vector3> m_onUpdate         = null;
	private System.Action m_onComplete                = null;
	private float m_attackWaitTime                    = 0.0f;       // 攻撃間隔
	private float m_calcWaitTime                      = 0.0f;       // 攻撃処理のクールタイム
	private bool m_isOwnerMyChara                     = false;      // 操作キャラかどうか
	private bool m_isEffectOff                        = false;      // エフェクト再生無しかどうか
	private bool m_isFixStage                         = false;      // 固定ステージかどうか
	
	private int m_projectileWeaponId                  = -1;        // 攻撃武器ID
	private int m_attackOrderNo                       = -1;        // 攻撃順番号
	
	private float m_cameraShakeTime                   = 0.0f;       // カメラ振動時間
	private float m_cameraShakeTimer                  = 0.0f;       // カメラ振動タイマー
	private bool m_isCameraPositive                   = false;      // カメラ早振り用フラグ
	private Vector3 m_shakeDistance                   = Vector3.zero;
	private bool m_isPause                            = false;
	
	private int[]  m_effectIds                        = new int[(int)PosEffect.Max];   // エフェクトID
	
	private int m_maxAttackNum						  = 0;			// 最大攻撃回数
	private int m_currentAttackNum					  = 0;			// 現在の攻撃回数

	public enum PosEffect
	{
		LeftUp,
		RightUp,
		LeftDown,
		RightDown,
		Max
	}
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(object[] args, Player owner, System.Action<Vector3> onUpdate, System.Action onComplete)
	{
		// プレイヤーが死んでいたら攻撃しない
		if (owner == null || owner.IsDead()) return;
		
		// 引数を下に設定。
		m_projectileWeaponId = (int)args[1];
		// Argument layout: [1] weapon id, [2] order no, [3] wait time, [4] effect-off flag, [5..8]
		// effect ids in PosEffect order, [9] shake time, [10] max attacks; [0] is not read. The
		// casts are unboxing, so each boxed type must match exactly; a boxed double at [3] throws
		// InvalidCastException.
		m_attackOrderNo      = (int)args[2];
		m_attackWaitTime     = (float)args[3];

		//　固定ステージなら、エフェクトのオフフラグを立てる。
		bool isEffectOff     = (bool)args[4];
		m_isFixStage		 = Singleton<CameraManager>.I.IsFixStage() || Singleton<CameraManager>.I.IsInvalidSkillProduction();
		// The effect-off flag only applies on a fixed stage or when skill production is invalid.
		m_isEffectOff		 = isEffectOff && m_isFixStage;
		
		// エフェクトID取得。
		for (int ii = 0; ii < (int)PosEffect.Max; ++ii)
		{
			m_effectIds[ii]  = (int)args[5 + ii];
		}
		
		// カメラ振動時間取得。
		m_cameraShakeTime    = (float)args[9];
		
		// Zero or less means unlimited taps, per the check in OnTapAreaAttack.
		m_maxAttackNum 		 = (int)args[10];

		// 各メンバ変数の設定
		m_owner               = owner;
		m_calcWaitTime        = 0.0f;
		m_currentAttackNum    = 0;
		m_isPause			  = false;
		
		m_onUpdate            = onUpdate;
		m_onComplete          = onComplete;
		
		// Only a UserController owner gets the tap subscription; for any other owner, effects and
		// shake stay off.
		m_isOwnerMyChara      = m_owner.controller is UserController;
		if (m_isOwnerMyChara)
		{
			Gesture.onTouchUpE += OnTapAreaAttack;
		}
		else
		{
			m_isEffectOff = true;
		}
	}
	
	void Update ()
	{
		float delta = Singleton<TimeManager>.I.DeltaTime3D;
		
		// カメラ振動用タイマーが進んでいたら、振動させる。
		if (m_cameraShakeTimer > 0.0f)
		{
			// 状況に応じた係数を算出。
			float coefficient = m_cameraShakeTimer / m_attackWaitTime;
			
			// カメラ移動量を更新。
			m_shakeDistance = Vector3.one * 0.2f * coefficient * (!m_isCameraPositive ? -1.0f : 1.0f);
			
			// Shake strength follows the remaining timer over the attack wait time. Wait 0.5 and
			// timer 0.25 give 0.5, so x and z move by 0.1, with the sign flipping each frame while
			// time runs; y stays still.
			m_shakeDistance.y = 0f;

			// With TimeScale at zero the sign stops flipping.
			if (Singleton<TimeManager>.I.TimeScale > 0.0f)
			{
				// カメラ移動用フラグを反転。
				m_isCameraPositive = !m_isCameraPositive;	
			}
			
			// カメラ移動が終わったら、フラグを更新。
			m_cameraShakeTimer -= delta;
		}
		else
		{
			m_shakeDistance    = Vector3.zero;
			m_cameraShakeTimer = 0.0f;
		}
		
		// 攻撃時間チェック
		if (m_calcWaitTime > 0.0f)
		{
			m_calcWaitTime -= delta;
		}
		
		// 更新コールバック発行
		Util.SafeInvoke(m_onUpdate, m_shakeDistance);
		
		// ポーズ中なら
		if (Singleton<InGameManager>.I.IsDuringPause)
		{
			// Remembering the pause lets OnTapAreaAttack swallow the first tap after resuming.
			m_isPause = true;
		}
	}

	/// <summary>
	/// 攻撃終了処理。
	/// </summary>
	public void EndAttack()
	{
		if (m_isOwnerMyChara)
		{
			Gesture.onTouchUpE -= OnTapAreaAttack;
		}
		
		// 終了コールバック発行
		Util.SafeInvoke(m_onComplete);
		// Clearing the callback means a second EndAttack passes null to SafeInvoke instead of
		// calling onComplete again.
		m_onComplete = null;
	}

	/// <summary>
	/// 範囲攻撃処理。
	/// </summary>
	private void OnTapAreaAttack(Vector2 pos)
	{
		// 攻撃間隔チェック
		if (m_calcWaitTime > 0f)
		{
			return;
		}
		
		// 最大攻撃回数のチェック。
		if (m_maxAttackNum > 0 && m_currentAttackNum >= m_maxAttackNum) return;
		
		// Multi-touch taps are ignored.
		if (Input.touchCount > 1) return;
		
		// ポーズ解除時のタップ処理をスキップ。
		if (Singleton<InGameManager>.I.IsDuringPause)
		{
			m_isPause = true;
			return;
		}
		else
		if (m_isPause)
		{
			m_isPause = false;
			return;
		}
		
		// 攻撃間隔を更新
		m_calcWaitTime = m_attackWaitTime;

		// バーストによる攻撃
		Vector3 atkPos = GetAttackPosition(pos);
		// The cooldown is already running here, so a failed Shoot still costs the wait but not an
		// attack count.
		if (true == BurstAttack(atkPos, m_owner.transform.rotation))
		{
			SendTapAreaAttack(atkPos);
			m_currentAttackNum++;
			
			// エフェクトオフでなければ、
			if (!m_isEffectOff)
			{
				// エフェクト再生。
				Vector2 uiPos = Singleton<UIManager>.I.ScreenToUIPos(pos);
				int posIndex = 0;
				if (uiPos.x > 0f)
				{
					// Chooses the effect by the tap's UI quadrant: (120, -40) gives RightDown; an
					// x or y of exactly 0 falls to the left or lower side.
					posIndex = uiPos.y > 0f ? (int)PosEffect.RightUp : (int)PosEffect.RightDown;
				}
				else
				{
					posIndex = uiPos.y > 0f ? (int)PosEffect.LeftUp : (int)PosEffect.LeftDown;
				}
				int effectId     = m_effectIds[posIndex];
				if (effectId > 0)
				{
					Singleton<EffectManager>.I.Create(effectId, atkPos, m_owner.transform.rotation);
				}
				
				// カメラ揺らし開始。
				m_cameraShakeTimer = m_cameraShakeTime;
			}
		}
	}
	
	/// <summary>
	/// タップ位置から攻撃位置を求める。
	/// </summary>
	private Vector3 GetAttackPosition(Vector2 pos)
	{
		Vector3 atkPos = new Vector3();

		Camera rootCamera3D = Singleton<CameraManager>.I.root3D;
		
		if (rootCamera3D != null)
		{
			if (m_isFixStage)
			{
				// Fixed stage: projects at the owner's distance from the camera; otherwise the
				// camera's height serves as the depth.
				float myCameraDistance = Vector3.Distance(m_owner.transform.position, rootCamera3D.transform.position);
				atkPos = rootCamera3D.ScreenToWorldPoint(new Vector3(pos.x, pos.y, myCameraDistance));
			}
			else
			{
				atkPos = rootCamera3D.ScreenToWorldPoint(new Vector3(pos.x, pos.y, rootCamera3D.transform.position.y));
			}
		}
		// Flattened to ground height; with no 3D camera the result is the origin.
		atkPos.y = 0f;
		
		return atkPos;
	}
	
	/// <summary>
	/// 攻撃を加える
	/// </summary>
	private bool BurstAttack(Vector3 atkPos, Quaternion rotation)
	{
		BulletController burstController = m_owner.Shoot(m_attackOrderNo, m_projectileWeaponId, -1f, 0f, null, Vector3.zero);
		if (burstController == null)
		{
			return false;
		}
		
		// The bullet is moved to the tap point and burst at once, instead of flying from the
		// owner.
		burstController.transform.position = atkPos;
		burstController.transform.rotation = rotation;
		burstController.Burst();

		return true;
	}
	
	private void SendTapAreaAttack(Vector3 atkPos )
	{
		// Broadcasts only in multiplayer co-op; solo play keeps the attack local.
		if(!Singleton<CoopManager>.I.IsCoop || Singleton<CoopManager>.I.IsSinglePlay){
			return;
		}
		
		Coop_Model_TapAreaAttack model	= new Coop_Model_TapAreaAttack();
		
		model.dest_object_id	= Singleton<StageManager>.I.GetStageObjectId( m_owner );
		model.attackPos	= atkPos;
		model.rotation	= m_owner.transform.rotation;

		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_TapAreaAttack> ( model);
	}
	
	public void HandleCoopEvent ( Coop_Model_TapAreaAttack model)
	{
		// Peers replay just the burst: no effect, shake, cooldown, count or rebroadcast.
		if( null != model){
			// バーストによる攻撃
			BurstAttack(model.attackPos, model.rotation);
		}
	}
}
