/*
 * Drives a shadow-clone stand, an effect object spawned under the owning Character that copies the
 * owner's combo strokes, special actions, guards and skills with its own animation and
 * projectiles. Setup turns one attack-table row into per-stroke and per-special-action projectile
 * data, then SetupStand spawns the effect, indexes its animation clips and restores any appearance
 * tied to a status. PlayAttack picks a special action, a short-range stroke (ShortAttack) or a
 * long-range volley (LongAttack); Attack and UpdateLongAttack fire bullets through owner.Shoot.
 * Update watches attackFlag, the bullet controllers and the wait and interval timers, then chains
 * the next stroke through RequestAttack or drops back to idle. nowCombo, nowSpecialAttack,
 * animationTypeIndex and the bullet lists are shared by all these paths, and in co-op the original
 * owner broadcasts attack, guard and crush packets.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// 影分身に使用するスタンドの変更予定クラス
/// </summary>
public class ShadowCloneStand : MonoBehaviour {

    /// <summary>
    /// Bit flags read from a hit row's num2 field; Invalid (-1) means no option is set at all.
    /// </summary>
    protected enum OptionFlag {
        Invalid = -1,
        BerserkerCombo = 0x01,  // バーサーカー時専用コンボ
    }

    /// <summary>
    /// Threshold on AnimationState.normalizedTime: a clip counts as still playing only below 1.0,
    /// that is, before its first full pass ends.
    /// </summary>
    private readonly float CheckFinishTime = 1.0f;

    /// <summary>
    /// Local offset given to the stand effect after it is parented to the owner, so it sits exactly
    /// on the owner's origin.
    /// </summary>
    private static readonly Vector3 INIT_POSITION = new Vector3(
        0.0f,
        0.0f,
        0.0f
        );

    /// <summary>
    /// Sentinel returned by GetCurrentSpecialActionDataIndex and stored in nowSpecialAttack when no
    /// special action applies.
    /// </summary>
    protected static readonly int INVALID_SP_ACTION_DATA = -1;

    /// <summary>
    /// Clip name skipped when animationClips is filled; its slot stays null but still takes up an
    /// index.
    /// </summary>
    protected static readonly string STAND_DUMMY_MOTION_NAME = "anm_dummy";

    // 設定（Character側のデータを参照する）
    protected int id;
    /// <summary>
    /// Character that owns the stand; its transform, status, state machine and Shoot method are
    /// used throughout.
    /// </summary>
    protected Character owner;

    /// <summary>
    /// Effect ids passed in by Setup: effectId spawns the stand in SetupStand, finishEffectId plays
    /// where the stand stood in PlayFinishEffect.
    /// </summary>
    private int effectId;
    private int finishEffectId;
    /// <summary>
    /// Skill id of the last action-skill animation request, or -1 until one is made; read back
    /// through GetActionSkillId.
    /// </summary>
    private int skillId;

    /// <summary>
    /// Set at the end of Setup so OnEnable and OnDisable do nothing before the component has its
    /// data.
    /// </summary>
    private bool setupFlag;

    /// <summary>
    /// Animation component on the "majin" child of the stand effect; null when that child is
    /// missing, in which case most playback calls return early.
    /// </summary>
    private Animation standAnimation;
    /// <summary>
    /// Clip names in the order the stand's Animation enumerates them; AnimClipIndex values are used
    /// as positions in this array.
    /// </summary>
    protected string[] animationClips;

    /// <summary>
    /// Last speed given to every stand clip; also scales the bullet wait and interval timers in
    /// Update and UpdateLongAttack.
    /// </summary>
    protected float standSpeed;

    /// <summary>
    /// Selects which combo group in lstMaxComboNum is active; changed only through
    /// SetAnimationTypeIndex, which checks the range.
    /// </summary>
    protected int animationTypeIndex;


    /// <summary>
    /// Stroke count of the active combo group, or 0 when no groups were decoded, in which case
    /// every wrap check resets nowCombo to 0.
    /// </summary>
    protected int maxComboNum {
        get {
            if( this.lstMaxComboNum.Count == 0 ) {
                return 0;
            }
            return this.lstMaxComboNum[this.animationTypeIndex];
        }
    }

    /// <summary>
    /// Flat index into attackData: nowCombo plus the lengths of all earlier groups. With groups [4,
    /// 3], animationTypeIndex 1 and nowCombo 2, the result is 4 + 2 = 6.
    /// </summary>
    protected int nowComboIndex {
        get {
            int ret = this.nowCombo;
            for( int i=0; i<this.animationTypeIndex; i++ ) {
                ret += this.lstMaxComboNum[i];
            }

            return ret;
        }
    }

    /// <summary>
    /// One entry per combo stroke across all groups, in nowComboIndex order; strokes flagged
    /// BerserkerCombo are left out, so trailing slots can stay null.
    /// </summary>
    protected AttackData[] attackData;

    /// <summary>
    /// Stroke used instead of the normal first stroke when IsBerserkerCombo holds.
    /// </summary>
    protected AttackData berserkerAttackData;

    /// <summary>
    /// Special actions this stand can copy, built by CreateSpecialAtkData; null when the table row
    /// lists none.
    /// </summary>
    protected SpecialAttackData[] specialActionData;

    /// <summary>
    /// Number of usable entries in specialActionData; GetCurrentSpecialActionDataIndex searches
    /// only this many.
    /// </summary>
    protected int specialActionDataCount;

    /// <summary>
    /// Child "ShootPos" of the stand effect; its local position is where Attack and
    /// UpdateLongAttack spawn bullets.
    /// </summary>
    protected Transform shootPos;

    /// <summary>
    /// Bullets from the latest short-range stroke or special action; Update treats the attack as
    /// over once both read as null.
    /// </summary>
    protected BulletController bulletControllerOne;
    protected BulletController bulletControllerTwo;
    /// <summary>
    /// Every bullet fired by long-range volleys (both weapons), capped at bulletLimitNum, oldest
    /// first.
    /// </summary>
    protected List<BulletController> bulletControllerOneList = new List<BulletController>();
    /// <summary>
    /// Remaining wait time of each not-yet-fired bullet of the current volley, one entry per
    /// Bullets element of weapon one; an entry below zero has already fired.
    /// </summary>
    protected List<float> bulletWaitOneList = new List<float>();
    protected List<float> bulletWaitTwoList = new List<float>();
    /// <summary>
    /// Cap on bulletControllerOneList; when a seventh bullet is added, the oldest is burst and
    /// dropped.
    /// </summary>
    protected int bulletLimitNum = 6;

    /// <summary>
    /// Long-range cooldown after a volley: positive while counting down, 0 after a burst or reset,
    /// and -1 to skip the countdown entirely.
    /// </summary>
    protected float bulletIntervalTime;


    /// <summary>
    /// Stroke number within the active group; ShortAttack raises it after each stroke and
    /// UpdateLongAttack after each finished volley.
    /// </summary>
    protected int nowCombo;
    /// <summary>
    /// Index into specialActionData for the current or last special action, or
    /// INVALID_SP_ACTION_DATA.
    /// </summary>
    protected int nowSpecialAttack;

    /// <summary>
    /// True from the moment a stroke is fired until Update sees its bullets or volley finish.
    /// </summary>
    protected bool attackFlag;

    /// <summary>
    /// Stand kind taken from hit.type; compared with the StandType values to pick the short or long
    /// attack path.
    /// </summary>
    protected int standType;

    //20160906 エフェクトアニメーション追加
    private Animation standEffectAnim;
    /// <summary>
    /// Clip names on the stand effect's own Animation; element 0 is treated as the default
    /// appearance.
    /// </summary>
    private string[] standEffectAnimClips;
    /// <summary>
    /// Appearance clip last requested, kept so SetupStand can replay it on a newly spawned stand.
    /// </summary>
    private string currentEffectAnimName;
    /// <summary>
    /// Status id the current appearance depends on; 0 means the appearance does not depend on a
    /// status.
    /// </summary>
    private int dependStatusId;
    /// <summary>
    /// True once a status-bound appearance has actually played; while false with a status id set,
    /// Update retries every frame.
    /// </summary>
    private bool appearanceChanged;

    /// <summary>
    /// Spawned stand effect; null means no stand exists, which IsStand reports.
    /// </summary>
    public EffectController standEffectController {
        get;
        private set;
    }

    protected UserController userController;

    /// <summary>
    /// When set, Update removes the stand as soon as the owner is knocked up or blasted away.
    /// </summary>
    private bool isRemoveStandForKnockDown;

    /// <summary>
    /// Link mode: strokes follow the owner's own combo index, repeat clips restart instead of
    /// cross-fading, and new input may cut short bullets still in flight.
    /// </summary>
    private bool isLinkCombo;

    /// <summary>
    /// Set when a linked stroke finishes while the player is not in a berserker loop; Update then
    /// waits for an idle-safe owner state before playing idle.
    /// </summary>
    private bool waitIdleForLinkCombo;

    /// <summary>
    /// Set while a berserker loop waits for the previous special-action clip to finish; PlayAttack
    /// ignores input meanwhile.
    /// </summary>
    private bool waitPreBerserkerEnd;

    /// <summary>
    /// Enables copying special actions; when false GetCurrentSpecialActionDataIndex always returns
    /// the invalid index.
    /// </summary>
    private bool isLinkSpecialAction;

    /// <summary>
    /// While true SetupStand spawns nothing, so the stand stays hidden.
    /// </summary>
    private bool isLatent;


    /// <summary>
    /// Stroke count of each combo group, decoded from the hit row by SetupCombo.
    /// </summary>
    protected List<int> lstMaxComboNum = new List<int>();

    // Animation名計算用クラス
    protected enum AnimClipIndex {
        Unknown = -1,
        /// <summary>
        /// Each value is a position in animationClips, so it depends on the order the clips
        /// enumerate on the stand's Animation; Max is one past the last position.
        /// </summary>
        Idle = 0,
        Combo01 = 1,
        Combo02 = 2,
        Combo03 = 3,
        Skill01 = 4,
        Skill02 = 5,
        Combo04 = 6,
        Combo05 = 7,
        Combo06 = 8,
        Combo07 = 9,
        Combo08 = 10,
        Combo01_BSK01 = 11,
        Combo01_BSK02 = 12,
        Counter = 13,
        ChargeAttack1 = 14,
        ChargeAttack2 = 15,
        ChargeAttack3 = 16,
        ChargeAttack4 = 17,
        ChargeAttack5 = 18,
        RollingAttack = 19,
        JustAttack = 20,
        JustGuard = 21,
        Avoidance = 22,
        InSkillChargeAttack = 23,
        Guard = 24,
        ComboCharge = 25,
        MovePursuit1 = 26,
        MovePursuit2 = 27,
        MovePursuit3 = 28,
        CounterPursuit1 = 29,
        CounterPursuit2 = 30,
        AttackInCharge = 31,
        Parry = 32,
        ComboDerive = 33,
        ComboDeriveFinish = 34,
        ShieldField = 35,
        MultiTargetting = 36,
        ComboDeriveAll = 37,
        AccumulationSkillLoop = 38,
        AccumulationSkillFinish = 39,
        MultiSkillTargetting = 40,
        MovePursuit4 = 41,
        MovePursuit5 = 42,
        MovePursuit6 = 43,
        SwordGuard = 44,
        AdvLancerGuard = 45,
        Max = 46
    };

    // Animation種別
    protected enum AnimClipType {
        /// <summary>
        /// Tells GetAnimClipName whether to resolve the clip from the combo position or from the
        /// current special action.
        /// </summary>
        Combo = 0,
        SpecialAction = 1,
    };

    /// <summary>
    /// 影分身で使用する通常攻撃コンボ、特殊行動データ
    /// </summary>
    protected class AttackData {
        /// <summary>
        /// 打つプロジェクタイルのデータ１
        /// </summary>
        public AttackTable.HitData hitOne;
        /// <summary>
        /// 打つプロジェクタイルのデータ２
        /// </summary>
        public AttackTable.HitData hitTwo;
        /// <summary>
        /// 打つプロジェクタイルのデータ１
        /// </summary>
        public GlobalDataManager.ProjectileWeapon projectileWeaponOne;
        /// <summary>
        /// 打つプロジェクタイルのデータ２
        /// </summary>
        public GlobalDataManager.ProjectileWeapon projectileWeaponTwo;
    }

    /// <summary>
    /// 影分身で使用する特殊行動データ
    /// </summary>
    protected class SpecialAttackData : AttackData {
        /// <summary>
        /// Value field of the source hit row, read as a Refer.SpecialActionType when picking the
        /// clip.
        /// </summary>
        public int specialActionIndex;  // 特殊行動データ
    }

    /// <summary>
    /// Matched against hit.type; Long uses timed bullet volleys, every other value takes the
    /// short-range path.
    /// </summary>
    protected enum StandType {
        StandTypeNone = 0,
        StandTypeShort = 1,
        StandTypeLong = 2,
    };

    /// <summary>
    /// アニメーション名の生成
    /// </summary>
    protected static string CreateSkillAnimClipName( int skillId ) {
        // Pads the id to eight digits, e.g. 30012 gives "anm_00030012".
        return "anm_" + skillId.ToString( "00000000" );
    }

    /// <summary>
    /// コンボ攻撃用のアニメクリップインデックスの取得
    /// </summary>
    /// <param name="pl">プレイヤーインスタンス</param>
    /// <param name="combo">コンボ段数(初段は０)</param>
    /// <returns></returns>
    protected static AnimClipIndex GetComboAnimClipIndex( Player pl, int combo ) {
        // Owner is not a Player, so no combo clip applies.
        if( pl == null ) {
            return AnimClipIndex.Unknown;
        }

        // combo is the flat index from nowComboIndex, so in a later group it can already be beyond
        // the group's first stroke; values past 7 have no clip.
        switch( combo ) {
        case 0:
            if( pl.IsBerserker() == false ) {
                return AnimClipIndex.Combo01;
            }
            else {
                // Berserker first stroke uses a second clip when the held weapon subtype is
                // sword-to-fist, the first otherwise.
                return ( pl.CurrentWeaponSubType != (int)Weapon.SubType.WEAPON_TYPE_SWORD_TO_FIST )
                    ? AnimClipIndex.Combo01_BSK01
                    : AnimClipIndex.Combo01_BSK02;
            }
        case 1: return AnimClipIndex.Combo02;
        case 2: return AnimClipIndex.Combo03;
        case 3: return AnimClipIndex.Combo04;
        case 4: return AnimClipIndex.Combo05;
        case 5: return AnimClipIndex.Combo06;
        case 6: return AnimClipIndex.Combo07;
        case 7: return AnimClipIndex.Combo08;
        default: return AnimClipIndex.Unknown;
        }
    }

    /// <summary>
    /// 特殊行動用のアニメクリップインデックスの取得
    /// </summary>
    /// <param name="skillIndex">Refer.SpecialActionType</param>
    /// <returns></returns>
    protected static AnimClipIndex GetSpecialActionAnimClipIndex( int skillIndex ) {
        // One-to-one mapping from special action type to stand clip position; types without a
        // stand clip, including Berserker_Active, give Unknown.
        switch( (Refer.SpecialActionType)skillIndex ) {
        case Refer.SpecialActionType.Counter:               return AnimClipIndex.Counter;
        case Refer.SpecialActionType.ChargeAttack1:         return AnimClipIndex.ChargeAttack1;
        case Refer.SpecialActionType.ChargeAttack2:         return AnimClipIndex.ChargeAttack2;
        case Refer.SpecialActionType.ChargeAttack3:         return AnimClipIndex.ChargeAttack3;
        case Refer.SpecialActionType.ChargeAttack4:         return AnimClipIndex.ChargeAttack4;
        case Refer.SpecialActionType.ChargeAttack5:         return AnimClipIndex.ChargeAttack5;
        case Refer.SpecialActionType.RollingAttack:         return AnimClipIndex.RollingAttack;
        case Refer.SpecialActionType.JustAttack:            return AnimClipIndex.JustAttack;
        case Refer.SpecialActionType.JustGuard:             return AnimClipIndex.JustGuard;
        case Refer.SpecialActionType.Avoidance:             return AnimClipIndex.Avoidance;
        case Refer.SpecialActionType.InSkillChargeAttack:   return AnimClipIndex.InSkillChargeAttack;
        case Refer.SpecialActionType.Guard:                 return AnimClipIndex.Guard;
        case Refer.SpecialActionType.ComboCharge:           return AnimClipIndex.ComboCharge;
        case Refer.SpecialActionType.MovePursuit1:          return AnimClipIndex.MovePursuit1;
        case Refer.SpecialActionType.MovePursuit2:          return AnimClipIndex.MovePursuit2;
        case Refer.SpecialActionType.MovePursuit3:          return AnimClipIndex.MovePursuit3;
        case Refer.SpecialActionType.CounterPursuit1:       return AnimClipIndex.CounterPursuit1;
        case Refer.SpecialActionType.CounterPursuit2:       return AnimClipIndex.CounterPursuit2;
        case Refer.SpecialActionType.AttackInCharge:        return AnimClipIndex.AttackInCharge;
        case Refer.SpecialActionType.Parry:                 return AnimClipIndex.Parry;
        case Refer.SpecialActionType.ComboDerive:           return AnimClipIndex.ComboDerive;
        case Refer.SpecialActionType.ComboDeriveFinish:     return AnimClipIndex.ComboDeriveFinish;
        case Refer.SpecialActionType.ShieldField:           return AnimClipIndex.ShieldField;
        case Refer.SpecialActionType.MultiTargetting:       return AnimClipIndex.MultiTargetting;
        case Refer.SpecialActionType.ComboDeriveAll:        return AnimClipIndex.ComboDeriveAll;
        case Refer.SpecialActionType.AccumulationSkillLoop: return AnimClipIndex.AccumulationSkillLoop;
        case Refer.SpecialActionType.AccumulationSkillFinish: return AnimClipIndex.AccumulationSkillFinish;
        case Refer.SpecialActionType.MultiSkillTargetting:  return AnimClipIndex.MultiSkillTargetting;
        case Refer.SpecialActionType.MovePursuit4:          return AnimClipIndex.MovePursuit4;
        case Refer.SpecialActionType.MovePursuit5:          return AnimClipIndex.MovePursuit5;
        case Refer.SpecialActionType.MovePursuit6:          return AnimClipIndex.MovePursuit6;
        case Refer.SpecialActionType.SwordGuard:            return AnimClipIndex.SwordGuard;
        default: return AnimClipIndex.Unknown;
        }
    }

    /// <summary>
    /// スキルIDの取得
    /// </summary>
    /// <returns></returns>
    public int GetActionSkillId() {
        return skillId;
    }

    /// <summary>
    /// CRスタンドのアピアランスの状態をリセットする
    /// </summary>
    public void ResetAppearance( int statusId ) {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // returns when the status-destroyed callback arrives after the stand component is gone.
        if( this == null ) {
            return;
        }

        // Without effect clips there is no default appearance to return to.
        if( standEffectAnimClips == null || standEffectAnimClips.Length <= 0 ) {
            return;
        }

        // Only the status the current appearance depends on may reset it; events from other
        // statuses are ignored.
        if( this.dependStatusId != statusId ) {
            return;
        }
        // Return to the default clip with status 0, which takes the direct path in
        // ChangeAppearance and clears appearanceChanged.
        ChangeAppearance( standEffectAnimClips[0], 0 );
    }

    /// <summary>
    /// CRスタンドのアピアランスの状態を変更する
    /// </summary>
    public void ChangeAppearance( string animationName, int statusId ) {
        // Nothing to play until SetupStand has found an Animation on the effect.
        if( standEffectAnim == null ) {
            return;
        }

        // Stored before playing so SetupStand can replay this appearance if the stand is rebuilt,
        // and so ResetAppearance can match the status.
        this.currentEffectAnimName = animationName;
        this.dependStatusId = statusId;
        // A nonzero status ties the appearance to that status: ResetAppearance is hooked to the
        // status's destroy event so the look reverts when it ends.
        if( statusId != 0 ) {
            // Because dependStatusId already holds the new id here, the handler removed is the one
            // on the status being subscribed, so a repeated call does not leave it registered
            // twice.
            if( this.dependStatusId > 0 ) {
                // 古いものがあれば登録解除する
                CharacterStatus prevStatus = owner.GetStatus( ( Refer.Status )this.dependStatusId );
                if( prevStatus != null ) {
                    prevStatus.OnDestoyStatus -= ResetAppearance;
                }
            }

            PlayAppearanceAnimDependStatus( statusId, animationName );
        }
        else {
            // Status 0 means an unconditional appearance, played at once.
            PlayAppearanceAnimation( animationName, statusId );
        }
    }

    /// <summary>
    /// ステータスに依存するCRスタンドのアピアランスのアニメーション再生
    /// </summary>
    private void PlayAppearanceAnimDependStatus( int statusId, string animationName ) {
        //Character からステータスを取得し
        CharacterStatus statusData = owner.GetStatus( ( Refer.Status )statusId );
        // If the owner does not carry the status yet, nothing plays and appearanceChanged stays
        // false, so Update retries this each frame.
        if( statusData != null ) {
            statusData.OnDestoyStatus += ResetAppearance;
            // アニメーションを再生していいpとタイミングにする
            PlayAppearanceAnimation( animationName, statusId );
        }
    }

    /// <summary>
    /// CRスタンドのアピアランスのアニメーション再生
    /// </summary>
    private void PlayAppearanceAnimation( string animationName, int statusId ) {
        // Only status-bound appearances set the flag that stops Update's retries; the default one
        // clears it.
        if( statusId > 0 ) {
            appearanceChanged = true;
        }
        else {
            appearanceChanged = false;
        }
        standEffectAnim.Play( animationName );
    }

    /// <summary>
    /// Enables the per-frame knock-down check in Update.
    /// </summary>
    public void CheckRemoveStandForKnockDown( bool enable ) {
        this.isRemoveStandForKnockDown = enable;
    }

    public void SetLinkCombo( bool enable ) {
        this.isLinkCombo = enable;
    }

    public void SetLinkSpecialAction( bool enable ) {
        this.isLinkSpecialAction = enable;
    }

    /// <summary>
    /// Same value twice is ignored; otherwise SetupStand destroys the current stand and only
    /// recreates it when not latent.
    /// </summary>
    public void SetLatent( bool enable ) {
        if( this.isLatent == enable ) {
            return;
        }
        this.isLatent = enable;
        SetupStand();
    }

    /// <summary>
    /// 影分身スタンドコントロール設定
    /// </summary>
    /// <param name="id"></param>
    /// <param name="owner"></param>
    public virtual void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit) {
        // Stored first because the data builders and SetupStand below read these fields.
        this.id = id;
        this.owner = owner;
        this.effectId = effectId;
        this.finishEffectId = finishEffectId;
        // No action-skill animation has been requested yet.
        skillId = -1;

        standType = hit.type;

        // Only a positive elemAtk overrides targetSqrDist's default of -1.
        if( hit.elemAtk > 0 ) {
            this.targetSqrDist = hit.elemAtk;
        }
        standSpeed = owner.ShadowCloneStandSpeed;
        // Combo data must be built before SetupStand, which plays idle and may trigger attacks
        // needing attackData and lstMaxComboNum.
        CreateAtkData( hit );
        CreateSpecialAtkData( hit.attackId );
        SetupStand();

        // Set last, so OnEnable/OnDisable calls made during setup still see it false.
        setupFlag = true;
    }

    /// <summary>
    /// 攻撃データの作成
    /// </summary>
    protected virtual void CreateAtkData(AttackTable.HitData hit) {
        // Fills lstMaxComboNum from hit.num2; the total stroke count below depends on it.
        this.SetupCombo( hit );

        int attackId = hit.attackId;
        // Rows of the same attack id hold the per-stroke data; the stroke rows start at index 1.
        AttackTable.Data attackData = AttackTable.Datas[attackId];
        int comboCnt = 0;
        for( int i = 0; i < this.lstMaxComboNum.Count; i++ ) {
            comboCnt += this.lstMaxComboNum[i];
        }
        // Sized for every stroke even though berserker strokes are stored elsewhere; such strokes
        // leave null slots at the end.
        this.attackData = new AttackData[comboCnt];

        AttackTable.HitData tmpHit = null;
        AttackData tmpAttackData = null;
        int indexCnt = 0;
        for(int i = 0; i < comboCnt; i++) {
            // Stroke i reads row i + 1, so row 0 (the stand row itself) is never read as a stroke.
            // With groups [4, 3] rows 1 to 7 are read.
            tmpHit = attackData.hitDatas[i + 1];
            tmpAttackData = new AttackData();

            // num0 and num1 name the projectile weapons; 0 or below means that slot fires nothing.
            if( tmpHit.num0 > 0 ) {
                tmpAttackData.projectileWeaponOne = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(tmpHit.num0);
            }
            if( tmpHit.num1 > 0 ) {
                tmpAttackData.projectileWeaponTwo = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(tmpHit.num1);
            }

            if (tmpAttackData.projectileWeaponOne != null) {
                // A weapon with bursts takes its hit data from the row named by the first burst's
                // OrderId; a weapon without bursts uses this stroke's row.
                tmpAttackData.hitOne = (tmpAttackData.projectileWeaponOne.Bursts.Count <= 0) ? tmpHit : attackData.hitDatas[tmpAttackData.projectileWeaponOne.Bursts[0].OrderId];
            }
            if (tmpAttackData.projectileWeaponTwo != null) {
                tmpAttackData.hitTwo = (tmpAttackData.projectileWeaponTwo.Bursts.Count <= 0) ? tmpHit : attackData.hitDatas[tmpAttackData.projectileWeaponTwo.Bursts[0].OrderId];
            }

            // A row flagged as the berserker combo replaces berserkerAttackData (the last flagged
            // row wins) and does not take an attackData slot.
            if( IsEnableOption( OptionFlag.BerserkerCombo, tmpHit.num2 ) == true ) {
                this.berserkerAttackData = tmpAttackData;
            }
            else {
                this.attackData[indexCnt] = tmpAttackData;
                indexCnt++;
            }
        }
    }

    protected void SetupCombo( AttackTable.HitData hit ) {
        // num2 is read two decimal digits at a time from the low end, each pair being one group's
        // stroke count. For 304: 304 % 100 = 4 is added, then 3 % 100 = 3, giving [4, 3]. A value
        // of 0 adds nothing.
        for( int i = hit.num2; i > 0; i /= 100 ) {
            this.lstMaxComboNum.Add( i % 100 );
        }
    }

    /// <summary>
    /// 特殊行動の攻撃データの作成
    /// </summary>
    protected virtual void CreateSpecialAtkData(int attackId) {
        // Scans every row of the attack, not just the stroke rows read by CreateAtkData.
        List<AttackTable.HitData> tableData = AttackTable.Datas[attackId].hitDatas;
        List<AttackTable.HitData> actionData = new List<AttackTable.HitData>();

        for( int i = 0; i < tableData.Count; i++ ) {
            // A row qualifies only if its effect is one of Player.STAND_STATUS, its orderId is
            // nonzero and its value (the special action type) is nonzero.
            if( Array.IndexOf( Player.STAND_STATUS, ( Refer.Status )tableData[i].effect ) == -1 ) {
                continue;
            }
            if( tableData[i].orderId == 0 ) {
                continue;
            }
            if( tableData[i].value == 0 ) {
                continue;
            }
            actionData.Add( tableData[i] );
        }

        // With no qualifying rows specialActionData stays null, which the special-action lookups
        // treat as none available.
        specialActionDataCount = actionData.Count;
        if( specialActionDataCount == 0 ) {
            return;
        }

        specialActionData = new SpecialAttackData[specialActionDataCount];

        AttackTable.HitData tmpHit = null;
        SpecialAttackData tmpAttackData = null;
        for( int i = 0; i < specialActionDataCount; i++ ) {
            tmpHit = actionData[i];
            tmpAttackData = new SpecialAttackData();

            // Rows keep their table order, so array index i matches the order
            // GetCurrentSpecialActionDataIndex searches.
            tmpAttackData.specialActionIndex = tmpHit.value;

            if( tmpHit.num0 > 0 ) {
                tmpAttackData.projectileWeaponOne = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( tmpHit.num0 );
            }
            if( tmpHit.num1 > 0 ) {
                tmpAttackData.projectileWeaponTwo = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon( tmpHit.num1 );
            }

            if( tmpAttackData.projectileWeaponOne != null ) {
                // Same rule as for combo strokes: the first burst's OrderId picks the hit row,
                // otherwise the action's own row.
                tmpAttackData.hitOne = ( tmpAttackData.projectileWeaponOne.Bursts.Count <= 0 ) ? tmpHit : tableData[tmpAttackData.projectileWeaponOne.Bursts[0].OrderId];
            }
            if( tmpAttackData.projectileWeaponTwo != null ) {
                tmpAttackData.hitTwo = ( tmpAttackData.projectileWeaponTwo.Bursts.Count <= 0 ) ? tmpHit : tableData[tmpAttackData.projectileWeaponTwo.Bursts[0].OrderId];
            }

            specialActionData[i] = tmpAttackData;
        }
    }

    /// <summary>
    /// アニメーションクリップの名称を取得
    /// </summary>
    /// <param name="animType"></param>
    /// <returns></returns>
    protected string GetAnimClipName( AnimClipType animType ) {
        // Clip selection needs Player-only queries; for any other owner the empty name makes
        // PlayStandAnime do nothing.
        Player pl = owner as Player;
        if( pl == null ) {
            return string.Empty;
        }

        AnimClipIndex animIndex = AnimClipIndex.Unknown;
        if( animType == AnimClipType.Combo ) {
            animIndex = GetComboAnimClipIndex( pl, this.nowComboIndex );
        }
        else if( animType == AnimClipType.SpecialAction ) {
            // Reads specialActionData at nowSpecialAttack, so callers must have set a valid index
            // first.
            animIndex = GetSpecialActionAnimClipIndex( specialActionData[nowSpecialAttack].specialActionIndex );
        }

        // Unknown or a position past the clips the stand actually has both yield an empty name.
        if( ( animIndex == AnimClipIndex.Unknown ) || ( (int)animIndex >= animationClips.Length ) ) {
            return string.Empty;
        }

        // May still be null if that position held the dummy clip, which PlayStandAnime also
        // ignores.
        return animationClips[(int)animIndex];
    }

    /// <summary>
    /// 待機アニメーションの再生（行動終了した場合に呼ばれます）
    /// </summary>
    public void PlayIdleAnimation() {
        ExecPlayIdleAnimation( false );
    }

    /// <summary>
    /// 待機アニメーションの強制再生（キューリセットし、強制的に再生する）
    /// </summary>
    public void ForcePlayIdleAnimation() {
        ExecPlayIdleAnimation( true );
    }

    /// <summary>
    /// 待機アニメーション再生
    /// </summary>
    /// <param name="forcePlay">強制再生フラグ</param>
    private void ExecPlayIdleAnimation( bool forcePlay ) {
        // No stand Animation, or no stand at all, means nothing to play.
        if( standAnimation == null ) {
            return;
        }

        if( IsStand() == false ) {
            return;
        }

        // Without forcing, idle waits until the current attack has finished; a forced call cuts it
        // off.
        if( forcePlay == true || attackFlag == false ) {
            this.waitIdleForLinkCombo = false;
            // Linked combos cross-fade into idle; otherwise idle is played at once.
            if( isLinkCombo == true ) {
                PlayStandAnime( animationClips[0], true );
            }
            else {
                PlayStandAnime( animationClips[0] );
            }
        }
    }

    /// <summary>
    /// アクションスキルアニメーションの再生
    /// </summary>
    /// <param name="hit"></param>
    public void PlayActionSkillAnimation(AttackTable.HitData hit) {
        // Does nothing while the stand is hidden or not yet spawned.
        if( IsStand() == false ) {
            // 影分身起動してなければ終了
            return;
        }

        // アクションスキルIDの作成
        skillId = hit.value;
        // Values below 10000 are not full skill ids. With an equipped weapon they are combined
        // with its type, e.g. type 3 and value 12 give 30012; otherwise the skill of the owner's
        // current action state is used.
        if( skillId < 10000 ) {
            // アクションスキルIDでない場合
            if( owner.EquipWeapon != null && hit.value > 0 ) {
                // 武器変更スキルの場合
                skillId = (int)owner.EquipWeapon.type * 10000;
                skillId += hit.value;
            }
            else if( owner.StateContext.CurrentState != null &&
                     ( owner.StateContext.CurrentState as CharacterStateAction ) != null ) {
                skillId = ( owner.StateContext.CurrentState as CharacterStateAction ).SkillId;
            }
        }

        // A skill id of 0 or below means no skill clip; skillId still keeps that value.
        if( skillId > 0 ) {
            // アニメの切替判定
            string tmpPlayAnimName = CreateSkillAnimClipName( skillId );
            PlayActionSkillAnimation( tmpPlayAnimName );
        }
    }

    public void PlayActionSkillAnimation(string animationName) {
        // Checks standAnimation rather than IsStand, so a stand without the animated child does
        // nothing.
        if( standAnimation == null ) {
            // 影分身起動してなければ終了
            return;
        }

        bool isHasClip = false;

        // アニメの切り替え判定
        foreach(AnimationState animState in standAnimation) {
            // The clip must exist on the stand; a missing clip falls back to idle below.
            if(animState.name == animationName) {
                isHasClip = true;
                break;
            }
        }

        if(isHasClip == true) {
            // Skill clips always run at normal speed, whatever attack speed was set before.
            SetStandMotionSpeed( 1.0f );

            PlayStandAnime( animationName );

            // A skill interrupts any running combo, so the attack state, stroke counter and
            // long-range cooldown all start over.
            attackFlag = false;
            nowCombo = 0;
            bulletIntervalTime = 0;
        }
        else {
            // 存在しないクリップ名が指定されたら起動した付加の処理としてIdleを再生
            PlayIdleAnimation();
        }
    }

    /// <summary>
    /// スタンドの再生
    /// </summary>
    protected virtual void SetupStand() {
        // Rebuilding always tears down the old effect and its bullets first.
        if( IsStand() == true ) {
            DestroyStand();
        }

        // Latent stands stay destroyed until SetLatent(false) calls this again.
        if( isLatent == true ) {
            return;
        }

        // Spawned under the owner's transform so it follows the owner.
        standEffectController = Singleton<EffectManager>.I.Create(effectId, owner.transform);
        // Not managed by EffectManager, so this component owns the effect and removes it in
        // DestroyStand.
        standEffectController.isManaged = false;

        shootPos = standEffectController.transform.FindChild( "ShootPos" );

        // Combo, skill and guard animation only works when this child exists; otherwise
        // standAnimation keeps its old value and animationClips is not rebuilt.
        var majinTransform = standEffectController.transform.FindChild("majin");
        if (majinTransform != null) {
            standAnimation = majinTransform.GetComponent<Animation>();
            this.animationClips = new string[standAnimation.GetClipCount()];
            int tmpCnt = 0;
            foreach( AnimationState animState in standAnimation ) {
                // The dummy clip's slot stays null but tmpCnt still moves on, keeping every other
                // clip at its AnimClipIndex position.
                if( animState.clip.name != STAND_DUMMY_MOTION_NAME ) {
                    this.animationClips[tmpCnt] = animState.clip.name;
                }
                tmpCnt++;
            }

            // 待機アニメーション再生
            PlayIdleAnimation();
        }

        //20160906 エフェクトアニメーション追加
        standEffectAnim = standEffectController.GetComponent<Animation>();
        // The effect's own Animation holds the appearance clips, separate from the stand's motion
        // clips.
        if( standEffectAnim != null ) {
            standEffectAnimClips = new string[standEffectAnim.GetClipCount()];
            int tmpCnt = 0;
            foreach( AnimationState animState in standEffectAnim ) {
                standEffectAnimClips[tmpCnt] = animState.clip.name;
                tmpCnt++;
            }
        }

        // Re-parents and zeroes the local position and rotation after creation.
        SetupStandTransform();

        // A status-bound appearance is restored on the new stand; otherwise the default effect
        // clip plays.
        if( this.dependStatusId > 0 &&
            string.IsNullOrEmpty( this.currentEffectAnimName ) == false ) {
            ChangeAppearance( this.currentEffectAnimName, this.dependStatusId );
        }
        else if( this.standEffectAnimClips != null && this.standEffectAnimClips.Length > 0 ) {
            ChangeAppearance( this.standEffectAnimClips[0], 0 );
        }
    }

    /// <summary>
    /// スタンドの再生位置／角度の調整
    /// </summary>
    protected void SetupStandTransform() {
        // Called after every spawn; does nothing when no stand exists.
        if( IsStand() == true ) {
            standEffectController.myTransform.parent = owner.transform;
            standEffectController.myTransform.localPosition = INIT_POSITION;
            standEffectController.myTransform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Unity calls this when the component is enabled, including right after it is added and before
    /// Setup runs, hence the setupFlag check.
    /// </summary>
    protected virtual void OnEnable()
    {
        // まだSetupされていなければ何もしない
        if (setupFlag== false) {
            return;
        }

        SetupStand();
    }

    protected virtual void OnDisable()
    {
        // まだSetupされていなければ何もしない
        if (setupFlag == false) {
            return;
        }

        // Disabling the component removes the stand; OnEnable rebuilds it.
        DestroyStand();
    }

    public virtual void OnStartWarpEffect()
    {
    }

    /// <summary>
    /// The stand is rebuilt after the owner warps so it appears at the new position.
    /// </summary>
    public virtual void OnCompleteWarpEffect()
    {
        SetupStand();
    }

    public virtual void OnStartCannonWarp()
    {
        // Pending long-range bullets are dropped and the stand returns to idle when a cannon warp
        // starts.
        BulletCancel();
    }

    public virtual void OnCompleteCannonWarp()
    {

    }
    public virtual void OnStartStageChange() {
    }

    public virtual void OnEndStageChange() {
    }

    /// <summary>
    /// 退場エフェクトの再生
    /// </summary>
    public void PlayFinishEffect() {
        // Uses the stand's last world pose; nothing plays if the stand is already gone.
        if( standEffectController != null ) {
            Vector3 pos = standEffectController.myTransform.position;
            Quaternion rot = standEffectController.myTransform.rotation;
            Singleton<EffectManager>.I.Create(finishEffectId, pos, rot);
        }
    }

    /// <summary>
    /// 破棄イベントコールバック
    /// </summary>
    private void OnDestroy() {
        // The stand effect and bullets go with this component.
        DestroyStand();
        // クラッシュ演出を再生させる
        if( CoopManager.IsSynchronize == true &&
            this.owner.IsOriginal == true ) {
            //--[[サーバ連携]]--
            var sendData = new Coop_Model_ShadowCloneStandCrush();
            sendData.bodyId = this.id;
            sendData.type = Coop_Model_ShadowCloneStandCrush.Type.Crush;
            // サーバ連携（サーバへ送る前に）
            sendData.comboNum = 0;
            sendData.specialAttackId = 0;
            // オブジェクトID
            sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( owner );

            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneStandCrush>( sendData );
        }
    }

    /// <summary>
    /// 「最大コンボ中」かどうかの判定
    /// </summary>
    protected virtual bool IsNowCombo() {
        // True only for a user-controlled owner whose normal attack index is 1 or more while in an
        // action state; RequestAttack uses it to chain the next stroke.
        if( this.owner == null ) {
            return false;
        }
        UserController uc = owner.controller as UserController;
        return ( uc != null ) && ( uc.NormalAttackIndex >= 1 ) && ( owner.StateContext.CurrentState as CharacterStateAction ) != null;
    }

    /// <summary>
    /// バーサーカー高速入力中かどうか
    /// </summary>
    /// <param name="checkSpecialAttack"></param>
    /// <returns></returns>
    protected virtual bool IsBerserkerLoopAction( int checkSpecialAttack ) {
        // Any out-of-range, invalid or null entry counts as not a berserker loop.
        if( this.owner == null || checkSpecialAttack == INVALID_SP_ACTION_DATA || specialActionData == null ||
            checkSpecialAttack >= specialActionData.Length || specialActionData[checkSpecialAttack] == null ) {
            return false;
        }
        // A berserker loop is a special action whose type is Berserker_Active.
        return ( specialActionData[checkSpecialAttack].specialActionIndex == ( int )Refer.SpecialActionType.Berserker_Active );
    }

    /// <summary>
    /// 影分身スタンドで使用できる特殊行動のデータを取得する
    /// </summary>
    protected virtual int GetCurrentSpecialActionDataIndex() {
        // Special actions are only copied when link mode for them is enabled and data exists.
        if( this.owner == null || specialActionData == null || this.isLinkSpecialAction == false ) {
            return INVALID_SP_ACTION_DATA;
        }

        Player pl = this.owner as Player;
        if( pl == null ) {
            return INVALID_SP_ACTION_DATA;
        }

        CharacterStateAction state_action = ( pl.StateContext.CurrentState as CharacterStateAction );
        if( state_action == null ) {
            return INVALID_SP_ACTION_DATA;
        }

        for( int i = 0; i < specialActionDataCount; i++ ) {
            // Returns the first entry whose skill id, as the player would use it, equals the skill
            // of the owner's current action; -1 from GetAttackSkillId never matches a real skill.
            if( pl.GetAttackSkillId( Refer.ActionType.SpecialAttack, specialActionData[i].specialActionIndex ) != state_action.SkillId ) {
                continue;
            }
            return i;
        }

        return INVALID_SP_ACTION_DATA;
    }

    /// <summary>
    /// 更新
    /// </summary>
    protected virtual void Update()
    {
        // プロジェルタイルとかが出終わるまではは攻撃できないようにする
        // 実際にはスタンドが生成中に再度
        if (this.waitPreBerserkerEnd == true) {
            // Waits until the special-action clip of nowSpecialAttack has stopped or passed
            // normalizedTime 1.0 before going on.
            if (this.IsAnimationPlaying((int)GetSpecialActionAnimClipIndex(specialActionData[this.nowSpecialAttack].specialActionIndex)) == false) {
                this.waitPreBerserkerEnd = false;

                // The current special action is looked up again because the player may have moved
                // on while waiting.
                nowSpecialAttack = GetCurrentSpecialActionDataIndex();

                RequestAttack( PlayIdleAnimation );
            }
        }
        else if( attackFlag == true ) {

            // Long-range attacks finish in three steps: firing the volley, counting down the
            // cooldown, then waiting for fired bullets to disappear.
            if (standType == (int)StandType.StandTypeLong)
            {
                // Bullets of the volley are still waiting to be fired.
                if( isWaitBullet() == true ) {
                    UpdateLongAttack();
                }
                else if( bulletIntervalTime >= 0 ) {
                    // Cooldown scaled by stand speed; e.g. 0.5 at speed 1 with 0.016 per frame
                    // ends after about 32 frames.
                    bulletIntervalTime -= Singleton<TimeManager>.I.DeltaTime3D * standSpeed;
                    if( bulletIntervalTime < 0 ) {
                        // On expiry the next stroke chains if the player is still attacking;
                        // otherwise idle is forced.
                        RequestAttack( ForcePlayIdleAnimation );
                    }
                }
                else {
                    // The attack ends only when every fired bullet reads as null; one live bullet
                    // keeps attackFlag set.
                    bool isEnd = true;
                    foreach( var bulletcontroller in bulletControllerOneList ) {
                        if( bulletcontroller != null ) {
                            isEnd = false;
                        }
                        if( isEnd == false ) {
                            break;
                        }
                    }
                    if( isEnd == true ) {
                        attackFlag = false;
                        bulletControllerOneList.Clear();
                    }
                }
            }
            else {
                // A short-range or special stroke is over once both of its bullets read as null.
                if( bulletControllerOne == null && bulletControllerTwo == null ) {
                    attackFlag = false;

                    // In link mode only a berserker loop chains straight away; other strokes wait
                    // for an idle-safe owner state through waitIdleForLinkCombo.
                    if( isLinkCombo == true ) {
                        // 連打中だったらIdleには遷移しない
                        if( IsBerserkerLoopAction( this.nowSpecialAttack ) == true ) {
                            RequestAttack( PlayIdleAnimation );
                        }
                        else {
                            waitIdleForLinkCombo = true;
                        }
                    }
                    else {
                        RequestAttack( PlayIdleAnimation );
                    }
                }
            }
        }
        else {
            // Outside an action the stand's speed is kept in step with the owner's current
            // shadow-clone speed.
            if( owner.StateContext.CurrentState != null && !( owner.StateContext.CurrentState is CharacterStateAction ) ) {
                if( standSpeed != owner.ShadowCloneStandSpeed ) {
                    this.SetStandMotionSpeed( owner.ShadowCloneStandSpeed );
                }
            }
        }

        // Idle is deferred until IsStandPlayIdleState allows it, then the combo restarts.
        if( this.waitIdleForLinkCombo == true && IsStandPlayIdleState() == true ) {
            PlayIdleAnimation();
            this.nowCombo = 0;
        }

        // Runs every frame while enabled.
        if( isRemoveStandForKnockDown == true ) {
            CheckRemoveStandForKnockDown();
        }

        // A stand lost while not attacking is rebuilt, but not during a stage warp.
        if( IsStand() == false && attackFlag == false ) {
            // ワープ中は作り直さない
            if( Singleton<StageManager>.IsValid() == true && ( Singleton<StageManager>.I.IsDuringWarp == false ) ) {
                SetupStand();
            }
        }

        // 20161004 ステータスで変わるCRスタンドのアピアランスのためのコード
        if( appearanceChanged == false ) {
            // Retries a status-bound appearance until the status exists and the clip has played.
            if( dependStatusId > 0 ) {
                PlayAppearanceAnimDependStatus( dependStatusId, currentEffectAnimName );
            }
        }
    }

    protected virtual void LateUpdate()
    {
    }

    /// <summary>
    /// 影分身スタンドが待機に遷移して良いかどうかの判定。false を返した場合には次回以降のフレームで判定する
    /// </summary>
    protected bool IsStandPlayIdleState() {
        // 回避中に待機すると通常攻撃されてしまう問題を修正
        if( owner.IsRolling() == true ) {
            // Idling during a roll is allowed at once.
            return true;
        }

        // 新・通常攻撃中だったら攻撃モーションの遷移に任せる
        if( owner != null ) {
            // While the owner runs a normal-attack skill, the stand's next clip comes from the
            // attack path instead of idle.
            if( owner.GetNormalAttackSkillIndex( owner.GetCurrentSkillId() ) != -1 ) {
                return false;
            }
        }
        // ユニットスキル中の場合は攻撃モーションの遷移に任せる
        if( owner.IsSkillPlaying == true ) {
            // During a skill, a unit-wide action skill allows idle; other skills fall through to
            // the checks below.
            if( InGameUtility.IsAllUnitActionSkill( owner.GetCurrentSkillId() ) == true ) {
                return true;
            }
        }
        CharacterState state = owner.StateContext.CurrentState as CharacterState;
        // States that forbid shooting bullets also forbid idling.
        if( state != null && state.IsEnableShootBullet() == false ) {
            return false;
        }

        // Otherwise idle is allowed only in the None and Move states.
        Character.StateID currentState = (Character.StateID)owner.StateContext.CurrentState.GetID();
        if( ( currentState == Character.StateID.None ) || ( currentState == Character.StateID.Move ) ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 影分身スタンドの攻撃リクエスト
    /// </summary>
    /// <param name="reqIdleFunc"></param>
    private void RequestAttack( Action reqIdleFunc ) {
        // Either the player is mid-combo or a berserker loop is running; then the next stroke
        // plays, with nowCombo wrapped to 0 past the group's last stroke.
        if( IsNowCombo() == true ) {
            if( nowCombo >= maxComboNum ) {
                nowCombo = 0;
            }

            PlayAttack();
            return;
        }

        if( IsBerserkerLoopAction( this.nowSpecialAttack ) == true ) {
            if( nowCombo >= maxComboNum ) {
                nowCombo = 0;
            }

            PlayAttack();
            return;
        }

        //----------------------------------
        // 以下は同期再生するものがない場合の処理

        reqIdleFunc();
        
        // Nothing to follow, so the callback's idle plays and the next attack starts from the
        // first stroke.
        nowCombo = 0;
    }

    /// <summary>
    /// 影分身スタンドとプレイヤーが共に吹っ飛びモーションになっている場合に強制的に消去する
    /// </summary>
    protected void CheckRemoveStandForKnockDown() {
        if( owner.StateContext.CurrentState != null ) { 
            // Both knock-down states end the stand with its finish effect.
            if( owner.StateContext.CurrentState is CharacterStateDamageUpper || owner.StateContext.CurrentState is CharacterStateDamageBlast ) {

                PlayFinishEffect();
                RemoveStand();
            }
        }
    }

    /// <summary>
    /// スタンドの消去／プレイヤーに設定したステータスの消去
    /// </summary>
    protected virtual void RemoveStand() {
        // Removing the status from the owner is the only step here; nothing is destroyed directly.
        owner.RemoveStatus(Refer.Status.ShadowCloneStand);
    }

    /// <summary>
    /// 影分身スタンドの攻撃かどうかの判定
    /// </summary>
    /// <param name="attackId"></param>
    /// <param name="orderId"></param>
    /// <returns></returns>
    public virtual bool IsStandAttack( int attackId, int orderId ) {
        // Only an attack in progress can own a hit.
        if( this.attackFlag == false ) {
            return false;
        }

        // nowCombo was already raised after the stroke fired, so the stroke that fired is nowCombo
        // - 1; e.g. nowCombo 1 means stroke 0. A value of 0 or past the group length matches
        // nothing.
        int maxCnt = this.nowCombo - 1;
        if( maxCnt < 0 || maxCnt >= this.maxComboNum ) {
            return false;
        }

        // nowComboIndex - 1 is the flat index of that same stroke.
        AttackData attackData = this.attackData[this.nowComboIndex-1];

        // For long stands, the stroke's data is checked as long as any fired bullet is still
        // alive; the bullet itself is not compared.
        if (standType == (int)StandType.StandTypeLong)
        {
            foreach (var bulletcontroller in bulletControllerOneList)
            {
                if (bulletcontroller != null)
                {
                    if (attackData.projectileWeaponOne != null && attackData.hitOne.attackId == attackId && attackData.projectileWeaponOne.Bursts.Count > 0 && attackData.projectileWeaponOne.Bursts[0].OrderId == orderId)
                    {
                        return true;
                    }
                    if (bulletcontroller != null && attackData.projectileWeaponTwo != null && attackData.hitTwo.attackId == attackId && attackData.projectileWeaponTwo.Bursts.Count > 0 && attackData.projectileWeaponTwo.Bursts[0].OrderId == orderId)
                    {
                        return true;
                    }
                }
            }
        }
        else {
            // A hit belongs to the stand when its attack id and order id match the hit row and
            // first burst of a bullet that is still alive.
            if( bulletControllerOne != null && attackData.hitOne.attackId == attackId && attackData.projectileWeaponOne.Bursts.Count > 0 && attackData.projectileWeaponOne.Bursts[0].OrderId == orderId ) {
                return true;
            }
            if( bulletControllerTwo != null && attackData.hitTwo.attackId == attackId && attackData.projectileWeaponTwo.Bursts.Count > 0 && attackData.projectileWeaponTwo.Bursts[0].OrderId == orderId ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 攻撃の再生
    /// </summary>
    /// <param name="comboNum"></param>
    /// <param name="specialAttackId"></param>
    public void PlayForceAttack(int comboNum, int specialAttackId) {
        if( IsStand() == false ) {
            return;
        }

        // Takes the given stroke and special index as they are, without reading the owner's input
        // state.
        nowCombo = comboNum;
        nowSpecialAttack = specialAttackId;

        // st coop
        // 同期している場合は、送られてきた情報で攻撃するように
        if( specialAttackId != 0 ) {
            // A nonzero specialAttackId takes the special-action path; zero takes the combo path
            // for this stand kind.
            SpecialAttack();
        }
        else {
            if (standType == (int)StandType.StandTypeLong)
            {
                LongAttack();
            }
            else
            {
                ShortAttack();
            }
        }
        // ed coop
    }

    /// <summary>
    /// 攻撃の開始
    /// </summary>
    public virtual void PlayAttack( CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE ) {
        // Calls for skill types other than NONE are ignored.
        if( skillType != CharacterStateAction.SKILL_TYPE.NONE ) {
            return;
        }

        if( IsStand() == false ) {
            // アピアランスないなら終了
            return;
        }
        // Input during a pending berserker loop is dropped so repeated presses do not pile up.
        if( this.waitPreBerserkerEnd == true ) {
            // プロジェルタイルとかが出終わるまでは何もしない（連打とかであふれるから）
            return;
        }

        int specialActionDataIndex = GetCurrentSpecialActionDataIndex();
        // Instead of attacking now, Update starts the loop once the previous clip ends.
        if( IsWaitBerserkerLoop( specialActionDataIndex ) == true ) {
            this.waitPreBerserkerEnd = true;
            return;
        }
        // Overwritten even when invalid, so later checks see that no special action is running.
        this.nowSpecialAttack = specialActionDataIndex;
        if( this.nowSpecialAttack != INVALID_SP_ACTION_DATA ) {
            //特殊行動
            if( bulletControllerOne != null || bulletControllerTwo != null ) {
                // A running volley is cut off before the special action fires, and -1 skips the
                // long-range cooldown.
                BulletBurst();
                // 弾を切り替える前にバーストして終わり
                this.bulletIntervalTime = -1;
            }
            SpecialAttack();
        }
        else
        {
			// Long stand: input is ignored while a volley is still firing or while its cooldown
			// runs.
			if (standType == (int)StandType.StandTypeLong)
			{
				//飛び道具殴り
				if (this.attackFlag == true && isWaitBullet() == true)
				{
					return;
				}
				if (isWaitBullet() == false && bulletIntervalTime > 0)
				{
					return;
				}
				LongAttack();
			}
			else {
				//突進殴り
				//真空刃発射
				if (bulletControllerOne != null || bulletControllerTwo != null)
				{
					// Short stand in link mode ends the previous stroke at once and fires the
					// next; without link mode the new input is ignored until the bullets are gone.
					if (isLinkCombo == true)
					{
						BulletBurst();
						// 弾を切り替える前にバーストして終わり
						this.bulletIntervalTime = -1;
						this.attackFlag = false;
					}
					else
					{
						return;
					}
				}
				if (attackFlag == true)
				{
					if (isLinkCombo == true)
					{
						this.attackFlag = false;
					}
					else
					{
						return;
					}
				}
				// Reached only once no earlier stroke blocks the new one.
				ShortAttack();
			}
		}
	}

	private void ShortAttack() {

        // In link mode the stroke follows the owner's normal-attack skill index minus one, e.g.
        // index 3 gives stroke 2; -1 (not a normal attack) gives 0.
        if( isLinkCombo == true && owner != null ) {
            int combo_num = owner.GetNormalAttackSkillIndex( owner.GetCurrentSkillId() );
            if( combo_num == -1 ) {
                nowCombo = 0;
            }
            else {
                nowCombo = combo_num - 1;
            }
        }
        // Wraps past the last stroke of the group; with maxComboNum 0 this is always 0.
        if( nowCombo >= maxComboNum ) {
            nowCombo = 0;
        }

        // A berserker first stroke replaces the normal one.
        if( IsBerserkerCombo() == true ) {
            this.Attack( nowCombo, 0, GetAnimClipName( AnimClipType.Combo ), this.berserkerAttackData );
        }
        else {
            this.Attack( nowCombo, 0, GetAnimClipName( AnimClipType.Combo ), this.attackData[nowComboIndex] );
        }

        // Raised after firing, which IsStandAttack relies on when it looks back one stroke.
        nowCombo++;
    }

    protected bool IsBerserkerCombo() {
        // Only the first stroke, with berserker data present, for a Player who is berserker and
        // holding a berserker weapon.
        if( nowCombo != 0 || owner == null || berserkerAttackData == null ) {
            return false;
        }

        Player playerOwner = ( owner as Player );
        if( playerOwner == null ) {
            // 2015/12/9 クラッシュログ対応
            return false;
        }

        if( playerOwner.IsBerserker() == false ) {
            return false;
        }

        if( playerOwner.IsHoldingWeaponBerserker() == false ) {
            return false;
        }

        return true;
    }

    
    private void SpecialAttack() {
        if( owner == null ) {
            return;
        }

        Player playerOwner = ( owner as Player );
        if( playerOwner == null ) {
            return;
        }

        // No skill for this special action on the player means nothing fires.
        int skill_id = playerOwner.GetAttackSkillId( Refer.ActionType.SpecialAttack, specialActionData[this.nowSpecialAttack].specialActionIndex );
        if( skill_id == -1 ) {
            return;
        }
        this.Attack( nowCombo, nowSpecialAttack, GetAnimClipName( AnimClipType.SpecialAction ), specialActionData[nowSpecialAttack] );
    }

    /// <summary>
    /// 攻撃する技の発射
    /// </summary>
    private void Attack(int comboNo, int specialAttackId, string animClipStr, AttackData atkData) {
        // Bullet burst speed and motion speed both follow the owner's shadow-clone speed.
        float atkSpeed = owner.ShadowCloneStandSpeed;

        if (atkData.projectileWeaponOne != null) {

            var burretId = atkData.projectileWeaponOne.burretId;
            var attackValue = owner.GetAttackValue(atkData.hitOne);
            // Fired from the ShootPos offset with no speed or rotation of its own, dealing the
            // owner's attack value for that hit.
            bulletControllerOne = owner.Shoot(atkData.hitOne, burretId, 0, 0, null, shootPos.localPosition, attackValue, owner.Hit);
            // When shadow clones are set not to gain SP, hits from this bullet give none.
            if( Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP == false ) {
                bulletControllerOne.attackCollision.isForcedCutSpAdd = true;
            }

            bulletControllerOne.burstSpeed = atkSpeed;
            SetBulletBurstTransform( bulletControllerOne );

            // burstRange holds two packed offsets: X from the part above 1000 and Z from the last
            // three digits, each minus 100 and divided by 10. For 110100: X = (110.1 - 100) / 10 =
            // 1.01, Z = (100 - 100) / 10 = 0. Values below 1000 give X = 0.
            float tmpX = ( bulletControllerOne.weaponData.burstRange < 1000 ) ? 0 : ( (float)bulletControllerOne.weaponData.burstRange / 1000 - 100f ) / 10;
            float tmpZ = ( (float)( bulletControllerOne.weaponData.burstRange % 1000 ) - 100f ) / 10;
            bulletControllerOne.acTransformPosition = new Vector3( tmpX, 0, tmpZ );
        }

        if( atkData.projectileWeaponTwo != null ) {

            var burretId = atkData.projectileWeaponTwo.burretId;
            var attackValue = owner.GetAttackValue(atkData.hitTwo);
            bulletControllerTwo = owner.Shoot(atkData.hitTwo, burretId, 0, 0, null, shootPos.localPosition, attackValue, owner.Hit);
           
            if( Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP == false ) {
                bulletControllerTwo.attackCollision.isForcedCutSpAdd = true;
            }

            bulletControllerTwo.burstSpeed = atkSpeed;
            SetBulletBurstTransform( bulletControllerTwo );

            float tmpX = (bulletControllerTwo.weaponData.burstRange < 1000) ? 0 : ((float)bulletControllerTwo.weaponData.burstRange / 1000 - 100f) / 10;
            float tmpZ = ((float)(bulletControllerTwo.weaponData.burstRange % 1000) - 100f) / 10;
            bulletControllerTwo.acTransformPosition = new Vector3(tmpX, 0, tmpZ);
        }

        // Only the original owner reports the attack in co-op, with the stroke number and special
        // index used.
        if( CoopManager.IsSynchronize == true &&
            this.owner.IsOriginal == true ) {
            // 攻撃されたことを送信
            //--[[サーバ連携]]--
            var sendData = new Coop_Model_ShadowCloneStandCrush();

            sendData.bodyId = this.id;
            sendData.type = Coop_Model_ShadowCloneStandCrush.Type.Attack;
            // サーバ連携（サーバへ送る前に）
            sendData.comboNum = comboNo;
            sendData.specialAttackId = specialAttackId;
            // オブジェクトID
            sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( owner );

            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneStandCrush>( sendData );
            //---------------------
        }

        // Link mode plays the clip directly; otherwise it cross-fades in.
        SetStandMotionSpeed( atkSpeed );
        if( isLinkCombo == true ) {
            PlayStandAnime( animClipStr );
        }
        else {
            PlayStandAnime( animClipStr, true );
        }
        // Cleared again by Update when the bullets are gone.
        attackFlag = true;
    }

    /// <summary>
    /// バースト発動位置／角度の調整（Characterからオフセットを変更する場合は、こちらでアクセス）
    /// </summary>
    protected virtual void SetBulletBurstTransform( BulletController bc ) {
        // Bursts are placed relative to the owner using the stand's local offset, with no extra
        // rotation.
        bc.burstTransformParent = owner.myTransform;
        bc.burstTransformPosition = standEffectController.transform.localPosition;
        bc.burstTransformRotationOffset = Quaternion.identity;
    }

    /// <summary>
    /// ガードアニメーションの再生
    /// </summary>
    public virtual void PlayGuard( int clipId = 0, bool isSkill = false ) {
        // clipId is a raw position in animationClips; positions the stand does not have are
        // ignored.
        if( IsStand() == false ) { return; }
        // アニメーションとして登録されてなければ飛ばす（２Ｄデータは存在する）
        if( this.animationClips == null ) {
            return;
        }
        if( this.animationClips.Length <= clipId ) {
            return;
        }

        // st coop
        // ガードしたことを送信
        if( CoopManager.IsSynchronize == true && this.owner.IsOriginal == true ) {
            //--[[サーバ連携]]--
            var sendData = new Coop_Model_ShadowCloneStandCrush();
            sendData.bodyId = this.id;
            sendData.type = Coop_Model_ShadowCloneStandCrush.Type.Guard;
            // サーバ連携（サーバへ送る前に）
            sendData.comboNum = 0;
            sendData.specialAttackId = 0;
            // The guard clip position is sent so other clients play the same guard.
            sendData.guardMotionId = clipId;
            // オブジェクトID
            sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( owner );

            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneStandCrush>( sendData );
            //---------------------
        }
        //ed coop
        Guard( this.animationClips[clipId], isSkill );
    }

    private void Guard(string animClipStr, bool isSkill = false) {
        // Guards follow the owner's attack speed, except skill guards, which run at 1.0.
        float atkSpeed = owner.AttackSpeedRate;

        // 必殺時のガードモーションは等速再生する
        if( isSkill == true ) {
            atkSpeed = 1.0f;
        }

        SetStandMotionSpeed(atkSpeed);
        if( isLinkCombo == true ) {
            PlayStandAnime( animClipStr );
        }
        else {
            PlayStandAnime( animClipStr, true );
        }
    }

    // アニメーションの再生
    protected void PlayStandAnime( string nextPlayAnimClipName, bool isCrossFade = false ) {

        // Empty or null names come from failed clip lookups and are ignored.
        if( string.IsNullOrEmpty( nextPlayAnimClipName ) == true ) {
            return;
        }

        // In link mode, asking for the current or fading clip stops the stand's animation first so
        // the clip plays again from its start.
        if( isLinkCombo == true ) {
            if( nowPlayAnimClipName == nextPlayAnimClipName || nowFadeAnimClipName == nextPlayAnimClipName ) {
                standAnimation.Stop();
            }
        }

        // During a cross-fade the clip being faded out is remembered so a repeat request for it is
        // caught above.
        if( isCrossFade ) {
            standAnimation.CrossFade( nextPlayAnimClipName );
            nowFadeAnimClipName = nowPlayAnimClipName;
        }
        else {
            standAnimation.Play( nextPlayAnimClipName );
            nowFadeAnimClipName = string.Empty;
        }
        nowPlayAnimClipName = nextPlayAnimClipName;
    }

    // 始めアニメーションとのクロスフェードを考慮するためのStringフィールド
    protected string nowFadeAnimClipName = string.Empty;
    /// <summary>
    /// Name of the clip last started, compared against by the link-mode restart check.
    /// </summary>
    protected string nowPlayAnimClipName = string.Empty;

    /// <summary>
    /// 遠隔影分身の攻撃
    /// </summary>
    protected virtual void LongAttack() {
        // Same wrap rule as short strokes.
        if( nowCombo >= maxComboNum ) {
            nowCombo = 0;
        }

        float atkSpeed = owner.ShadowCloneStandSpeed;

        // Drops any unfired bullets of the previous volley and resets the cooldown to 0 before
        // queuing new ones.
        BulletBurst();

        AttackData atkData = this.attackData[this.nowComboIndex];

        // Each bullet's wait time is queued in order, so wait entry i matches Bullets[i] when
        // UpdateLongAttack fires it.
        if( atkData.projectileWeaponOne != null && atkData.projectileWeaponOne.Bullets.Count > 0 ) {
            foreach( var bullet in atkData.projectileWeaponOne.Bullets ) {
                bulletWaitOneList.Add( bullet.WaitTime );
                // The cooldown is the longest interval of any bullet; e.g. intervals 0.3 and 0.8
                // give 0.8.
                if( bullet.Interval > bulletIntervalTime ) {
                    bulletIntervalTime = bullet.Interval;
                }
            }
        }
        if( atkData.projectileWeaponTwo != null && atkData.projectileWeaponTwo.Bullets.Count > 0 ) {
            foreach( var bullet in atkData.projectileWeaponTwo.Bullets ) {
                bulletWaitTwoList.Add( bullet.WaitTime );
                if( bullet.Interval > bulletIntervalTime ) {
                    bulletIntervalTime = bullet.Interval;
                }
            }
        }

        // nowCombo is sent before it is raised, because UpdateLongAttack raises it only after the
        // whole volley has fired.
        if( CoopManager.IsSynchronize == true &&
            this.owner.IsOriginal == true ) {
            // 攻撃されたことを送信
            //--[[サーバ連携]]--
            var sendData = new Coop_Model_ShadowCloneStandCrush();
            sendData.bodyId = this.id;
            sendData.type = Coop_Model_ShadowCloneStandCrush.Type.Attack;
            // サーバ連携（サーバへ送る前に）
            sendData.comboNum = this.nowCombo;
            sendData.specialAttackId = 0;
            // オブジェクトID
            sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( owner );

            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneStandCrush>( sendData );
            //---------------------
        }

        SetStandMotionSpeed(atkSpeed);
        if( isLinkCombo == true ) {
            PlayStandAnime( GetAnimClipName( AnimClipType.Combo ) );
        }
        else {
            PlayStandAnime( GetAnimClipName( AnimClipType.Combo ), true );
        }
        // Update now runs UpdateLongAttack each frame until the waits are done.
        attackFlag = true;
    }

    /// <summary>
    /// 影分身遠隔攻撃の毎フレームの更新
    /// </summary>
    protected virtual void UpdateLongAttack()
    {
        if (isWaitBullet() == false)
        {
            return;
        }

        var state = owner.StateContext.CurrentState;
        // A warp cancels the volley outright.
        if (state is CharacterStateWarp)
        {
            BulletCancel();

            return;
        }

        bool isEnd = true;
        for (int i = 0; i < bulletWaitOneList.Count; i++)
        {
            // Entries already below zero have fired and are skipped.
            if (bulletWaitOneList[i] >= 0)
            {
                // E.g. a wait of 0.2 at speed 1.5 with 0.1 per frame drops to 0.05, then to -0.1,
                // so the bullet fires on the second frame.
                bulletWaitOneList[i] -= Singleton<TimeManager>.I.DeltaTime3D * standSpeed;
                if (bulletWaitOneList[i] < 0)
                {
                    AttackData atkData = this.attackData[this.nowComboIndex];

                    var burretId = atkData.projectileWeaponOne.burretId;
                    var attackValue = owner.GetAttackValue(atkData.hitOne);
                    // Uses this bullet's own speed, rotation and offset from ShootPos.
                    var bulletData = atkData.projectileWeaponOne.Bullets[i];
                    var bulletController = owner.Shoot(atkData.hitOne, burretId, bulletData.Speed, bulletData.Rotate,
                                                       null, shootPos.localPosition + bulletData.Offset, attackValue,
                                                       owner.Hit);

                    if( Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP == false ) {
                        bulletController.attackCollision.isForcedCutSpAdd = true;
                    }

                    // Only the newest bulletLimitNum bullets are kept; the oldest is burst and
                    // dropped.
                    bulletControllerOneList.Add(bulletController);
                    //20160407追加
                    if (bulletControllerOneList.Count > bulletLimitNum)
                    {
                        BulletController bulletControllerRemove = bulletControllerOneList[0];
                        if (bulletControllerRemove != null)
                        {
                            bulletControllerRemove.Burst();
                        }
                        bulletControllerOneList.RemoveAt(0);
                    }
                }
                else
                {
                    isEnd = false;
                }
            }
        }
        // When weapon one's waits are all used up its list is emptied, which ends isWaitBullet
        // once weapon two's list is empty too.
        if (isEnd == true && bulletWaitOneList.Count > 0)
        {
            bulletWaitOneList.Clear();
        }

        bool isEndTwo = true;
        for (int i = 0; i < bulletWaitTwoList.Count; i++)
        {
            // Weapon two follows the same timing; its bullets also go into bulletControllerOneList
            // and share that cap.
            if (bulletWaitTwoList[i] >= 0)
            {
                isEndTwo = false;
                bulletWaitTwoList[i] -= Singleton<TimeManager>.I.DeltaTime3D * standSpeed;
                if (bulletWaitTwoList[i] < 0)
                {
                    AttackData atkData = this.attackData[this.nowComboIndex];

                    var burretId = atkData.projectileWeaponTwo.burretId;
                    var attackValue = owner.GetAttackValue(atkData.hitTwo);
                    var bulletData = atkData.projectileWeaponTwo.Bullets[i];
                    var bulletController = owner.Shoot(atkData.hitTwo, burretId, bulletData.Speed, bulletData.Rotate,
                                                       null, shootPos.localPosition + bulletData.Offset, attackValue,
                                                       owner.Hit);

                    if( Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP == false ) {
                        bulletController.attackCollision.isForcedCutSpAdd = true;
                    }

                    bulletControllerOneList.Add(bulletController);

                    //20160407追加
                    if (bulletControllerOneList.Count > bulletLimitNum)
                    {
                        BulletController bulletControllerRemove = bulletControllerOneList[0];
                        if (bulletControllerRemove != null)
                        {
                            bulletControllerRemove.Burst();
                        }
                        bulletControllerOneList.RemoveAt(0);
                    }
                }
            }
        }
        if (isEndTwo == true && bulletWaitTwoList.Count > 0)
        {
            bulletWaitTwoList.Clear();
        }

        // The stroke counts as done only when both weapons have fired everything.
        if( isEnd == true ) {
            if( isEndTwo == true ) {
                nowCombo++;
            }

        }
    }

    /// <summary>
    /// 遠隔飛び道具を出している最中であるかどうかの判定
    /// </summary>
    protected virtual bool isWaitBullet()
    {
        // True only for a spawned long stand with bullets still waiting to fire.
        if (standType != (int)StandType.StandTypeLong)
        {
            return false;
        }
        if (IsStand() == false)
        {
            return false;
        }
        if (bulletWaitOneList.Count > 0 || bulletWaitTwoList.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 遠隔攻撃が殴り途中だった場合にすぐに弾を発射する
    /// </summary>
    protected virtual void BulletBurst()
    {
        if (standType != (int)StandType.StandTypeLong)
        {
            return;
        }

        // Unfired bullets are dropped, not fired.
        bulletWaitOneList.Clear();
        bulletWaitTwoList.Clear();

        // With the cooldown at 0, Update's next pass ends it at once.
        bulletIntervalTime = 0;
    }

    /// <summary>
    /// 攻撃してるアニメーションのキャンセル
    /// 殻にこもる中ホバリングする時に呼んでいます
    /// </summary>
    public void BulletCancel()
    {
        if (standType != (int)StandType.StandTypeLong)
        {
            return;
        }

        bulletWaitOneList.Clear();
        bulletWaitTwoList.Clear();

        // Also ends the attack, restarts the combo and returns to idle.
        attackFlag = false;
        nowCombo = 0;
        bulletIntervalTime = 0;
        PlayIdleAnimation();
    }

    /// <summary>
    /// アニメーション速度の設定（プレイヤーアタックと合わせて調整するためのフィールド）
    /// </summary>
    protected void SetStandMotionSpeed(float atkSpeed) {
        // Stored even without an Animation, so the bullet timers still use it.
        this.standSpeed = atkSpeed;
        if( standAnimation == null) {
            return;
        }

		foreach (AnimationState animState in standAnimation)
        {
            animState.speed = standSpeed;
        }
    }

    /// <summary>
    /// スタンド破棄
    /// </summary>
    protected void DestroyStand() {
        // Destroyed through EffectManager while it exists, directly otherwise.
        if (standEffectController != null) {
            if (Singleton<EffectManager>.IsValid()) {
                Singleton<EffectManager>.I.Destroy( standEffectController, true );
            }
            else {
                Destroy(standEffectController.gameObject);
            }
            standEffectController = null;
        }

        // Bullets are removed along with the stand.
        ClearBullet();
    }

    /// <summary>
    /// スタンドが存在するかどうかの判定
    /// </summary>
    /// <returns></returns>
    protected bool IsStand() {
        return ( standEffectController != null );
    }

    /// <summary>
    /// checkflag(enum OptionFlag) を含んでいるかどうかを判定する
    /// </summary>
    protected bool IsEnableOption( OptionFlag checkflag, int flag ) {
        // -1 means no options. For the BerserkerCombo flag used here, the result is whether bit
        // 0x01 is set, e.g. 5 gives true and 4 gives false.
        if( flag == (int)OptionFlag.Invalid ) {
            return false;
        }
        return ( flag & (int)checkflag ) == (int)OptionFlag.BerserkerCombo;
    }

    /// <summary>
    /// Bulletのクリア
    /// </summary>
    private void ClearBullet() {
        // Removes the short-range bullets and every long-range bullet, then forgets all
        // references.
        if (bulletControllerOne != null) {
            bulletControllerOne.RemoveBullet();
            bulletControllerOne = null;
        }
        if (bulletControllerTwo != null) {
            bulletControllerTwo.RemoveBullet();
            bulletControllerTwo = null;
        }
        foreach( var bulletcontroller in bulletControllerOneList) {
            if( bulletcontroller != null ) {
                bulletcontroller.RemoveBullet();
            }
        }
        bulletControllerOneList.Clear();
    }

    /// <summary>
    /// アニメクリップのインデックス番号を設定
    /// </summary>
    /// <param name="index"></param>
    public void SetAnimationTypeIndex( int index ) {
        // Indexes past the decoded groups and repeats of the current index are ignored.
        if( index >= this.lstMaxComboNum.Count ) {
            return;
        }
        if( this.animationTypeIndex == index ) {
            return;
        }

        // Changing groups restarts the combo, drops pending bullets, forces idle and ends the
        // attack.
        this.animationTypeIndex = index;
        this.nowCombo = 0;
        this.BulletBurst();
        this.ForcePlayIdleAnimation();
        // Set after BulletBurst, which leaves it at 0, so the long-range cooldown is skipped.
        this.bulletIntervalTime = -1.0f;
        this.attackFlag = false;

        this.ClearBullet();
    }

    /// <summary>
    /// アニメーションが終了しているかどうかの確認
    /// </summary>
    /// <param name="index">アニメーション名のインデックス番号</param>
    /// <returns></returns>
    public bool IsAnimationPlaying(int index, string clipName = "") {
        // True only while the chosen clip is playing and has not passed normalizedTime 1.0;
        // missing data gives false.
        if( this.animationClips == null || standAnimation == null ) {
            return false;
        }
        if (this.animationClips.Length <= index) {
            return false;
        }
        // A clipName the stand has overrides the index.
        if (string.IsNullOrEmpty(clipName) == false && standAnimation[clipName] != null)
        {
            if( standAnimation.IsPlaying( clipName ) == false ) {
                return false;
            }
            return ( standAnimation[clipName].normalizedTime < CheckFinishTime );
        }

        if( standAnimation.IsPlaying( this.animationClips[index] ) == false ) {
            return false;
        }

        return ( standAnimation[this.animationClips[index]].normalizedTime < CheckFinishTime );
    }

    public bool IsWaitBerserkerLoop( int currentSpecialActionDataIndex ) {

        // Both the requested and the current special action must be valid, and the requested one
        // must be a berserker loop.
        if( currentSpecialActionDataIndex == INVALID_SP_ACTION_DATA || nowSpecialAttack == INVALID_SP_ACTION_DATA ) {
            return false;
        }
        if( IsBerserkerLoopAction( currentSpecialActionDataIndex ) == false ) {
            return false;
        }

        // If the next entry after the current one is also a loop while the current clip still
        // plays, wait for it to end.
        if( IsBerserkerLoopAction( nowSpecialAttack + 1 ) == true && IsAnimationPlaying((int)GetSpecialActionAnimClipIndex(specialActionData[this.nowSpecialAttack].specialActionIndex)) == true ) {
            return true;
        }

        // A loop whose bullets are still alive also waits.
        if( IsBerserkerLoopAction( nowSpecialAttack ) == true ) {
            if( bulletControllerOne != null || bulletControllerTwo != null ) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 影分身をキャラクターの位置に合わせて移動させる。（暫定時の、開始地点からランドワープ地点へワープ。登場後はコンポーネントを利用）
    /// </summary>
    public virtual void WarpToTransform( Transform tns ) {
        // Moves only the stand effect, not the owner.
        if( IsStand() == false ) { return; }

        standEffectController.myTransform.position = tns.position;
        standEffectController.myTransform.rotation = tns.rotation;
    }

    /// <summary>
    /// Left at -1 unless Setup reads a positive elemAtk.
    /// </summary>
    protected float targetSqrDist = -1.0f;

    public bool IsChargeAtUserController() {
        // The owner's UserController is looked up once and cached; for non-user owners the lookup
        // repeats and the result is false.
        if( this.userController == null ) {
            this.userController = owner.controller as UserController;
        }
        if( this.userController == null ) {
            return false;
        }
        if( this.userController.IsCharge() == true ) {
            return true;
        }

        return false;
    }
}
