/*
 * Counts consecutive hits into a chain that raises normal and element damage and shows tiered
 * effects on the owner. HitReaction extends the chain and refreshes its timer. Update counts the
 * timer down each frame and ends the chain when time runs out or the owner can no longer act. The
 * damage getters read the current count. SetParam must be called first, since it supplies the
 * rates, limits, effect base id and owner.
 */
using UnityEngine;

public class ChainUpParam
{
    /// <summary>
    /// interval is counted down by DeltaTime3D. effectId is a base to which an EffectType offset is
    /// added, and a value of 0 or less disables all effects.
    /// </summary>
    public class Param
    {
        public float interval;
        public float normalDmgUpRate;
        public float elementDmgUpRate;
        public float maxNormalDmgUpRate;
        public float maxElementDmgUpRate;
        public int normalMaxChain;
        public int elementMaxChain;
        public int effectId = -1;
    }

    /// <summary>
    /// Offsets added to param.effectId: with a base of 100, Begin, First, Second, Final and End
    /// create effects 100 to 104.
    /// </summary>
    enum EffectType
    {
        Begin,
        First,
        Second,
        Final,
        End
    }


    /// <summary>
    /// Tier of the looping field effect currently shown.
    /// </summary>
    private enum ChainRate
    {
        First,
        Second,
        Final
    }

    private Param param = new Param();
    private EffectController fieldEffect;
    private Player owner;
    private int chainCount;
    private float timeCount;
    private ChainRate rateType;

    /// <summary>
    /// Copies each value into the owned Param, so later changes to i_param have no effect.
    /// </summary>
    public void SetParam(Param i_param, Player player)
    {
        param.effectId = i_param.effectId;
        param.interval = i_param.interval;
        param.normalDmgUpRate = i_param.normalDmgUpRate;
        param.elementDmgUpRate = i_param.elementDmgUpRate;
        param.maxNormalDmgUpRate = i_param.maxNormalDmgUpRate;
        param.maxElementDmgUpRate = i_param.maxElementDmgUpRate;
        param.normalMaxChain = i_param.normalMaxChain;
        param.elementMaxChain = i_param.elementMaxChain;
        owner = player;

        rateType = ChainRate.First;
    }

    /// <summary>
    /// The timer only runs while the stage is Playing and a chain is active. A time below zero
    /// resets the chain, and so does an owner that is dead, resurrecting, appearing, returning, a
    /// puppet or inactive. On stage Clear the field effect is removed even without a reset.
    /// </summary>
    public void Update()
    {        
        if (!Singleton<StageManager>.IsValid())
            return;

        StageManager.StateID state = Singleton<StageManager>.I.GetStageStateId();
        bool isPlaying = state == StageManager.StateID.Playing;

        if (isPlaying && timeCount > 0.0f)
        {
            timeCount -= Singleton<TimeManager>.I.DeltaTime3D;

            bool isDead = false;
            if (timeCount < 0.0f)
            {
                isDead = true;
            }
            if (owner != null && !isDead)
            {
                if (owner.IsDead() ||
                    owner.IsResurrection() ||
                    owner.IsAppearing ||
                    owner.IsReturning ||
                    owner.IsEnemyPuppet ||
                    !owner.gameObject.activeSelf)
                {
                    isDead = true;
                }
            }
            if (isDead)
            {
                ResetChain();
            }
        }

        if(state == StageManager.StateID.Clear)
        {
            DestoryEffect();
        }
    }

    /// <summary>
    /// Example: normalDmgUpRate 0.05 and normalMaxChain 5 give 0.15 at chain 3, and
    /// maxNormalDmgUpRate from chain 5 on.
    /// </summary>
    public float GetNormalDamageUpRate()
    {
        if (chainCount >= param.normalMaxChain)
        {
            return param.maxNormalDmgUpRate;
        }
        return param.normalDmgUpRate * chainCount;
    }

    public float GetElementDamageUpRate()
    {
        if (chainCount >= param.elementMaxChain)
        {
            return param.maxElementDmgUpRate;
        }
        return param.elementDmgUpRate * chainCount;
    }

    /// <summary>
    /// The timer is refreshed even when the chain is at its limit, so further hits keep the chain
    /// alive. The begin effect plays before the increment because it fires only at count 0, the
    /// first hit of a chain.
    /// </summary>
    public void HitReaction()
    {
        timeCount = param.interval;
        if(IsMaxChain())
        {
            return;
        }
        PlayBeginEffect();
        chainCount++;
        PlayFieldEffect();
    }

    /// <summary>
    /// The count stops only when both limits are reached, so the larger limit is the real cap.
    /// </summary>
    bool IsMaxChain()
    {
        return (chainCount >= param.normalMaxChain
            && chainCount >= param.elementMaxChain);
    }

    /// <summary>
    /// The end effect plays only if a chain existed. The tier returns to First so the next chain
    /// starts from the first effect.
    /// </summary>
    public void ResetChain()
    {
        if (chainCount > 0)
        {
            PlayEndEffect();
        }
        chainCount = 0;
        timeCount = 0.0f;
        DestoryEffect();

        rateType = ChainRate.First;
    }

    /// <summary>
    /// The first hit creates the First effect; later hits replace it only when the tier advances
    /// one step, First to Second or Second to Final.
    /// </summary>
    void PlayFieldEffect()
    {
        if (owner != null && owner.gameObject.activeSelf && param.effectId > 0)
        {
            Transform objectParent = owner.myTransform;
            if (fieldEffect == null)
            {
                fieldEffect = Singleton<EffectManager>.I.Create((int)EffectType.First + param.effectId, objectParent);
            }
            else if (rateType == ChainRate.First && GetCurrentRate() == ChainRate.Second)
            {
                DestoryEffect();

                rateType = ChainRate.Second;
                fieldEffect = Singleton<EffectManager>.I.Create((int)EffectType.Second + param.effectId, objectParent);
            }
            else if (rateType == ChainRate.Second && GetCurrentRate() == ChainRate.Final)
            {
                DestoryEffect();

                rateType = ChainRate.Final;
                fieldEffect = Singleton<EffectManager>.I.Create((int)EffectType.Final + param.effectId, objectParent);
            }

            // IsAutoDestroy false keeps the looping effect alive until DestoryEffect removes it.
            if (fieldEffect != null)
            {
                fieldEffect.Parent = objectParent;
                fieldEffect.LocalPosition = Vector3.zero;
                fieldEffect.LocalScale = Vector3.one;
                fieldEffect.isDependRotation = false;
                fieldEffect.IsAutoDestroy = false;
            }
        }
    }

    /// <summary>
    /// Uses the larger limit. Example: limits 10 and 6 give a max of 10, so counts 0 to 4 are
    /// First, 5 to 9 Second and 10 Final.
    /// </summary>
    private ChainRate GetCurrentRate()
    {
        int max = param.normalMaxChain < param.elementMaxChain ? param.elementMaxChain : param.normalMaxChain;
        float rate = (float)chainCount / max;
        if (rate < 0.5f)
        {
            return ChainRate.First;
        }
        if (rate < 1.0f)
        {
            return ChainRate.Second;
        }
        return ChainRate.Final;
    }

    /// <summary>
    /// Plays once, at the start of a chain; unlike the field effect, the created instance is not
    /// kept.
    /// </summary>
    void PlayBeginEffect()
    {
        if (owner != null && owner.gameObject.activeSelf && param.effectId > 0 && chainCount == 0)
        {
            Transform objectParent = owner.myTransform;
            EffectController ec = Singleton<EffectManager>.I.Create((int)EffectType.Begin + param.effectId, objectParent);
            if (ec != null)
            {
                ec.Parent = objectParent;
                ec.LocalPosition = Vector3.zero;
                ec.LocalScale = Vector3.one;
                ec.isDependRotation = false;
            }
        }
    }


    void PlayEndEffect()
    {
        if (owner != null && owner.gameObject.activeSelf && param.effectId > 0)
        {
            Transform objectParent = owner.myTransform;
            EffectController ec = Singleton<EffectManager>.I.Create((int)EffectType.End + param.effectId, objectParent);
            if (ec != null)
            {
                ec.Parent = objectParent;
                ec.LocalPosition = Vector3.zero;
                ec.LocalScale = Vector3.one;
                ec.isDependRotation = false;
            }
        }
    }

    public void DestoryEffect()
    {
        if (fieldEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(fieldEffect, true);
            fieldEffect = null;
        }
    }

}
