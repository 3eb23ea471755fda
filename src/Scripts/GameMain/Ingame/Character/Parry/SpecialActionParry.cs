/// @file SpecialActionParry.cs
/// @brief
/// スキル
/// 拒絶反応
using System.Collections.Generic;
using UnityEngine;

public class SpecialActionParry : SpecialAction
{
    /// <summary>
    /// Played when judging starts, and also returned by GetSeNames.
    /// </summary>
    private const string SE_NAME = "dl_parry_judge_start";
    /// <summary>
    /// Judging effect id, also returned by GetEffectIds so SpecialAction.GetAllEffectIds can
    /// collect it.
    /// </summary>
    private static int effectId = 9141;
    /// <summary>
    /// Seconds spent in the Judge state; Update advances it and every SetParryJudging call resets
    /// it.
    /// </summary>
    private float judgingTimer = 0;
    private GuardFont fontImg = null;
    private EffectController judgingEffect = null;
    private bool isJudging = false;
    private string judgingMotionName = string.Empty;

    /// <summary>
    /// ChargeStartAction sets this callback and OnParryStart invokes it when a parry lands; it
    /// stays set afterwards.
    /// </summary>
    public System.Action mOnParryActionStart;

    /// <summary>
    /// Defaults used when the player's info holds no positive override; chargeTime is only exposed
    /// through GetChargeTime.
    /// </summary>
    protected float chargeTime = 0.2f;
    protected float judgeTime = 0.5f;

    public SpecialActionParry()
    {
    }

    public bool IsJudging
    {
        get
        {
            return isJudging;
        }
    }




    public override int GetID()
    {
        return (int)Refer.SpecialActionType.Parry;
    }

    // ユーザーデータのセットアップ
    public override void Setup( Player player )
    {
        base.Setup( player );

        judgingTimer = 0f;

        // パリィの時間をPlayerから読み込む
        if ( Singleton<GlobalDataManager>.I.m_Player.info.chargeParryTime > 0f )
        {
            // Only positive values override, so 0 keeps the 0.2 and 0.5 second defaults.
            chargeTime = Singleton<GlobalDataManager>.I.m_Player.info.chargeParryTime;
        }

        if ( Singleton<GlobalDataManager>.I.m_Player.info.parryTime > 0f )
        {
            judgeTime = Singleton<GlobalDataManager>.I.m_Player.info.parryTime;
        }

        // 武器に設定してある拒絶モーションを適応
        string motionName = owner.unit.GetParryWaitingMotion(owner.CurrentWeaponSubType, owner.jobStyleScene, owner.IsChangeChargeMotion());
        // Falls back to the generic skill charge motion when the weapon has no parry waiting
        // motion.
        if ( !string.IsNullOrEmpty( motionName ) )
        {
            judgingMotionName = motionName;
        }
        else
        {
            judgingMotionName = owner.GetSkillChargeMotion();
        }

        // The font object is created hidden under the damage font root, and ShowFont shows it for
        // each parry.
        GameObject obj = Instantiate( Resources.Load( "Common/Prefabs/ParryFont" ) )as GameObject;
        if ( obj != null )
        {
            fontImg = obj.GetComponent<GuardFont>();
            if ( fontImg != null )
            {
                fontImg.gameObject.SetActive( false );
                fontImg.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
            }
        }
    }

    protected override void Update()
    {
        if ( Singleton<StageManager>.IsValid() )
        {
            // リザルトなら何もしない
            if ( Singleton<StageManager>.I.StateContext.CurrentState.GetID() == (int)Refer.State.ResultBegin)
            {
                // Entering ResultBegin ends any judging or playing parry and keeps Update idle
                // from then on.
                if ( State != ActionState.Idle)
                {
                    SetParryJudging(false);
                    SetState(ActionState.Idle);
                }
                return;
            }
        }

        switch ( State )
        {
            case ActionState.Judge:
                judgingTimer += Singleton<TimeManager>.I.DeltaTime3D;
                // Once judgeTime elapses the window closes, e.g. with judgeTime 0.5 it ends on the
                // first frame past 0.5 seconds. The charge idle motion replaces the judging motion
                // only if that motion is still playing.
                if ( judgingTimer > judgeTime && state != ActionState.Play)
                {
                    SetParryJudging( false );
                    if ( owner.currentAnimationName == judgingMotionName )
                    {
                        owner.PlayMotionIdleCharge();
                    }
                }

                break;

            default:
            case ActionState.Play:
                break;

            case ActionState.Idle:
                break;
        }
    }


    public override void OnTouchUpCharge()
    {
        SetParryJudging( false );
    }
    
    
    public override DamageData OnDamaged( DamageData damage )
    {
        // Only the original or standalone player decides a parry here; other copies react in
        // OnEvaluateDamage.
        if ( owner.IsOriginal || owner.IsStandalone )
        {
            if ( CanPlayAction(damage) )
            {
                Play();
                damage = ModifyDamage( damage );
            }
        }

        return damage; 
    }

    public override DamageData OnEvaluateDamage( DamageData damage )
    {
        //　ネットオペレーター用はシミュついたらだめよ
        if ( Singleton<CoopManager>.IsValid() 
            && Singleton<CoopManager>.I.IsCoop 
            && !owner.IsOriginal
            && !owner.IsStandalone
            && damage.IsParry
        )
        {
            // For non-original copies in co-op, only the font and heal play, triggered by the
            // IsParry flag on the incoming damage.
            ShowFont();
            PlaySuccessHeal();
        }

        return damage; 
    }

    public override void ChargeStartAction(UserController uc) 
    {
        if ( CanJudge() )
        {			
            // ここで判定をするぜ
            SetParryJudging(true);
            // Deferred until Play, so the controller's action type and charge change only when a
            // hit is actually parried.
            mOnParryActionStart = () => {
                // アクションタイプをスキルチェンジさせる
                uc.SpecialActionType = Refer.SpecialActionType.Parry;
                // チャージを止めて、ボタンを離したように振る舞わせる
                uc.ResetCharge(false);
            };
        }
    }
    
    public bool CanJudge()
    {
        if (owner == null)
        {
            return false;
        }
        
        // The original player may judge only from Idle while no parry plays; other copies only
        // need to not be judging already. Carrying blocks both.
        if (owner.IsOriginal || owner.IsStandalone)
        {
            if (isPlaying)
            {
                return false;
            }
            
            if (owner.StateContext.CurrentState.GetID() != (int)Refer.State.Idle)
            {
                return false;
            }

            // 運搬中
            if (owner.isCarrying() || owner.IsCarryingStyleChange())
            {
                return false;
            }

            if (State == ActionState.Play)
            {
                return false;
            }
        }
        else
        {
            // 運搬中
            if (owner.isCarrying() || owner.IsCarryingStyleChange())
            {
                return false;
            }
            if (IsJudging)
            {
                return false;
            }
        }
        return true;
    }

    public void SetParryJudging( bool isEnable )
    {
        // Every call restarts the timer. Enabling while already in Judge does not replay the sound
        // or motion, and disabling always returns to Idle, even from Play.
        judgingTimer = 0f;
        isJudging = isEnable;

        if ( isEnable )
        {
            if ( State != ActionState.Judge )
            {
                Singleton<SoundManager>.I.PlaySplitSE(SE_NAME, false, 0f, false, false, -1f);
                PlayMotionJudging();
                SetState(ActionState.Judge);
            }
        }
        else
        {
            SetState(ActionState.Idle);
        }
    }

    private void PlayMotionJudging()
    {
        if ( Singleton<EffectManager>.IsValid() 
            && effectId > 0
            && owner != null
        )
        {
            // The effect is parented to the owner so it follows the character.
            judgingEffect = Singleton<EffectManager>.I.Create( effectId, owner.myTransform );
            if ( judgingEffect != null )
            {
                judgingEffect.Parent = owner.transform;
            }
        }

        if ( !string.IsNullOrEmpty( judgingMotionName ) )
        {
            // Recording the name lets Update tell whether the judging motion is still the one
            // playing.
            owner.currentAnimationName = judgingMotionName;
            Motion.CrossFade( owner.animation, judgingMotionName );
        }
    }


    public DamageData ModifyDamage( DamageData damage )
    {	
        // Zeroes both physical and elemental damage and flags it ignored; IsParry is what other
        // co-op copies check in OnEvaluateDamage.
        damage.IsParry = true;
        damage.DamageValue = 0;
        damage.IsIgnoreDamage = true;
        damage.ElementDamageValue = 0;
        
        return damage;
    }


    public bool CanPlayAction( DamageData damage )
    {
        // Slip damage never triggers a parry, and only hits from a Character do. The window must
        // be in Judge and the owner free to act.
        if ( damage.IsSlipDamage)
        {
            return false;
        }
        if ( isPlaying
            || State != ActionState.Judge
            || owner.isCarrying() || owner.IsCarryingStyleChange()
            || owner.IsDead()
            || owner.IsSkillPlaying
            || owner.IsBindStatus()
            )
        {
            return false;
        }
        
        if ( damage.Attacker is Character )
        {
            return true;
        }
        return false;
    }

    public override void Play()
    {
        owner.SetPlayingSpecialAction(true);

        // Judging is cleared before Play is set, because disabling judging forces the Idle state.
        SetParryJudging( false );
        OnParryStart();

        SetState( ActionState.Play );

        if ( owner.IsOriginal || owner.IsStandalone )
        {
            // Only the original or standalone owner plays the parry skill and waits for its
            // completion to reset state through OnParryActionEnd.
            CharacterStateAction s = owner.Skill( skillId );
            isPlaying = true;

            if ( s != null )
                s.onCompleteAction += OnParryActionEnd;
        }

        ShowFont();
        PlaySuccessHeal();
    }

    protected virtual void OnParryStart()
    {
        if ( mOnParryActionStart != null )
            mOnParryActionStart();
    }

    private void PlaySuccessHeal()
    {
        owner.SpHealByGuard( Refer.SpecialActionType.Parry, false );
        owner.HealByGuard( Refer.SpecialActionType.Parry );
    }

    protected void ShowFont()
    {
        if ( fontImg != null )
        {
            fontImg.gameObject.SetActive(true);
            Camera gameCamera = Singleton<CameraManager>.I.root2D.camera;
            Camera uiCamera = Singleton<CameraManager>.I.root3D.camera;

            Vector3 gamePos = owner.myTransform.position;
            // Projects the owner's world position to screen space with one camera and back to
            // world space with the other, placing the font over the character with z fixed at
            // -0.05.
            Vector3 uiPos = uiCamera.WorldToScreenPoint( gamePos );
            Vector3 pos = gameCamera.ScreenToWorldPoint( uiPos );
            pos.z = -0.05f;
            fontImg.transform.position = pos;
            fontImg.Init();
            fontImg.Start();
        }
    }

    /// <summary>
    /// Clears the playing flags so CanJudge and CanPlayAction accept a new parry.
    /// </summary>
    protected void OnParryActionEnd()
    {
        owner.SetPlayingSpecialAction(false);
        SetState( ActionState.Idle );
        isPlaying = false;
    }

    public override bool IsDuringSuperArmor()
    {
        // Super armor covers both the judging window and the parry itself.
        if ( state == ActionState.Judge || state == ActionState.Play)
        {
            return true;
        }
        return false;
    }

    public float GetChargeTime()
    {
        return chargeTime;
    }

    public float GetJudgeTime()
    {
        return judgeTime;
    }

    public static List<int> GetEffectIds()
    {
        List<int> ids = new List<int>();

        if (effectId > 0)
        {
            ids.Add(effectId);
        }

        return ids;
    }

    public static List<string> GetSeNames()
    {
        List<string> seNames = new List<string>();

        if (!string.IsNullOrEmpty(SE_NAME))
        {
            seNames.Add(SE_NAME);
        }

        return seNames;
    }
}
