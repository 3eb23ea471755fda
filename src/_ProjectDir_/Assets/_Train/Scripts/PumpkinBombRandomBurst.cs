/*
 * A pumpkin bomb that adds its own AttackCollision at setup with a random lifetime between num0/10
 * and num1/10 seconds. It caps placement at weaponData.hitCount and reacts only to characters of
 * another team. In a synced game only the original shooter's copy removes the bullet, reporting
 * through CoopOnHit.
 */
using UnityEngine;

// PumpkinBombのオーバーライド
public class PumpkinBombRandomBurst : PumpkinBomb
{
	public PumpkinBombRandomBurst()
	{
	}

    // 爆発は衝突のアタッチで行う
    public override void SetupBulletController( StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0.0f, float choiceRadius = 10.0f )
    {
        base.SetupBulletController( shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius );

        // 衝突判定用のコンポーネントを用意
        AttackCollision attackCollision = gameObject.AddComponent<AttackCollision>();
        this.attackCollision = attackCollision;
        // The lifetime argument 0 is ignored; the method draws its own.
        SetupShootAttackCollision( shooter, 0.0f, hitData, nowAttackValue, Shooter.Hit );
    }

    // ■上限設定
    protected override bool OverridePlacementMax()
    {
        // Returns true to report that the cap was set here.
        eto = weaponData.hitCount;
        return true;
    }

    // ■衝突のデータを設定する
    public override void SetupShootAttackCollision( StageObject attacker, float acLifeTime, AttackTable.HitData hitData, int attackValue, int hit )
    {
        if( null == attackCollision ) {
            return;
        }

        attackCollision.attack.IsFlying = true;
        attackCollision.SetupAttacker( attacker );	

        //弾用の処理をして置く
        attackCollision.hit = hitData;
        // Example: num0 5 and num1 20 give 0.5 to just under 2.0 seconds, since NextDouble is
        // below 1.
        float min = (float)hitData.num0/10.0f;
        float max = (float)hitData.num1/10.0f;
        float lifeTime = 0.0f;
        // The attacker's generator is used when present, otherwise a new one.
        System.Random rand = attacker.GetRandom();
        if( rand == null ) {
            rand = new System.Random();
        }
        lifeTime = (float)( min + (max-min)*rand.NextDouble() );
        // Example: num0 and num1 both 0 give a lifetime of 0.01.
        lifeTime = Mathf.Max( lifeTime, 0.01f );
        attackCollision.SetCollisionData( lifeTime, attackValue, hit );
    }

    // ■対象オブジェクトか?
    protected bool IsTargetObject( Collider collider )
    {
        Character chara = collider.gameObject.GetComponent<Character>();
        // Non-characters and same-team characters are ignored.
        return null != chara && chara.TeamID != shooter.TeamID;
    }

    // ■衝突
    protected override void OnTriggerEnter( Collider collider )
    {
        if( !IsTargetObject(collider) ) {
            return;
        }
        OnHit( collider );

        if( CoopManager.IsSynchronize && !shooter.IsOriginal ) {
            // コープ時は非オーナーは消えたと連絡があるまで消滅させない
            return;
        }

        // The bullet is removed only when IsDeleteCollider allows it.
        if( IsDeleteCollider(collider) ) {
            if( CoopManager.IsSynchronize ) {
                CoopOnHit();
            }
            RemoveBullet( 0.0f );
        }
    }
}
