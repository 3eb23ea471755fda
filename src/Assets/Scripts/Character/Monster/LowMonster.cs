/*
 * A small monster. Awake sets its size to Small. In play mode, Start sets up its shadow and sensor
 * area; the shadow is attached to the "Root" transform. Instant-death damage is raised to the
 * monster's current HP.
 */
using UnityEngine;

/// <summary>
/// HPの低いモンスタークラス(ex.2頭身)
/// </summary>
public class LowMonster : Monster
{
    protected override void Awake()
    {
        base.Awake();
        sizeType = SizeType.Small;
    }

    protected override void Start()
    {
        base.Start();

        if (Application.isPlaying)
        {
            SetupShadow();
            SetupSensorArea();
        }
    }

    //影
    protected virtual void SetupShadow()
    {
        Transform rtn = SearchTransform("Root");
        // If there is no "Root" transform, no shadow is set up.
        if (rtn == null) return;

        shadows.Add(rtn.gameObject);
        SetupShadow(0.4f, false, false);
    }

    public override void OnCompleteDead()
    {
        base.OnCompleteDead();
    }

    #region HP減らすやつ
    /// <summary>
    /// ダメージ計算
    /// </summary>
    /// <param name="damage"></param>
    /// <returns></returns>
    protected override int EvaluateDamageData(DamageData damage)
    {
        int damageValue = base.EvaluateDamageData(damage);
        if (damage.IsInstantDeath)
            damageValue = Hp;
        return damageValue;
    }

    protected bool CheckAttakerEquipedLongRangeWeapon(DamageData damage)
    {
        // Returns true only for Rod or Bow; a non-character attacker or an attacker with no weapon
        // gives false.
        Character attacker = damage.Attacker as Character;
        if (null == attacker)
            return false;
        if (attacker.EquipWeapon == null)
            return false;
        if (attacker.EquipWeapon.type == Refer.WeaponType.Rod)
            return true;
        if (attacker.EquipWeapon.type == Refer.WeaponType.Bow)
            return true;
        return false;
    }
    #endregion
}
