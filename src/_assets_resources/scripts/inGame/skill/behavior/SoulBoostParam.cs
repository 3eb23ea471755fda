/*
 * Spends part of a player's Sp when a soul boost hit starts and turns the amount spent into an
 * attack-up rate. Setup clears the old values and then records the hit's attack id and order,
 * takes Sp and computes the rate. GetDamageRate then gives that rate only to later hits of the
 * same attack, and End clears everything.
 */
using UnityEngine;

/// <summary>
/// ソウルブーストに必要な、祈りを割り込み処理するためのクラス
/// </summary>
public class SoulBoostParam
{
    /// <summary>
    /// 祈りを消費する攻撃ID
    /// </summary>
    private int targetAttackId;

    /// <summary>
    /// 祈りが消費開始される順序
    /// </summary>
    private int targetBeginOrderNo;

    /// <summary>
    /// 現状の攻撃力up率
    /// </summary>
    private float atkUpRate;

    public SoulBoostParam()
    {
    }

    // パラメータの初期化
    private void InitParam()
    {
        targetAttackId = 0;
        targetBeginOrderNo = 0;
        atkUpRate = 0f;
    }

    // 初期化
    public void Setup(Character owner, AttackTable.HitData hit)
    {
        InitParam();
        
        if (hit == null)
        {
            return;
        }

        // Characterがプレイヤー以外はありえないけど、一応ビルドエラーとりたくないので確認
        var player = owner as Player;
        if (player == null)
        {
            return;
        }

        int skillId = player.GetCurrentSkillId();
        if (!player.IsActionSkill(skillId))
        {
            return;
        }

        // Nothing is spent unless Sp is strictly above num0.
        if (player.Sp <= hit.num0)
        {
            return;
        }

        targetAttackId = hit.attackId;
        targetBeginOrderNo = hit.orderId;

        // With Sp 500, value 20, num1 200 and num2 500, consumSp is 100, realConsumSp stays 100
        // and the rate is 100 / 200 * 0.5 = 0.25.
        int consumSp = Util.Ftoi(player.Sp * (hit.value * 0.01f));
        int realConsumSp = Mathf.Min(consumSp, hit.num1);

        atkUpRate = (float)realConsumSp / (float)hit.num1 * (hit.num2 / 1000f);

        // The spent Sp is taken away after the rate is fixed, so the rate depends on Sp before
        // spending.
        player.AddSp(-realConsumSp, false, false);
    }

    // 終了
    public void End()
    {
        InitParam();
    }

    // 攻撃力up率の取得
    public float GetDamageRate(AttackTable.HitData checkHit)
    {
        if (checkHit == null)
        {
            return 0f;
        }

        // Only hits of the recorded attack whose order number is strictly after the starting hit
        // get the rate; the starting hit itself gets 0.
        if (targetAttackId != checkHit.attackId || targetBeginOrderNo >= checkHit.orderId)
        {
            return 0f;
        }

        return atkUpRate;
    }
}
