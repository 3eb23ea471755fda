/*
 * Damage barrier that turns hits into SP loss for a Player owner. Setup takes the SP cost per hit
 * as MaxSp times value divided by 1000, and an optional hit limit from num0. OnDamage ends the
 * barrier when the limit is used up or SP reaches zero. It returns 1 when a hit ends the barrier,
 * 0 when there is no SP to take, and 2 when the barrier stays. An owner that is in use and has a
 * SummonsOwner loses the barrier on the first hit.
 */
using UnityEngine;

/// <summary>
/// SP消費ダメトーン.
/// </summary>
public class CharacterStatusSpBarrier : CharacterStatusDamageBarrierBase
{
    private Player player;
    private int spDamageVal;

    /// <summary>
    /// -1 means no hit limit, since OnDamage only counts down positive values.
    /// </summary>
    private int hitCount = -1;

    public CharacterStatusSpBarrier()
    {
    }

    // value用
    static readonly int spDamageDenominator = 1000;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        hitCount = -1;

        statusId = (int)Refer.Status.SpDamageBarrier;
        esn = 1493;
        if (hit.num2 > 0)
        {
            esn = hit.num2;
        }

        base.Setup(owner, hit, esn);

        float spDamage = 0;
        if (owner != null)
        {
            player = owner as Player;
        }

        if (player != null)
        {
            // For example, MaxSp 300 and value 100 give 300 × 100 / 1000 = 30 SP per hit.
            spDamage = (float)(int)player.MaxSp * hit.value / spDamageDenominator;
        }

        // Clamped so a negative value never adds SP; a non-Player owner stays at 0.
        this.spDamageVal = Mathf.Max(Util.Ftoi(spDamage), 0);
        if (0 < hit.num0)
        {
            hitCount = hit.num0;
        }
    }

    public override int OnDamage(DamageData damage)
    {
        // コンパニオン時は呼ばれるたびに削除
        if(owner.IsUsing && owner.SummonsOwner != null)
        {
            // Ends without taking SP.
            End();
            return 1;
        }

        if (player != null && 0 < spDamageVal)
        {
            SpDamageData spDamageData = new SpDamageData(spDamageVal, true, Refer.AttackTarget.Myself, Vector3.zero);

            // ヒット回数が設定されている場合
            if (0 < hitCount)
            {
                hitCount--;
            }

            // 指定回数制限
            if (hitCount == 0)
            {
                // The last allowed hit still takes SP before the barrier ends.
                owner.SpDamage(spDamageData);
                End();
                return 1;
            }

            // SPが0ならおしまい.
            owner.SpDamage(spDamageData);
            // Checked after taking SP, so the hit that brings SP to zero ends the barrier.
            if ((int)player.Sp <= 0)
            {
                End();
                return 1;
            }
        }
        else
        {
            // 仲間Playerの場合は0ダメにするとデータがおかしくなるので一応...
            End();
            return 0;
        }

        // null ではないので次のステータスに行かないように.
        return 2;
    }
}
