/*
 * Drives the in-game high-score attack display. It turns enemy damage and deaths, treasure box
 * breaks and object hits into a score and a fever gauge, and spawns drop notes that carry those
 * amounts until they are caught. Setup must run first: it loads the quest info, takes the smallest
 * nonzero enemy score value as the note unit, and puts the state machine in its normal state. Each
 * OnUpdateTime tick advances that machine, which moves the gauge and enters fever when the gauge
 * reaches gaugeMax. Entering and leaving fever run StartFever and EndFever, which handle the fever
 * object, BGM, effect and player buffs. In co-op only the room owner decides these transitions and
 * broadcasts them; other clients follow through HandleCoopEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

/// <summary>
/// ハイスコアアタック
/// </summary>
public class UI_InGameHitScoreAttack : QuestTypeEventListener
{
    /// <summary>
    /// Shifted horizontally by OnHandnessTypeChanged.
    /// </summary>
    [SerializeField]
    protected Transform rootObj;

    /// <summary>
    /// Digit sprites ordered from the ones digit upward: DrawScore writes into them from index 0,
    /// and Setup reads the color of index 0 as the active digit color.
    /// </summary>
    [SerializeField]
    protected UISprite[] scoreNums;
    private Color activeScoreColor;

    [SerializeField]
    protected UILabel scoreText;

    [SerializeField]
    protected UISprite scoreBar;

	[SerializeField]
	protected GameObject eventPointIcon;

    [SerializeField]
    protected AnimationCurve scoreBarCurve;

    [SerializeField]
    protected Animation scoreAddAnimation;

    [SerializeField]
    protected Transform feverRoot;

    [SerializeField]
    protected GameObject feverObj;

    /// <summary>
    /// データ
    /// </summary>
    protected readonly Assets.App.Scripts.UI.InGame.ScoreAttack.ScoreModel m_model = new Assets.App.Scripts.UI.InGame.ScoreAttack.ScoreModel();
    /// <summary>
    /// Assigned in Setup; the state classes, the drawing code and the drop code all read it, so
    /// they depend on Setup having run.
    /// </summary>
    protected QuestGenerateModel.HitScoreAttackInfo m_info;

    /// <summary>
    /// ドロップアイテムが1回の攻撃で加算するスコアとゲージ量
    /// スコアの最小単位を調べておく
    /// </summary>
    public int m_scoreUnit;

    /// <summary>
    /// 加算スコア
    /// </summary>
    private int m_score;
    public int Score
    {
        get { return this.m_score; }
        protected set { this.m_score = value; }
    }

    /// <summary>
    /// ゲージ量
    /// </summary>
    private float m_gauge;

    /// <summary>
    /// ゲージ量
    /// </summary>
    public float Gauge
    {
        get { return this.m_gauge; }
        protected set { this.m_gauge = value; }
    }


    /// <summary>
    /// Passed to GetScoreValue1_2 when scoring damage or object hits; Setup assigns it.
    /// </summary>
    protected int m_questGameType; // GameValueの参照を減らすために、取得したものを持っておく

    // スコアアイテムのプレハブ
    [SerializeField]
    protected UnityEngine.Object m_scoreItem;
    // スコアアイテムのキャッシュ
    private readonly List<CachedObject> m_scoreItems = new List<CachedObject>();
    // フィーバー用バフキャラクター
    private readonly Dictionary<Player, List<CharacterStatus>> m_buffs = new Dictionary<Player, List<CharacterStatus>>();

    // 最後に効果音を鳴らした時刻
    protected float m_lastSoundTime;

    /// <summary>
    /// Instance created by StartFever and destroyed by StartFever or EndFever, so at most one copy
    /// exists at a time.
    /// </summary>
    protected GameObject m_feverObj;

    /// <summary>
    /// Set only while fever runs with a positive feverEffectId; Update keeps it at the camera's
    /// look position, and EndFever destroys and clears it.
    /// </summary>
    private EffectController m_feverEffect;

    /// <summary>
    /// Handle returned by ChangeBGM in StartFever and handed back to ResetBGM in EndFever.
    /// </summary>
    protected StageManager.BgmObject m_bgm;

    /// <summary>
    /// 現在の状態
    /// </summary>
    private readonly IStateContext m_stateContext = new StateContext<UI_InGameHitScoreAttack>();

    /// <summary>
    /// ステートの基底クラス
    /// </summary>
    public abstract class HitScoreAttackState : StateBase<UI_InGameHitScoreAttack>
    {
        /// <summary>
        /// フィーバー中かどうかを返却
        /// </summary>
        public abstract bool IsFever();

        protected HitScoreAttackState(UI_InGameHitScoreAttack owner) : base(owner)
        {}
    }

    /// <summary>
    /// ノーマルステート
    /// </summary>
    public class HitScoreAttackNormalState : HitScoreAttackState
    {
        public HitScoreAttackNormalState(UI_InGameHitScoreAttack owner) : base(owner)
        {}

        public override bool IsFever()
        {
            return false;
        }

        public override IState Update()
        {
            // マスタゲージが指定されていてゲージがマックスだったらフィーバーに遷移
            if (this.owner.Info.gaugeMax > 0 && this.owner.Gauge >= this.owner.Info.gaugeMax)
            {
                // Only a solo game or the co-op room owner decides to enter fever. Other clients
                // keep updating the gauge here and switch only when HandleCoopEvent receives the
                // owner's broadcast.
                if (!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
                {
                    return new HitScoreAttackFeaverState(this.owner);
                }
            }

            // 減衰
            var reducePerFrame = Singleton<TimeManager>.I.DeltaTime3D * owner.Info.gaugePerSec / 1000f;
            // The value is added, not subtracted, so the sign of gaugePerSec decides the
            // direction. For example, DeltaTime3D 0.02 with gaugePerSec -500 gives -0.01 per tick,
            // while a positive rate fills the gauge. AddGauge clamps the result to 0..gaugeMax.
            owner.AddGauge(reducePerFrame);

            return this;
        }
    }

    /// <summary>
    /// フィーバーステート
    /// </summary>
    public class HitScoreAttackFeaverState : HitScoreAttackState
    {
        public HitScoreAttackFeaverState(UI_InGameHitScoreAttack owner) : base(owner)
        {}

        /// <summary>
        /// StartFever refills the gauge to gaugeMax before the popped gauge listener is told the
        /// gauge filled, so fever always begins from a full bar.
        /// </summary>
        public override void OnEnter(IState prev)
        {
            owner.StartFever();

            if (owner.GaugeEventListner != null)
                owner.GaugeEventListner.OnGaugeFilled();
        }

        /// <summary>
        /// EndFever empties the gauge, so every exit from fever returns to normal with a zero
        /// gauge, including exits through ResetGauge or a co-op packet.
        /// </summary>
        public override void OnExit(IState next)
        {
            owner.EndFever();
        }

        public override bool IsFever()
        {
            return true;
        }

        public override IState Update()
        {
            // 減衰
            var reducePerFrame = Singleton<TimeManager>.I.DeltaTime3D * owner.Info.gaugeFeverReducePerSec / 1000f;
            // Subtracts DeltaTime3D * gaugeFeverReducePerSec / 1000 each tick. For example, 0.02
            // and 2000 drain 0.04 per tick, so with gaugeMax 100 fever lasts 2500 ticks.
            owner.AddGauge(-reducePerFrame);

            if (owner.Gauge <= 0)
            {
                // As with entering, only the owner or a non-synchronized game leaves fever here. A
                // non-owner stays in fever at zero gauge until the owner's false packet arrives.
                if (!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
                {
                    return new HitScoreAttackNormalState(owner);
                }
            }

            return this;
        }
    }

    /// <summary>
    /// 情報
    /// </summary>
    public QuestGenerateModel.HitScoreAttackInfo Info
    {
        get { return m_info; }
    }

    /// <summary>
    /// フィーバー中かどうかを返却
    /// </summary>
    public bool IsFever()
    {
        // Casts the current state, so this relies on Setup having set a HitScoreAttackState; any
        // other state type in the context would make the cast throw.
        return ((HitScoreAttackState) this.StateContext.CurrentState).IsFever();
    }

    public IStateContext StateContext
    {
        get { return this.m_stateContext; }
    }

	public GameObject GetEventPointIcon() {
		return eventPointIcon;
	}

    /// <summary>
    /// Passive skill conditions are built once in SetupFeverPassiveSkill and shared by reference
    /// across players. StartBuff adds them to each player's list, and EndBuff and EndFever remove
    /// them.
    /// </summary>
    private List<PassiveSkillStatusRateCondition> feverPassive = new List<PassiveSkillStatusRateCondition>();

    #region フレームアクション

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="generate"></param>
    public override void Setup(QuestGenerateModel.Param generate)
    {
        // 情報設定
        var inGameGenerate = InGameManager.I.generate;
        m_info = inGameGenerate.hitScoreAttackInfo;
        // The gauge starts at gaugeDefault as given; AddGauge's clamp only applies from the next
        // change.
        m_gauge = inGameGenerate.hitScoreAttackInfo.gaugeDefault;
        m_model.Setup(inGameGenerate);

        // ステートコンテキストを作成
        SetupStateContext();

        if (this.scoreNums.Length > 0)
        {
            // The first digit's authored color is captured before DrawScore runs, because
            // DrawScore repaints each shown digit with it.
            this.activeScoreColor = this.scoreNums[0].color;
        }

        // ステージから、敵のスコア、キルゲージの最低単位を求める。
        // 現状、ドロップアイテムが1度の攻撃で加算するものが決まっている。
        var enemies = inGameGenerate.stageDatas.SelectMany(s => s.stageEnemyParams).ToList();
        // Collects both score columns of every stage enemy and drops zeros; the smallest value
        // becomes m_scoreUnit. For example, values 50, 0, 120 and 200 give a unit of 50. With no
        // nonzero value the unit stays int.MaxValue, so every later score / m_scoreUnit is 0 and
        // each hit drops just one note.
        var nums = enemies.Select(e => e.scoreVal1_2).Concat(enemies.Select(e => e.scoreVal2)).Where(val => val != 0);
        var min = int.MaxValue;

        foreach (var val in nums)
        {
            min = Math.Min(min, val);
        }

        m_scoreUnit = min;

        // 初期値を加算
        Score = m_info.scoreDefault;
        // Draws the scoreDefault value directly rather than through AddScore, so the maxScore cap
        // and the add animation do not apply to the starting value.
        DrawScore();

        // ゲームタイプ取得
        this.m_questGameType = 9;

        // パッシブスキルセットアップ
        if (this.m_info.exPassiveSkills != null)
        {
            SetupFeverPassiveSkill();
        }
    }

    /// <summary>
    /// フィーバーパッシブセットアップ
    /// </summary>
    protected void SetupFeverPassiveSkill()
    {
        // Builds one fever condition per exPassiveSkills entry from its Nums and addInfo1; the
        // list is filled once and reused on every fever.
        for (var i = 0; i < this.m_info.exPassiveSkills.Length; i++)
        {
            var param = new ParamUpFeverCondition();
            param.SetupParameter(this.m_info.exPassiveSkills[i].Nums, this.m_info.exPassiveSkills[i].addInfo1);
            var skill = new PassiveSkillFeverCondition(param);
            if (skill == null)
            {
                continue;
            }

            this.feverPassive.Add(skill);
        }
    }

    /// <summary>
    /// ステートコンテキストを作成
    /// </summary>
    protected virtual void SetupStateContext()
    {
        // Every later IsFever call depends on this initial state being set.
        this.m_stateContext.SetState(new HitScoreAttackNormalState(this));
    }

    /// <summary>
    /// アセットパスを収集
    /// </summary>
    public override List<string> GetPreloadPaths()
    {
        // Gathers asset paths for every gauge sound, the optional fever and drop sounds, and the
        // fever effect.
        var ret = this.m_info.gaugeSounds.Select(gs => AssetModel.Sound.GetAssetPath(gs.sound)).ToList();

        if (!string.IsNullOrEmpty(this.m_info.feverSound))
        {
            ret.Add(AssetModel.Sound.GetAssetPath(this.m_info.feverSound));
        }

        if (!string.IsNullOrEmpty(this.m_info.dropSound))
        {
            ret.Add(AssetModel.Sound.GetAssetPath(this.m_info.dropSound));
        }

        if (this.m_info.feverEffectId > 0)
        {
            ret.Add(AssetModel.Effect.GetAssetPath(this.m_info.feverEffectId));
        }

        // Each fever buff hit is wrapped in a throwaway one-hit Attack only to reuse GetEffectIds;
        // Distinct removes ids shared by several buffs.
        var feverEffectIds = this.m_info.feverBuffs.SelectMany(fb => fb.buffs).Select(hit => new QuestGenerateModel.Attack() { hits = new List<QuestGenerateModel.Attack.HitInfo>() { hit } }).SelectMany(atk => atk.GetEffectIds()).Distinct();
        ret.AddRange(feverEffectIds.Select(ef => AssetModel.Effect.GetAssetPath(ef)));

        return ret;
    }

    public override void OnUpdateTime()
    {
        // Each time tick advances the state machine. The state's Update returns the next state, so
        // this call changes the gauge and may switch fever on or off.
        this.m_stateContext.Update();
    }

    public override void OnQuestCleared()
    {
        // Both clear and fail report the model's TotalScore, not the displayed Score built from
        // caught notes.
        InGameManager.I.result.questGameVal = m_model.TotalScore;
    }

    public override void OnQuestFailed()
    {
        InGameManager.I.result.questGameVal = m_model.TotalScore;
    }

    
    
    #endregion

    #region イベントリスナー

    #region ダメージ・死亡

    /// <summary>
    /// ダメージ
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="damage"></param>
    public override void OnCharacterDamaged(Character chara, DamageData damage, int damageValue)
    {
        // For non-enemy characters, a real hit lowers the gauge. Slip damage and hits taken by
        // shield, barrier, parry or just guard leave it alone.
        if (!chara.IsEnemy())
        {
            if (damage == null)
            {
                return;
            }

            if (!damage.IsSlipDamage && !damage.IsShield && !damage.IsBarrier && !damage.IsParry && !damage.IsJustGurd)
            {
                // 被ダメージ
                AddGauge(-Info.gaugeReduceDamaged);
            }

            return;
        }

        // Enemy hits go to scoring; damage is passed on, but DamagedScore does not read it.
        DamagedScore(chara, damage, damageValue);
    }

    /// <summary>
    /// ダメージによるスコア
    /// </summary>
    private void DamagedScore(Character obj, DamageData damage, int damageValue)
    {
        var fever = this.IsFever();
        // The model computes the score with the fever flag; zero or negative means nothing is
        // shown or dropped.
        var score = this.m_model.TakeDamageScore(obj, fever);
        if (score <= 0)
        {
            return;
        }

        // スコア表示
        PlayAddScore(score, obj.GetCenterPosition());

        // ノーツドロップ
        var gauge = obj.GetScoreValue1_2(this.m_questGameType);
        // The first note carries the full score and the gauge from GetScoreValue1_2; the loop
        // below adds empty notes for show only.
        DropNote(score, gauge, obj.GetCenterPosition(), Vector3.one);

        // アイテム数計算
        int loopCount = Mathf.Clamp(score / m_scoreUnit, 1, m_info.maxDropItemNum) - 1;

        for (int i = 0; i < loopCount; ++i)
        {
            // 数値0のノーツを撒く
            DropNote(0, 0, obj.GetCenterPosition(), Vector3.one);
        }
    }

    /// <summary>
    /// 死亡時
    /// </summary>
    /// <param name="chara"></param>
    public override void OnCharacterDeath(Character chara)
    {
        var fever = this.IsFever();
        // Death scoring uses TakeDestroyScore with a factor of 1 and the gauge from
        // GetScoreValue2, then drops notes the same way as DamagedScore.
        var score = this.m_model.TakeDestroyScore(chara, fever, 1f);
        if (score <= 0)
        {
            return;
        }

        // スコア表示
        PlayAddScore(score, chara.GetCenterPosition());

        // ノーツドロップ
        var gauge = chara.GetScoreValue2();
        DropNote(score, gauge, chara.GetCenterPosition(), Vector3.one);

        // アイテム数計算
        var loopCount = Mathf.Clamp(score / this.m_scoreUnit, 1, this.m_info.maxDropItemNum) - 1;

        for (var i = 0; i < loopCount; ++i)
        {
            // 数値0のノーツを撒く
            DropNote(0, 0, chara.GetCenterPosition(), Vector3.one);
        }
    }

    /// <summary>
    /// 敵死亡時
    /// </summary>
    /// <param name="character">キャラクター</param>
    public override void OnEnemyDeath(Character character)
    {
        // When infiniteResponseScoreCountFlag is 1, enemy deaths reported through this event are
        // also scored through OnCharacterDeath.
        if (Info.infiniteResponseScoreCountFlag == 1)
        {
            OnCharacterDeath(character);
        }
    }

    /// <summary>
    /// オブジェクトダメージ時
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="damage"></param>
    public override void OnObjectDamaged(BreakableObjectBase obj, DamageData damage)
    {
        // Object hits add gauge only. The first note has score 0, and the extra-note count comes
        // from gauge / m_scoreUnit instead of score.
        if (damage.DamageValue <= 0)
        {
            return;
        }

        var gauge = obj.GetScoreValue1_2(m_questGameType);
        if (gauge <= 0)
        {
            return;
        }

        DropNote(0, gauge, obj.GetCenterPosition(), Vector3.one);

        // アイテム数計算
        int loopCount = Mathf.Clamp(gauge / m_scoreUnit, 1, m_info.maxDropItemNum) - 1;

        for (int i = 0; i < loopCount; ++i)
        {
            // 数値0のノーツを撒く
            DropNote(0, 0, obj.GetCenterPosition(), Vector3.one);
        }
    }

    /// <summary>
    /// オブジェクト破壊時
    /// </summary>
    /// <param name="obj"></param>
    public override void OnBreakObject(PlacementObject obj)
    {
        // Only treasure boxes score when broken; other placement objects are ignored.
        if (obj is TreasureBox)
        {
            var fever = this.IsFever();
            var score = this.m_model.TakeDestroyScore(obj, fever, 1f);
            if (score <= 0)
            {
                return;
            }

            // スコア表示
            PlayAddScore(score, obj.GetCenterPosition());

            // ノーツドロップ
            var gauge = obj.GetScoreValue2();
            DropNote(score, gauge, obj.GetCenterPosition(), Vector3.one);

            // アイテム数計算
            var loopCount = Mathf.Clamp(score / this.m_scoreUnit, 1, this.m_info.maxDropItemNum) - 1;

            for (var i = 0; i < loopCount; ++i)
            {
                // 数値0のノーツを撒く
                DropNote(0, 0, obj.GetCenterPosition(), Vector3.one);
            }
        }
    }

    /// <summary>
    /// 得点を表示
    /// </summary>
    /// <param name="score">スコア値</param>
    /// <param name="startPos3D">開始位置 3D空間上の座標</param>
    /// <returns>表示したAddTimeScore</returns>
    protected AddTimeScore PlayAddScore(int score, Vector3 startPos3D)
    {
        if (m_scoreItem == null)
        {
            return null;
        }

        // Borrows a pooled popup, parents it under the damage font root and sets it up for this
        // score; OnComplete returns it to the pool.
        CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(m_scoreItem as UnityEngine.GameObject);
        AddTimeScore addtimeScore = obj.GetComponent<AddTimeScore>();
        addtimeScore.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
        addtimeScore.transform.position = addtimeScore.Get2DStartPosition();
        addtimeScore.transform.localScale = Vector3.one;
        addtimeScore.parentLabel = null;
        addtimeScore.scoreValue = score;
        addtimeScore.startPosition = startPos3D;

        addtimeScore.paramScaleMin = 1f;
        addtimeScore.paramScaleMax = 1.1f;
        addtimeScore.timeScale = 0.25f;
        addtimeScore.SetSecondSpriteEnable(false);

        addtimeScore.OnComplete = (s) => {
            s.Release();
        };
        // Every score popup uses the same fixed orange-yellow color, whatever the value.
        addtimeScore.GetColor = (v) => {return new Color(1,0.8f,0);};
        m_scoreItems.Add(obj);
        return addtimeScore;
    }

    /// <summary>
    /// ノーツをドロップ
    /// </summary>
    /// <param name="score">ドロップするスコア</param>
    /// <param name="gauge">ドロップするゲージ量</param>
    /// <param name="center">落とす場所</param>
    /// <param name="scale">ノーツのスケール</param>
    protected void DropNote(int score, int gauge, Vector3 center, Vector3 scale)
    {
        // The drop sound plays even when the note is credited at once instead of spawned.
        if (!string.IsNullOrEmpty(m_info.dropSound))
        {
            SoundManager.I.PlaySplitSE(m_info.dropSound);
        }

        // The score and gauge are credited immediately, and nothing spawns, in three cases: there
        // is no valid stage, more than maxDropItemNum drops are already on the field, or there is
        // no drop asset.
        if (!StageManager.IsValid() || StageManager.I.dropItems.Count > Info.maxDropItemNum || string.IsNullOrEmpty(m_info.monsterDropAsset))
        {
            AddScore(score);
            AddGauge(gauge);
            return;
        }

        // The prefab is loaded by name on every call and borrowed from the object pool.
        var prefab = Resources.Load("Item/Prefabs/" + m_info.monsterDropAsset) as GameObject;
        var dropItem = Singleton<CachedObjectManager>.I.BorrowObject(prefab).gameObject;
        dropItem.transform.position = center;
        dropItem.transform.rotation = Quaternion.identity;
        dropItem.transform.localScale = scale;
        dropItem.transform.parent = InGameManager.I.objectRoot.transform;

        var item = dropItem.GetComponent<DropItem>();
        if (item != null)
        {
            // The caught item carries the score in num and the gauge in id; OnCatchItem reads them
            // back the same way.
            item.m_Item = new Item {
                type = Refer.ItemType.EventPoint,
                name = m_info.monsterDropAsset,
                num = score,
                id = gauge
            };
        }

        if (StageManager.IsValid())
        {
            // The drop-count check above counts the entries registered here.
            StageManager.I.dropItems.Add(item);
        }
    }

    /// <summary>
    /// アイテム取得時
    /// </summary>
    /// <param name="value"></param>
    public override void OnCatchItem(Item value)
    {
        // Credits the note's score and gauge (num and id, as set in DropNote), then plays a
        // throttled gauge sound.
        AddScore(value.num);
        AddGauge(value.id);

        // 効果音再生
        PlaySE();
    }

    #endregion

    /// <summary>
    /// 敵出現時
    /// </summary>
    /// <param name="enemy"></param>
    public override void OnPopedEnemy(Character enemy)
    {
        // Keeps the latest popped enemy that listens for gauge events; the fever state notifies it
        // when fever begins.
        var gauge = enemy as IGaugeEventListner;
        if (gauge != null)
        {
            this.gaugeEventListner = gauge;
        }
    }

    private IGaugeEventListner gaugeEventListner;

    public IGaugeEventListner GaugeEventListner{
        get { return this.gaugeEventListner; }
    }

    /// <summary>
    /// プレイヤー出現時
    /// </summary>
    /// <param name="player"></param>
    public override void OnAppearPlayer(Player player)
    {
        if (IsFever())
        {
            // Players who join during fever get the fever buffs straight away, since StartFever
            // only covered the players present at that time.
            StartBuff(player);
        }
    }

    /// <summary>
    /// プレイヤー退場時
    /// </summary>
    /// <param name="player"></param>
    public override void OnReturnPlayer(Player player)
    {
        // Leaving removes fever passives and ends this player's buffs, whether or not fever is
        // active.
        EndBuff(player);
    }
    #endregion

    #region フィーバー

    /// <summary>
    /// バフ開始
    /// </summary>
    /// <param name="player"></param>
    private void StartBuff(Player player)
    {
        // The passive skills are added on every call, before the check below, so they go in even
        // when live buffs already exist.
        foreach (var skill in this.feverPassive)
        {
            player.passiveSkillStatusRateConditions.Add(skill);
        }

        List<CharacterStatus> buffs;
        // If any status in the entry is still alive (a Unity object that converts to true), the
        // buffs are running and nothing new is applied. An entry whose statuses are all gone is
        // dropped and rebuilt.
        if (m_buffs.TryGetValue(player, out buffs))
        {
            if (buffs.Any(bf => (bool)bf))
            {
                return;
            }

            m_buffs.Remove(player);
        }

        // Prefers the buff set for this player's card and falls back to the entry with cardId 0;
        // with neither, the player gets passives only.
        var buffData = m_info.feverBuffs.FirstOrDefault(fb => fb.cardId == player.unit.Card.cardId) ?? m_info.feverBuffs.FirstOrDefault(fb => fb.cardId == 0);
        if (buffData == null)
        {
            return;
        }

        var addBuffs = new List<CharacterStatus>();

        foreach (var hit in buffData.buffs)
        {
            // Each hit becomes a status on the player, started once, and is tracked so that
            // EndBuff or EndFever can end it.
            var hitData = new AttackTable.HitData(hit);
            var status = player.SetupStatusImpl(player, hitData);
            status.OnStartStatusOnce();
            addBuffs.Add(status);
        }
            
        m_buffs.Add(player, addBuffs);
    }

    /// <summary>
    /// バフ終了
    /// </summary>
    /// <param name="player"></param>
    private void EndBuff(Player player)
    {
        foreach (var skill in this.feverPassive)
        {
            // Contains followed by Remove takes out one occurrence of each skill per call.
            if (player.passiveSkillStatusRateConditions.Contains(skill))
            {
                player.passiveSkillStatusRateConditions.Remove(skill);
            }
        }

        List<CharacterStatus> buffs;
        if (!m_buffs.TryGetValue(player, out buffs))
        {
            return;
        }
        foreach (CharacterStatus status in buffs)
        {
            // Statuses already destroyed convert to false and are skipped.
            if (status)
            {
                status.End();
            }
        }

        m_buffs.Remove(player);
    }


    /// <summary>
    /// ゲージリセット
    /// </summary>
    public virtual void ResetGauge()
    {
        // Empties the gauge and the bar. Where this client decides state, it also forces the
        // normal state, which runs EndFever if fever was on.
        Gauge = 0;
        DrawGauge();

        if (!CoopManager.IsSynchronize || Singleton<CoopManager>.I.IsRoomOwner())
        {
            StateContext.SetState(new HitScoreAttackNormalState(this));
        }
    }

    /// <summary>
    /// スコア加算
    /// </summary>
    /// <param name="value"></param>
    private void AddScore(int value)
    {
        // A maxScore of 0 or more caps the score, and once the cap is reached further adds are
        // ignored; a negative maxScore means no cap. For example, max 1000, score 950 and add 100
        // give 1000.
        if (m_info.maxScore >= 0)
        {
            if (Score < m_info.maxScore)
            {
                Score = Mathf.Min(Score + value, m_info.maxScore);
            }
        }
        else
        {
            Score += value;
        }

        this.DrawScore();

        // The score is redrawn for any value, but the add animation restarts only for positive
        // amounts.
        if (value <= 0)
            return;
        scoreAddAnimation.Stop();
        scoreAddAnimation.Play();
    }

    /// <summary>
    /// スコアを描画
    /// </summary>
    private void DrawScore()
    {
        // Writes digits upward from index 0 as the ones digit and stops after the highest nonzero
        // digit. For example, 305 sets txt_5, txt_0 and txt_3 on indexes 0 to 2, and a score of 0
        // shows a single txt_0. Digits beyond scoreNums.Length are not shown.
        int work = this.m_score;
        for (int i = 0; i < this.scoreNums.Length; ++i)
        {
            int digit = work % 10;
            var scoreNum = this.scoreNums[i];
            scoreNum.color    = activeScoreColor;
            scoreNum.spriteName = string.Format("txt_{0}", digit);
            work /= 10;
            scoreNum.gameObject.SetActive(true);
            if (work == 0)
            {
                break;
            }
        }

        if (scoreText != null)
        {
            // Format #,0 adds group separators, so 12345 becomes 12,345 in cultures that use a
            // comma.
            scoreText.text = m_score.ToString("#,0");
        }
    }

    /// <summary>
    /// ゲージ加算
    /// </summary>
    /// <param name="value"></param>
    protected void AddGauge(float value)
    {
        // With no positive gaugeMax the gauge is disabled entirely; otherwise it is clamped to
        // 0..gaugeMax.
        if (Info.gaugeMax <= 0)
        {
            return;
        }

        Gauge = Mathf.Max(0f, Mathf.Min(Gauge + value, Info.gaugeMax));

        DrawGauge();
    }


    /// <summary>
    /// ゲージ描画
    /// </summary>
    protected void DrawGauge()
    {
        if (scoreBar == null)
        {
            return;
        }

        if (m_info.gaugeMax <= 0)
        {
            return;
        }

        // The bar fills inversely to the curved gauge ratio. For example, gauge 25 of 100 on a
        // linear curve gives rate 0.25 and fillAmount 0.75.
        var rate = scoreBarCurve.Evaluate(m_gauge / m_info.gaugeMax);
        scoreBar.fillAmount = 1 - rate;
    }

    /// <summary>
    /// 効果音を再生
    /// </summary>
    private void PlaySE()
    {
        if (Info.gaugeMax <= 0)
        {
            return;
        }

        // Sounds are throttled by soundInterval seconds of Time.time. StartFever also stamps this
        // time, so a catch right after it does not overlap the fever sound.
        var now = Time.time;
        if (now - m_lastSoundTime < Info.soundInterval)
        {
            return;
        }

        // The time is stamped before the checks below, so a skipped sound at full gauge still
        // restarts the interval.
        m_lastSoundTime = now;

        var fever = IsFever();

        // In fever the rate counts as 100. Outside fever a full gauge plays nothing, leaving the
        // fever sound to StartFever.
        var gaugeRate = fever ? 100 : Mathf.RoundToInt(m_gauge * 100 / m_info.gaugeMax);
        if (gaugeRate >= 100 && !fever)
        {
            return;
        }

        // Takes the last entry whose threshold is at or below the rate, so gaugeSounds must be
        // listed in ascending order for the highest matching threshold to win. For example,
        // thresholds 0, 50 and 80 with rate 65 pick the 50 entry.
        var gs = this.m_info.gaugeSounds.LastOrDefault(s => s.gauge <= gaugeRate);
        if (gs != null)
        {
            SoundManager.I.PlaySplitSE(gs.sound);
        }
    }

    /// <summary>
    /// フィーバー開始
    /// </summary>
    public virtual void StartFever()
    {
        // Fever starts from a full gauge, which the fever state then drains.
        Gauge = Info.gaugeMax;

        // A leftover fever object is destroyed before a new one is made, so only one exists.
        if (m_feverObj)
        {
            Destroy(m_feverObj);
        }

        m_feverObj = (GameObject) Instantiate(feverObj);
        m_feverObj.transform.parent = feverRoot;
        m_feverObj.transform.localScale = Vector3.one;
        m_feverObj.transform.localPosition = Vector3.zero;

        if (!string.IsNullOrEmpty(m_info.feverSound))
        {
            m_lastSoundTime = Time.time;
            SoundManager.I.PlaySplitSE(m_info.feverSound);
        }

        if (!string.IsNullOrEmpty(Info.feverBgm))
        {
            m_bgm = StageManager.I.ChangeBGM(Info.feverBgm, StageManager.BgmObject.Priority.StageEvent, loop: true);
        }

        // The owner broadcasts true so that non-owner clients enter the fever state through
        // HandleCoopEvent.
        if (CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
        {
            var Coop_Model = new Coop_Model_Bool(); 
            Coop_Model.Value = true;
            Coop_Model.dest_object_id = 1004;
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(Coop_Model, multiple_order: true);
        }

        // フィーバー用バフ開始
        foreach (var c in Singleton<CharacterManager>.I.characters)
        {
            var player = c as Player;

            // Dead or inactive players are skipped; OnAppearPlayer covers those who join during
            // fever.
            if (player == null || player.IsDead() || !player.isActiveAndEnabled)
            {
                continue;
            }

            StartBuff(player);
        }

        // フィーバー用エフェクト開始
        if (this.m_info.feverEffectId > 0)
        {
            // The effect is created under the field root, and Update moves it to the camera's look
            // position each frame.
            this.m_feverEffect = Singleton<EffectManager>.I.Create(this.m_info.feverEffectId, Singleton<StageManager>.I.fieldRoot.transform);
        }
    }

    /// <summary>
    /// フィーバー終了
    /// </summary>
    public virtual void EndFever()
    {
        Gauge = 0;

        if (m_feverObj)
        {
            Destroy(m_feverObj);
        }

        if (m_bgm != null)
        {
            // Restores the BGM that ChangeBGM replaced in StartFever.
            StageManager.I.ResetBGM(m_bgm);
        }

        if (CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsRoomOwner())
        {
            // Value is left unset here; non-owners switch to the normal state whenever a received
            // Value is false.
            var Coop_Model = new Coop_Model_Bool(); 
            Coop_Model.dest_object_id = 1004;
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(Coop_Model, multiple_order: true);
        }

        // フィーバー用エフェクトを破棄
        if (this.m_feverEffect)
        {
            Singleton<EffectManager>.I.Destroy(this.m_feverEffect, true);
            this.m_feverEffect = null;
        }

        foreach (var c in Singleton<CharacterManager>.I.characters)
        {
            var player = c as Player;
            if (player == null)
            {
                continue;
            }

            // Passives are removed from every player, including the dead or inactive ones that
            // StartFever skipped.
            foreach (var skill in this.feverPassive)
            {
                if (player.passiveSkillStatusRateConditions.Contains(skill))
                {
                    player.passiveSkillStatusRateConditions.Remove(skill);
                }
            }
        }

        // Ends every tracked buff status, then clears the map so the next fever builds fresh
        // lists.
        foreach (KeyValuePair<Player, List<CharacterStatus>> entry in m_buffs)
        {
            List<CharacterStatus> buffs = entry.Value;

            foreach (CharacterStatus status in buffs)
            {
                if (status)
                {
                    status.End();
                }
            }
        }

        m_buffs.Clear();
    }
    #endregion

    /// <summary>
    /// Only non-owner clients of a synchronized game act on packets. A boolean packet sets the
    /// fever or normal state directly, which runs OnEnter or OnExit. The method returns true for
    /// every packet.
    /// </summary>
    public override bool HandleCoopEvent( Coop_Model_Base model )
    {
        if (CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner())
        {
            switch (model.packet_type)
            {
            case PACKET_TYPE.BOOLEAN:
                var Coop_Model_Bool = (Coop_Model_Bool)model;
                if (Coop_Model_Bool.Value)
                {
                    StateContext.SetState(new HitScoreAttackFeaverState(this));
                }
                else
                {
                    StateContext.SetState(new HitScoreAttackNormalState(this));
                }
                break;
            }
        }
        return true;
    }

    public void Update()
    {
        // Keeps the fever effect centered on the field camera's look point every frame.
        if (m_feverEffect != null)
        {
            var fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
            m_feverEffect.Position = fieldCamera.lookPosition;
        }
    }

    /// <summary>
    /// 利き手切り替え
    /// </summary>
    /// <param name="ev"></param>
    public override void OnHandnessTypeChanged(InGameEventChangeHandednessType ev)
    {
        var pos = rootObj.localPosition;
        // Left-handed mode shifts the root 60 units on x; the other axes keep their values.
        pos.x = ev.IsLeft ? 60 : 0;
        rootObj.localPosition = pos;
    }
}
