/*
 * Turns the conditional breakable door into a fire wall that also burns players standing in it.
 * Awake swaps the door's collider for the child named block_collider when one exists. Start builds
 * a sure-hit AttackCollision sized to that box, with hit data taken from the placement's atkId.
 * OnTriggerEnter stamps the time a Player-layer character enters, and OnTriggerStay hurts Player
 * or Friend characters at most once per second each, tracked through a per-player timestamp
 * dictionary. Breaking plays a red or blue effect chosen from the placement's num value, and a
 * refused hit sends only the co-op guard packet, with no local sound or effect.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// @brief 条件付きファイアーウォー.
/// </summary>
public class ConditionalBreakableFireWall : ConditionalBreakableDoor
{
    /// <summary>
    /// Minimum number of seconds between two burns of the same player in OnTriggerStay.
    /// </summary>
    const float intervalTime = 1.0f;
    public AttackCollision attackCollision;
    private int fireColorType;

    /// <summary>
    /// Holds the last entry or burn time for each player; a player with no entry reads as time 0.
    /// </summary>
    public Dictionary<Player, float> attackStartTimes = new Dictionary<Player, float>();

    protected override void Awake()
    {
        base.Awake();
        Transform block_collider = transform.FindChild("block_collider");
        if (block_collider != null)
        {
            // Start sizes the attack box from boxCollider, so this replacement must happen first;
            // without the child, the inherited collider is used.
            boxCollider = block_collider.GetComponent<BoxCollider>() as BoxCollider;
        }
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
        var placement = baseData as InGameManager.PlacementObject;

        attackCollision = gameObject.AddComponent<AttackCollision>();
        attackCollision.SetCollisionData(Mathf.Infinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
        attackCollision.SetupAttacker(this);
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = SetupAttackData(placement);
        // generateData.num picks the break effect colour: only the Red value gives the red effect,
        // and any other value gives blue.
        fireColorType = placement.generateData.num;
    }

    public override void PlayBreakEffect()
    {

        if (fireColorType == (int)FireWallController.FireColorType.Red)
        {
            Singleton<EffectManager>.I.Create(EffectManager.Effect.FireWallBreakRed, myTransform);
        }
        else
        {
            Singleton<EffectManager>.I.Create(EffectManager.Effect.FireWallBreakBlue, myTransform);
        }
    }

    public override void PlayBreakSE()
    {
        Singleton<SoundManager>.I.Play(SoundManager.SE.firewall_break, false, 0.0f);
    }

    AttackTable.HitData SetupAttackData(InGameManager.PlacementObject po)
    {
        int atkId = po.generateData.atkId;
        // Only the first hit entry of the attack table row for atkId is used.
        return AttackTable.Datas[atkId].hitDatas[0];
    }

    void OnTriggerStay(Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || collider.gameObject.layer == LayerMask.NameToLayer("Friend"))
        {
            Player target = collider.gameObject.GetComponent<Player>();
            if (target == null)
            {
                return;
            }
            // Invulnerable or skill-using players are skipped without touching their timestamp, so
            // they can be burned as soon as that state ends, provided more than a second has
            // passed.
            if (target.IsNoDamage)
            {
                return;
            }
            if (target.IsSkillPlaying)
            {
                return;
            }


            // For example, entering at time 10.0 records 10.0, so the first burn comes once
            // Time.time passes 11.0, and the next one comes a second after that burn. A player
            // never recorded reads 0 and is burned at once.
            if (Time.time - GetAttackStartTime(target) > intervalTime)
            {
                SetAttackStartTime(target);
                // Damage lands on the player's weak-point transform, obtained with a null
                // argument, using the wall's own AttackCollision.
                target.BeHurt(target.GetWeakPointTransform(null).gameObject, attackCollision);
            }
        }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);

        // Only the Player layer is stamped on entry, so a Friend-layer character has no recorded
        // time and is burned on its first stay.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Player target = collider.gameObject.GetComponent<Player>();
            if (target == null)
            {
                return;
            }

            SetAttackStartTime(target);
        }
    }

    public float GetAttackStartTime(Player p)
    {
        float f = 0.0f;
        if (attackStartTimes.ContainsKey(p))
        {
            f = attackStartTimes[p];
        }
        return f;
    }

    public void SetAttackStartTime(Player p)
    {
        float value = Time.time;
        if (attackStartTimes.ContainsKey(p))
        {
            attackStartTimes[p] = value;
        }
        else
        {
            attackStartTimes.Add(p, value);
        }
    }

    /// <summary>
    /// ガードエフェクトを登場させる.
    /// </summary>
    protected override void PlayGurdReaction(bool isSync)
    {
        // Unlike the base version, no guard sound or effect is played here; only the co-op
        // broadcast is kept, and only when isSync is true.
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

        //----------------------------------------------
        // パケット送受信
        if (isSync == true)
        {
            if (isCoop == true)
            {
                var packet = new Coop_Model_ConditionalGuard();
                packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this); // 送信先は「対象のオブジェクト」
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ConditionalGuard>(packet);
            }
        }
        //----------------------------------------------
    }
};
