/*
 * Runs a boss whose toon outline colour fades from green to red once its HP falls to 60% of max or
 * below. It fades back to green once HP is healed to 60% or more. It also draws a line and a
 * lock-on marker from itself to the local player character. Start builds the list of motions
 * allowed to run at double speed, applies the starting colour and replaces the behaviour list with
 * a single QTE behaviour. AddHp feeds each HP change into LineColor, and Update advances the fade
 * and re-aims the targeting effect every frame. Timer bullets are aimed at the player's ground
 * position and dropped when the player is null or dead.
 */
using UnityEngine;
using System;

public class Monster_2048 : BossMonster
{
    /// <summary>
    /// Stays null until Start fills it, which is why IsSpeedUpEnableMotion checks for null.
    /// </summary>
    private string[] speedUpAnimationNameList;

    /// <summary>
    /// Shared between AddHp, which picks the colour to fade towards, and UpdateLineColor, which
    /// advances the fade each frame.
    /// </summary>
    private LineColor lineColor = new LineColor();

    /// <summary>
    /// ターゲット表示用エフェクトを管理
    /// </summary>
    private TargettingEffect targetingEffect = new TargettingEffect();

    /// <summary>
    /// 強制実行アクションオブジェクトの名称群
    /// </summary>
    private string[] execActionObjectName = new string[]
    {
        "SetDefenceDataParamCurrentKey",
        "SetTimeScale",
        "DestroyTargetingEffect",
        "SetNoDamage",
        "SetHitMode",
        "EndQuickTimeEvent",
        "ForcePlayEnemyAction",
    };

    /// <summary>
    /// 開始
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Names are looked up by motion-list index, and IsSpeedUpEnableMotion matches them by
        // exact string.
        this.speedUpAnimationNameList = new string[]
        {
            this.GetMotionNameWithMotionList( 0 ),
            this.GetMotionNameWithMotionList( 2 ),
            this.GetMotionNameWithMotionList( 9 ),
            this.GetMotionNameWithMotionList( 10 ),
            this.GetMotionNameWithMotionList( 13 ),
            this.GetMotionNameWithMotionList( 20 ),
        };

        // Init leaves both colours green with no pending fade, so the first SetLineColor applies
        // plain green.
        lineColor.Init();
        SetLineColor( lineColor.GetColor() );

        // Clearing the inherited behaviours first makes the QTE behaviour the only one created
        // here. The result is taken with "as", so behaviourQTE is null if CreateBehaviour returns
        // another type.
        this.behaviours.Clear();
        this.behaviourQTE = this.CreateBehaviour( MonsterBehaviour.BehaviourType.QTE ) as MonsterBehaviourQTE;
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Does nothing unless LineColor reports a fade in progress.
        this.UpdateLineColor();

        this.targetingEffect.Update();
    }

    /// <summary>
    /// 線の色更新
    /// </summary>
    private void UpdateLineColor()
    {
        if ( lineColor.IsChanged == false ) return;
        // The fade advances by DeltaTime3D each frame and completes once the accumulated time
        // reaches 1.
        float time = Singleton<TimeManager>.I.DeltaTime3D;
        lineColor.Update( time );
        // On the frame the fade completes, Update sets now to next, so GetColor returns the final
        // colour and IsChanged turns false.
        SetLineColor( lineColor.GetColor() );
    }

    public override int AddHp(int num, bool forceHeal = false, bool isStopRecoveryLimiter = false)
    {
        int beforeHp, afterHp;
        // HP is read before and after the base call so the threshold test uses the change actually
        // applied, including any clamping done by the base. The base always receives false for
        // isStopRecoveryLimiter.
        beforeHp = this.Hp;
        int ret = base.AddHp(num, forceHeal, false);
        afterHp = this.Hp;
        
        lineColor.JudgeChangeColor( beforeHp, afterHp, this.MaxHp );
        return ret;
    }

    /// <summary>
    /// 線の色変更
    /// </summary>
    private void SetLineColor(UnityEngine.Color color)
    {
        for (int i = 0; i < this.toonRenderers.Count; ++i)
        {
            UnityEngine.Renderer r = this.toonRenderers[i];
            if (r == null) continue;
            // Renderer.material gives each renderer its own material instance, so the colour
            // change stays on this monster's renderers. Null entries are skipped.
            r.material.SetColor("_SubMulColor", color);
        }
    }

    /// <summary>
    /// ターゲット表示エフェクトを有効にする
    /// </summary>
    private void EnableTargetingEffect()
    {
        Character target = Singleton<CharacterManager>.I.myChara;
        // Does nothing when the local player character is null or dead.
        if ( this.IsValidTarget(target) == false ) return;
        this.targetingEffect.Create( this, target );
    }

    /// <summary>
    /// ターゲット表示エフェクトを無効にする
    /// </summary>
    private void DestroyTargetingEffect()
    {
        this.targetingEffect.Destroy();
    }

    /// <summary>
    /// スキル発動時に強制的に実行させるアクションのオブジェクト名群
    /// </summary>
    public override string[] ForceExecActionObjectName()
    {
        // Returns the same array instance on every call.
        return this.execActionObjectName;
    }

    /// <summary>
    /// 指定されたモーションは倍速にして良いか
    /// </summary>
    public override bool IsSpeedUpEnableMotion(string name)
    {
        // Exact string match against the names collected in Start; returns false before Start has
        // run.
        return ( this.speedUpAnimationNameList != null && System.Array.IndexOf( this.speedUpAnimationNameList, name ) >= 0 );
    }

    protected override void PlayAngryEffect()
    {
        StopEffect(Effect.IronGear_Angry);
        // The running instance is stopped first, then the effect is started again on the Root bone
        // with no offset.
        PlayEffect(Effect.IronGear_Angry, "Root", Vector3.zero);
    }

    public override void Death()
    {
        StopEffect(Effect.IronGear_Angry);
        base.Death();
    }

    protected override void OnDestroy()
    {
        // Removes the line and marker effects before the base teardown runs.
        this.DestroyTargetingEffect();
        base.OnDestroy();
    }

    /// <summary>
    /// 攻撃する
    /// </summary>
    protected override BulletController ShootImpl(object[] args)
    {
        BulletController b = base.ShootImpl( args );

        // Only timer bullets get the target check and end point; other bullets are returned
        // unchanged.
        BulletTimerController timer = b as BulletTimerController;
        if ( timer != null )
        {
            // ターゲットが無効ならば弾を発射しない
            Character target = Singleton<CharacterManager>.I.myChara;
            if ( this.IsValidTarget(target) == false )
            {
                // The bullet object is destroyed and null is returned, so callers must handle a
                // null result.
                GameObject.Destroy(timer.gameObject);
                return ( null );
            }

            // タイマー弾ならば終点指定
            Vector3 pos = target.myTransform.position; 
            // The end point is the player's position flattened to the ground; a player at (5, 1.2,
            // -3) gives (5, 0, -3).
            pos.y = 0f;
            timer.EndPos = pos;
        }

        return (b);
    }

    /// <summary>
    /// 有効なターゲットか
    /// </summary>
    private bool IsValidTarget(Character target)
    {
        return ( target != null && target.IsDead() == false );
    }


    /// <summary>
    /// 線の色
    /// </summary>
    private class LineColor
    {
        /// <summary>
        /// 色の状態 - デフォルト
        /// </summary>
        private static readonly UnityEngine.Color DefaultColor = UnityEngine.Color.green;

        /// <summary>
        /// 色の状態 - 変更後
        /// </summary>
        private static readonly UnityEngine.Color ChangedColor = UnityEngine.Color.red;

        /// <summary>
        /// 色を変えるHPのレート
        /// </summary>
        private const float ChangeColorHpRate = 0.6f;

        /// <summary>
        /// 補間
        /// </summary>
        private float lerp;

        /// <summary>
        /// 現在の色の状態
        /// </summary>
        private UnityEngine.Color now = DefaultColor;

        /// <summary>
        /// 次に変更する色の状態
        /// </summary>
        private UnityEngine.Color next = DefaultColor;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            this.now = DefaultColor;
            this.next = DefaultColor;
            this.lerp = 0f;
        }

        /// <summary>
        /// 色を取得
        /// </summary>
        public UnityEngine.Color GetColor()
        {
            if ( now == next ) return ( now );
            return ( UnityEngine.Color.Lerp( now, next, lerp ) );
        }

        /// <summary>
        /// 色の状態変更を判定する
        /// </summary>
        public void JudgeChangeColor(int beforeHp, int afterHp, int maxHp)
        {
            // Only a crossing of the 60% rate changes the colour. With maxHp 1000, going from 650
            // to 590 (0.65 to 0.59) sets red. Healing from 550 to 600 (0.55 to 0.60) sets green.
            // Moves that stay on one side leave next unchanged.
            if ( ChangeColorHpRate < (float)beforeHp / (float)maxHp )
            {
                if ( (float)afterHp / (float)maxHp <= ChangeColorHpRate ) next = ChangedColor;
            }
            else
            if ( ChangeColorHpRate <= (float)afterHp / (float)maxHp )
            {
                next = DefaultColor;
            }
            // The fade restarts from 0 only when a change is pending; if next already equals now,
            // lerp is left as it is.
            if ( now != next )
            {
                this.lerp = 0f;
            }
        }

        /// <summary>
        /// 色の変更中か
        /// </summary>
        public bool IsChanged
        {
            // True only while the colours differ and the fade has not completed.
            get { return (now != next && lerp < 1f); }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update(float time)
        {
            if ( now == next ) return;
            // Min caps lerp at 1, so a large time step finishes the fade without overshooting
            // Color.Lerp.
            this.lerp = UnityEngine.Mathf.Min( this.lerp + time, 1f );
            if ( 1f <= this.lerp )
            {
                this.now = this.next;
            }
        }
    }

    /// <summary>
    /// ターゲット表示用エフェクト
    /// </summary>
    private class TargettingEffect
    {
        /// <summary>
        /// 意思を繋ぐ糸
        /// </summary>
        private const int FicationLine = 10482;

        /// <summary>
        /// ロックオンマーカー
        /// </summary>
        private const int Marker = 10483;

        /// <summary>
        /// 意思を繋ぐ糸
        /// </summary>
        private EffectController ecFicationLine;

        /// <summary>
        /// ロックオンマーカー
        /// </summary>
        private EffectController ecMarker;

        /// <summary>
        /// 攻撃者のTransformを取得・設定
        /// </summary>
        public Transform owner { get; set; }

        /// <summary>
        /// ロックオン対象のTransformを取得・設定
        /// </summary>
        public Transform target { get; set; }

        /// <summary>
        /// 生成
        /// </summary>
        public void Create(Character owner, Character target)
        {
            // Any earlier line and marker are removed first, so at most one pair exists per
            // instance.
            this.Destroy();

            this.owner = owner.SearchTransform( "Lazer_pos", false );
            this.target = target.SearchTransform( "Root", false );
            // If either bone is missing, no effects are created and Update returns early.
            if ( this.owner == null  || this.target == null ) return;

            this.ecFicationLine = Singleton<EffectManager>.I.Create( FicationLine );
            this.ecMarker = Singleton<EffectManager>.I.Create( Marker, target.myTransform );
            if ( this.ecMarker != null )
            {
                // The marker is attached to the target's cursor transform and sized by its radius.
                // Because it does not follow the parent's scale or rotation, the radius sizing
                // holds.
                this.ecMarker.Parent = target.GetTargetCursorTransform();
                this.ecMarker.LocalScale = UnityEngine.Vector3.one * target.GetRadius();
                this.ecMarker.isDependScale = false;
                this.ecMarker.isDependRotation = false;   // ローカル回転制御用
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            if ( this.owner == null  || this.target == null ) return;
            if ( this.ecFicationLine == null ) return;

            // 意見を繋ぐ糸の座標・回転を設定
            this.ecFicationLine.myTransform.position = this.owner.position;
            // The line is placed at the laser bone and turned to face the target, so its local z
            // axis points at the target.
            this.ecFicationLine.myTransform.LookAt( this.target );

            // 意見を繋ぐ糸の長さを設定
            Vector3 lineScale = this.ecFicationLine.myTransform.localScale;
            // The z scale is set to the owner-to-target distance; for example, owner (0,2,0) and
            // target (3,2,4) give a length of 5.
            lineScale.z = UnityEngine.Vector3.Magnitude( this.target.position - this.owner.position );
            this.ecFicationLine.myTransform.localScale = lineScale;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Destroy()
        {
            this.owner = null;
            this.target = null;
            // The effects are only destroyed while the EffectManager singleton is valid. Clearing
            // owner and target above still stops Update in either case.
            if ( Singleton<EffectManager>.IsValid() == true )
            {
                Singleton<EffectManager>.I.Destroy( this.ecFicationLine, true );
                Singleton<EffectManager>.I.Destroy( this.ecMarker, true );
            }
        }
    }
}
