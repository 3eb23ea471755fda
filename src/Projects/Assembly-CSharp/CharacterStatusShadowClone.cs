/*
 * Places two clone effects behind the owner, one to the left and one to the right, each carrying a
 * ShadowClone component. The status also holds an attack scale and a duration read from the hit
 * row. Setup creates any missing clone, then applies num1 and num2, which override statVal1 and
 * statVal2 when positive. Update destroys the status once both clone effects are gone, and
 * OnDestroy destroys the clone objects. A finished warp re-parents both clones to their starting
 * offsets.
 */
using System;
using UnityEngine;

public class CharacterStatusShadowClone : CharacterStatus
{
    private EffectController[] shadowCloneEffects = new EffectController[2];
    private ShadowClone[] shadowClones = new ShadowClone[2];
    /// <summary>
    /// Local offsets by clone index: index 0 sits at (-0.5, 0, -0.5) and index 1 at (0.5, 0, -0.5)
    /// relative to the owner.
    /// </summary>
    public static readonly UnityEngine.Vector3[] INIT_LOCAL_POSION = new UnityEngine.Vector3[2] { new UnityEngine.Vector3(-0.5f, 0f, -0.5f), new UnityEngine.Vector3(0.5f, 0f, -0.5f) };
    /// <summary>
    /// -1 means unset. AttackScale falls back to attackValueScaleDefault whenever this is zero or
    /// less.
    /// </summary>
    private float attackValueScale = -1f;
    private float attackValueScaleDefault = 1f;
    /// <summary>エフェクト継続時間デフォルト値</summary>
    private float effectTimeDefault = 40f;
    /// <summary>
    /// -1 means unset. Any value below 1 falls back to effectTimeDefault in Setup, GetDefaultTime
    /// and GetEffectTime.
    /// </summary>
    private float effectTime = -1f;

    public ShadowClone[] ShadowClones
    {
        get
        {
            return this.shadowClones;
        }
    }

    public float AttackScale
    {
        get
        {
            return (double)this.attackValueScale <= 0.0 ? this.attackValueScaleDefault : this.attackValueScale;
        }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // Runs the base setup with effect id 0, then fixes the status id to 32.
        this.Setup(owner, hit, 0);
        this.statusId = 32;
        int effectId = this.GetEffectId();
        // Reset to the default before the hit overrides, so a second Setup does not keep an old
        // scale.
        this.attackValueScale = this.attackValueScaleDefault;
        for (int index = 0; index < 2; ++index)
        {
            // Only empty slots get a new effect, so calling Setup again keeps clones that still
            // exist.
            if (this.shadowCloneEffects[index] == null)
            {
                this.shadowCloneEffects[index] = Singleton<EffectManager>.I.Create(effectId, this.owner.transform);
                EffectController effectController = this.shadowCloneEffects[index];
                effectController.isManaged = false;
                effectController.myTransform.parent = this.owner.transform;
                effectController.myTransform.localPosition = CharacterStatusShadowClone.INIT_LOCAL_POSION[index];
                effectController.myTransform.localRotation = UnityEngine.Quaternion.identity;
                this.shadowClones[index] = effectController.gameObject.AddComponent<ShadowClone>();
                ShadowClone shadowClone = this.shadowClones[index];
                shadowClone.id = index;
                shadowClone.owner = this.owner;
                shadowClone.effectController = effectController;
            }
        }
        // statVal1 is applied first and num1 overrides it; both are percentages. For example,
        // statVal1 = 150 and num1 = 80 gives a scale of 0.8.
        if (hit.statVal1 > 0)
            this.attackValueScale = (float)hit.statVal1 / 100f;
        if (hit.num1 > 0)
            this.attackValueScale = (float)hit.num1 / 100f;
        if (hit.statVal2 > 0)
            this.effectTime = (float)hit.statVal2;
        if (hit.num2 > 0)
            this.effectTime = (float)hit.num2;
        // Picks the base duration, then passes it through the owner's buff time. For example, if
        // statVal2 and num2 are both 0, effectTime stays -1, falls back to 40, and GetBuffTime(40)
        // becomes both the stored effectTime and the timer.
        this.effectTime = owner.GetBuffTime((double)this.effectTime < 1.0 ? this.effectTimeDefault : this.effectTime);
        this.timer = this.effectTime;
    }

    private void InitCloneTransform()
    {
        for (int index = 0; index < 2; ++index)
        {
            EffectController effectController = this.shadowCloneEffects[index];
            if (effectController != null)
            {
                effectController.myTransform.parent = this.owner.transform;
                effectController.myTransform.localPosition = CharacterStatusShadowClone.INIT_LOCAL_POSION[index];
                effectController.myTransform.localRotation = UnityEngine.Quaternion.identity;
            }
        }
    }

    public override void OnCompleteWarpEffect()
    {
        base.OnCompleteWarpEffect();
        this.InitCloneTransform();
    }

    protected override float GetDefaultTime()
    {
        return (double)this.effectTime < 1.0 ? this.effectTimeDefault : this.effectTime;
    }

    protected override float GetEffectTime()
    {
        return (double)this.effectTime < 1.0 ? this.effectTimeDefault : this.effectTime;
    }

    protected override void Update()
    {
        base.Update();
        // Returns while either clone effect still exists. A destroyed Unity object compares equal
        // to null, so the status removes itself once both are gone.
        if (!(this.shadowCloneEffects[0] == null) || !(this.shadowCloneEffects[1] == null))
            return;
        UnityEngine.Object.Destroy(this);
    }

    protected override void OnDestroy()
    {
        for (int id = 0; id < 2; ++id)
            this.DestroyShadowClone(id);
    }

    public void DestroyShadowClone(int id)
    {
        // Ids other than 0 and 1, and empty slots, are ignored. Destroying the GameObject removes
        // the effect together with its ShadowClone component.
        if (id != 0 && id != 1 || this.shadowClones[id] == null)
            return;
        UnityEngine.Object.Destroy((UnityEngine.Object)((Component)this.shadowClones[id]).gameObject);
    }

    public override bool IsBad()
    {
        return false;
    }

    /// <summary>
    /// Only NONE and CHARA_ACTION_SKIL are cloneable; every other skill type returns false.
    /// </summary>
    public bool IsCloneableSkillType(CharacterStateAction.SKILL_TYPE skillType)
    {
        switch (skillType)
        {
            case CharacterStateAction.SKILL_TYPE.NONE:
            case CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL:
                return true;
            default:
                return false;
        }
    }

    private int GetEffectId()
    {
        // A Num0 of -1 maps to effect id 0; any other value is truncated to an int.
        if ((double)this.hit.Num0 == -1.0)
            return 0;
        return (int)this.hit.Num0;
    }
}
