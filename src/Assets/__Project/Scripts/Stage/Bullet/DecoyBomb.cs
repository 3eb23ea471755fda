/*
 * Places a decoy that draws enemy attention and absorbs a set number of enemy hits. Setup adds a
 * targetable StageObject with the shooter's team to the decoy's own GameObject and reads the
 * placement cap into eto. It then makes enemies target the decoy and sets Hp from
 * weaponData.hitCount. Update keeps adding the decoy to enemies' hate maps. Start counts the
 * shooter's decoys to enforce the cap and pick an id. IsValidCollision counts enemy hits down to
 * the burst, and OnBursted reports the break to co-op peers.
 */
using UnityEngine;


public class DecoyBomb : PumpkinBomb
{
    protected int id = 0;
    protected StageObject m_DecoyCore;
    protected int HpMax, Hp;

    protected void InitHp(int _hp)
    {
        HpMax = Hp = _hp;
    }
    
    
    protected void AddDamage(int damage)
    {
        // Each call lowers Hp by exactly one.
        Hp--;
        var transform = this.transform;        
        Singleton<SoundManager>.I.PlaySE("damage", false, 0.0f, false, false);
        Singleton<EffectManager>.I.Create(EffectManager.Effect.DecoyDamage, transform);
    }

    protected virtual void SetupDecoyCore()
    {
        m_DecoyCore = this.gameObject.AddComponent<StageObject>();

        if (m_DecoyCore != null)
        {
            m_DecoyCore.IsTargetable = true;
            m_DecoyCore.TeamID = Shooter.TeamID;
        }
        // eto holds the player's decoyPlacementMax and is the cap that Start checks against.
        eto = Singleton<GlobalDataManager>.I.m_Player.info.decoyPlacementMax;
    }

    protected virtual void SetupHateMap() 
    {
        if (m_DecoyCore != null)
        {
            StageObject core = m_DecoyCore;
            float agroFactor = float.PositiveInfinity;
            foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies())
            {
                // Only enemies that already have a target and no entry for this decoy are changed.
                // Repeated calls from Update skip enemies already holding an entry and still reach
                // enemies that gain a target later.
                if (enemy.targetObject != null && !enemy.ContainsHateMap(core))
                {
                    enemy.HateMap.Add(new Character.HateWrapper(core, new Hate() { Accumulation = agroFactor, Volatilization = 0.0f }));
                    enemy.TargetObject = core;
                }
            }
        }
    }

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        //ストックマックスを突っ込む

        base.Setup(weaponData, startTransform);

        // SetupDecoyCore runs after base.Setup and before SetupHateMap, which does nothing while
        // m_DecoyCore is null.
        SetupDecoyCore();
        SetupHateMap();

        InitHp(weaponData.hitCount);
    }

    protected override void Update()
    {
        base.Update();
        SetupHateMap();
    }

    // Setup後にプレイヤーの弾をとって自分が上限を超えていないかを確認して
    // idを入れる
    void Start()
    {
        int count = 0;
        var oldest = (DecoyBomb)null;

        foreach (var bullet in this.shooter.bullets)
        {
            if (bullet == null)
            {
                continue;
            }

            var decoy = bullet.GetComponent<DecoyBomb>();
            if (decoy != null)
            {
                if (oldest == null)
                {
                    oldest = decoy;
                }

                count++;
            }
        }

        // 上限を超えていなければそのままidに設定
        // 上限を超えていれば古いものを削除
        if (count > eto)
        {
            // Over the cap, the first decoy found in shooter.bullets is deleted and this decoy's
            // id stays 0.
            DeleteBullet(oldest);
        }
        else
        {
            // At or under the cap the id is the count minus one; for example, two decoys counted
            // gives id 1.
            this.id = count - 1;
        }

        animator = this.GetComponentInChildren<Animator>();

        this.collider.enabled = false;
    }

    protected override bool IsValidCollision(Collider collider)
    {
        var attackCollision = collider.gameObject.GetComponent<AttackCollision>();
        if (attackCollision == null)
        {
            return false;
        }

        // Only attack colliders whose attacker is an enemy of the shooter damage the decoy; any
        // other collider returns false.
        var isHit = ((Character)shooter).IsMatchedRerationShip(attackCollision.Attacker, Relationship.Type.Enemy);

        if (isHit == true)
        {
            //デコイに攻撃が命中したらライフポイントを１デクリメント 
            AddDamage(1);

            // 撃破
            var isBurst = (Hp < 1);
            // The collision counts as valid only on the hit that brings Hp below 1. With hitCount
            // 3, the third enemy hit returns true.
            return isBurst;
        }

        return false;
    }

    protected override void OnBursted()
    {
        // Only the synchronising original shooter sends the crush packet, which carries this
        // decoy's id and the shooter's stage object id.
        if (CoopManager.IsSynchronize && shooter.IsOriginal)
        {
            var data = new Coop_Model_PumpkinBomCrush();
            data.bodyId = id;
            data.dest_object_id = 1001;//instanceOberだと正しく取れないのでデコイの時だけ特別対応
            data.shooterId = Singleton<StageManager>.I.GetStageObjectId(shooter);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(data);
        }
    }
}
