/*
 * Defines a summoned monster that reacts to its owner's status. While the owner holds the mental
 * concentration status, its parameters rise by half and a power-up effect is shown on its status
 * transform. An aura effect is created on appearing and after each warp. Both effects are removed
 * on returning, on warp start and on destroy. Skill weights are recomputed every frame from
 * HpRate, shifting choice from the light attack to the high attack as HP falls, and the base
 * warp-end handling is replaced by an empty override.
 */
using UnityEngine;

public class Monster_1036 : SummonsMonster
{
    /// <summary>
    /// This rate is applied equally to all three values passed in UpdateParameter.
    /// </summary>
    protected const float PARAMETER_UP_RATE = 0.5f;

    protected enum eSkillNo
    {
        AppearAttack = 0,       //出現攻撃
        ReturningAttack,        //帰還攻撃
        LightAttack,            //弱い攻撃
        DrainAttack,            //吸収攻撃
        HighAttack,             //強い攻撃
        WarpMove,               //ワ－プ移動
        Max,
    }

    /// <summary>
    /// Both ids are set in Start. A value of zero or less makes the create calls skip that effect.
    /// </summary>
    protected int auraEffectId;         //闇のオーラ(常時発動)
    protected int powerUpEffectId;      //オーラの放出(バズ―カ状態時に発動)

    /// <summary>
    /// Each field is null whenever its effect is not alive, and every removal site nulls the field
    /// itself.
    /// </summary>
    protected EffectController  auraEffect;
    protected EffectController  powerUpEffect;

	public override string AppearActionSkillAnimationName { get { return "anm_11036500"; } }
    public virtual string AppearActionSkillActionName { get { return "act_11036500"; } }

    public override int AppearActionSkillNo { get { return (int)eSkillNo.AppearAttack; } }
    
    public override int ReturningActionSkillNo { get { return (int)eSkillNo.ReturningAttack; } }

    //ワープ位置で攻撃セットしてほしい
    public override int WarpActionSkillNo { get { return (int)eSkillNo.WarpMove; } } 
 
    protected override void Start()
    {
        base.Start();

        // オーラ
        auraEffectId = 6260;

        // バズ―カエフェクト
        powerUpEffectId = 5927;
    }
    
    //影設定
    protected override void SetupShadow()
    {
        if(shadows.Count == 0)
        {
            string[] shadowsNodeNames = new string[]{"Foot_R", "Foot_L", "Spine", "Hand_L", "Hand_R", "Head"};
            SearchShadows(shadowsNodeNames, myTransform, ref shadows);
        }
		base.SetupShadow(0.75f, false);
    }
    
    public override void PlayMotionIdleStun()
    {
        PlayMotionIdle();
    }
    
    public override float GetRunSpeed()
    {
        // With monster data, the run speed is three times the scaled base speed. For example,
        // speed 2 and coefficient 1 give 6.
        if(null != monsterData)
            return monsterData.speed * MoveSpeedCoefficient * 3f;

        return base.GetRunSpeed();
    }
    
    public override void PlayMotionDie()
    {
        PlayMotionIdle();
    }
    
    protected override bool IgnoreSkillNo(int skillNo)
    {
        // The warp skill is never picked as an ordinary skill.
        if(skillNo == WarpActionSkillNo)
        {
            return true;
        }

        return base.IgnoreSkillNo(skillNo);
    }
    
    protected override int SetSkillWeight(int skillNo)
    {
        switch ((eSkillNo)skillNo)
        {
        case eSkillNo.LightAttack:  { return 70; }
        case eSkillNo.DrainAttack:  { return 20; }
        case eSkillNo.HighAttack:   { return 10; }
            
        // Every other number, such as appear, returning, warp and Max, weighs zero.
        default:                    { return 0; }
        }
    }

    // スキル選択率
    protected virtual void UpdateSkillWeight()
    {
        // 既存の重みを解除
        skillWeightMax -= skillList[(int)eSkillNo.LightAttack];   //弱
        // The old weights are removed first so that skillWeightMax stays the sum of the current
        // entries.
        skillWeightMax -= skillList[(int)eSkillNo.HighAttack];    //強

        // HPの割合からスキルの重みを設定
        int coefficient = SetSkillWeight((int)eSkillNo.LightAttack) + SetSkillWeight((int)eSkillNo.HighAttack) - 30 - 10;
        // The coefficient is 70 + 10 - 30 - 10 = 40, spread by HP. At full HP light is 70 and high
        // is 10, at half HP they are 50 and 30, and at zero HP they are 30 and 50. While HpRate
        // stays between 0 and 1, the pair sums to about 80 and keeps the floors of 30 and 10.
        skillList[(int)eSkillNo.LightAttack] = Util.Ftoi(coefficient * (float)HpRate) + 30; //弱
        skillList[(int)eSkillNo.HighAttack] = Util.Ftoi(coefficient * (float)(1f - HpRate)) + 10; //強

        // 重みに加える
        skillWeightMax += skillList[(int)eSkillNo.LightAttack];   //弱
        skillWeightMax += skillList[(int)eSkillNo.HighAttack];    //強
    }


    private EffectController CreateEffect( int effectId )
    {
        // The effect is parented to the status transform with zero offset and unit scale, and
        // isDependRotation is turned off.
        EffectController effectCon = Singleton<EffectManager>.I.Create(effectId, statusTransform);

        if(null != effectCon)
        {
            // 影響受けるようにしてほしい
            effectCon.Parent = statusTransform;
            effectCon.LocalPosition = Vector3.zero;
            effectCon.LocalScale = Vector3.one;
            effectCon.isDependRotation = false;
        }

        return effectCon;
    }

    private void DestoryEffect(EffectController efCon)
    {
        if(null != efCon)
        {
            Singleton<EffectManager>.I.Destroy( efCon );
            // Clearing the parameter affects only this local copy, so every caller also sets its
            // own field to null.
            efCon = null;
        }
    }

    //召喚者のパラメータ更新
    protected override void UpdateParameter()
    {
        float rate = 0f;

        if(null != SummonsOwner)
        {
            // The rate is raised only when the owner's status object is a
            // CharacterStatusMentalConcentration. With no owner, the rate stays zero and the
            // effect is left as it is.
            if(SummonsOwner.GetStatus( Refer.Status.MentalConcentration ) is CharacterStatusMentalConcentration )
            {
                rate = PARAMETER_UP_RATE;

                // The effect is created once per stretch of the status, because the null check
                // stops a new effect on every call.
                if( null == powerUpEffect && 0 < powerUpEffectId )
                {
                    powerUpEffect = CreateEffect( powerUpEffectId );
                }
            }
            else
            {
                if( null != powerUpEffect )
                {
                    DestoryEffect( powerUpEffect );
                    powerUpEffect = null;
                }
            }
        }

        UpdateParameter(rate, rate, rate);
    }

    protected override void Update()
    {
        base.Update();

        // Weights follow HP every frame, before the AI controller lookup.
        UpdateSkillWeight();

        //AI
        if(aiRuntimeController == null && controller is EnemyAIController)
        {
            // This runs on the first frame the runtime controller exists, and it clears the
            // IsAppearning flag when that flag is present as a BoolParameter.
            EnemyAIController aiController = controller as EnemyAIController;
            aiRuntimeController = aiController.aiRuntimeController;
            
            if(aiRuntimeController != null)
            {
                IsAppearningParameter = aiRuntimeController.controller.GetParameter("IsAppearning") as AISystem.BoolParameter;

				if(IsAppearningParameter != null)
				{
                	IsAppearningParameter.Value = false;
				}
            }
        }
    }

    protected override void OnDestroy()
    {
        // The power-up effect is destroyed here, so the DestoryEffect call on it below finds null
        // and does nothing.
        if( null != powerUpEffect )
        {
            Singleton<EffectManager>.I.Destroy( powerUpEffect );
            powerUpEffect = null;
        }

        DestoryEffect( auraEffect );
        DestoryEffect( powerUpEffect );
        auraEffect = null;
        powerUpEffect = null;

        base.OnDestroy();
    }
    
    public override void AppearAction()
    {
        PlayAnimationAndActionSkillName(AppearActionSkillAnimationName, AppearActionSkillActionName, ModeType.Appear);

        // The aura is made only if it is missing, so repeated appearances don't stack effects.
        if(null == auraEffect && 0 < auraEffectId)
        {
            auraEffect = CreateEffect( auraEffectId );
        }

        // モーション前に攻撃選択
        ThinkingSkillNo();
    }

    public override void ReturningAction()
    {
        base.ReturningAction();

        // Both effects go away on returning. The next AppearAction or CompleteWarp creates the
        // aura again.
        DestoryEffect( auraEffect );
        DestoryEffect( powerUpEffect );
        auraEffect = null;
        powerUpEffect = null;
    }

    protected void WarpPosition()
    {
        // Within this class, the base warp-end logic is reached only through this method, because
        // the OnWarpEnd override does nothing.
        base.OnWarpEnd();
    }

    // モンスター本来のワ－プ処理しない
    protected override void OnWarpEnd()
    {
    
    }

    // モーション終わりに召喚者の近くに移動
    protected override void OnReturningActionEnd()
    {
        base.OnReturningActionEnd();
    }

    /// <summary>
    /// The effects are removed while warping and rebuilt in CompleteWarp.
    /// </summary>
    public override void StartWarp()
    {
        DestoryEffect( auraEffect );
        DestoryEffect( powerUpEffect );
        auraEffect = null;
        powerUpEffect = null;
    }

    public override void CompleteWarp()
    {
        // Past hate is dropped, and the target is reset to the owner when there is one.
        HateMap.Clear();

	    if(null != SummonsOwner)
	    {
	        targetObject = SummonsOwner;
	    }

        if(null == auraEffect && 0 < auraEffectId)
        {
            auraEffect = CreateEffect( auraEffectId );
        }

        // The power-up effect is recreated here whatever the owner's status. If UpdateParameter
        // later runs while the owner lacks the status, its else branch removes the effect again.
        if(null == powerUpEffect && 0 < powerUpEffectId)
        {
            powerUpEffect = CreateEffect( powerUpEffectId );
        }
    }
}
