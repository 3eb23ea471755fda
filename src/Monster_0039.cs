/*
 * Picks the step action and adjusts the death and run motions according to the MonsterAi value. A
 * value of 1 selects the Mafia behaviour, and any other value falls back to the default. Step
 * chooses between two action paths. Only for the Mafia type does the death override follow the
 * base death motion with a crossfade to the back motion.
 */
using UnityEngine;

/// <summary>
/// 不良隊「ゴロツキ」：Lv01～05
/// ステージ「7-1」、「7-3」に登場
/// 【simulator_monsters_ai(JSON)】の「monster_ai_type」が「1」でマフィアAI適用
/// </summary>
public partial class Monster_0039 : LowMonsterSkeleton
{
    private enum MonsterAiType
    {
        Default = 0,            // デフォルト
        Mafia   = 1,            // マフィア
        MAX,
    };
    
    /// <summary>
    /// True only when MonsterAi equals 1. Step and PlayMotionDie compare MonsterAi directly rather
    /// than going through this property.
    /// </summary>
    public bool IsMafiaAI
    {
        get { return ((int)MonsterAiType.Mafia == MonsterAi); }
    }
    
    public Monster_0039() : base()
    {
    }
    
    private void Step()
    {
        switch (MonsterAi)
        {
        case (int)MonsterAiType.Mafia:
            stepState = PlayActionPath( "act_10039011" );
            break;
			
        default:
            stepState = PlayActionPath( "act_10039010" );
            break;
        }
    }

    // motion.死亡.
    public override void PlayMotionDie()
    {
        base.PlayMotionDie();

        // マフィアAIならば「back」.
        switch (MonsterAi)
        {
        case (int)MonsterAiType.Mafia:
            // The base death motion has already started, so this crossfade replaces it. Reversing
            // the order would let the base motion override the back motion.
            currentAnimationName = GetMotionName(IDX.BACK);  // bodyモーションキャンセル(弾倉イメージ).
            Motion.CrossFade( animation, currentAnimationName );
            break;
        }
    }

    // motion.走.
    public override void PlayMotionRun()
    {
        base.PlayMotionRun();
        // 歩行、走りモーション同じ
        currentAnimationName = GetMotionName(IDX.WALK);
        Motion.CrossFade( animation, currentAnimationName );
    }
}
