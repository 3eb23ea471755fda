/*
 * Replaces the boomerang bullet's hit-count level-up with a damage total. Each reported damage
 * adds its DamageValue plus ElementDamageValue to totalDamageAmount, and IsLevelup turns true once
 * the total reaches needDamageAmount. Get and SetLevelupParameter carry the total instead of
 * hitCount. base.SetHitData also stores statVal1 as needHitNum, so one data value feeds both
 * thresholds.
 */
using UnityEngine;
/// <summary>
/// Damage合計によるレベルアップ対応
/// </summary>
public class BoomerangChainChaseBulletController_DamageAmount : BoomerangChainChaseBulletController
{
    private int needDamageAmount = 0;
    private int totalDamageAmount = 0;

    /// <summary>
    /// データを設定
    /// </summary>
    public override void SetHitData(AttackTable.HitData data)
    {
        base.SetHitData(data);
        //必要なダメージ合計
        if (0 < data.statVal1) needDamageAmount = data.statVal1;
    }

    /// <summary>
    /// レベルアップのための
    /// </summary>
    public override bool IsLevelup()
    {
        //指定なしの場合はレベルアップしない
        if (needDamageAmount <= 0)
        {
            return false;
        }

        //ダメージ合計によるレベルアップ
        return (needDamageAmount <= totalDamageAmount);
    }

    /// <summary>
    /// レベルアップ用の情報を加算処理
    /// </summary>
    public override void AddLevelupParameter(StageObject other, DamageData damage)
    {
        // For example, 120 base damage plus 30 element damage raises the total by 150.
        totalDamageAmount += damage.DamageValue + damage.ElementDamageValue;
    }

    /// <summary>
    /// レベルアップ用の情報を取得する
    /// 通信などに使用する用
    /// </summary>
    /// <returns></returns>
    public override int GetLevelupParameter()
    {
        return totalDamageAmount;
    }

    /// <summary>
    /// レベルアップ用の情報を設定する
    /// 通信などに使用する用
    /// </summary>
    public override void SetLevelupParameter(int n)
    {
        totalDamageAmount = n;
    }

}
