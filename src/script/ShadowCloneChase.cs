/*
 * Holds a chasing shot until it fires once. While IsCheseCheck is true, the base trigger and
 * update logic run. Shoot, after passing stage, attack and state checks, spawns a single bullet
 * from the effect's local position, sends a packet and destroys this GameObject. The search range
 * is the owner's sensor radius scaled by statVal2 for players, or twice the burst range for other
 * owners.
 */
using UnityEngine;

// カテゴリAの通常連携攻撃時の敵追跡攻撃処理のクラス
public class ShadowCloneChase : ShadowCloneRound {
	// ====================================================================================================
	// 変数

	GlobalDataManager.ProjectileWeapon	projectileWeapon;		// 攻撃データ
	BulletController					bulletController;	// 放ったバレットのコントローラ
	float								bulletSpeed;		// 弾速
	float								searchRange;		// 敵探索範囲
	float								searchRangeRate;	// 敵探索範囲の係数

	// プロパティ --------------------------------------------------
	public bool IsCheseCheck {
		get; set;						// 追尾の確認
	}
	// ====================================================================================================
	// public関数

	// 初期化
	public void Setup(int id, Character owner, EffectController effect, int burstEffectId, AttackTable.HitData hit,
		float rot, float spd, GlobalDataManager.ProjectileWeapon projectileWeapon)
	{
		// メンバ変数にコピー
		this.projectileWeapon = projectileWeapon;

		// 親処理の呼び出し
		Setup(id, owner, effect, burstEffectId, hit, rot);

		// 弾速の設定
		bulletSpeed = spd;

		// statVal2 is a percentage bonus: 50 gives a rate of 1.5, and 0 leaves it at 1.
		searchRangeRate = hit.statVal2 * 0.01f + 1f;

		// 索敵範囲の取得
		range = projectileWeapon.burstRange;

		Player	player = owner as Player;

		if( player != null ) {
			searchRange = owner.GetSensorRadius() * searchRangeRate;
		} else {
			searchRange = range * 2f;
		}

		IsCheseCheck = true;

		speed = 80.0f;
	}

	// 内部に敵がいるかの確認
	public bool IsInsideEnemy() {
		Vector3	position = transform.position;

		// 索敵範囲内の敵キャラクターを取得
		var isLandingCharas = InGameSkillUtillty.GetCharactersInside(position, owner.TeamID, searchRange);

		return isLandingCharas != null && isLandingCharas.Count > 0;
	}

    // 弾発射
    public BulletController Shoot(bool isForce = false)
    {
		// ポーズ状態なら撃たない
		if( Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing ) {
			return null;
		}
		
        // An existing bulletController or a cleared IsCheseCheck means this instance has already
        // fired.
        if ( projectileWeapon == null || bulletController != null || !IsCheseCheck) {
            return null;
        }

		// isForce skips only the attackability check; the stage and state checks still apply.
		if(!isForce && !InGameSkillUtillty.IsAttackable(owner, () => effectController == null)) {
			return null;
		}

        var state = owner.StateContext.CurrentState as CharacterState;
        if (state != null && !state.IsEnableShootBullet())
        {
            return null;
        }

		var value = owner.GetAttackValue( hit );
		bulletController = owner.Shoot(hit, projectileWeapon.burretId, bulletSpeed, 0f, null, effectController.myTransform.localPosition, value, owner.Hit);
		
		if (bulletController == null) {
			return null;
		}

        bulletController.SkillId = skillId;
		
		// Clearing the flag stops trigger and Update handling for the rest of the frame, before
		// Destroy takes effect at its end.
		IsCheseCheck = false;
		SendPacket(false, true);
		Object.Destroy(this.gameObject);

        return bulletController;
    }

    // トリガに触れたとき
    protected override void OnTriggerEnter(Collider collider) {
		if( IsCheseCheck ) {
			base.OnTriggerEnter(collider);
		}
	}
	
	protected override void Update() {
		if( IsCheseCheck ) {
			base.Update();
		}
	}
}
