/*
 * Carries the user profile together with many game tuning values, plus helpers for showing the
 * user's name. The static GetMaskedName, the Param method of the same name and IsModiedName all
 * compare against SYS_DEFAULT_NAME. Field initializers give each setting its starting value. The
 * Param constructor fills comboCharge with eleven default entries and justTouchLimit with nine
 * timings. The classes after Param are the element types of its lists, and
 * MentalUpsageJobData.DeepCopy clones one combo-charge job entry without sharing its lists.
 */
using System;
using System.Collections.Generic;

public class UserInfoModel : BaseModel
{
	/// <summary>
	/// Matched by exact string equality in GetMaskedName and IsModiedName; any other name,
	/// including an empty one, counts as user-chosen.
	/// </summary>
	public const string SYS_DEFAULT_NAME = "/brarovik_wcat";

    /// <summary>
    /// Separate request body, with its own URL, for submitting an invite code; it is unrelated to
    /// the info URL below.
    /// </summary>
    public class RequestInputInviteCode
    {
        public static string URL = "ajax/user/inputinvitecode";
        public string       inviteCode;
    }

    public static string URL = "ajax/user/info";

    public Param result = new Param();

    /// <summary>
    /// Returns aName unchanged unless it equals SYS_DEFAULT_NAME, in which case it returns the
    /// MessageManager text for the default-name key. A null aName differs from the constant, so it
    /// comes back as null.
    /// </summary>
    public static string GetMaskedName(string aName)
    {
        if (aName != UserInfoModel.SYS_DEFAULT_NAME)
            return aName;
        return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_DEFAULT_0);
    }

    // リクエストパラメータ
    [Serializable]
    public class Param
    {
        public List<float>  hitsDownRate;

        /// <summary>
        /// These read-only properties alias the short-named fields cht, coc, cdc, cor and cdr
        /// declared below. They return the same objects, so a change made through either name is
        /// seen through both.
        /// </summary>
        public List<int>  criticalHitThresholds
        {
            get { return cht; }
        }

        public List<float>  criticalOccurrenceCoefficients
        {
            get { return coc; }
        }

        public List<float>  criticalDamageCoefficients
        {
            get { return cdc; }
        }

        public CriticalRange criticalOccurrenceRange
        {
            get { return cor; }
        }

        public CriticalRange criticalDamageUpRange
        {
            get { return cdr; }
        }

		public int			id;
		public string		name = string.Empty;			// 名前
		public string		comment = string.Empty;			// ひとこと
		public string		lastLogin = string.Empty;		// 最終ログイン日

        /// <summary>
        /// Stored as int and read and written through IsParentPassSet below.
        /// </summary>
        public int          isParentPassSet;            // 保護者パスの設定有無
        public int          isStopperSet;               // ストッパーの設定有無

        public bool         isAdvancedUser;

        public bool         isAdvancedUserGoogle;
        public bool         isSetGooglePassword;        // Googleログインでパスワードを保持しているか
        public string       advancedUserMail;           // 引継ぎ設定で設定したメールアドレス

		public string		inviteCode = string.Empty;		// あなたの招待コード
		public bool			inputInviteFlag;				// コード入力フラグ
		public bool			codeDispFlag = true;			// コード表示フラグ

		public bool			communityFlag;					// 全世界共通掲示板フラグ ON?OFF?
		public bool			isLowMultiModeOpen = true;		// おひとりさまマルチ許可フラグ

		public string       birthday = string.Empty;       // 誕生日（YYYY-MM-DD）
		public bool         isRodSpecialAction;				//Userパラメータ[一定時間気にならなかった]ステータス影響の有無
		public bool         isRodSpecialAction2;			//Userパラメータ[一定時間気になった]ステータス影響の有無
		public bool         isRodSpecialAction3;			//Userパラメータ[一定時間気にならなかった]個別異常判定主導権の有無
        public bool         lancerImproveOpen;              // ランサー改善バランス調整
        public bool         axeImproveOpen;                 // アックス改善バランス調整
        public bool         isNewHitSpecification;

        public List<int>  cht = new List<int>();            // クリティカル発生率の閾値
        public List<float>  coc = new List<float>();        // クリティカル発生率の係数
        public List<float>  cdc = new List<float>();        // クリティカルダメージ率の係数

        public CriticalRange cor = new CriticalRange();    // クリティカル発生率の乗算係数有効値
        public CriticalRange cdr = new CriticalRange();    // クリティカルダメージ率の乗算係数有効値
        /// <summary>
        /// These five caps start at 999 and the element cut cap below at 0.5. AdvancedJobCalcInfo
        /// keeps its own attack cap, which starts at 8.
        /// </summary>
        public float    atkRateLimit = 999;                 // 攻撃力倍率上限値
        public float    defRateLimit = 999;                 // 防御力倍率上限値
        public float    hitRateLimit = 999;                 // 命中率倍率上限値
        public float    atkSpdRateLimit = 999;              // 攻撃速度倍率上限値
        public float    movSpdRateLimit = 999;              // 移動速度倍率上限値

        public float    elemDmgCutRateLimit = 0.5f;         // 属性ダメージカット上限値
        public bool     isCardChangeOpen;                   // 武器カード入れ替え機能の実装状況
		public bool		isCalcGoldSoulUpLeaderSkillByServer = true; // ゴールドソウルアップのリーダースキル判定をサーバサイドで行うか true:する false:しない
        public float    orbMoveSpeed;                       // オーブ移動速度
        public bool     isTouchableFlag = true;             // 画面タッチ判定機能実装状況

        public bool     isLeaderSkillIdChangeDecision;      // リーダースキルボードの決定状況
        public int      maxGold = 99999999;                 // ゴールドストレージ数

        public int      openExBoard;                        // ラスボスLEE報酬ボード

        public int      isAddStatusKeepBuilding = 1;        // ステータスアップが拠点で開催されるか（0:開催されない 1:開催される）

		public int      openEmblemFlag;                     // 紋章実装状況

		public bool     IsIOSPreload = true;                // プリロードが有効か

		public bool		IsIgnoreLoadSeError   = false;                // すべてのSE読み込み失敗を、Retryエラーにせずスキップするか

        public int      LoadSeParalleNum      = 20;           // 同時にロードするSEの数
        public int      LoadEffectParalleNum  = 10;           // 同時にロードするエフェクトの数

		public bool     IsAbsoluteBossHit   = true;			// ボスの、リトマ部位以外へのヒット判定を真正面のみにするか

		public bool		IsBehigonSeLoad          = true;	// ベヒーガン戦で必要なSEをロードさせるか
		public bool		IsCheckNogateAttack      = true;    // 全体回避発動効果が有効な腹の攻撃かボスタイプにより判定

        public float    slowThinkDelayTime;                 // 自動遅延開始を開始するまでの時間
        /// <summary>
        /// Only a strictly positive delay enables it; zero or a negative value reads as off.
        /// </summary>
        public bool     IsActiveSlowThinkDelay { get { return slowThinkDelayTime > 0; } }    // 自動遅延が有効かどうか

        public int      gaugeSkillMaxVal   = 1000;          // ゲージ技ゲージマックス値
        public float    gaugeSkillTime     = 12f;           // ゲージ技SE再生時間

        public float    coopQTECommandRequireNumRate = 0.8f;// 命中率から必要入力回数への変換値
        public string   emblemAsset = string.Empty;

        public bool isMA = true;
        // 無属性弱点はここで初期化しておく
        // jsonが間違っているときに全属性弱点になるとマズいので
        public List<int> weakStat1 = new List<int> { 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, };		// 属性弱点値1
        public List<int> weakStat2 = new List<int> { 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, };			// 属性弱点値2
        /// <summary>
        /// The debuff weakness defaults follow the same pattern as the element lists above: every
        /// entry is 100 in the first list and 30 in the second.
        /// </summary>
        public List<int> weakDebuffStat1 = new List<int> { 100, 100, 100, 100, 100, 100, 100, 100 };                    // 状態異常弱点値1
        public List<int> weakDebuffStat2 = new List<int> { 30, 30, 30, 30, 30, 30, 30, 30 };				 // 状態異常弱点値2

        /// <summary>
        /// BadstatusGainDownRatio and DebuffStatusGainDownRatio start every factor at 1, while
        /// BadstatusDamageUp starts its factors at 0.
        /// </summary>
        public BadstatusGainDownRatio   badstatusGainDownRatio = new BadstatusGainDownRatio();
        public BadstatusDamageUp badstatusDamageUp = new BadstatusDamageUp();
        public DebuffStatusGainDownRatio                debuffStatusGainDownRatio = new DebuffStatusGainDownRatio();
        public int      allStatusDownHoarding = 3000;       // ステータスダウンの効果が乗ることになる値
        public int      decoyPlacementMax = 1;                  // おとり設置可能数
        public int      killBuffCountMax = 30;                  // キル時のバフ上昇回数
		public int		defaultArcherChargeLimit = 3;			// アーチャーの溜め段数のデフォルト値
		public bool		isRodDisplayRaysGauge = true;			// 腹・羽のレイズゲージ表示実装フラグ
        public int      isShadowCloneGainSP = 1;                // シャドウクローンがSP吸収を行うかどうか
        /// <summary>
        /// Any nonzero int reads true. The field starts at 1, so this is on unless it is set to 0.
        /// </summary>
        public bool IsShadowCloneGainSP
        {
            get { return isShadowCloneGainSP == 0 ? false : true; }
        }

        public bool     isGloveSpecialAction2;
        public int      rollingToExtinguish;
        public bool     isDisable;

        /// <summary>
        /// Unlike advancedJobCalcInfoByJob further down, this nested settings object has no
        /// initializer and starts null.
        /// </summary>
        public AdvancedJobCalcInfo advancedJobCalcInfo;
        public List<BurstPassiveParam> swordBurstDrivePs = new List<BurstPassiveParam>();
        public List<RejectBurstParam.PhaseParam> rejectBurstInitParam = new List<RejectBurstParam.PhaseParam>();
        public List<float> sensorRadius = new List<float>() { 4f, 4f, 4f, 4f, 6f, 6f, 4f, 4f, 4f };   // 基準索敵範囲
        public List<float> walkSpeed = new List<float>();                                              // モーションの歩きの基準移動量
        public List<float> runSpeed = new List<float>();                                               // モーションの走りの基準移動量
        public List<AttackCancelTimes> pmct = new List<AttackCancelTimes>();                           // コンボキャンセルのモーション一覧の秒数
        public List<AttackCancelTimes> expmct = new List<AttackCancelTimes>();                         // コンボキャンセルの追加攻撃モーション一覧の秒数
        public List<ComboUpAfterSpecialAttack> comboUpAfterSpecialAttack = new List<ComboUpAfterSpecialAttack>();
        public List<int> skillWithDrawingPunicon = new List<int>();
        public List<damageCutRateDuringSpecifiedSkill> damageCutRateDuringSpecifiedSkill = new List<damageCutRateDuringSpecifiedSkill>();
		public float	chargeParryTime = 0.12f;				// チャージパリィ化時（中距離）に必要な硬直値
        public float    chargeJustGurdTime = 0.12f;             // チャージパリィ化時に必要な硬直値
		public float	parryTime = 0.5f;						// パリィ化時（中距離）に必要な硬直値
        public float    justGurdTime = 0.5f;                    // ジャストガード化時に必要な硬直値
        public float justGurdSprRatio = 0.2f;                   // ジャストガードによるスタミナ消費量の乗算係数
        public float parrySprRatio = 0.2f;                      // パリィによるスタミナ消費量の乗算係数
        public float    shieldCutRatio = 0.8f;                  // シールドによるダメージ軽減率
        public float    shieldRecoverRate = 0.033333335f;

		public float	orchestraTimeMax = 60.0f;				// オーケストラ武器による被ダメ効果が発生してからの最大持続時間
        public float orchestraPointMax = 100.0f;               // オーケストラ武器での被ダメ判定勝負ポイント
        public float orchestraUpRateMax = 0.5f;                // オーケストラ武器での被ダメ判定時に与ダメ値に乗る上昇率倍率
        public float orchestraCutRateMax = 0.2f;               // オーケストラ武器での被ダメ判定時に受ダメ値に乗るカット率倍率
        public List<XorInt>  sprCap = new List<XorInt>();                        // SPの最大値

        public float    bulletColliderSizeY = 5.0f;             // 弾丸のY軸側コライダーのサイズ
        public float    boomerangRemoveDistance = 0.3f;         // ブーメランを親プレイヤーにおさめるときの、削除判定する距離の割合
        public float    boomerangAttenuation = 0.2f;            // ブーメランの距離補正減退率

        public float    pumpkinBombHealDisableTime = 2;         // カボチャ爆弾回復無効時間
        public int      pumpkinBombHealMax = 1;                 // カボチャ爆弾による回復効果の上限値

		/// <summary>
		/// Only the exact value 1 counts as open, as with IsOpenExBoard below; any other int,
		/// including 2, reads false.
		/// </summary>
		public bool IsOpenEmblemFlag
		{
			get { return openEmblemFlag == 1; }
		}

		public bool	IsOpenExBoard
        {
            get { return openExBoard == 1; }
        }

        /// <summary>
        /// A bool view of isParentPassSet: reading accepts any nonzero int and writing stores 1 or
        /// 0, so a stored 2 reads true and becomes 1 after a round trip.
        /// </summary>
        public bool IsParentPassSet
        {
            get { return isParentPassSet != 0; }
            set { isParentPassSet = value ? 1 : 0; }
        }

        /// <summary>
        /// Same conversion as IsParentPassSet, applied to isStopperSet.
        /// </summary>
        public bool IsStopperSet
        {
            get { return isStopperSet != 0; }
            set { isStopperSet = value ? 1 : 0; }
        }

        /// <summary>
        /// True when either the standard flag or the Google flag is set.
        /// </summary>
        public bool IsAdvanced
        {
            get { return isAdvancedUser || isAdvancedUserGoogle; }
        }

        /// <summary>
        /// True for any name other than SYS_DEFAULT_NAME, so GetMaskedName returns name unchanged
        /// exactly when this is true.
        /// </summary>
        public bool IsModiedName
        {
            get { return name != SYS_DEFAULT_NAME; }
        }

        /// <summary>
        /// Stricter than IsParentPassSet: only exactly 1 reads true, and writing stores 1 or 0.
        /// </summary>
        public bool IsAddStatusKeepBuilding
        {
            get { return isAddStatusKeepBuilding == 1; }
            set { isAddStatusKeepBuilding = value ? 1 : 0; }
        }

        /// <summary>
        /// The instance form of the static GetMaskedName, applied to this user's name.
        /// </summary>
        public string GetMaskedName()
        {
            return UserInfoModel.GetMaskedName(name);
        }

		/// <summary>
		/// Returns a copy with ASCII square brackets replaced by full-width ones and leaves the
		/// name field untouched. name must not be null, or the first Replace throws.
		/// </summary>
		public string GetSanitizedName()
		{
			var name = this.name;
			name = name.Replace("[", "［");
			name = name.Replace("]", "］");
			return name;
		}

        /// <summary>
        /// One factor per bad status, each starting at 1.
        /// </summary>
        public class BadstatusGainDownRatio
        {
            public float flame = 1f;
            public float slow = 1f;
            public float shock = 1f;
            public float sleep =1f;
            public float poison = 1f;
            public float superiorpoison = 1f;
            public float dark = 1f;
            public float freeze = 1f;
            public float faint = 1f;
            public float knockback = 1f;
            public float sppoison = 1f;
            public float confusion = 1f;
            public float devilFreeze = 1f;
            public float chocolateCovered = 1f;
            public float hpSpControl = 1f;
            public float infect = 1f;
            public float stickiness = 1f;
            public float superiorsleep = 1f;
            public float dontMove = 1f;
            public float superiorflame = 1f;
            public float lockOn = 1f;
            public float dominant = 1f;
        }

        public class BadstatusDamageUp
        {
            public float freeze = 0f;
            public float sleep = 0f;
            public float stickiness = 0f;
        }

        public class DebuffStatusGainDownRatio
        {
            public float atkDown = 1f;
            public float defDown = 1f;
            public float allElementDown = 1f;
            public float sprDown = 1f;
            public float allStatusDown = 1f;
            public float paramDown = 1f;
            //回復ブロック
            public float healEnhanceBlock = 1f;
            public float weakBlockDown = 1f;
        }

        /// <summary>
        /// Starts with damage, element and SP rates of 100 and an attack cap of 8, which is
        /// separate from Param.atkRateLimit.
        /// </summary>
        public class AdvancedJobCalcInfo
        {
            public int  damageRate = 100;              // ダメージ倍率初期値
            public int  elementDamageRate = 100;       // 属性ダメージ倍率初期値
            public int  spRate = 100;                  // SP倍率初期値
            public float atkRateLimit = 8f;            // 攻撃力倍率上限値
        }

        // タプルをそのまま InvokeMethod の引数として渡せないため
        public class BurstPassiveParam
        {
            public int num2;
            public int num3;
            public int num4;
            public int num5;
            public int num6;
        }

	/// <summary>
	/// Per-job guard settings, created up front by advancedJobCalcInfoByJob below. Many defaults
	/// repeat across the sword guard and both alg guard levels: 0.95 cut ratios, 27 vital rate, 5
	/// burst gain and a 0.18 charge time.
	/// </summary>
	public class AdvancedJobCalcInfoByJob
	{
		public float swordGuardChargeTime = 0.18f; // 剣用ガードのチャージ時間
		public float swordGuardBreakTimeMax = 30.0f;
		public float swordGuardCutRatio = 0.95f;
		public float swordGuardElementCutRatio = 0.95f;
		public float swordGuardVitalRate = 27.0f; // 剣用ガードの体力消費量減少
		public float swordGuardVitalAdd = 0f; // 剣用ガードの体力消費量減少用加算値
		public float swordGuardRecoverRate = 0.05f; // 剣用ガードのゲージ自動回復量
		public float swordGuardBurstUpValue = 5.0f; // 剣用ガードのバースト増加量

		public float burstDriveSpecialAttackActionUpRate = 0.2f; // 武器毎のバーストドライブスペシャル行動値上昇倍率

		public int algNeedJustGuardCountForGuardLvUp = 2; // Lv1ガードかLv2ガードにレベルアップするのに必要なジャストガード回数

		public float algComboChargeTime = 0.18f; // 勇神コンボによる回避時間
		public float algChargeTime = 0.18f; // Lv1ガードの回避時間
		public float algVitalAddLv1 = 0f; // Lv1ガード用体力加算値
		public float algVitalAddLv2 = 0f; // Lv2ガード用体力加算値
		public float algRecoverRate = 0.05f; // 勇神がジャストガードして判定受けた後のゲージ上昇量

		public float algGuardRad = 100f; // 勇神ガードの有効判定角度
		public float algJustGuardBurstUpValue = 10.0f; // ジャストガード時のバースト増加量
		public float algJustGuardSPUpValue = 10.0f; // ジャストガード時のSP増加量

		public float algCutRatioLv1 = 0.95f; // Lv1ガードのダメージカット率
		public float algElementCutRatioLv1 = 0.95f; // Lv1ガードの属性ダメージカット率
		public float algVitalRateLv1 = 27.0f; // Lv1ガードの体力消費量減少
		public float algBurstUpValueLv1 = 5.0f; // Lv1ガードのゲージ増加値
		public float algSPUpValueLv1 = 5.0f; // Lv1ガードのSP増加値

		public float algCutRatioLv2 = 0.95f; // Lv2ガードの武器ダメージカット率
		public float algCutRatioOtherLv2 = 0.95f; // Lv2ガードのそれ以外ダメージカット率
		public float algElementCutRatioLv2 = 0.95f; // Lv2ガードの武器の属性ダメージカット率
		public float algElementCutRatioOtherLv2 = 0.95f; // Lv2ガードのそれ以外属性ダメージカット率
		public float algVitalRateLv2 = 27.0f; // Lv2ガードの体力消費量減少
		public float algBurstUpValueLv2 = 5.0f; // Lv2ガードのゲージ増加値
		public float algSPUpValueLv2 = 5.0f; // Lv2ガードのSP増加値
	}

		public List<float> justTouchPursuitLimit = new List<float>();				// ロー攻撃のジャストハンマー追感可能時間とオーブ武器ジャストガード追感可能時間
		public List<float> justTouchLimit = new List<float>();				// ジャストハンマーの可能時間制限
		public XorInt   damageLimitNormalToEnemy = 999999999;		// プレイヤーから敵へのダメージ上限値（通常攻撃）
		public XorInt   damageLimitElementalToEnemy = 9999999;		// プレイヤーから敵へのダメージ上限値（属性攻撃）

        public ShiftAttackInfo shiftAttackInfo = new ShiftAttackInfo();

        public class ShiftAttackInfo
        {
            public int      sprType = 0;                    // 攻撃回避アクションのスプ計算方式
            public float    rdHealRate = 0;                 // 攻撃回避アクションのスプ回復量乗算倍率(0.0f で回復なし)
        }

        public AdvancedJobCalcInfoByJob advancedJobCalcInfoByJob = new AdvancedJobCalcInfoByJob();

		public float badStatusGainMinimum = 0.1f;

        public List<ChargeBoost> chargeShotRangeBoost          = new List<ChargeBoost>();                  // チャージ射出時の攻撃範囲補正
        public List<ChargeBoost> chargeActionRangeBoost        = new List<ChargeBoost>();                  // 非ショット系チャージ時のチャージ時間{0,1段のみ}
        public List<ChargeBoost> chargeShotAtkBoost            = new List<ChargeBoost>();                  // チャージ射出時の攻撃力補正
        public List<ChargeTimes> chargeTime                    = new List<ChargeTimes>();                // チャージ時間
        public List<ChargeBestTime> chargeBestTime             = new List<ChargeBestTime>();             // チャージベスト時間
        public List<RollingAttack> rollingAttack               = new List<RollingAttack>();              // ローリング攻撃見切り受付時間
        public List<float> rollingAttackEndTime = new List<float>();       // ローリング攻撃終了時間

        public List<MentalUpsageInfo> comboCharge              = new List<MentalUpsageInfo>();           // コンボチャージ時の条件を入れる列挙型クラス(比較用に入れる)

/// <summary>
/// 銃はじく弓矢跳弾減衰割合関連
/// </summary>        
        public List<float>  bowAttenuatorRange    = new List<float>();        // 食らい判定を受けた弓矢の跳弾減衰割合を適応する範囲
        public List<float>  bowAttenuatorAmp      = new List<float>();        // 減衰後のダメージ量を出す倍数

        /// <summary>
        /// Static defaults shared by every instance and not stored per user.
        /// </summary>
        public static readonly float defDamageCutRate = 0.1f;
        public static readonly XorInt defDamageCutUnderValue = 200;

        /// <summary>
        /// Builds the default comboCharge: eleven entries, since i runs from 1 to 11. Each entry
        /// holds one job entry with a single value per list (ahc 10, tm 9999, act 0.3, nmr 0, dmr
        /// 0) and one fresh buff param, and col stays empty.
        /// </summary>
        public Param()
        {
         comboCharge.Clear();
         for (int i=1; i < 12; i++)
          {
               MentalUpsageInfo tmpMentalData            = new MentalUpsageInfo();
               MentalUpsageJobData tmpCommonJobData      = new MentalUpsageJobData();
               tmpCommonJobData.ahc.Add(10);
               tmpCommonJobData.tm.Add(9999f);
               tmpCommonJobData.act.Add(0.3f);
               tmpCommonJobData.nmr.Add(0.0f);
               tmpCommonJobData.dmr.Add(0.0f);
               tmpCommonJobData.param.Add( new BuffParamData.Param() );
               tmpMentalData.jobData.Add(tmpCommonJobData);
               comboCharge.Add(tmpMentalData);
          }

        // Adds nine timings, of which only the seventh, at index 6, is nonzero (0.5).
        justTouchLimit.AddRange(new float[] { 0, 0, 0, 0, 0, 0, 0.5f, 0, 0 });
        }
    }

    public class MentalUpsageInfo
    {
        public List<MentalUpsageJobData> jobData = new List<MentalUpsageJobData>(2);      // [0]に先代主、[1]に現主が入る
    }

    public class MentalUpsageJobData
    {
        /// <summary>
        /// Capacity 5 only reserves space; the lists stay empty until filled, as in the Param
        /// constructor.
        /// </summary>
        public List<int> ahc         = new List<int>(5);
        public List<float> tm        = new List<float>(5);
        public List<float> act       = new List<float>(5);
        public List<float> nmr       = new List<float>(5);
        public List<float> dmr       = new List<float>(5);
        /// <summary>
        /// The Param constructor adds no colors, so default entries have an empty col; DeepCopy
        /// still copies any colors that are present.
        /// </summary>
        public List<EffectColor> col = new List<EffectColor>(5);
        public List<BuffParamData.Param> param = new List<BuffParamData.Param>(5); // 条件分多い可能性あるので List にしておく

        public class EffectColor
        {
            public int      r = 255;
            public int      g = 255;
            public int      b = 255;
            public int      a = 255;
            /// <summary>
            /// Scales the 0-255 ints to 0-1 without clamping; for example, 128 gives about 0.502
            /// and 510 would give 2.
            /// </summary>
            public float    R   { get { return (float)this.r / 255.0f; } }
            public float    G   { get { return (float)this.g / 255.0f; } }
            public float    B   { get { return (float)this.b / 255.0f; } }
            public float    A   { get { return (float)this.a / 255.0f; } }

            /// <summary>
            /// Returns a new color with the same four channel values, so editing the copy leaves
            /// the source unchanged.
            /// </summary>
            public EffectColor Copy()
            {
                var copyEffectColor = new EffectColor();

                copyEffectColor.r = this.r;
                copyEffectColor.g = this.g;
                copyEffectColor.b = this.b;
                copyEffectColor.a = this.a;

                return copyEffectColor;
            }
        }

        /// <summary>
        /// Copies the value lists into fresh lists with AddRange and rebuilds every color with
        /// Copy, so the copy shares no list with the source and no color object either.
        /// </summary>
        public MentalUpsageJobData DeepCopy()
        {
            var copyData = new MentalUpsageJobData();

            copyData.ahc.AddRange(this.ahc);
            copyData.tm.AddRange(this.tm);
            copyData.act.AddRange(this.act);
            copyData.nmr.AddRange(this.nmr);
            copyData.dmr.AddRange(this.dmr);

            for (int i = 0; i < this.col.Count; i++)
            {
                copyData.col.Add(this.col[i].Copy());
            }

            for (int i = 0; i < this.param.Count; i++)
            {
                // Each entry goes through Reset and then Add on a newly created param, instead of
                // reusing the source object.
                BuffParamData.Param param = new BuffParamData.Param();
                param.Reset();
                param.Add(this.param[i]);
                copyData.param.Add(param);
            }

            return copyData;
        }
    }

    // 攻撃キャンセル時の秒数定義
    public class AttackCancelTimes
    {
        /// <summary>
        /// Element type of Param's pmct and expmct lists.
        /// </summary>
        public List<float> ct = new List<float>();
    }

    //属性強化用
    public class ChargeBoost
    {
        /// <summary>
        /// Shared element type of chargeShotRangeBoost, chargeActionRangeBoost and
        /// chargeShotAtkBoost.
        /// </summary>
        public List<float> boost = new List<float>();
    }

    public class ChargeTimes
    {
        /// <summary>
        /// Element type of Param.chargeTime; ct here is a list, unlike ChargeBestTime.ct, which is
        /// a single value.
        /// </summary>
        public List<float> ct = new List<float>();
    }

    public class ChargeBestTime
    {
        public float ct;
        public float lt;
    }

    public class RollingAttack
    {
        /// <summary>
        /// Element type of Param.rollingAttack.
        /// </summary>
        public float rt;
    }

    public class ComboUpAfterSpecialAttack
    {
        /// <summary>
        /// Element type of Param.comboUpAfterSpecialAttack.
        /// </summary>
        public List<int> cu = new List<int>();
    }

    public class damageCutRateDuringSpecifiedSkill
    {
        /// <summary>
        /// Element type of the list of the same name in Param, pairing a skill id with a rate.
        /// </summary>
        public int skillId;
        public float rate;
    }

    // 会心フィールド用
    [Serializable]
    public class CriticalRange
    {
        public float min; // 最低値
        public float max; // 最大値
    }
}
