/*
 * Runs the orchestra buff status on a character. It builds up stat rates and an orchestra point
 * total from hit rows, and drives the matching particle effects and BGM override. Setup picks
 * normal mode or limit-break mode. Normal mode uses AddParameter, chooses a five-level effect from
 * the points, and switches BGM above 80 points. Limit-break mode uses AddParameterLitmitBreak,
 * which unpacks digit fields from the hit and raises the caps. Setup also calls SetReservePlayer
 * when partyFlag is set. Effects are tracked per EFFECT_KEY in m_EffectIdDic. Requests made while
 * the owner is inactive wait in m_EffectIdStackDic and replay on OnEnable or VisibleEffect. Update
 * does nothing; ticking comes through UpdateAlways.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusOrchestraBuff : CharacterStatus
{
    //---------------------------------------------
    // 通常オーケストラ.
    private const SoundManager.BGM ORCHESTRA_BGM = SoundManager.BGM.Music29;
    /// <summary>
    /// These are the normal-mode caps. Parameter starts with them, and SetLimitBreak swaps in the
    /// LIMITBREAK_ values.
    /// </summary>
    public const float ORCHESTRA_TIME_MAX = 60f;
    public const float ORCHESTRA_POINT_MAX = 100f;
    public const float ORCHESTRA_UPRATE_MAX = 0.5f;
    public const float ORCHESTRA_CUTRATE_MAX = 0.2f;

    //---------------------------------------------
    // 極限リミットブレイクオーケストラ.
    public const float LIMITBREAK_ORCHESTRA_TIME_MAX = 100f;
    public const float LIMITBREAK_ORCHESTRA_POINT_MAX = 300f;
    public const float LIMITBREAK_ORCHESTRA_UPRATE_MAX = 10f;
    public const float LIMITBREAK_ORCHESTRA_CUTRATE_MAX = 10f;

    //---------------------------------------------
    // オーケストラ演出.
    private const int ORCHESTRA_EFFECT_SEGMENT = 20;
    private const int ORCHESTRA_BGM_SEGMENT = 80;

    private static readonly EffectManager.Effect[] ORCHESTRA_EFFECT_LIST =
    {
        EffectManager.Effect.OrchestraBuff1 ,
        EffectManager.Effect.OrchestraBuff2 ,
        EffectManager.Effect.OrchestraBuff3 ,
        EffectManager.Effect.OrchestraBuff4 ,
        EffectManager.Effect.OrchestraBuff5 ,
    };

    //---------------------------------------------
    // 設定
    [System.Serializable]
    public class Parameter
    {
        /// <summary>
        /// Setup must assign owner before Time or either Add method is used, because they call
        /// owner methods.
        /// </summary>
        private Character owner = null;
        private float localTime = 0f;
        [SerializeField]
        private float time = 0f;
        [SerializeField]
        private float orchestraPoint = 0f;
        [SerializeField]
        private float atkUpRate = 0f;
        [SerializeField]
        private float defUpRate = 0f;
        [SerializeField]
        private float speedUpRate = 0f;
        [SerializeField]
        private float atkSpeedUpRate = 0f;
        [SerializeField]
        private float damageCutRate = 0f;
        // 完成モーションフラグ.
        public bool OrchestraCompleteFlag { get; set; }
        // 選択オプション.
        public int OrchestraOption { get; set; }

        // オーケストラゲージ.
        private float orchestraTimeMax = ORCHESTRA_TIME_MAX;
        /// <summary>
        /// The clamping setters use these caps. SetLimitBreak and AddParameterLitmitBreak overwrite
        /// them, and nothing in this class sets them back to the normal values.
        /// </summary>
        private float orchestraPointMax = ORCHESTRA_POINT_MAX;
        private float orchestraUpRateMax = ORCHESTRA_UPRATE_MAX;
        private float orchestraCutRateMax = ORCHESTRA_CUTRATE_MAX;
        public float OrchestraPointMax { get { return orchestraPointMax; } }

        public void SetLimitBreak()
        {
            orchestraTimeMax = LIMITBREAK_ORCHESTRA_TIME_MAX;
            orchestraPointMax = LIMITBREAK_ORCHESTRA_POINT_MAX;
            orchestraUpRateMax = LIMITBREAK_ORCHESTRA_UPRATE_MAX;
            orchestraCutRateMax = LIMITBREAK_ORCHESTRA_CUTRATE_MAX;
        }

        // 時間.
        public float Time
        {
            // The upper bound is the owner's GetBuffTime of the time cap, not the raw cap.
            set { time = Mathf.Clamp(value, 0f, owner.GetBuffTime(orchestraTimeMax)); }
            get { return time; }
        }

        public float OrchestraPoint
        {
            set { orchestraPoint = Mathf.Clamp(value, 0f, orchestraPointMax); }
            get { return orchestraPoint; }
        }

        public float AtkUpRate
        {
            // Every rate setter clamps to [0, cap]. With normal caps, repeated adds stop at 0.5,
            // or at 0.2 for damage cut.
            set { atkUpRate = Mathf.Clamp(value, 0f, orchestraUpRateMax); }
            get { return atkUpRate; }
        }

        public float DefUpRate
        {
            set { defUpRate = Mathf.Clamp(value, 0f, orchestraUpRateMax); }
            get { return defUpRate; }
        }

        public float SpeedUpRate
        {
            set { speedUpRate = Mathf.Clamp(value, 0f, orchestraUpRateMax); }
            get { return speedUpRate; }
        }

        public float AtkSpeedUpRate
        {
            set { atkSpeedUpRate = Mathf.Clamp(value, 0f, orchestraUpRateMax); }
            get { return atkSpeedUpRate; }
        }

        public float DamageCutRate
        {
            set { damageCutRate = Mathf.Clamp(value, 0f, orchestraCutRateMax); }
            get { return damageCutRate; }
        }

        /// <summary>
        /// 設定.
        /// </summary>
        /// <param name="owner"></param>
        public void Setup(Character owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 消去.
        /// </summary>
        public void Clear()
        {
            // Resets only the five rates; Time and OrchestraPoint keep their values.
            this.AtkUpRate = 0f;
            this.DefUpRate = 0f;
            this.SpeedUpRate = 0f;
            this.AtkSpeedUpRate = 0f;
            this.DamageCutRate = 0f;
        }

        /// <summary>
        /// 上乗せ.
        /// </summary>
        /// <param name="hit"></param>
        public void AddParameter(AttackTable.HitData hit, float restTime)
        {
            //本体の時間の計算
            localTime = hit.Num0;
            // The new time is the remaining time plus the row's Num0. When Num0 is 0, the
            // remaining time passes through without GetBuffTime. Example: 12 seconds left and Num0
            // 30 gives GetBuffTime(42), which the Time setter then clamps.
            float calcTime = restTime + localTime;

            if (localTime != 0)
            {
                calcTime = owner.GetBuffTime(calcTime);
            }

            this.Time = calcTime;
            this.OrchestraPoint += (hit.Num1 * (1 + owner.OrchestraBuffBoostRate));

            // Points and rate both scale by 1 + OrchestraBuffBoostRate. Example: Num2 10 with a
            // 0.2 boost adds 10 * 0.01 * 1.2 = 0.12 to the stat that hit.effect selects. Any
            // effect outside the five orchestra stats adds only time and points.
            float rate = hit.Num2 * 0.01f * (1 + owner.OrchestraBuffBoostRate);

            switch ((Refer.Status)hit.effect)
            {
                case Refer.Status.OrchestraAtkBuff:
                    AtkUpRate += rate;
                    break;
                case Refer.Status.OrchestraDefBuff:
                    DefUpRate += rate;
                    break;
                case Refer.Status.OrchestraSpeedBuff:
                    SpeedUpRate += rate;
                    break;
                case Refer.Status.OrchestraAtkSpeedBuff:
                    AtkSpeedUpRate += rate;
                    break;
                case Refer.Status.OrchestraDamageCutBuff:
                    DamageCutRate += rate;
                    break;
			}
        }
        
        /// <summary>
        /// 加算.リミットブレイク専用
        /// </summary>
        /// <param name="hit"></param>
        /// <param name="restTime"></param>
        public void AddParameterLitmitBreak(AttackTable.HitData hit, float restTime)
        {
            //リミットブレイクスキル
            int statGainConpe = 3;
            int[] typeId = new int[statGainConpe];
            float[] parsent = new float[statGainConpe];
            float[] param = new float[statGainConpe];
            int addOrchestraPoint = 0;

            // Each packed field is zero-padded to 9 digits (num1 to 8) and sliced by position.
            // Example: statGain 12345678 becomes "012345678", which gives localTime 345 and a new
            // time cap of 678. num0 gives the added points and the new point cap in the same way.
            // The last two digits of num1 give OrchestraOption.
            string statGain = string.Format("{0:D9}", hit.statGain);
            string num0 = string.Format("{0:D9}", hit.num0);

            string num1 = string.Format("{0:D8}", hit.num1);
            string num2 = string.Format("{0:D9}", hit.num2);
            string statVal1 = string.Format("{0:D9}", hit.statVal1);

            localTime = int.Parse(statGain.Substring(3, 3));
            orchestraTimeMax = int.Parse(statGain.Substring(6, 3));
            addOrchestraPoint = int.Parse(num0.Substring(3, 3));
            orchestraPointMax = int.Parse(num0.Substring(6, 3));
            OrchestraOption = int.Parse(num1.Substring(6, 2));

            //本体の時間の計算
            float calcTime = restTime + localTime;
            if (localTime != 0)
            {
                calcTime = owner.GetBuffTime(calcTime);
            }
            this.Time = calcTime;

            //オーケストラポイントのリセットチェック
            var bkPoint = true;
            if (this.OrchestraPoint < orchestraPointMax)
            {
                bkPoint = false;
            }
            this.OrchestraPoint += (addOrchestraPoint * (1 + owner.OrchestraBuffBoostRate));

            //フィニッシュモーション時のエフェクト連続発火を防止
            if (this.OrchestraPoint >= orchestraPointMax && !bkPoint && owner != null)
            {
                this.OrchestraCompleteFlag = true;
            }

            //バフ系のパラメータ（8655000840131 「攻撃力」「15.00%」）の３行（id,上昇率,下限値<未取得>）を変数に展開。
            //そこに格納されているそれぞれのIDと上昇率をリストに入れる。該当のIDにたいし上書き+合算する
            for (int lc = 0; lc < statGainConpe; lc++)
            {
                // num1 holds three 2-digit buff types, num2 three 3-digit percentages, and
                // statVal1 three 3-digit caps, read slot by slot. Example: num1 01020000 and num2
                // 015020000 with no boost add 0.15 to attack and 0.20 to defence. Each is capped
                // by its statVal1 triple times 0.01. A type of 0 parses nothing and matches no
                // case.
                typeId[lc] = int.Parse(num1.Substring(lc * 2, 2));

                if ( typeId[lc] != 0)
                {
                    parsent[lc] = int.Parse(num2.Substring(lc * 3, 3)) * 0.01f * (1 + owner.OrchestraBuffBoostRate);
                    param[lc] = int.Parse(statVal1.Substring(lc * 3, 3)) * 0.01f;
                }

                switch ((LIMIT_BREAK_BUFF)typeId[lc])
                {
                    case LIMIT_BREAK_BUFF.ATK_UP:
                        this.AtkUpRate = Clamp(this.AtkUpRate, parsent[lc], param[lc]);
                        break;

                    case LIMIT_BREAK_BUFF.DEF_UP:
                        this.DefUpRate = Clamp(this.DefUpRate, parsent[lc], param[lc]);
                        break;

                    case LIMIT_BREAK_BUFF.SPD_UP:
                        this.SpeedUpRate = Clamp(this.SpeedUpRate, parsent[lc], param[lc]);
                        break;

                    case LIMIT_BREAK_BUFF.ATK_SPD_UP:
                        this.AtkSpeedUpRate = Clamp(this.AtkSpeedUpRate, parsent[lc], param[lc]);
                        break;

                    case LIMIT_BREAK_BUFF.DMG_CUT_UP:
                        this.DamageCutRate = Clamp(this.DamageCutRate, parsent[lc], param[lc]);
                        break;
                }
            }
        }
        private float Clamp(float val, float add, float max)
        {
            // The limit here is the slot's own cap. The property setter afterwards clamps again to
            // the mode-wide cap.
            return Mathf.Clamp( val + add, 0f, max );
        }
    }

    //---------------------------------------------
    // エフェクトID制御
    public enum EFFECT_KEY
    {
        FINALE = 0,
        UPPER,
        MAX
    }
    /// <summary>
    /// Each instance is one tracked effect. key is an EFFECT_KEY slot, id is the effect to create,
    /// and attackId and orderId identify the hit that asked for it. play marks that the effect has
    /// started; oneShot marks that StartEffect does not restart it once played.
    /// </summary>
    public class EffectIdParam
    {
        public int key = -1;
        public int id = -1;
        public int attackId = -1;
		public int orderId = -1;
        public bool oneShot = false;
        public bool play = false;
        public EffectController controller = null;
    }

    //---------------------------------------------
    // 極限リミットブレイクオーケストラ.
    public enum LIMIT_BREAK_BUFF
    {
        NONE = 0,
        ATK_UP,     //攻撃力上昇
        DEF_UP,     //防御力上昇
        SPD_UP,     //移動速度上昇
        ATK_SPD_UP, //攻撃速度上昇
        DMG_CUT_UP, //ダメージカット上昇
        MAX
    }
    public enum OPTION
    {
        NONE = 0,
        ENABLE_BUFF_RELEASE,
        ENABLE_BUFF_RELEASE_LIMIT,
        MAX,
    }
    /// <summary>
    /// enableLimitBreak is the mode of the last accepted hit. limitBreakEffectId holds hit.effect
    /// from the switch into limit break, and IsChangeStatusAction compares against it.
    /// </summary>
    private bool enableLimitBreak = false;
    private int limitBreakEffectId = -1;
    private OPTION optionLimitBreak;
    private EffectController limitBreakEffect;

    [SerializeField]
    private Parameter param = new Parameter();

    // BGM.
    private string bgmName = string.Empty;
    private StageManager.BgmObject m_bgm = null;

    // エフェクトId.
    private Dictionary<int, EffectIdParam> m_EffectIdDic = new Dictionary<int, EffectIdParam>();
    private Dictionary<int, EffectIdParam> m_EffectIdStackDic = new Dictionary<int, EffectIdParam>(); //出現していなかったキャラのに対する補完用

    public Parameter parameter
    {
        private set { param = value; }
        get { return param; }
    }

    bool CheckEffectListKey(Dictionary<int, EffectIdParam> dic, EffectIdParam param)
    {
        // True when no entry holds this key yet.
        return !dic.ContainsKey(param.key);
    }
    /// <summary>
    /// If the key is free, stores param and returns true. If the key is taken, it returns false
    /// unless force is set. With force, it overwrites the stored entry in place, except when that
    /// entry belongs to the same attack with a lower orderId.
    /// </summary>
    private bool AddEffectListKey(Dictionary<int, EffectIdParam> dic, EffectIdParam param, bool force = false)
    {
        EffectIdParam work = null;
        if (CheckEffectListKey(dic, param))
        {
            dic.Add(param.key, param);
        }
        else
        {
            //指定エフェクトが出現中の場合
            if (!dic.TryGetValue(param.key, out work))
            {
                return false;
            }
            if (force)
            {
                //同じAttackIDの場合フラグを持っているのでスキップ
                if (work.attackId == param.attackId && work.orderId < param.orderId)
                {
                    return false;
                }

                work.id = param.id;
                work.attackId = param.attackId;
				work.orderId = param.orderId;
                work.oneShot = param.oneShot;
                work.controller = param.controller;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    // エフェクトの再生.
    private void PlayOrchestraEffect(EFFECT_KEY key, int id, int attackId, int orderId, bool oneShot, bool force = false)
    {

        EffectIdParam param = new EffectIdParam()
        {
            key = (int)key,
            id = id,
            attackId = attackId,
            orderId = orderId,
            oneShot = oneShot,
            play = true,
            controller = null,
        };


        // bkCreate is true when this slot has no tracked effect yet.
        bool bkCreate = CheckEffectListKey(m_EffectIdDic, param);


        if (owner != null && !owner.isActiveAndEnabled)
        {
            // While the owner is inactive, nothing is created. A request with a real id is parked
            // unplayed in m_EffectIdStackDic for StartEffect to replay.
            if (param.id != -1)
            {
                if (bkCreate || force)
                {
                    param.play = false;
                    AddEffectListKey(m_EffectIdStackDic, param, force);
                }
            }
            return;
        }

        if (bkCreate || force)
        {
            if (!bkCreate)
            {
                var preParam = m_EffectIdDic[param.key];
                if (force && preParam != null)
                {
                    // A forced request is skipped when the slot already shows the same id, or when
                    // it holds an earlier-order row from the same attack.
                    if (preParam.id == param.id)
                    {
                        //すでに同じものを発生済み
                        return;
                    }

                    //IDが古い場合
                    if (preParam.attackId == param.attackId && preParam.orderId < param.orderId)
                    {
                        return;
                    }

                    if (preParam.id != param.id)
                    {
                        // The old controller is destroyed before the new effect is made.
                        // AddEffectListKey then overwrites the existing entry's id and controller
                        // in place.
                        Singleton<EffectManager>.I.Destroy(preParam.controller, true);
                        preParam.controller = null;
                    }
                }
            }
			// エフェクトの再生.
			EffectController controller = PlayEffectG2(param);
            // If creation fails, nothing is recorded. The slot stays free, or keeps its old entry
            // with a null controller.
            if (controller != null)
			{
				param.controller = controller;
				controller.PlayDefault();
                AddEffectListKey(m_EffectIdDic, param, force);
			}
        }
    }

    //---------------------------------------------
    /// <summary>
    /// 設定.
    /// </summary>
    /// <param name="owner"></param>
    public void Setup(Character owner, AttackTable.HitData hit, bool partyFlag)
    {
        // This is true only for an OrchestraBreakBuff hit that arrives when points are at or above
        // the normal point max.
        bool currentEnableLimitBreak = false;

        //リミットブレイクのチェックは差し替え前に
        if (hit.effect == (int)Refer.Status.OrchestraBreakBuff)
        {
            // コンテンツ終了.
            if (this.parameter.OrchestraPoint < ORCHESTRA_POINT_MAX)
            {
                // Below the normal point max, a break hit does not start limit break. With zero
                // points, the status ends; when partyFlag is set, base setup runs first so the
                // reservation carries the hit. With some points, the hit is only forwarded, with
                // this.hit swapped to it temporarily and then restored.
                if (this.parameter.OrchestraPoint <= 0)
                {
                    if (partyFlag)
                    {
                        //予約をここで行うので、パラメータはセットしておかないといけない
                        base.Setup(owner, hit);

                        this.SetReservePlayer();
                    }
                    this.End();
                    return;
                }
                else
                {
                    if (partyFlag)
                    {
                        AttackTable.HitData preHit = this.hit;
                        this.hit = hit;
                        this.SetReservePlayer();
                        this.hit = preHit;
                    }
                    return;
                }
            }
            currentEnableLimitBreak = true;
        }

        //次のキャラがバフモーション時
        if (!enableLimitBreak)
        {
            // Moving from normal into limit break records hit.effect and clears the normal rates.
            // A normal hit that arrives while limit break is active is only forwarded and changes
            // nothing here.
            if (enableLimitBreak != currentEnableLimitBreak)
            {
                limitBreakEffectId = hit.effect;
                parameter.Clear();
            }
        }
        else if (!currentEnableLimitBreak)
        {
            //このキャラがバフモーション時
            if (partyFlag)
            {
                AttackTable.HitData preHit = this.hit;
                this.hit = hit;
                this.SetReservePlayer();
                this.hit = preHit;
            }
            return;
        }

        bool bkActive = true;
        // bkActive reads the old mode: it is false only when normal mode was still below its cap
        // before this hit. After the add, bkComplete is false only when a normal hit finds the cap
        // already reached beforehand. So SetupEffect forces a replacement except in that case.
        if (!enableLimitBreak && this.parameter.OrchestraPoint < this.parameter.OrchestraPointMax)
        {
            bkActive = false;
        }

        this.owner = owner;
        this.enableLimitBreak = currentEnableLimitBreak;
        // The mode and the raised rate caps must be set before AddParameterLitmitBreak, so that
        // its rates clamp against the limit-break caps.
        if (this.enableLimitBreak)
        {
            param.SetLimitBreak();
        }

        // The owner must be assigned before either add method calls owner methods.
        this.parameter.Setup(owner);
        // リミットブレイクチェック.
        if (currentEnableLimitBreak)
        {
            SetupLimitBreak(hit);   // リミットブレイク.
        }
        else
        {
            SetupNormal(hit);
        }


        bool bkComplete = true;
        if (!enableLimitBreak && this.parameter.OrchestraPoint >= this.parameter.OrchestraPointMax)
        {
            if (bkActive)
            {
                bkComplete = false;
            }
        }

        // The BGM name and effects are chosen from the updated points, before base.Setup. statusId
        // is then overwritten, so every orchestra variant reports OrchestraBuff.
        SetupBGM(hit);
        SetupEffect(hit, bkComplete);

        base.Setup(owner, hit);
        //ステータスID
        statusId = (int)Refer.Status.OrchestraBuff;

        // リミットブレイク.
        SetupEffectLimitBreak(hit);

		// The BGM change is applied only to a character that has a UserController.
		UserController user = owner.GetComponent<UserController>();
		if (user != null)
		{
	        CheckBGM();
		}

        if (partyFlag)
        {
            this.SetReservePlayer();
        }
    }
    private void SetupBGM(AttackTable.HitData hit)
    {
        // In limit break, the BGM id comes from statVal2, and the name changes only once points
        // reach the cap, stopping the current override first. In normal mode, the name from
        // statVal1 is set once, the first time points exceed 80, and is kept after that.
        int bgmNumber = 0;
        if (enableLimitBreak)
        {
            int ret = GetLimitBreakBGMID(hit.statVal2);
            bgmNumber = ret;

            if (this.parameter.OrchestraPointMax <= this.parameter.OrchestraPoint)
            {
                string work = SetBGMName(bgmNumber);
                if (!work.Equals(bgmName))
                {
                    StopBGM();
                    bgmName = work;
                }
            }
        }
        else
        {
            bgmNumber = hit.statVal1;
            if (bgmName == string.Empty)
            {
                if (ORCHESTRA_BGM_SEGMENT < this.parameter.OrchestraPoint)
                {
                    bgmName = SetBGMName(bgmNumber);
                }
            }
        }
    }

    private string SetBGMName(int bgmNumber)
    {
        string work = string.Empty;

        // A positive number maps to "Music" plus the number, so 29 gives "Music29". Zero or less
        // uses the name of ORCHESTRA_BGM.
        if (bgmNumber > 0)
        {
            work = "Music" + bgmNumber;
        }
        else
        {
            work = ORCHESTRA_BGM.ToString();
        }
        return work;
    }

    /// <summary>
    /// 通常セットアップ.
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="hit"></param>
    private void SetupNormal(AttackTable.HitData hit)
    {
        if (!enableLimitBreak)
        {
            // The base class's timer is passed as the remaining time that the row's time is added
            // to.
            parameter.AddParameter(hit, this.timer);
        }
    }

    /// <summary>
    /// 極限リミットブレイクオーケストラセットアップ.
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="hit"></param>
    private void SetupLimitBreak(AttackTable.HitData hit)
    {
        this.parameter.AddParameterLitmitBreak(hit, this.timer);
    }

    // リミットブレイク.
    private void SetupEffectLimitBreak(AttackTable.HitData hit)
    {
        // リミットブレイクオーケストラ演出.
        if (enableLimitBreak)
        {
            // The statVal2 effect id plays in the UPPER slot, and the id one above it is the
            // FINALE. The FINALE plays once, when the cap is first crossed; the flag is then
            // cleared so later hits do not replay it.
            int ret = GetLimitBreakEffectID(hit.statVal2);
            int prefix = ret;

            //通常エフェクト
            PlayOrchestraEffect(EFFECT_KEY.UPPER, prefix, hit.attackId, hit.orderId, false, true);
            if (parameter.OrchestraCompleteFlag)
            {
                //完成エフェクト
                PlayOrchestraEffect(EFFECT_KEY.FINALE, prefix + 1, hit.attackId, hit.orderId, true, true);
                parameter.OrchestraCompleteFlag = false;
            }
        }
    }

    private void SetupEffect(AttackTable.HitData hit, bool force)
    {

        if (enableLimitBreak)
        {
            return;
        }
        if (0 < this.parameter.OrchestraPoint)
        {
            // 0 ~ 99
            int segment = (int)this.parameter.OrchestraPoint - 1;
            // 通常オーケストラ演出.
            int lv = Mathf.Clamp(segment / ORCHESTRA_EFFECT_SEGMENT, 0, ORCHESTRA_EFFECT_LIST.Length - 1);

            int value = 0;
            //override evo id
            value = hit.statVal2;
            if (value > 0)
            {
                //フィニッシュモーションは、ポイント更新ごとに再生
                PlayOrchestraEffect(EFFECT_KEY.FINALE, value + lv, hit.attackId, hit.orderId, false, force);
            }
            else
            {
                //フィニッシュモーションは、ポイント更新ごとに再生
                PlayOrchestraEffect(EFFECT_KEY.FINALE, (int)ORCHESTRA_EFFECT_LIST[lv], hit.attackId, hit.orderId, false, force);
            }
        }
    }
    /// <summary>
    /// フレーム開始.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        StartEffect();
    }
    private void StartEffect()
    {
        // Restarts each tracked effect except one-shots already played, reusing a live controller
        // or creating a new one. It then replays parked requests and empties the parking map.
        foreach (var pair in m_EffectIdDic)
        {
            //フィニッシュモーションは、1度再生したら出ないので対象外
            if (pair.Value.oneShot)
            {
                if (pair.Value.play)
                {
                    continue;
                }
            }

            //コントローラがあるならPlayDefault (プレビュー時は、発生位置が変更されているので、位置等は更新が必要)
            if (pair.Value.controller != null)
            {
                pair.Value.controller.PlayDefault();
            }
            else
            {
                pair.Value.controller = PlayEffectG2(pair.Value);
            }
            pair.Value.play = true;
        }

        foreach (var pair in m_EffectIdStackDic)
        {
            //保有してる情報から、再発生させる
            PlayOrchestraEffect((EFFECT_KEY)pair.Value.key, pair.Value.id, pair.Value.attackId, pair.Value.orderId, pair.Value.oneShot, true);
            pair.Value.play = true;
        }
        m_EffectIdStackDic.Clear();
    }
    /// <summary>
    /// 終了.
    /// </summary>
    public override void PreDestroy()
    {
        base.PreDestroy();
        // Destroys the controllers and forgets every slot. OnDisable, by contrast, destroys
        // controllers but keeps the entries so StartEffect can recreate them.
        foreach (var pair in m_EffectIdDic)
        {
            if (pair.Value.controller != null)
            {
                Singleton<EffectManager>.I.Destroy(pair.Value.controller, true);
                pair.Value.controller = null;
            }
        }
        m_EffectIdDic.Clear();
    }

    /// <summary>
    /// フレーム終了.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        //エフェクト停止を行う
        foreach (var pair in m_EffectIdDic)
        {
            if (pair.Value.controller != null)
            {
                Singleton<EffectManager>.I.Destroy(pair.Value.controller, true);
                pair.Value.controller = null;
            }
        }
    }

	/// <summary>
	/// キャラクター終了.
	/// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        this.StopBGM();
    }

    /// <summary>
    /// エフェクト表示.
    /// </summary>
    protected override void VisibleEffect()
    {
        StartEffect();
    }

	/// <summary>
	/// 状態生成エフェクトの破棄.
	/// </summary>
    protected override void DestoryEffect()
    {
        base.DestoryEffect();
        //指定以外のエフェクトを削除する
        List<int> bkKey = new List<int>();
        // UPPER effects are destroyed with true. FINALE effects are destroyed with false, and only
        // when they are one of the five list effects, so a FINALE from a statVal2 override keeps
        // its controller.
        foreach (var pair in m_EffectIdDic)
        {
            //コントローラがあれば、必ず削除を行う
            if (pair.Value.controller != null)
            {
                //指定以外のエフェクトを削除する
                if (pair.Value.key == (int)EFFECT_KEY.UPPER)
                {
                    Singleton<EffectManager>.I.Destroy(pair.Value.controller, true);
                    pair.Value.controller = null;
                }
                else if (CheckDefaultEffect(pair.Value.id))
                {
                    Singleton<EffectManager>.I.Destroy(pair.Value.controller, false);
                    pair.Value.controller = null;
                }
            }
        }
    }
    bool CheckDefaultEffect(int id)
    {
        for (int lc = 0; lc < ORCHESTRA_EFFECT_LIST.Length; lc++)
        {
            if ((int)ORCHESTRA_EFFECT_LIST[lc] == id)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// BGMの終了.
    /// </summary>
    private void StopBGM()
    {
        if (this.m_bgm != null)
        {
            // The handle is cleared only when StageManager is valid; otherwise m_bgm is kept.
            if (Singleton<StageManager>.IsValid())
            {
				Singleton<StageManager>.I.ResetBGM( this.m_bgm );
                this.m_bgm = null;
            }
        }
    }

    // エフェクトの再生.
    private EffectController PlayEffectG2(EffectIdParam param)
    {
        // Returns null without an owner or statusTransform; callers treat null as not played. A
        // created effect is attached at zero offset and unit scale and does not follow rotation.
        if (owner == null || owner.statusTransform == null)
        {
            return null;
        }

        Transform root = owner.statusTransform;
        var effectController = Singleton<EffectManager>.I.Create(param.id, root);
        if (effectController != null)
        {
            effectController.Parent = root;
            effectController.LocalPosition = Vector3.zero;
            effectController.LocalScale = Vector3.one;
            effectController.isDependRotation = false;
            return effectController;
        }
        return null;
    }
    public override bool IsBad()
    {
        return false;
    }

	/// <summary>
	/// エフェクト時間の取得.
	/// </summary>
	/// <returns>The effect time.</returns>
    protected override float GetEffectTime()
    {
        return this.parameter.Time;
    }

    protected override void Update()
    {
        // ここでは動かしません。派生で呼びます
    }

    public void UpdateAlways()
    {
        // 管理からここが毎回呼ばれるのでこっちで呼ぶ
        base.Update();
    }

    public void CheckBGM()
    {
        // Does nothing unless the game, stage and sound managers are valid and the mission is
        // still running.
        if( !Singleton<InGameManager>.IsValid() )
            return;

        if( Singleton<InGameManager>.I.IsMissionFinished() )
            return;

        if( !Singleton<StageManager>.IsValid() )
            return;

        if( !Singleton<SoundManager>.IsValid() )
            return;

        // 極限オーケ中
		if (this.enableLimitBreak)
		{
			// In limit break, once at the cap, switches to bgmName unless it is already the
			// current track.
			if (this.parameter.OrchestraPointMax <= this.parameter.OrchestraPoint)
			{
                if (!string.IsNullOrEmpty(Singleton<SoundManager>.I.m_CurrentBgm) && Singleton<SoundManager>.I.m_CurrentBgm.Equals(bgmName))
                {
                    return;
                }
                
                StopBGM();
                
                m_bgm = Singleton<StageManager>.I.ChangeBGM(this.bgmName, StageManager.BgmObject.Priority.OtherBuff, true);
            }
            return;
        }

        // In normal mode, above 80 points starts the override once, and at 80 or below resets a
        // running override. The other cases (override already running above 80, or none running at
        // 80 or below) fall through to the stage's main BGM.
        if( ORCHESTRA_BGM_SEGMENT < parameter.OrchestraPoint )
        {
            // 継続であれば
            if (m_bgm == null)
            {
                m_bgm = Singleton<StageManager>.I.ChangeBGM(bgmName, StageManager.BgmObject.Priority.OtherBuff, true);
                return;
            }
        }
        else
        {
            // 演奏終い
            if( m_bgm != null )
            {
                Singleton<StageManager>.I.ResetBGM(m_bgm);
                return;
            }
        }
        // メインBGM用
        Singleton<StageManager>.I.PlayBGM();

    }

    /// <summary>
    /// 予約でセットアップ.
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    protected override CharacterStatus SetupReserveStatus(Character character)
    {
        // Rebuilds the status on the reserved character from this status's hit, with false as the
        // second argument.
        return character.SetupOrchestraBuff(hit, false);
    }

    /// <summary>
    /// ステータス変更が可能か.
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public override bool IsChangeStatusAction(object[] args)
    {
        if (args == null)
        {
            return true;
        }

        // v1 : effectId, v2 : gage ( old info )
        // v1 : effectId, v2 : effectId, v3 : point ( new info )
        // v1 : 0, v2 : effectId, v3 : point, v4 : attackId ( リミットブレイク専用 )
        if (args.Length >= 4)
        {
            // EvolutionID 無し
            if ((int)args[2] == 0)
            {
                return true;
            }

            // 非リミオケ
            if (!enableLimitBreak)
            {
                return false;
            }

            // ユニーク進化済み && 低ポイントリミオケ
            if (limitBreakEffectId == (int)args[2] && this.parameter.OrchestraPoint < (int)args[3])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// キャンセル可能か.
    /// </summary>
    public override bool IsCancel()
    {
        // リミッブレ時はキャンセルできない
        return !enableLimitBreak;
    }
    
    /// <summary>
    /// リミットブレークBGMID取得
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static int GetLimitBreakBGMID(int val)
    {
        // Example: 123456789 formats as "123456789". Characters 5–8 give BGM id 6789, and
        // GetLimitBreakEffectID takes characters 0–4, giving 12345.
        return int.Parse(string.Format("{0:D9}", val).Substring(5, 4));
    }
    
    /// <summary>
    /// リミットブレークスキルエフェクトID取得
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static int GetLimitBreakEffectID(int val)
    {
        return int.Parse(string.Format("{0:D9}", val).Substring(0, 5));
    }

}
