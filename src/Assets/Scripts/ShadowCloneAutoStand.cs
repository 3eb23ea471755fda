/*
 * Keeps a shadow-clone stand firing at its owner's current target on its own. Each Update first
 * runs UpdateAutoAttack, which calls PlayAttack whenever no attack is running and the target is
 * neither missing nor a PlacementObject; otherwise it zeroes the stand's local rotation.
 * PlayAttack turns the stand toward the target's weak point, or back to identity for the
 * accumulation-loop reset. It then lets the base class fire and aims any bullets it spawned at the
 * same stored point. IsValidAutoAttack gates both attacking and the combo state.
 */
using UnityEngine;

// 攻撃対象を自動で狙うスタンド
public class ShadowCloneAutoStand : ShadowCloneOrbStand {
	/// <summary>
	/// Written only by LookAtTarget, so after a reset-rotation attack it still holds the previous
	/// target position.
	/// </summary>
	protected Vector3 targetPos;	// 攻撃対象の位置(方向計算用に記憶)
	protected bool keepYLookAtTarget;
	public void SetKeepYLookAtTarget(bool enable)
	{
		keepYLookAtTarget = enable;
	}
	// 最初期化
	public override void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit) {
		base.Setup(id, owner, effectId, finishEffectId, hit);
	}

	// 攻撃対象の方向を向く
	protected void LookAtTarget() {
		if (standEffectController != null && owner.TargetObject != null) {
			var targetPos = owner.TargetObject.GetWeakPointPosition(owner);
			// When enabled, the look point is moved to the stand's own height, so the stand only
			// yaws and never tilts toward the target.
			if(keepYLookAtTarget)
			{
				targetPos.y = standEffectController.myTransform.position.y;
			}
			standEffectController.myTransform.LookAt(targetPos);
			this.targetPos = targetPos;
		}
	}

	// 攻撃
	public override void PlayAttack(CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE) {
		if( !IsValidAutoAttack() ) {
			return;
		}

        //軌道弾を再射出(アルマ用処理)
        bool resetRotation = false;
        var accumulationSkillLoop = owner.GetSpecialAction(Refer.SpecialActionType.AccumulationSkillLoop);
        if( accumulationSkillLoop != null )
        {
            if (accumulationSkillLoop.IsResetRotationForAlma())
            {
                resetRotation = true;
            }
        }

		// The reset path leaves the stand facing along its parent and skips re-aiming the bullets
		// below.
		if( resetRotation ) {
			ResetRotation();
		}else{
			LookAtTarget();
		}

		base.PlayAttack(skillType);

		// Shootされない場合もあるので、PlayAttack後
		if (bulletControllerOne != null) {
			if( !resetRotation ) {
		        bulletControllerOne.myTransform.LookAt(targetPos);
			}
			bulletControllerOne.burstTransformParent = standEffectController.myTransform;
			bulletControllerOne.burstTransformPosition = standEffectController.transform.localPosition;
		}
		if (bulletControllerTwo != null) {
			if( !resetRotation ) {
		        bulletControllerTwo.myTransform.LookAt(targetPos);
			}
			bulletControllerTwo.burstTransformParent = standEffectController.myTransform;
			bulletControllerTwo.burstTransformPosition = standEffectController.transform.localPosition;
		}
	}

	protected override void Update() {
		UpdateAutoAttack();
		
		base.Update();
	}

	protected virtual void UpdateAutoAttack() {
        // A set attackFlag means an attack is still running, so no new one starts and the rotation
        // is left alone.
        if ( !attackFlag ) {
			if ( owner.TargetObject != null && !(owner.TargetObject is PlacementObject) ) {
				PlayAttack(CharacterStateAction.SKILL_TYPE.NONE);
			}else{
				if( standEffectController != null && owner != null ) {
					standEffectController.myTransform.localRotation = Quaternion.identity;
				}
			}
        }
	}

	protected override bool IsInValidOrbAttack() {
		return false;
	}

    // 現在攻撃におけるコンボ中か
    protected override bool IsNowCombo() {
        return IsValidAutoAttack();
    }

	// 有効な自動攻撃か
	protected virtual bool IsValidAutoAttack() {
		// キャノンワープ中はヒット無効
		if( isCannonWarp ) {
			return false;
		}

		// すでに攻撃対象がいないか、設置物なら自動的に終了
		if (owner.TargetObject == null || owner.TargetObject is PlacementObject) {
			return false;
		}

        //リターン中ならヒット無効
        var player = owner as Player;
        if (player != null && player.IsReturning)
        {
            return false;
        }

		return true;
	}

	// スタンドを解除する
	protected override void RemoveStand() {
		owner.RemoveStatus(Refer.Status.ShadowCloneAutoStand);
	}

	private void ResetRotation() {
		if( standEffectController != null ) {
	       	standEffectController.myTransform.localRotation = Quaternion.identity;
		}
	}
}
