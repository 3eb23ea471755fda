/*
 * Base class for the gas place effects, which share one slot on a character: setting one up ends
 * any other listed variant the owner carries. Setup(owner, hit) forwards to the three-argument
 * SetupDerivation that subclasses override. The subclasses then call the five-argument version
 * with their own status and effect ids. In coop, a standalone Player owner ends the status on its
 * next update.
 */
using UnityEngine;

public class CharacterStatusPlaceEffect : CharacterStatus
{
    public EffectController damageEffect;

    /// <summary>
    /// Every status that RemoveOtherDerivation treats as mutually exclusive with this one.
    /// </summary>
    public static readonly Refer.Status[] DerivationType = {
        Refer.Status.PlaceEffectGasBlind,
        Refer.Status.PlaceEffectGasDamage,
    };

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // Passes hostFlag false, so a plain Setup never reserves the status for other players.
        SetupDerivation(owner, hit, false);
    }

    public virtual void SetupDerivation(int statusId, Character owner, AttackTable.HitData hit, int effectId, bool hostFlag)
    {
        // Set before base setup; RemoveOtherDerivation skips the list entry matching this id.
        this.statusId = statusId;
        base.Setup(owner, hit, effectId);

        if (hostFlag)
        {
            SetReservePlayer();
        }

        RemoveOtherDerivation();
    }


    public virtual void SetupDerivation(Character owner, AttackTable.HitData hit, bool hostFlag)
    {
    }

    public override bool IsBad()
    {
        return false;
    }

    public virtual void RemoveOtherDerivation()
    {
        foreach (Refer.Status type in DerivationType)
        {
            if (statusId == (int)type)
            {
                continue;
            }

            CharacterStatusPlaceEffect efst = owner.GetStatus(type) as CharacterStatusPlaceEffect;
            if (null != efst)
            {
                efst.End();
            }
        }
    }

    protected override CharacterStatus SetupReserveStatus(Character character)
    {
        switch ((Refer.Status)statusId)
        {
            case Refer.Status.PlaceEffectGasBlind:
                return character.SetupPlaceEffectGasBlind(hit, false);
            case Refer.Status.PlaceEffectGasDamage:
                return character.SetupPlaceEffectGasDamage(hit, false);
            default:
                // Any id outside the two gas variants gets no reserved copy.
                return null;
        }
    }

    public override bool IsPlaceEffect()
    {
        return true;
    }

    protected override void Update()
    {
        base.Update();

        bool isCoop = (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop);

        if (isCoop
        && owner is Player
        && owner.IsStandalone == true)
        {
            End();
        }
    }

    /// <summary>
    /// Public wrappers that let other code fire the protected enable and disable hooks.
    /// </summary>
    public void CallOnEnable()
    {
        OnEnable();
    }

    public void CallOnDisable()
    {
        OnDisable();
    }
    public virtual void CleanupScreenEffect()
    {
    }
}
