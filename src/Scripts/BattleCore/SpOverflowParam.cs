/*
 * Applies a stored set of stat bonuses while the player is in SP overflow and keeps a looping
 * effect attached to the player during that state. AddParam loads the values. Update adds them
 * into the caller's running totals and starts or removes the effect, while UpdateTW adds only the
 * action skill rate. Update or UpdateTW must run once so the owner is known; before that,
 * PlayEffect and OnEnable do nothing.
 */
using UnityEngine;

public class SpOverflowParam
{
    private EffectController effect;
    private Param param = new Param();
    private Player owner;
    
    public class Param : PassiveSkillParameterUpBase.ParameterUp
    {
        public int    loopEffectId;
        public float  spOverflowRate;
    }

    public SpOverflowParam()
    {
    }
    
    public float GetSpOverflowRate()
    {
        return param.spOverflowRate;
    }
    
    /// <summary>
    /// Overwrites the stored values instead of summing them, so only the last call's values count.
    /// </summary>
    public void AddParam(Param i_param)
    {
        param.atkRate = i_param.atkRate;
        param.defRate = i_param.defRate;
        param.hitRate = i_param.hitRate;
        param.spdRate = i_param.spdRate;
        param.atkSpdRate = i_param.atkSpdRate;
        param.loopEffectId = i_param.loopEffectId;
        param.spOverflowRate = i_param.spOverflowRate;
        param.atkNormDamage = i_param.atkNormDamage;
        param.addActSkillRate = i_param.addActSkillRate;
    }

    /// <summary>
    /// Adds to the ref totals rather than assigning them, so the totals must start from the
    /// caller's base values each pass.
    /// </summary>
    public void Update(Player player, ref float o_atkRate, ref float o_defRate, ref float o_hitRate, ref float o_moveSpdRate, ref float o_atkSpdRate, ref float o_tmpNormalAttackDamageUpRate)
    {
        owner = player;
        if (player.IsSpOverflow) {
            //! パラメーター処理
            o_atkRate += param.atkRate;
            o_defRate += param.defRate;
            o_hitRate += param.hitRate;
            o_moveSpdRate += param.spdRate;
            o_atkSpdRate += param.atkSpdRate;
            o_tmpNormalAttackDamageUpRate += param.atkNormDamage;
            
            //! エフェクト再生
            PlayEffect();
        } else {
            DestoryEffect();
        }
    }

    public void UpdateTW(Player player, ref float o_addActSkillRate)
    {
        owner = player;
        if (player.IsSpOverflow) {
            o_addActSkillRate += param.addActSkillRate;
        }
    }

    private void PlayEffect()
    {
        // Creates the loop effect only once and only while the owner's GameObject is active; later
        // calls keep the existing instance.
        if (effect == null && owner != null && owner.gameObject.activeSelf) {
            Transform parent = owner.myTransform;
            effect = Singleton<EffectManager>.I.Create(param.loopEffectId, parent);
            if (effect != null) {
                effect.Parent = parent;
                effect.LocalPosition = Vector3.zero;
                effect.LocalScale = Vector3.one;
                effect.isDependRotation = false;
            }
        }
    }
    
    private void DestoryEffect()
    {
        if (effect != null) {
            Singleton<EffectManager>.I.Destroy(effect, true);
            effect = null;
        }
    }
    
    public void OnEnable()
    {
        PlayEffect();
    }
    
    public void OnDisable()
    {
        DestoryEffect();
    }
    
    public void OnDestory()
    {
        DestoryEffect();
    }
}
