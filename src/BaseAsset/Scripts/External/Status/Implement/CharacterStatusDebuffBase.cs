/// <summary>
/// デバフステータス.
/// </summary>
public class CharacterStatusDebuffBase : CharacterStatus
{
    /// <summary>
    /// 効果値.
    /// </summary>
    protected float val;

    /// <summary>
    /// 効果時間秒数.
    /// </summary>
    protected float effectTime;

    /// <summary>
    /// ステータス設定.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit, int effectId)
    {
        // AttackTableDataが存在している場合
        if (hit != null)
        {
            // 効果が起きていた場合
            if (hit.stat != 0)
            {
                // statVal1 is the effect value: 20 makes GetRate return -0.2 and GetValue return
                // -20.
                val = hit.statVal1;
                // 秒数未設定の場合
                if (hit.statVal2 == 0)
                {
                    // A statVal2 of 0 means no time was set, so the subclass default is used.
                    effectTime = this.GetDefaultTime();
                }
                else
                {
                    effectTime = hit.statVal2;
                }
            }
            // The timer is set even when stat is 0, using whatever effectTime was already stored,
            // for example by the weapon overload.
            timer = effectTime;
        }
        // AttackTableDataが存在していない場合
        else
        {
            // Without hit data, a hit of type 1 is built from the stored val and effectTime, so
            // the base setup receives those values.
            hit = new AttackTable.HitData();
            hit.type = 1;
            hit.statVal1 = Util.Ftoi(val);
            hit.statVal2 = Util.Ftoi(effectTime);
        }

        base.Setup(owner, hit, effectId);
    }

    /// <summary>
    /// ステータス設定.
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
    {
        // Stores val and effectTime first, then calls the virtual Setup(owner, hit), which reaches
        // the three-argument Setup. A hit with a nonzero stat overwrites these values there.
        val = weaponParamStatVal1;
        // 秒数未設定の場合
        if (weaponParamStatVal2 == 0)
        {
            effectTime = this.GetDefaultTime();
        }
        else
        {
            effectTime = weaponParamStatVal2;
        }

        this.Setup(owner, hit);
    }

    /// <summary>
    /// 状態の継続時間の取得（基本値を返す）.
    /// </summary>
    /// <returns></returns>
    protected override float GetEffectTime()
    {
        // Zero or negative times fall back to the default.
        return (effectTime > 0) ? effectTime : this.GetDefaultTime();
    }

    /// <summary>
    /// 状態がBADかどうかを返す
    /// </summary>
    /// <returns>状態がBADだったら:true / BADじゃなかったら:false</returns>
    public override bool IsBad()
    {
        return false;
    }

    /// <summary>
    /// デバフかどうか?.
    /// </summary>
    public override bool IsDebuff()
    {
        return true;
    }

    /// <summary>
    /// get percent.
    /// </summary>
    public override float GetRate()
    {
        // Returns a negative fraction: val 30 gives -0.3.
        return -(val * 0.01f);
    }

    /// <summary>
    /// get value.
    /// </summary>
    public int GetValue()
    {
        // Negated whole-number value: val 30 gives -30.
        return -Util.Ftoi (val);
    }
}
