/*
 * A decoy variant that enforces the placement cap by replacing the first FirstDecoyBomb it finds
 * and taking that decoy's id. It sets enemy hate once during Setup instead of every frame.
 */
using UnityEngine;


public class FirstDecoyBomb : DecoyBomb
{
    public FirstDecoyBomb() : base()
    {
        
    }

    // Setup後にプレイヤーの弾をとって自分が上限を超えていないかを確認して
    // idを入れる
    void Start()
    {
        this.id = 0;
        FirstDecoyBomb befBomb = null;

        foreach (var bullet in this.shooter.bullets)
        {
            if (bullet == null)
            {
                continue;
            }

            var decoy = bullet.GetComponent<FirstDecoyBomb>();
            if (decoy != null)
            {
                if (befBomb == null)
                {
                    befBomb = decoy;
                }

                this.id++;
            }
        }

        // 上限を超えていなければそのままidに設定
        // 上限を超えていれば自分を古いものと差し替えてidを設定
        if (this.id > eto)
        {
            // idはコンテナからの削除では読まれないので入れ替えておく
            this.id = befBomb.id;

            // コンテナからの削除
            shooter.bullets.Remove(befBomb.gameObject);
            // The replaced decoy is removed from the shooter's container before its object is
            // destroyed.
            Destroy(befBomb.gameObject);
        }
        else
        {
            // At or under the cap the id is the count minus one; for example, two FirstDecoyBombs
            // counted gives id 1.
            this.id = this.id - 1;
        }

        this.animator = this.GetComponentInChildren<Animator>();

        this.collider.enabled = false;
    }

    /// <summary>
    /// This is left empty so the per-frame call from DecoyBomb.Update and the call inside
    /// DecoyBomb.Setup do nothing. Setup below runs the base version once.
    /// </summary>
    protected override void SetupHateMap() { }
    
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);
        base.SetupHateMap();
    }
}
