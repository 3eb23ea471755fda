/*
 * Moves a chasing stand by itself each LateUpdate while the stage is playing. It first cancels its
 * owner's turning and any drift since the last frame. Then, while the stand exists, it picks or
 * drops a target and steers toward that target's weak point or back to the owner, and finally
 * advances along its forward at the current speed. Every distance is measured with height removed.
 * Search centre, search radius and top speed come packed in the hit's num2 digits at Setup, and
 * cannon-warp and warp-effect events suspend movement and snap the stand back onto its owner.
 */
using UnityEngine;
using System.Collections.Generic;	// List<>が使用できるようにする

// チェイスチェンジの敵追跡処理を行うOrbStand
public class ShadowCloneChainChaseStand : ShadowCloneStand {
	// =========================================
	// methods
	// --------------------------------------------------

    // 敵を探す中心の種類
    protected enum SearchCenterType {
        Owner = 0,
        Stand,
    }

	/// <summary>
	/// Cos(PI) is -1, so the angle test in ChoiceTargets rejects only a candidate lying exactly
	/// opposite the owner's forward.
	/// </summary>
	private static readonly float	COS_VIEWING_ANGLE			= Mathf.Cos(Mathf.PI);	// 索敵角度(180°)
	private static readonly float	HOME_RADIUS_AREA_RATE		= 1.2f;		// ホーム範囲 = 最高速F * 係数
	private static readonly float	HOME_RADIUS_FIX_TURN_RATE	= 3.0f;		// 補正旋回必要範囲 = ホーム範囲2乗(範囲^2で比較するため)
	private static readonly float	INIT_APPROACH_RADIUS		= 0.5f;		// 対象接近範囲のデフォルト値
	private static readonly float	INIT_IDLE_WAIT_TURN_DEG		= 360f;		// Idle時の旋回速度のデフォルト値
	private static readonly float	INIT_MOVE_TURN_DEG			= 360f;		// 移動時の旋回速度のデフォルト値
	private static readonly float	INIT_ATTACK_WAIT_TURN_DEG	= 240f;		// 攻撃時の旋回速度のデフォルト値
	private static readonly float	INIT_INIT_SPEED				= 3f;		// 移動時の最初速度のデフォルト値
	private static readonly float	INIT_ACCEL_SPEED			= 2f;		// 移動時の加速度のデフォルト値
	private static readonly float	FIX_TURN_TO_OWNER_TIME		= 1.0f;		// 所持者に補正旋回する時間

	protected SearchCenterType	searchType;	// 敵を探す中心の種類
	protected StageObject		target;		// ターゲット
	protected bool				isIdle;		// Idle状態時true,それ以外false
	protected bool				isMove;		// 移動中ならtrue
	protected bool				isCannonWarp;	// キャノンワープ中
	protected bool				isWarpEnd;	//ワープ終了時Setup
	protected float				speed;		// 速度

	protected float				approachRadius = INIT_APPROACH_RADIUS;	 // 対象接近範囲
	protected float				idleWaitTurnDeg = INIT_IDLE_WAIT_TURN_DEG;	 // Idle時の旋回速度
	protected float				moveTurnDeg = INIT_MOVE_TURN_DEG;	 // 移動時の旋回速度
	protected float				attackWaitTurnDeg = INIT_ATTACK_WAIT_TURN_DEG;	 // 攻撃時の旋回速度
	protected float				initSpeed = INIT_INIT_SPEED;	// 速度の最初速度
	protected float				accelSpeed = INIT_ACCEL_SPEED;	// 速度の増加量
	protected float				maxSpeed = 5.0f; // 速度の最高速度
	/// <summary>
	/// Derived in ResetChainChaseParam: with maxSpeed 5 and a fixedDeltaTime of 0.02 the home
	/// radius is 5 × 0.02 × 1.2 = 0.12, so this holds 0.0144 and FixTurnSqr holds 0.0432.
	/// </summary>
	protected float				homeRadiusSqr;	// ホーム範囲補正（2乗）
	protected float				FixTurnSqr;		// 補正範囲（2乗）

	protected float				choiceRadius = 6.0f;	// ターゲット索敵範囲

	protected Vector3			oldForward = Vector3.zero;	// 直前の所有者のforward
	protected Vector3			oldStandPos = Vector3.zero;	// 直前のスタンド位置
	/// <summary>
	/// Seconds spent returning to the owner; it is reset when a new target is found, and after one
	/// second the return turn limit becomes 360 degrees.
	/// </summary>
	protected float				MoveToOwnerTime;						// idle回数(所有者)

	public override void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit) {
		// The packed value is taken before base.Setup so that base.Setup sees only its last two
		// digits in num2; EndSettingParam then puts the full value back.
		int settingParam = SetupSettingParam( hit );	// 設定値をアサート前に分解するため

		base.Setup(id, owner, effectId, finishEffectId, hit);

		EndSettingParam( hit, settingParam );			// 設定値を分解したので戻
		SetupInitParam( settingParam );					// 初期化パラメータ設定
		// Must follow SetupInitParam, because the home radius derived here uses the maxSpeed
		// decoded there.
		ResetChainChaseParam();
	}

    // 設定値の準備
    protected virtual int SetupSettingParam(AttackTable.HitData hit) {
		int settingParam = hit.num2;	// 更新前の設定値
        hit.num2 = settingParam % 100;	// ※１００で割った余りが設定値になる
		return settingParam;
    }

    // 設定値の終了処理
    protected virtual void EndSettingParam(AttackTable.HitData hit, int settingParam) {
		hit.num2 = settingParam;
	}

	// 設定値を使った初期化パラメータ設定
	protected void SetupInitParam( int settingParam ) {

		// Example: 16005025 gives 1 here (Stand) and leaves 6005025, whose 60 hundred-thousands
		// give choiceRadius 6.0; then 5025, whose 50 hundreds give maxSpeed 5.0. The last two
		// digits, 25, are what base.Setup saw in num2.
		int searchParam = settingParam / 10000000;	// 設定値（千万）
        searchType = (SearchCenterType)searchParam; // 敵を探す中心の種類
		settingParam = settingParam - ( searchParam * 10000000);

		searchParam = settingParam / 100000;	// 設定値（十万）
		choiceRadius = (float)searchParam / 10;	// ターゲット索敵範囲
		settingParam = settingParam - ( searchParam * 100000);

		searchParam = settingParam / 100;		// 設定値（百）
		maxSpeed = (float)searchParam / 10;		// 速度の最高速度
	}

	protected override void LateUpdate() {
        // ワールド状態が Play 以外の場合、固定して移動処理を行わない
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing) {
            return;
        }

		// キャノンワープ中は通常の移動は行わない
		if( isCannonWarp ) {
			return;
		}

		// ワープ終了時は強制で所有者の所にワープ
		if( isWarpEnd ) {
			// The flag is consumed here so the snap to the owner happens on one frame only and
			// normal movement resumes on the next.
			isWarpEnd = false;

			if( owner != null ) {
				WarpToTransform( owner.myTransform );
			}

			return;
		}

		// 通常移動
		ApplyOwnerRotation();
		if ( IsUpdateMove() ) {
			UpdateTarget();
			UpdateMove();
		}
		ApplyMoveParam();

		oldForward = owner.myTransform.forward;
	}

	protected override void SetupStand() {
		base.SetupStand();
	}

	protected override void OnEnable() {
		base.OnEnable();

		if (owner != null) {
			WarpToTransform(owner.myTransform);
		}
	}

	// ワープ演出終了時イベント
	public override void OnCompleteWarpEffect() {
		base.OnCompleteWarpEffect();

		isWarpEnd = true;
	}

	// キャノンワープ開始イベント
	public override void OnStartCannonWarp() {
		base.OnStartCannonWarp();
		if( IsStand() ) {
			DestroyStand();
		}
		isCannonWarp = true;
	}

	// キャノンワープ終了イベント
	public override void OnCompleteCannonWarp() {
		base.OnCompleteCannonWarp();
		SetupStand();

		if (owner != null) {
			WarpToTransform(owner.myTransform);
		}
	
		isCannonWarp = false;
	}

	// スタンドを解除する
	protected override void RemoveStand() {
		owner.RemoveStatus(Refer.Status.ChainChaseStand);
	}

    protected override void SetBulletBurstTransform(BulletController bc) {
        bc.burstTransformParent = standEffectController.transform;
        bc.burstTransformPosition = Vector3.zero;
        bc.burstTransformRotationOffset = Quaternion.identity;
    }

	// 指定位置へのワープ処理
	public override void WarpToTransform( Transform tns ) {
		if (!IsStand()) {
			return;
		}

		base.WarpToTransform(tns);

		// ResetChainChaseParam overwrites oldForward with the owner's current forward; restoring
		// the saved value lets the next ApplyOwnerRotation still detect a turn made since the last
		// LateUpdate.
		var oldForward = this.oldForward;			// ResetChainChaseParam()で初期化されるので
		ResetChainChaseParam();
		standEffectController.myTransform.localPosition = new Vector3(
			standEffectController.myTransform.localPosition.x,
			0f,
			standEffectController.myTransform.localPosition.z);
		this.oldForward = oldForward;
		// Recording the post-warp position stops ApplyOwnerRotation from dragging the stand back
		// to where it stood before the warp.
		this.oldStandPos = standEffectController.myTransform.position;
	}

	// 所有者の移動量、回転量に合わせる
	protected virtual void ApplyOwnerRotation() {
		if (!IsStand()) {
			return;
		}
	
		if( oldForward != owner.myTransform.forward ) {	// 回転
			// FromToRotation from the current forward to the previous one is the reverse of the
			// owner's turn; it is applied to both the stand's local rotation and its local
			// position.
			Quaternion	q = Quaternion.FromToRotation(owner.myTransform.forward, oldForward);
			standEffectController.myTransform.localRotation = q * standEffectController.myTransform.localRotation;
			standEffectController.myTransform.localPosition = q * standEffectController.myTransform.localPosition;
		}
	
		if( oldStandPos != standEffectController.myTransform.position ) {	// 移動
			// CalcTargetDistance(oldStandPos) is the horizontal offset back to last frame's
			// position, so any XZ drift since ApplyMoveParam is cancelled while the height is
			// kept.
			standEffectController.myTransform.position += CalcTargetDistance(oldStandPos);
		}
	}

	// 追跡対象の更新処理
	protected virtual void UpdateTarget() {
		// 無効なターゲットをNullにする
		if ( null != target ) {
			// A target is dropped when dead, at zero HP, on the CharacterIgnore layer, or when
			// IsReturnToOwner reports the stand has strayed too far; a replacement is then
			// searched for in the same call.
			if (target.IsDead() || target.Hp == 0 || target.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore")
				|| IsReturnToOwner() ) {
				target = null;
			}
		}
		
		// 追跡対象がNullだったら、ターゲットを選定する
		if ( null == target ) {
			target = ChoiceTarget();

			if (target != null) {
				// Finding a target is what clears isIdle here, so an idle stand stays parked at
				// its owner until one appears.
				isIdle = false;
				MoveToOwnerTime = 0f;
			}
		}
	}

	// 所有者に戻るか
	protected virtual bool IsReturnToOwner() {
		Vector3 pos = CalcTargetDistance(owner.transform.position);
		// Example: choiceRadius 6 and a weak-point radius of 0.5 trigger a return once the stand
		// is more than 6.5 units from the owner horizontally.
		float fAttackableDistance = choiceRadius + target.GetWeakPointRadius();
		if( pos.sqrMagnitude > fAttackableDistance * fAttackableDistance ) {
			return true;
		}

		return false;
	}

	// ターゲットを選定する
	protected virtual StageObject ChoiceTarget() {
		List<StageObject> targets = ChoiceTargets();
		if( targets == null ) {
			return null;
		}
		if( targets.Count <= 0 ) {
			return null;
		}
		return targets[0];
	}

	// ターゲットを選定する
    protected virtual List<StageObject> ChoiceTargets() {

        if (!Singleton<CharacterManager>.IsValid()) {
            return null;
        }

		if( null == owner ) {
	        return null;
	    }
		if( null == standEffectController ) {
	        return null;
	    }

		// 探索中心計算
		Vector3 searchCenterPosition = Vector3.zero;
		if( searchType == SearchCenterType.Owner ) {
			searchCenterPosition = owner.myTransform.position;
		}else if( searchType == SearchCenterType.Stand ) {
			searchCenterPosition = standEffectController.myTransform.position;
		}

		List<StageObject>	targets = new List<StageObject>();

		// キャラクター全員調べて敵を探す
		foreach (Character chara in Singleton<CharacterManager>.I.GetValidCharas()) {
			// キャラクターがNullだったら次いく
			if ( null == chara ) {
				continue;
			}
			
			// キャラクターが自分自身だったら次いく
			if ( owner.gameObject == chara.gameObject ) {
				continue;
			}
			
			// キャラクターがチームが自分と同じしたら次いく
			if ( owner.TeamID == chara.TeamID ) {
				continue;
			}

			// キャラクターがアクティブじゃなかったら次いく
			if ( !chara.gameObject.activeInHierarchy ) {
				continue;
			}

			// キャラクターが生きてなかったら次いく
			if ( chara.IsDead() || chara.Hp == 0 ) {
				continue;
			}

			// キャラクターが判定無視だったら次いく
			if ( chara.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore") ) {
				continue;
			}

			if( false == chara.IsTargetable ) {
				continue;
			}

			// 敵が遠かったら次いく
			Vector3 distance = chara.GetWeakPointTransform().position - searchCenterPosition;
			// The range test ignores height: a candidate counts only when its weak point lies
			// strictly inside choiceRadius plus its own weak-point radius.
			distance.y = 0.0f;
			float attackableDistanceR = choiceRadius + chara.GetWeakPointRadius();
			if ( distance.sqrMagnitude >= attackableDistanceR * attackableDistanceR ) {
				continue;
			}

			// 索敵角度外にある敵だったら次いく
			float cos = Vector3.Dot( owner.myTransform.forward, distance.normalized );
			if ( cos > COS_VIEWING_ANGLE ) {
				// ここまで抜けてきたら攻撃対称に入る
				targets.Add(chara);
			}
		}

		if( targets.Count == 0 ) {
			return null;
		}else if( targets.Count == 1 ) {
			return targets;
		}

		// 敵の位置でソートする
		targets.Sort(delegate(StageObject left, StageObject	right) {
			// Sorting uses the characters' root positions rather than their weak points, again
			// without height, so the first entry is the nearest by that measure.
			Vector3 leftDis = left.myTransform.position - searchCenterPosition;
			leftDis.y = 0.0f;
			Vector3 rightDis = right.myTransform.position - searchCenterPosition;
			rightDis.y = 0.0f;
			float leftMag = leftDis.magnitude;
			float rightMag = rightDis.magnitude;
			if( leftMag < rightMag ) {
				return -1;
			}else if( leftMag > rightMag ) {
				return 1;
			}
			return 0;
		});

		return targets;
	}

	// 移動処理
	protected virtual void UpdateMove() {
		if (null == target) {
			MoveToAlmaOwner();
		}else{
			MoveToAlmaTarget();
		}
	}

	// アルマの所有者に向かって移動する
	protected virtual void MoveToAlmaOwner() {
		// 概算する距離を算出
		Vector3	distance = CalcTargetDistance( owner.transform.position );

		// 移動状態にする
		UpdateSpeed( distance.sqrMagnitude, homeRadiusSqr );

		// Steering back happens only while still outside the home radius and not idle; otherwise
		// the stand is pinned to its parent and turned toward the owner's facing.
		if (isMove && !isIdle) {
			// 目標方向に徐々に旋回する
			float	fLimit = moveTurnDeg * Singleton<TimeManager>.I.DeltaTime3D;
			
			MoveToOwnerTime += Singleton<TimeManager>.I.DeltaTime3D;
			if (MoveToOwnerTime >= FIX_TURN_TO_OWNER_TIME) {
				// 補正時間内に戻れなかったらすぐに戻す
				fLimit = 360f;
			}

			// Inside FixTurnSqr the stand counts as home: calling UpdateSpeed with 0 clears
			// isMove, and the local position is zeroed, ending this approach.
			if( distance.sqrMagnitude < FixTurnSqr ) {		// 対象方向に大体向いてきたら、角度を補正して移動する
				UpdateSpeed( 0f, homeRadiusSqr );
				standEffectController.myTransform.localPosition = Vector3.zero;
			} else {
				standEffectController.myTransform.rotation
					*= CalcTargetRotation(standEffectController.myTransform.forward, distance.normalized, fLimit);
			}
		} else {
			MoveToOwnerImmediately();
		}
	}

	protected void MoveToOwnerImmediately() {
		// 待機状態にする
		isIdle = true;

		// A zero local position places the stand on its parent's origin; it then turns toward the
		// owner's facing by at most idleWaitTurnDeg per second.
		standEffectController.myTransform.localPosition = Vector3.zero;

		standEffectController.myTransform.rotation
			*= CalcTargetRotation(standEffectController.myTransform.forward, owner.myTransform.forward, idleWaitTurnDeg * Singleton<TimeManager>.I.DeltaTime3D);
	}

	// 敵に向けて移動する
	protected void MoveToAlmaTarget() {
		if (null == target.GetWeakPointTransform()) {
			return;
		}

		// 概算する距離を算出
		Vector3	distance = CalcTargetDistance( target.GetWeakPointTransform().position );
		// The approach stops at approachRadius plus the weak-point radius, for example 0.5 + 1.0 =
		// 1.5 units; inside that, the stand only turns, at the slower attack rate.
		float fSearchDistanceR = approachRadius + target.GetWeakPointRadius();

		// 移動状態にする
		UpdateSpeed( distance.sqrMagnitude, fSearchDistanceR * fSearchDistanceR );

		// 目標方向に徐々に旋回する
		if (isMove) {
	        standEffectController.myTransform.rotation
				*= CalcTargetRotation(standEffectController.myTransform.forward, distance.normalized, moveTurnDeg * Singleton<TimeManager>.I.DeltaTime3D);
		} else {
	        standEffectController.myTransform.rotation
				*= CalcTargetRotation(standEffectController.myTransform.forward, distance.normalized, attackWaitTurnDeg * Singleton<TimeManager>.I.DeltaTime3D);
		}
	}

	// 目標距離を計算する
	protected Vector3 CalcTargetDistance(Vector3 targetPos) {
		// Both points are put at the stand's height and y is zeroed again, so the result is a
		// purely horizontal offset from the stand to the given point.
		targetPos.y = standEffectController.myTransform.position.y;
		var	distance = targetPos - standEffectController.myTransform.position;
		distance.y = 0;

		return distance;
	}

	// 目標回転角を算出する
	protected Quaternion CalcTargetRotation(Vector3 fromVec, Vector3 toVec, float limitDeg) {
		// The dot product below treats both inputs as unit vectors; clamping keeps Acos defined if
		// rounding pushes it just past ±1.
		fromVec.y = 0;
		toVec.y = 0;

		// limit_degの、コサインを求める　cos(θ) = \vec{a} \cdot \vec{b} / | \vec{a} | |\vec{b} | 
		// |\vec{a} |と|\vec{b} |は1なので除算はカットしています
		var cos = Mathf.Clamp((toVec.x*fromVec.x)+(toVec.z*fromVec.z), -1f, 1f);
		// cosの逆関数 acosでθを求める θ = acos (cos(θ))
		var deg = Mathf.Acos(cos) * Mathf.Rad2Deg;
		// θからマイナス値なら、指定した回転量の最大値にしてやるのです
		if (deg < 0f) {
			deg = Mathf.Max(deg, -limitDeg);
		} else {
			// Example: facing +z with the goal along +x gives 90 degrees; at 360 degrees per
			// second and a 1/60 s frame, the turn is capped at 6 degrees.
			deg = Mathf.Min(deg, limitDeg);
		}

		// 外積で回転軸を求める
		var axis = Vector3.Cross(fromVec, toVec).normalized;
		// Parallel or opposite directions give a zero cross product; falling back to the up axis
		// still lets the stand turn toward an exactly opposite goal.
		if(axis.sqrMagnitude < 0.1f)
		{
			axis = Vector3.up;
		}
		return Quaternion.AngleAxis(deg, axis);
	}

	// 速度を更新する
	private void UpdateSpeed(float sqrMagnitude, float stopSqrMagnitude) {
		bool	oldIsMove = isMove;
		isMove = sqrMagnitude >= stopSqrMagnitude;

		// Speed restarts from initSpeed on every start or stop and stays there while stopped.
		// Example: initSpeed 3, accelSpeed 2, maxSpeed 5 and 0.5 s steps give 3, then 4, then 5,
		// and it then holds at 5.
		if( isMove != oldIsMove || !isMove ) {
			speed = initSpeed;
			return;
		}

		if( speed >= maxSpeed ) {
			return;
		}else{
			speed = Mathf.Min( speed + accelSpeed * Singleton<TimeManager>.I.DeltaTime3D, maxSpeed );
		}
	}

	// 演出用移動処理をおこなうなら true
	private bool IsUpdateMove() {
		if (!IsStand()) {
			return false;
		}

		return true;
	}

	// 移動パラメータを適用する
	protected virtual void ApplyMoveParam() {
		if (!IsStand()) {
			return;
		}

		// 移動値反映
		if( standEffectController.rigidbody.isKinematic ) {
			standEffectController.rigidbody.velocity = Vector3.zero;
		}
		// The forward step runs only while moving and not idle; the position reached is then
		// stored in oldStandPos, so the next ApplyOwnerRotation cancels only drift that comes
		// later.
		if( isMove && !isIdle ) {
			standEffectController.myTransform.position += standEffectController.myTransform.forward * speed *  Singleton<TimeManager>.I.DeltaTime3D;
		}

		// 移動値記憶
		oldStandPos = standEffectController.myTransform.position;
	}

	// 初期化
	protected void ResetChainChaseParam() {
		target = null;
		oldForward = owner.myTransform.forward;
		oldStandPos = owner.myTransform.position;
		isMove = false;
		isIdle = false;
		speed = initSpeed;
		// Uses Time.fixedDeltaTime rather than the frame delta: the home radius is 1.2 times the
		// distance covered at maxSpeed in one physics step.
		float fHomeRadius = maxSpeed * Time.fixedDeltaTime * HOME_RADIUS_AREA_RATE;
		homeRadiusSqr = fHomeRadius * fHomeRadius;		// ホーム範囲A
		FixTurnSqr = homeRadiusSqr * HOME_RADIUS_FIX_TURN_RATE;
		MoveToOwnerTime = 0f;
	}
}
