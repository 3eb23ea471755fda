/*
 * Runs a summoned monster that takes its summoner's monster target, wears an aura effect and
 * handles its own warps. Each frame, Update narrows the hate list to the summoner's target before
 * the base update. AppearAction hides the summoner's parts, adds the aura and picks a skill.
 * Returning removes the aura, and the parts show again when returning ends. StartWarp drops the
 * aura, CompleteWarp clears hate and adds it back, and hits on the summoner are applied to this
 * monster through base Damage.
 */
using UnityEngine;

public class ShikigamiBase : SummonsMonster
{
    protected EffectController auraEffect = null;

    protected virtual string AppearActionSkillActionName { get { return string.Empty; } }
    protected virtual int AuraEffectId { get { return 7281; } }
    protected int GetAuraEffectId()
    {
        // A positive changeAuraEffectId takes priority. When it is zero or less, AuraEffectId is
        // used.
        if (changeAuraEffectId > 0)
        {
            return changeAuraEffectId;
        }

        return AuraEffectId;
    }

    #region 関数

    protected override void SetupShadow()
    {
        // Bones are searched only while the list is empty, so calling this again adds no
        // duplicates.
        if (shadows.Count == 0)
        {
            //全てのボーンを登録
            string[] attachBoneName = { "Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head" };

            SearchShadows(attachBoneName, myTransform, ref shadows);
        }

        base.SetupShadow(0.75f);
    }

    protected override bool IgnoreSkillNo(int skillNo)
    {
        //ワープはスキル設定があるけど使わないので
        if (skillNo == WarpActionSkillNo)
        {
            return true;
        }

        return base.IgnoreSkillNo(skillNo);
    }

    protected virtual void CreateAuraEffect()
    {
        // The null check keeps a second aura from being created, for example when CompleteWarp
        // follows an appear.
        if (auraEffect == null)
        {
            auraEffect = CreateEffect(GetAuraEffectId());
        }
    }

    protected EffectController CreateEffect(int effectId)
    {
        // The result may be null. It is attached to statusTransform with zero offset and unit
        // scale, and it does not follow rotation.
        EffectController efCon = Singleton<EffectManager>.I.Create(effectId, statusTransform);
        if (efCon != null)
        {
            efCon.Parent = statusTransform;
            efCon.LocalPosition = Vector3.zero;
            efCon.LocalScale = Vector3.one;
            efCon.isDependRotation = false;
        }

        return efCon;
    }

    protected void DestoryEffect(EffectController efCon)
    {
        // Callers set their own field to null after this call.
        if (efCon != null)
        {
            Singleton<EffectManager>.I.Destroy(efCon, true);
            efCon = null;
        }
    }
    #endregion

    protected override void Update()
    {
        // Only a target that is a Monster and differs from the current one causes a change, so
        // this runs once for each change of target.
        if (SummonsOwner != null
            && SummonsOwner.TargetObject != null
            && this.TargetObject != SummonsOwner.TargetObject
            && SummonsOwner.TargetObject is Monster)
        {
            HateMap.Clear();
            // The hate map is left with a single entry, the summoner's target, with fixed hate
            // values.
            HateMap.Add(new Character.HateWrapper(SummonsOwner.TargetObject, new Hate(){Accumulation = 32768.0f, Volatilization = 0.0f}));
            this.TargetObject = SummonsOwner.TargetObject;
        }

        base.Update();
    }
    protected override void OnDestroy()
    {
        DestoryEffect(auraEffect);
        auraEffect = null;
        base.OnDestroy();
    }
    #region AppearAction

    public override void AppearAction()
    {
        base.AppearAction();
        SummonsOwnerPartsSetActive(false);
        CreateAuraEffect();
        ThinkingSkillNo();
    }

    #endregion AppearAction

    #region ReturningAction

    public override void ReturningAction()
    {
        base.ReturningAction();
        DestoryEffect(auraEffect);
        auraEffect = null;
    }

    #endregion ReturningAction

    #region WarpAction

    protected void WarpPosition()
    {
        // Calls the base handler directly, because this class's OnWarpEnd override does nothing.
        base.OnWarpEnd();
    }

    #endregion WarpAction

    #region その他

    protected override void OnWarpEnd()
    {
        //自前で行っている現在地テレポートなので何もしない
    }

    protected override void OnReturningActionEnd()
    {
        base.OnReturningActionEnd();

        // The summoner's parts are hidden in AppearAction and shown again only here.
        SummonsOwnerPartsSetActive(true);
    }

    public override void StartWarp()
    {
        DestoryEffect(auraEffect);
        auraEffect = null;
    }

    public override void CompleteWarp()
    {
        HateMap.Clear();

        CreateAuraEffect();
    }

    public override void OnOwnerHitDamage(DamageData damageData)
    {
        // Damage to the summoner is applied to this monster through the base Damage.
        base.Damage(damageData);
    }

    public override void OnIdleStart()
    {
        // Idle handling is skipped while a forced animation is playing.
        if (isPlayAnimationForce)
        {
            return;
        }

        base.OnIdleStart();
    }

    public override void OnIdleEnd()
    {
        if (isPlayAnimationForce)
        {
            return;
        }

        base.OnIdleEnd();
    }
    #endregion その他
}
