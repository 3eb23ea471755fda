/*
 * Extends the chasing stand with two modes, chosen every Update from IsChargeAtUserController. In
 * Operated mode the stand stays idle on its owner with the charge animation. In Auto mode it
 * chases targets and attacks on its own, and a switch from Auto back to Operated warps it home
 * with an optional effect. Settings come from statVal1 and statVal2 instead of num2, and an
 * optional timed warp can jump the stand straight up to its target.
 */
using UnityEngine;
using System.Collections.Generic;	// List<>が使用できるようにする

/*
AttackType	説明
None		起動前
Operated	起動後、操作攻撃の敵追尾
Auto		ホーム位置についた後の自動攻撃
*/
// 発車攻撃(カテゴリA攻撃)時の敵追跡+オート攻撃処理を行うクラス
public class ShadowCloneChargeChainChase : ShadowCloneChainChaseStand {
	// ----------------------------------------
	// 定数

	private enum AttackType
	{
		None = -1,
		Operated,
		Auto
	}

	private static readonly float	ATTACKABLE_DISTANCE					= 3.0f;	// 攻撃可能距離

	// ----------------------------------------
	// メンバ変数

	private AttackType	attackType;
	protected		Player	ownerPlayer;		// 所有者
	private bool	warpToOwner;	// ★発射時ワープするか
	private int		warpEffectId;	// ★ワープ時に出すエフェクト

	private float m_waitWarpTime;
	private float m_countWarpTime;
	private bool m_isTargetWarp;

	public override void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit) {
		base.Setup(id, owner, effectId, finishEffectId, hit);

		ownerPlayer = owner as Player;

		attackType = AttackType.None;
		warpToOwner = false;
		// A non-positive statVal2 turns the warp effect off, stored as -1.
		warpEffectId = hit.statVal2 <= 0 ? -1 : hit.statVal2;
	}
    // 設定値の設定
    protected override int SetupSettingParam(AttackTable.HitData hit) {
		// Example: statVal1 16005015 gives 15 here, so target warping is on with a 1.5 s wait; the
		// full value is returned for SetupInitParam, and num2 is left untouched.
		int settingParam = hit.statVal1 % 100;
		m_isTargetWarp = settingParam > 0;
		m_waitWarpTime = (float)settingParam / 10.0f;
		return hit.statVal1;
    }
    // 設定値の終了処理
    protected override void EndSettingParam(AttackTable.HitData hit, int settingParam) {
	}
	//--------------------

	// 追跡対象の更新処理
	protected override bool IsReturnToOwner() {
		// Outside Auto, any held target is dropped each frame and a fresh one chosen.
		if( attackType != AttackType.Auto ) {
			return true;
		}

		return base.IsReturnToOwner();
	}

	protected override void Update() {
		UpdateAttackType();
		UpdateAttack();
		
		base.Update();
	}

	// 攻撃種別を更新する
	private void UpdateAttackType() {
		AttackType	newType = ( IsChargeAtUserController() ? AttackType.Auto : AttackType.Operated );

		// True only on the frame the mode changes from Auto to Operated; the first assignment from
		// None never warps.
		warpToOwner = attackType != AttackType.None && attackType != newType && newType == AttackType.Operated;

		// 攻撃方法変更時
		if( newType != attackType ) {
			// A mode change restarts the combo, bullet interval, speed and warp timer, and sets
			// the controller's IsAttackInChargeFromStatus to whether the new mode is Auto.
			nowCombo = 0;
			bulletIntervalTime = 0.0f;

			if(userController != null) {
				userController.IsAttackInChargeFromStatus = newType == AttackType.Auto;
			}
			attackType = newType;
			speed = initSpeed;
			m_countWarpTime = 0f;
		}

		// Outside Auto the stand is kept idle, so the base movement never advances it.
		isIdle = (attackType != AttackType.Auto );
	}

	// 各種攻撃を行う
	private void UpdateAttack() {
		switch(attackType)
		{
		case AttackType.Operated:
		// チャージ攻撃的に攻撃
			SetAnimationTypeIndex(0);	// チャージ攻撃アニメーションをつける
			break;

		case AttackType.Auto:
		// ターゲット有り？
		if( IsValidAutoAttack() ) {
			SetAnimationTypeIndex(1);	// 起動後アニメを付ける
			if ( !attackFlag ) {
				PlayAttack(CharacterStateAction.SKILL_TYPE.NONE);
			}
		}
		break;
		}
	}

	// 有効な自動攻撃か
	protected bool IsValidAutoAttack() {
		// カテゴリーAオート攻撃以外は攻撃しない
		if( attackType != AttackType.Auto ) {
			return false;
		}
		// キャノンワープ中はヒット無効
		if( isCannonWarp ) {
			return false;
		}

		// リターン中ならヒット無効
		if( ownerPlayer != null && ownerPlayer.IsReturning ) {
			return false;
		}

		// すでに攻撃対象がいないか
		if (target == null) {
			return false;
		}

		var distance = target.myTransform.position - standEffectController.myTransform.position;
		var sqrMagnitude = distance.sqrMagnitude;
		// Unlike the chase search, this range is measured in 3D to the target's root: with a
		// weak-point radius of 1, the limit is 4 units, compared as 16 against the squared
		// distance.
		var checkLength = Mathf.Pow(ATTACKABLE_DISTANCE + target.GetWeakPointRadius(), 2f);
		if(sqrMagnitude > checkLength) {
			return false;
		}

		return true;
	}

	// 移動処理
	protected override void UpdateMove() {
		switch(attackType)
		{
		case AttackType.Operated:
			if( warpToOwner ) {
				WarpToOwner();
			} else {
				MoveToOwnerImmediately();
			}
			break;

		case AttackType.Auto:
			if( target == null ) {
				MoveToAlmaOwner();
			} else {
				MoveToAlmaTarget();
			}
			break;
		}
	}

	// 所有者の位置にワープする
	private void WarpToOwner() {
		if( warpEffectId > 0 ) {
			Singleton<EffectManager>.I.Create( warpEffectId, standEffectController.myTransform );
		}
		MoveToOwnerImmediately();
	}

    // 現在攻撃におけるコンボ中か
    protected override bool IsNowCombo() {
		switch(attackType)
		{
		case AttackType.Operated:
			return base.IsNowCombo();
		case AttackType.Auto:
			return IsValidAutoAttack();
		default:
			return false;
		}
	}

	// 移動パラメータを適用する
	protected override void ApplyMoveParam() {
		if (!IsStand()) {
			return;
		}
		
		// A warp that fires replaces this frame's normal forward step.
		if( !WarpToTarget() ) {
			base.ApplyMoveParam();
		}

		var eulerZ = standEffectController.myTransform.rotation.eulerAngles.z;
		// Any roll reading outside ±1 degree resets the whole rotation to identity, heading
		// included.
		if(eulerZ > 1.0f || eulerZ < -1.0f)
		{
			standEffectController.myTransform.rotation = Quaternion.identity;
		}
    }

	// スタンドを解除する
	protected override void RemoveStand() {
		owner.RemoveStatus(Refer.Status.ShadowCloneChargeChainChase);
	}

	// ターゲットにワープする
	private bool WarpToTarget() {
		if( !IsValidWarpToTarger() ) {
			m_countWarpTime = 0f;
			return false;
		}
		m_countWarpTime += Singleton<TimeManager>.I.DeltaTime3D;
		if( m_countWarpTime < m_waitWarpTime ) {
			return false;
		}

		if (standEffectController.rigidbody.isKinematic) {
			standEffectController.rigidbody.velocity = Vector3.zero;
		}
		// 移動値反映
		var watp_pos = target.GetWeakPointTransform().position;
		var distance = CalcTargetDistance( watp_pos );
		var normalizeDistance = distance.normalized;
		
		// 方向を回転する
		standEffectController.myTransform.rotation
			*= CalcTargetRotation(standEffectController.myTransform.forward, normalizeDistance, moveTurnDeg * Singleton<TimeManager>.I.DeltaTime3D);

		if( warpEffectId > 0 ) {
			Singleton<EffectManager>.I.Create( warpEffectId, standEffectController.myTransform );
		}

		// 対象の逆方向へでワープ
		Vector3 newPos = watp_pos - normalizeDistance * ( approachRadius + target.GetWeakPointRadius() );
		newPos.y = standEffectController.myTransform.position.y;
		standEffectController.myTransform.position = newPos;
	
		m_countWarpTime = 0f;
		// Recording the new position keeps ApplyOwnerRotation from pulling the stand back on the
		// next frame.
		oldStandPos = newPos;
		return true;
	}

	// ターゲットにワープ可能か
	private bool IsValidWarpToTarger() {
		if( !m_isTargetWarp ) {
			return false;
		}
		// No warp while the stand is stopped, idle or mid-attack, and the timer restarts whenever
		// any check here fails.
		if ( !isMove || isIdle || attackFlag ) {
			return false;
		}
		if ( target == null || target.GetWeakPointTransform() == null ) {
			return false;
		}
		if ( !IsStand() ) {
			return false;
		}
		return true;
	}
}
