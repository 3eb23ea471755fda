/*
 * Runs a boss whose body takes no real damage until it is knocked down, and which uses detachable
 * part monsters and a shared item gauge. Until the down state, hits only build up a hidden damage
 * total; each time the total passes the barrier life, the boss throws an item bullet, and its
 * landing drops a thunder item through the gauge UI. When the gauge fills, the UI calls
 * OnGaugeFilled, which sets the down flag and triggers the down message. Event files then drive
 * the fight by calling the private methods named in execActionObjectName. The down and
 * parts-broken flags choose which hit transform (weak point, normal point or base) targeting and
 * damage use. In co-op, the host owns the gauge value and item count and sends them to peers as
 * monster parameters, and HandleCoopEvent applies them on receipt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Monster_2104 : BossMonster, IItemGaugeEventListner
{
    #region 定数宣言

    /// <summary>パラメータキー：ダウン状態</summary>
    private const string ParameterKey_IsDown = "ParameterKey_IsDown";

    /// <summary>パラメータキー：モード</summary>
    private const string ParameterKey_Mode = "Parameter_mode";

    /// <summary>パラメータキー：近接攻撃の回数</summary>
    private const string ParameterKey_FightCounter = "ParameterKey_FightCounter";

    /// <summary>パラメータキー：遠距離攻撃の回数</summary>
    private const string ParameterKey_ShootCounter = "ParameterKey_ShootCounter";

    /// <summary>パラメータキー：パーツを所持しているか</summary>
    private const string ParameterKey_HasParts = "ParameterKey_HasParts";

    /// <summary>パラメータキー：パーツが破壊されているか</summary>
    private const string ParameterKey_PartsBreak = "ParameterKey_PartsBreak";

    /// <summary>パラメータキー：アイテムゲージが最大か</summary>
    private const string ParameterKey_IsGaugeMax = "ParameterKey_IsGaugeMax";

    /// <summary>パラメータキー：アイテムゲージ値</summary>
    private const string ParameterKey_GaugeValue = "ParameterKey_GaugeValue";

    /// <summary>パラメータキー：アイテム投げる数</summary>
    private const string ParameterKey_ItemNum = "ParameterKey_ItemNum";

    //--------------------
    // モード定義
    //--------------------
    /// <summary>モード種別</summary>
    public enum AttackMode
    {
        /// <summary>初期値(遠距離攻撃)</summary>
        Shoot,

        /// <summary>近距離攻撃</summary>
        Fight,
    }

    /// <summary>短距離攻撃が可能な最大回数</summary>
    private const int MAX_FIGHT_COUNT = 5;

    /// <summary>遠距離攻撃が可能な最大回数</summary>
    private const int MAX_SHOOT_COUNT = 2;

    /// <summary>
    /// パーツのクラスターID
    /// <para>発生はMax-1の値から順になる</para>
    /// </summary>
    private enum PartsKey
    {
        /// <summary>ヘッド</summary>
        PARTS_HEAD = 1,

        /// <summary>カメラパーツ</summary>
        CAMERA_PARTS = 2,

        /// <summary>格納上限ID</summary>
        PARTS_MAX
    }

    /// <summary>パーツの最大数</summary>
    private const int MAX_PARTS_CLUSTER_ID = 3;

    /// <summary>アイテムを投げる回数</summary>
    private const int MAX_ITEM_NUM = 3;

    /// <summary>投げるアイテムバレット</summary>
    public const int DROP_BULLET_ID = 1635;

    /// <summary>雷取得：SE</summary>
    public const string GET_ITEM_SE = "se_as_12104005_3";

    /// <summary>近接攻撃の回数</summary>
    private int m_FightCounter;
    /// <summary>
    /// Long-range attack count, kept between 0 and MAX_SHOOT_COUNT by AddLongDistanceModeCount and
    /// mirrored into ParameterKey_ShootCounter.
    /// </summary>
    private int m_ShootCounter;

    /// <summary>イベント中に受けられるダメージの上限</summary>
    private int m_MaxEventHp;

    /// <summary>イベント中に受けたダメージ</summary>
    private int m_EventDamage;

    //-----------------------------------
    //  ゲージシステム用
    //-----------------------------------
    private Transform m_DownHitTrans;
    /// <summary>
    /// Hit listener on the "status_pos" weak point; it exists only if that transform has a
    /// Collider, so every use checks it for null first.
    /// </summary>
    private HitListener m_DownHitListener;
    private Transform m_NormalHitTrans;
    /// <summary>
    /// Hit listener on "normalhit_pos", which is hit while the boss is not down; it is null if that
    /// transform has no Collider.
    /// </summary>
    private HitListener m_NormalHitListener;
    /// <summary>
    /// Gauge UI created in LoadItemGaugeUI; it stays null if the prefab or its component is
    /// missing, and every gauge method returns early in that case.
    /// </summary>
    private UI_IngameItemGauge m_ItemGauge;
    /// <summary>
    /// Transform item bullets start from (4 units below it); DropItemBullet falls back to the body
    /// transform when it is null.
    /// </summary>
    private Transform m_ShootTransform;
    /// <summary>
    /// Local count of item bullets thrown but not yet picked up: DropItemBullet raises it and
    /// DropGaugeItem lowers it, each time republishing it as ParameterKey_ItemNum.
    /// </summary>
    private int m_ItemNum;
    #endregion

    //-----------------------------------
    //  パーツ人数分の配列
    //  1つ目から順に倒したら終了
    //-----------------------------------
    private readonly string[] PARTS_TRANS_NAME =
    {
        String.Empty,"Break","camera"
    };

    //-----------------------------------
    //  雲に装着するときの装着箇所
    //  1,2目から順に使用する
    //-----------------------------------
    private readonly string[] ATTACH_PARTS_NAMES =
    {
        String.Empty,"status_pos","camera"
    };

    //------------------------------------------
    // パーツの見た目
    //------------------------------------------
    private GameObject[] m_PartsObjects = new GameObject[MAX_PARTS_CLUSTER_ID];

    //--------------------
    // 待機アニメーションを複数持っているため
    // 固定で値を持たずリストの値でセットする
    //--------------------
    private string m_IdleAnimationName = string.Empty;

    //----------------------------------
    // パーツモンスターを持つ
    //----------------------------------
    private List<Monster_2117> m_partsMonster = new List<Monster_2117>();

    // イベント実行対応オブジェクト一覧
    private string[] execActionObjectName =
    {
        // ---------------------
        // EventMessageAction用
        // ----------------------
        "SetTargetable",
        "SetHitMode",
        "SetPartsMonsterHitMode",
        "SetNormalHitMode",
        "SetWeakPointHitMode",

        // ---------------------
        // ModeChangeAction用
        // ----------------------
        "AddShortDistanceModeCount",
        "AddLongDistanceModeCount",

        // -----------------------------
        // SummonPartsMonsterAction用
        // -----------------------------
        "SummonPartsMonsters",
        "SummonPartsMonster",

        // -----------------------------
        // CameraChangeAction用
        // -----------------------------
        "SetPolarFieldCamera",
        "SetResetPolarFieldCamera",
        "SetForceLookPolarFieldCamera",
        "SetResetForceLookPolarFieldCamera",

        // -----------------------------
        // EndCutIn用
        // -----------------------------
        "OnDownAction",
        "OnDownCompleteAction",

        // -----------------------------
        // PlayMadnessSpectrumAction用
        // -----------------------------
        "ResetItemGauge",

        // -----------------------------
        // CameraShakeAction用
        // -----------------------------
        "CameraShake"
    };


    #region sqrt障壁エフェクト

    /// <summary>エフェクトID配列</summary>
    private int[] sqrtBarrierEffectIds = { 14728,14960};

    /// <summary>エフェクトを動かす先のTransformの名前の配列</summary>
    private string[] sqrtBarrierEffectTransformArray
        = { "status_pos", "status_pos2"};

    #endregion

    /// <summary>
    /// ゲージ用UIのPrefabパスを取得
    /// </summary>
    public static string GetGaugePath()
    {
        // Loaded and instantiated by LoadItemGaugeUI, and also listed by GetExtendAssetPath.
        return "OutGame/Event/Ep3/UI_IngameGaugeEp3.prefab";
    }

    /// <summary>
    /// 雷アイテムのPrefabパスを取得
    /// </summary>
    public static string GetThunderItem()
    {
        // Passed to the gauge UI's DropItem each time a thrown item lands.
        return "OutGame/Event/Ep3/ThunderItem.prefab";
    }

    /// <summary>
    /// 拡張アセットのパスを取得
    /// </summary>
    public static List<string> GetExtendAssetPath()
    {
        // Returns the gauge UI path and then the thunder item path, in that order, in a new list
        // on each call.
        List<string> assetPaths = new List<string>();
        assetPaths.Add(GetGaugePath());
        assetPaths.Add(GetThunderItem());
        return assetPaths;
    }

    /// <summary>
    /// 雷アイテムを投げる用の弾を取得
    /// </summary>
    public static int GetBulletId()
    {
        // Returns 0 instead of a prefab id when the projectile manager singleton is not available.
        if(false == Singleton<ProjectileWeaponManager>.IsValid())
        {
            return 0;
        }
        var data = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(DROP_BULLET_ID);
        return data.prefabId;
    }
            

    /// <summary>
    /// True only while the boss is down and a part has broken; the weak point transform is used
    /// only in that state.
    /// </summary>
    private bool IsAttackWeakPoint()
    {
        return this.GetParameter<bool>(ParameterKey_IsDown) && this.GetParameter<bool>(ParameterKey_PartsBreak);
    }

    /// <summary>
    /// True whenever the boss is not down, whatever the part state; when down with no broken part,
    /// neither this nor IsAttackWeakPoint holds, so the overrides fall back to base behavior.
    /// </summary>
    private bool IsAttackNormalPoint()
    {
        return !this.GetParameter<bool>(ParameterKey_IsDown);
    }

    /// <summary>
    /// イベント実行対応アクション指定
    /// </summary>
    public override string[] ForceExecActionObjectName()
    {
        // Event actions may call only the method names in this list, so a new event-called method
        // must be added here.
        return this.execActionObjectName;
    }

    protected override void Start()
    {
        base.Start();

        // Runs after base.Start so the base setup is done before the gauge, hit points and
        // parameters are built.
        this.MonsterSetting();
    }

    protected override void Update()
    {
        base.Update();

        //-- ゲージ開放してMaxになった時にUIを回収させる
        if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying
            && null != m_ItemGauge )
        {
            // Runs only in the playing state and only after the gauge UI has loaded.
            m_ItemGauge.UpdateStateContext();
        }
    }

    protected override void OnDestroy()
    {
        m_partsMonster.Clear();
        // The list is set to null after clearing, so nothing may call SetPartsMonsterComponent or
        // GetPartsMonster after destroy.
        m_partsMonster = null;

        this.m_ItemGauge = null;
        base.OnDestroy();
    }

    private void MonsterSetting()
    {
        // 内部でSetGaugeがNullだったので一応ここでInitialize Param関連のように呼ぶ
        this.LoadItemGaugeUI();

        //-- ゲージのハンド位置取得
        m_ShootTransform = this.SearchTransform("status_pos2", false);


        // The order matters: part objects must be found before IsActiveParts can report them, and
        // both hit points must exist before the hit mode methods can switch their layers.
        this.SetupPartsGameObject();

        this.SetupNormalHitPoint();

        // SetupWeakPoint reads m_DownHitTrans.gameObject directly, so the model must contain
        // "status_pos".
        this.SetupWeakPoint();

        // Resets the mode, counters, flags and item count, and picks a new random seed.
        this.InitParameter();

        //-- イベントで使用するダメージ。この量以上ダメージを受けると雷アイテムが飛ぶ
        this.m_MaxEventHp = GetMonsterBarrierLife();
    }

    private void SetupParts()
    {
        // Walks cluster ids 2 down to 1 (index 0 is skipped) and stores whether each part's object
        // is active under ParameterKey_HasParts plus the id, for example "ParameterKey_HasParts2".
        for (var clusterId = MAX_PARTS_CLUSTER_ID - 1; clusterId > 0; clusterId--)
        {
            var key = (PartsKey)clusterId;
            string paramKey = ParameterKey_HasParts + clusterId;
            this.SetParameter<bool>(paramKey, this.IsActiveParts(key));
        }
    }

    private void SetupPartsGameObject()
    {
        // Starts at PARTS_MAX - 1 = 2 and stops before 0, so slot 0 of m_PartsObjects stays null
        // and the empty name at PARTS_TRANS_NAME[0] is never searched.
        for (var clusterId = (int)PartsKey.PARTS_MAX - 1; 0 < clusterId; clusterId--)
        {
            var bodyParts = SearchTransform(PARTS_TRANS_NAME[clusterId], true);
            if (null != bodyParts)
            {
                // A part whose transform is not found leaves its slot null, and IsActiveParts then
                // reports it as inactive.
                m_PartsObjects[clusterId] = bodyParts.gameObject;
            }

            
        }
    }

    //-- ヒットストップ時に、ヒットフラッシュを伝えるTransform検索の拡張。
    //   ClusterGroupで指定したパーツが非表示になっていても
    //   PartsTransのオブジェクトを返す。
    public override string GetHitFlashTransformName(int index)
    {
        // The camera part has no flash transform, so it returns null; index 0 returns the empty
        // name, and an index above 2 is outside the array.
        if (index == (int)PartsKey.CAMERA_PARTS)
        {
            return null;
        }
        return PARTS_TRANS_NAME[index];
    }

    public override string GetPartsTransformName(int index)
    {
        // Uses the same mapping as GetHitFlashTransformName: null for the camera part, the
        // PARTS_TRANS_NAME entry otherwise.
        if (index == (int)PartsKey.CAMERA_PARTS)
        {
            return null;
        }
        return PARTS_TRANS_NAME[index];
    }


    /// <summary>パーツを配置する</summary>
    private void SummonPartsMonsters()
    {
        // Summons the camera part (2) first and the head (1) second, following the Max-1-downward
        // order in the PartsKey summary.
        for (var clusterId = (int)PartsKey.PARTS_MAX - 1; 0 < clusterId; clusterId--)
        {
            this.SummonPartsMonster(clusterId);
        }
    }


    /// <summary>パーツを配置する</summary>
    private void SummonPartsMonster(int clusterId)
    {
        // クラスターIDをパーツIDとする
        var popId = clusterId;
        // The pop id is the cluster id, so the pop parameters, the attach point from
        // ATTACH_PARTS_NAMES and the HasParts key all share one index.
        this.SetupPopEnemyParam(popId, clusterId);

        // Cluster 1 attaches to "status_pos" and cluster 2 to "camera".
        this.SetPopEnemyParamTransform(popId, this.ATTACH_PARTS_NAMES[clusterId]);
        this.PopEnemyWithPopEnemyParam(popId);

        //-- キットとパーツを同じフラグで管理すると
        //   コンパイル時点でフラグが立っていないため
        //   ランダムモードでキットが存在しない扱いになってしまうため
        //   キットはパーツのフラグを参照して取得する
        this.SetParameterBool(ParameterKey_HasParts + clusterId, true);

    }

    /// <summary>
    /// Only Monster_2117 instances are kept; any other monster type is ignored silently.
    /// </summary>
    public void SetPartsMonsterComponent(Monster monster)
    {
        //-- 登録したキットモンスターを保持しておく。
        Monster_2117 kit = monster as Monster_2117;
        if (null != kit)
        {
            m_partsMonster.Add(kit);
        }
    }

    /// <summary>
    /// Clears that part's HasParts flag, sets the shared parts-broken flag, and triggers
    /// "OnDeadPartial" for the event side.
    /// </summary>
    public override void OnDestroyPartialMonster(Monster monster)
    {
        if(null == monster)
        {
            return;
        }

        // ネックレスのクラスターIDと差を取っている(ネックレスのクラスターIDは2)
        var partsId = monster.stageEnemyData.data.clusterId - stageEnemyData.data.clusterId;
        this.SetParameterBool(ParameterKey_HasParts + partsId,false);

        // パーツ破壊フラグをオン
        this.SetParameterBool(ParameterKey_PartsBreak, true);
        OnMessageTrriger("OnDeadPartial");
    }

    private bool IsActiveParts(PartsKey partskey)
    {
        // The enum value indexes m_PartsObjects directly, so only keys 1 and 2 are in range.
        var index = (int)partskey;
        if (null == m_PartsObjects[index])
        {
            return false;
        }
        return m_PartsObjects[index].activeSelf;
    }

    //-- パーツ個々のHit時のコール関数
    private void SetPartsMonsterHitMode(bool bHit)
    {
        // Only the head part's hit mode is switched; once any part has broken, later calls leave
        // the head unchanged.
        if (null == this.GetPartsMonster(PartsKey.PARTS_HEAD))
        {
            return;
        }

        if(this.GetParameter<bool>(ParameterKey_PartsBreak))
        {
            return;
        }

        this.GetPartsMonster(PartsKey.PARTS_HEAD).SetHitMode(bHit);
    }

    private Monster_2117 GetPartsMonster(PartsKey targetType)
    {
        // Linear search returning the first kit whose GetPartsType matches, or null when none was
        // registered.
        for (int i = 0; i < m_partsMonster.Count; ++i)
        {
            if (m_partsMonster[i].GetPartsType() == (int)targetType)
            {
                return m_partsMonster[i];
            }
        }

        return null;
    }



    //--今回は仮実装。本体のランチャー用弱点
    private void SetupWeakPoint()
    {
        m_DownHitTrans = SearchTransform("status_pos", false);

        // The listener is added only when the transform has a Collider, because HitListener relays
        // collider hits back to this boss via SetSendCharacter.
        Collider Collider = m_DownHitTrans.gameObject.GetComponent<Collider>();

        if (null != Collider)
        {
            this.m_DownHitListener = m_DownHitTrans.gameObject.AddComponent<HitListener>();
            this.m_DownHitListener.SetSendCharacter(this);
        }
    }

    //--今回は仮実装。本体のランチャー用通常ヒットポイント
    private void SetupNormalHitPoint()
    {
        // Same setup as SetupWeakPoint, for the hit point used while the boss is not down.
        this.m_NormalHitTrans = SearchTransform("normalhit_pos", false);

        Collider Collider = m_NormalHitTrans.gameObject.GetComponent<Collider>();

        if (null != Collider)
        {
            this.m_NormalHitListener = m_NormalHitTrans.gameObject.AddComponent<HitListener>();
            this.m_NormalHitListener.SetSendCharacter(this);
        }

    }

    private void SetWeakPointHitMode(bool bHit)
    {
        // An enable request is ignored until a part has broken; a disable request always goes
        // through.
        if (bHit && false == GetParameter<bool>(ParameterKey_PartsBreak))
        {
            return;
        }

        if (bHit)
        {
            if (null != this.m_DownHitListener && null != this.m_DownHitListener.gameObject)
            {
                // Moving the object to the "Monster" layer makes it hittable; "CharacterIgnore"
                // takes it out of hit checks, and IsHitMode reads this layer back.
                this.m_DownHitListener.gameObject.layer = LayerMask.NameToLayer("Monster");
            }
        }
        else
        {
            if (null != this.m_DownHitListener && null != this.m_DownHitListener.gameObject)
            {
                this.m_DownHitListener.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
            }
        }
    }

   
    private void SetNormalHitMode(bool bHit)
    {
        // Unlike SetWeakPointHitMode, there is no flag guard, so events and OnGaugeFilled can
        // toggle it at any time.
        if (bHit)
        {
            if (null != this.m_NormalHitListener && null != this.m_NormalHitListener.gameObject)
            {
                this.m_NormalHitListener.gameObject.layer = LayerMask.NameToLayer("Monster");
            }
        }
        else
        {
            if (null != this.m_NormalHitListener && null != this.m_NormalHitListener.gameObject)
            {
                this.m_NormalHitListener.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
            }
        }
    }

    public override Transform GetWeakPointTransform(StageObject attacker)
    {
        // Weak point when down with a broken part, normal point when not down; if the chosen
        // transform is null, or the boss is down with no broken part, the base result is used.
        if (this.IsAttackWeakPoint())
        {
            if (null != this.m_DownHitTrans)
            {
                return m_DownHitTrans;
            }
        }
        else if (this.IsAttackNormalPoint())
        {
            if (null != this.m_NormalHitTrans)
            {
                return m_NormalHitTrans;
            }
        }
        return base.GetWeakPointTransform(attacker);
    }


    public override Transform GetTargetCursorTransform()
    {
        if (this.IsAttackWeakPoint())
        {
            if (null != this.m_DownHitTrans)
            {
                return m_DownHitTrans;
            }
        }
        else if (this.IsAttackNormalPoint())
        {
            // Returns null when not down so that no target cursor appears on the normal point; the
            // base cursor is used only if "normalhit_pos" was not found.
            if (null != this.m_NormalHitTrans)
            {
                return null;
            }
        }

        return base.GetTargetCursorTransform();
    }

    public override bool IsHitMode()
    {
        // The hit mode is the layer of the active hit object ("Monster" means hittable); if that
        // listener is missing, or in neither state, the base decides.
        if(this.IsAttackWeakPoint())
        {
            if( null != this.m_DownHitListener &&  null != this.m_DownHitListener.gameObject)
            {
                return this.m_DownHitListener.gameObject.layer == LayerMask.NameToLayer("Monster");
            }
        }
        else if (this.IsAttackNormalPoint())
        {
            if (null != this.m_NormalHitListener && null != this.m_NormalHitListener.gameObject)
            {
                return this.m_NormalHitListener.gameObject.layer == LayerMask.NameToLayer("Monster");
            }
        }


        return base.IsHitMode();
    }

    public override bool IsMatchTargetGameObject(GameObject go)
    {
        // Matches only the one hit object active in the current state, so hits on the other hit
        // point do not count as targeting this monster.
        if(this.IsAttackWeakPoint())
        {
            if (null != this.m_DownHitTrans)
            {
                return m_DownHitTrans.gameObject == go;
            }

        }
        else if (this.IsAttackNormalPoint())
        {
            //今回はイベントフラグの名前が通常ターゲットのフラグと被っているため、
            //独自対応している
            if (null != this.m_NormalHitTrans)
            {
                return m_NormalHitTrans.gameObject == go;
            }

        }

        return base.IsMatchTargetGameObject(go);
    }

    public override void SetupHpBar()
    {
        // The boss HP bar is created and hidden at once; OnDownAction shows it only after a part
        // has broken.
        this.CreateHpGauge(Refer.MonsterHpGaugeType.EndPoint, false);
        this.SetEnableBossHpGauge(false);
    }

    private void SetEnableBossHpGauge(bool isEnable)
    {
        // Null check guards against CreateHpGauge not producing a bar.
        if (null != this.m_hpGaugeUI)
        {
            this.m_hpGaugeUI.gameObject.SetActive(isEnable);
        }
    }


    #region カメラ操作

    /// <summary>
    /// カメラ位置の操作
    /// </summary>
    private void SetPolarFieldCamera(object[] args)
    {
        // ObjectActionsStorage.cs の CallAction メソッドを参照
        float r = (float)args[0];
        // Each argument must be a boxed float, or the cast throws; the optional fourth argument is
        // the blend time, 0.1 seconds when it is left out.
        float phi = (float)args[1];
        float theta = (float)args[2];
        float leapTime = (args.Length <= 3) ? 0.1f : (float)args[3];

        // The camera is not touched when the stage manager or its main camera is missing.
        if (Singleton<StageManager>.IsValid() && null != Singleton<StageManager>.I.mainCamera)
        {
            var polarData = new Polar(r, phi, theta);
            Singleton<StageManager>.I.mainCamera.ChangePolar(polarData, leapTime);
        }
    }

    /// <summary>
    /// カメラ位置を通常に戻す
    /// </summary>
    private void SetResetPolarFieldCamera(bool isResetZoomLeapTime)
    {
        if (Singleton<StageManager>.IsValid() && null != Singleton<StageManager>.I.mainCamera)
        {
            // The flag chooses whether the zoom blend time is reset as well.
            Singleton<StageManager>.I.mainCamera.ResetChangePolar(isResetZoomLeapTime);
        }
    }

    /// <summary>
    /// カメラ位置の操作(目線固定解除)
    /// </summary>
    private void SetForceLookPolarFieldCamera(object[] args)
    {
        // ObjectActionsStorage.cs の CallAction メソッドを参照
        float r = (float)args[0];
        // Same argument rules as SetPolarFieldCamera: three boxed floats plus an optional blend
        // time.
        float phi = (float)args[1];
        float theta = (float)args[2];
        float leapTime = (args.Length <= 3) ? 0.1f : (float)args[3];

        if (Singleton<StageManager>.IsValid() && null != Singleton<StageManager>.I.mainCamera)
        {
            var polarData = new Polar(r, phi, theta);
            Singleton<StageManager>.I.mainCamera.ChangePolar(polarData, leapTime);

            // カメラ位置戻しイベントのイベントファイルがすでに、
            // プレイヤーをみているカメラを
            // プレイヤーに情報を集めるプランでイベントが作られていたので、
            // 急遽対応し、用意した処理。
            this.DisableForceLookTargetObject();
        }
    }

    /// <summary>
    /// カメラ位置を通常に戻す(目線固定)
    /// </summary>
    private void SetResetForceLookPolarFieldCamera(bool isResetZoomLeapTime)
    {
        if (Singleton<StageManager>.IsValid() && null != Singleton<StageManager>.I.mainCamera)
        {
            // After the reset, hands the forced look-at target back to the camera part, if that
            // part is registered.
            Singleton<StageManager>.I.mainCamera.ResetChangePolar(isResetZoomLeapTime);

            // カメラ位置戻しイベントのイベントファイルがすでに、
            // プレイヤーをみているカメラを
            // プレイヤーに情報を集めるプランでイベントが作られていたので、
            // 急遽対応し、用意した処理。
            var partsMonster = this.GetPartsMonster(PartsKey.CAMERA_PARTS);
            if (null != partsMonster)
            {
                partsMonster.SetForceLookTargetOjbect();
            }
        }
    }

    /// <summary>
    /// カメラを揺らす。本体が死んだら止めるため，パーツモンスターのIDを対象にアクションを出す
    /// </summary>
    private void CameraShake(object[] args)
    {
        // args[0] must be a boxed Vector3 shake mask and args[1] a boxed float duration.
        Vector3 shakeMask = (Vector3)args[0];
        float duration = (float)args[1];
        if (Singleton<StageManager>.IsValid() && null != Singleton<StageManager>.I.mainCamera)
        {
            // The shake is scaled by the FOV ratio and locked.
            Singleton<StageManager>.I.mainCamera.Shake(shakeMask, duration, isMultiplyFovRatio : true, isLock : true);
        }
    }

    #endregion

    private void InitParameter()
    {
        //-- 攻撃モードのリセット
        this.SetParameter<int>(ParameterKey_Mode, (int)AttackMode.Shoot);

        //-- 攻撃回数初期化
        this.SetParameter<int>(ParameterKey_FightCounter, 0);
        // Resets both the synced counters and, further down, the local copies, so the Add methods
        // count up from 0 again.
        this.SetParameter<int>(ParameterKey_ShootCounter, 0);

        this.SetParameter<bool>(ParameterKey_IsDown, false);

        this.SetParameter<bool>(ParameterKey_PartsBreak, false);
        // The gauge-max flag is cleared with the down flag, so a new boss starts with the gauge
        // not full.
        this.SetParameter<bool>(ParameterKey_IsGaugeMax, false);
        //-- ゲージ再制作時に0になるため
        this.SetParameter<int>(ParameterKey_ItemNum, 0);

        // The seed is stored locally and published; HandleCoopEvent reseeds peers on
        // ParameterKey_RandomSeed, so GetRandom in DropItemBullet gives the same sequence on each
        // side.
        int randomSeed = UnityEngine.Random.Range(0, Int32.MaxValue - 1);
        InitRandom(randomSeed);
        SetRandomSeedParameter(randomSeed);

        m_FightCounter = 0;
        m_ShootCounter = 0;
        // m_ItemNum restarts at 0 along with its parameter.
        m_ItemNum = 0;
    }

    public override void PlayMotionIdle()
    {
        //-- モードパラメータの値によってアニメーションを変更する
        //   イベントアニメーションは、onGeneratedのイベントアクションで登録する
        if (this.GetParameter<int>(ParameterKey_Mode) == (int)AttackMode.Fight)
        {
            //-- 近距離用
            if (string.IsNullOrEmpty(this.m_IdleAnimationName))
            {
                //-- 別の待機アニメーションだと反対方向に戻ってしまうので防止策
                this.m_IdleAnimationName = this.GetMotionNameWithMotionList(1);
            }
            // In Fight mode, the motion-list entry 1 name is cached the first time and then
            // reused, so the idle stays the same; CrossFade with -1 does not restart a motion that
            // is already playing.
            Motion.CrossFade(animation, this.m_IdleAnimationName, -1);//同じアニメーションがPlayされている場合は再生し直さない
        }
        else
        {
            //-- 遠距離用
            base.PlayMotionIdle();
        }
    }

    #region BlockType用のエフェクト特殊判定変更

    /// <summary>
    /// エフェクトプレイ前に位置調整と無効判定を入れる
    /// 再生し直しをしない
    /// </summary>
    public override void SetupBlockTypeEffect()
    {
        // Stops the existing block effects, then plays one effect per id, each on the transform
        // with the same index, so the id and name arrays must stay the same length.
        if (0 < this.sqrtBarrierEffectIds.Length)
        {
            // 色々名前とか書き換えるのが鬱陶しいので敢えてこのまま運用
            this.StopBlockTypeEffect();
            for (int i = 0; i < this.sqrtBarrierEffectIds.Length; ++i)
            {
                Transform thisTransform =
                    SearchTransform(this.sqrtBarrierEffectTransformArray[i],
                        isForce :false);

                if (null == thisTransform)
                {
                    // Falls back to the body transform when the named transform is missing, so the
                    // effect still plays.
                    thisTransform = this.myTransform;
                }

                this.blockTypeEffectList.Add(
                    PlayEffect(
                        this.sqrtBarrierEffectIds[i],
                    thisTransform,
                    Vector3.zero));
            }
        }
    }

    #endregion


    /// <summary>
    /// ダウン中以外はダメージを無効化して蓄積し、
    /// 蓄積量が上限を超えたらアイテムを投げる
    /// </summary>
    protected override void ReceiveDamage(DamageData damage, int damageValue, int elementDamageValue)
    {
        // While not down, all damage is added to m_EventDamage and then set to zero before it
        // reaches the base, so the HP does not change.
        if(false == this.GetParameter<bool>(ParameterKey_IsDown))
        {
            this.m_EventDamage += (damageValue + elementDamageValue);

            // ダメージを0に上書きして攻撃を無効化
            damage.DamageValue = 0;
            damage.ElementDamageValue = 0;
            damageValue = 0;
            elementDamageValue = 0;

            // Strictly greater: with m_MaxEventHp 1000, hits of 600 and 500 reach 1100, which
            // resets the total to 0 and may throw an item.
            if (this.m_EventDamage > this.m_MaxEventHp )
            {
                this.m_EventDamage = 0;
                // 弾数制限
                if( this.IsEnableShootItemBullet() )
                {
                    // アイテムを投げる攻撃を発動
                    this.DropItemBullet(c =>
                        {
                        // 発射した弾が対象に当たったらDropItemを実行
                        this.DropGaugeItem(c.transform.position);
                    });
                }
            }
        }
        // The base call always runs, with zeroed values when not down.
        base.ReceiveDamage(damage, damageValue, elementDamageValue);
    }

    protected override DamageFont PlayDamageEffect(StageObject hitObj , DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
    {
        //-- ダウン判定および無効判定
        if(false == this.GetParameter<bool>(ParameterKey_IsDown)
            || damage.DamageValue == 0)
        {
            return base.PlayDamageEffectSetDispFont(hitObj, damage, damageValue, elementDamageValue, attackerPosition,false);
        }

        return base.PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);
    }

    /// <summary>
    /// ダメージ計算してよいか？
    /// </summary>
    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        //-- ヒットモードでない場合はダメージを受けない。
        if (false == IsHitMode())
        {
            // Damage is blocked whenever the active hit object is not on the "Monster" layer.
            return false;
        }
        return base.IsDamageableState(hitObj, ac);
    }

    #region イベント用コール

    private void AddShortDistanceModeCount()
    {
        // Caps at MAX_FIGHT_COUNT: a sixth call leaves the count at 5.
        this.m_FightCounter++;
        // 最大値を超えた場合
        if (this.m_FightCounter > MAX_FIGHT_COUNT)
        {
            this.m_FightCounter = MAX_FIGHT_COUNT;
        }
        this.SetParameterInt(ParameterKey_FightCounter, this.m_FightCounter);
    }

    private void AddLongDistanceModeCount()
    {
        // Caps at MAX_SHOOT_COUNT: a third call leaves the count at 2.
        this.m_ShootCounter++;

        // 最大値を超えた場合
        if (this.m_ShootCounter > MAX_SHOOT_COUNT)
        {
            this.m_ShootCounter = MAX_SHOOT_COUNT;
        }
        this.SetParameterInt(ParameterKey_ShootCounter, this.m_ShootCounter);
    }

    /// <summary>
    /// モードの変更
    /// </summary>
    private void ModeChange(int mode)
    {
        //-- 攻撃回数をリセット
        this.m_FightCounter = 0;
        this.m_ShootCounter = 0;
        // Both counters are zeroed before the mode changes, so the new mode starts counting from
        // 0.
        this.SetParameterInt(ParameterKey_FightCounter, 0);
        this.SetParameterInt(ParameterKey_ShootCounter, 0);

        //-- 攻撃モードを変えてアニメーションを変更する。
        this.SetParameterInt(ParameterKey_Mode, mode);
    }

    /// <summary>
    /// スキャンカットインを終了し、ダウン状態を作る
    /// </summary>
    private void OnDownAction()
    {
        // The damage total is cleared on entering the down state, and ReceiveDamage stops adding
        // to it while down.
        this.m_EventDamage = 0;
        this.SetParameterBool(ParameterKey_IsDown, true);
        //-- ダウン状態に通常ゲージが表示できず
        //   ゲージの準備が出来ていないため

        if (null != m_ItemGauge)
        {
            // The item gauge is hidden for the whole down state and shown again in
            // OnDownCompleteAction.
            m_ItemGauge.gameObject.SetActive(false);
        }

        // With a broken part, the body's HP bar is shown; otherwise the head part's bar is shown,
        // so the bar always belongs to what can take damage.
        if( this.GetParameter<bool>(ParameterKey_PartsBreak))
        {
            this.SetEnableBossHpGauge(true);
        }
        else
        {
            var parts = this.GetPartsMonster(PartsKey.PARTS_HEAD);
            if (null != parts)
            {
                parts.SetEnableBossHpGauge(true);
            }
        }
    }

    /// <summary>
    /// ダウン状態を解除する
    /// </summary>
    private void OnDownCompleteAction()
    {
        // ダウン状態を解除
        m_EventDamage = 0;
        // Clearing the down flag sends targeting back to the normal hit point and damage back to
        // being stored up.
        this.SetParameterBool(ParameterKey_IsDown, false);

        this.SetEnableBossHpGauge(false);
        // Both HP bars are hidden, since which one was shown is not recorded.
        var parts = this.GetPartsMonster(PartsKey.PARTS_HEAD);
        if (null != parts)
        {
            parts.SetEnableBossHpGauge(false);
        }

        if ( null != m_ItemGauge)
        {
            m_ItemGauge.gameObject.SetActive(true);
        }
    }

  
    #endregion

    /// <summary>
    /// 協力プレイで受信したパラメータを反映する
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            // MonsterParameterInt受信処理
            case PACKET_TYPE.MONSTER_PARAMETER_INT:
                {
                    Coop_Model_MonsterParameterInt intModel = model as Coop_Model_MonsterParameterInt;

                    if (null != intModel)
                    {
                        // A seed parameter reseeds this instance's random sequence to match the
                        // sender.
                        if (intModel.Key == Monster.ParameterKey_RandomSeed)
                        {
                            InitRandom(intModel.IntegerValue);
                        }
                        if (intModel.Key == ParameterKey_GaugeValue)
                        {
                            if (null != m_ItemGauge)
                            {
                                // Clients set the gauge to the host's value directly, without
                                // adding anything locally.
                                m_ItemGauge.SetGauge(intModel.IntegerValue);
                            }
                        }
                        if(intModel.Key == ParameterKey_ItemNum)
                        {
                            // 0~3以上の場合は受信しても、本処理は行わない
                            if( 0 <= intModel.IntegerValue && intModel.IntegerValue < m_ItemNum )
                            {
                                this.m_ItemNum = intModel.IntegerValue;
                                // The adopted lower count means an item was taken, so the gauge
                                // grows; SetGaugeValue adds only on the host or when not
                                // synchronized.
                                this.SetGaugeValue();

                                // この要素はホストしか持たないデータなので
                                // 一度値がズレていることがわかるため上書き同期を行う
                                if( Singleton<CoopManager>.I.IsRoomOwner() )
                                {
                                    // The host republishes the count it adopted so every peer ends
                                    // up with the same value.
                                    SetParameterInt(ParameterKey_ItemNum, m_ItemNum);
                                }
                            }
                        }

                    }
                }
                break;
            // MonsterParameterBool受信処理
            case PACKET_TYPE.MONSTER_PARAMETER_BOOL:
                {
                    Coop_Model_MonsterParameterBool boolModel = model as Coop_Model_MonsterParameterBool;

                    if (null != boolModel)
                    {
                        if( boolModel.Key == ParameterKey_IsGaugeMax && null != m_ItemGauge )
                        {
                            if (boolModel.BoolValue)
                            {
                                // The gauge max state follows the synced flag: true starts it and
                                // false ends it.
                                m_ItemGauge.StartGaugeMax();
                            }
                            else
                            {
                                m_ItemGauge.EndGaugeMax();
                            }
                        }
                    }
                }
                break;
            default:
                break;
        }

        // The base handler always runs after the handling here, for every packet type.
        return base.HandleCoopEvent(model);
    }

    /// <summary>
    /// 雷ゲージ表示用のUI読み込み
    /// </summary>
    private void LoadItemGaugeUI()
    {
        // Loads and instantiates the gauge prefab; if the instance or its UI_IngameItemGauge
        // component is missing, the gauge stays null and all gauge features stay off.
        var prefab_Ui = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(GetGaugePath())) as GameObject;
        if (null == prefab_Ui)
        {
            return;
        }
        UI_IngameItemGauge uiNest = prefab_Ui.GetComponent<UI_IngameItemGauge>();
        if (null == uiNest)
        {
            return;
        }
        m_ItemGauge = uiNest;

        // The gauge's callback (which the UI calls, judging by its name, when a thunder item is
        // picked up) runs SetGaugeValue.
        m_ItemGauge.GaugeSetup((Chara) => { SetGaugeValue(); }, isGaugeMaxInvert : true);
        m_ItemGauge.SetEnemy(this);
        m_ItemGauge.SetAddValue = this.GetScoreValue1_2(EnemyScoreIndex.E_1_2_AFTER_GET_ITEM);
        // The increment and the maximum come from enemy score values, so the number of items
        // needed to fill the gauge depends on the data tables.
        m_ItemGauge.SetGaugeMax(this.GetScoreValue1_1(EnemyScoreIndex.E_1_1_THRESHOLD_1));
    }

    private void SetGaugeValue()
    {
        if( null == m_ItemGauge )
        {
            return;
        }

        // Only the host, or a game with no sync, changes the gauge; the result is cast to int and
        // published for clients to apply in HandleCoopEvent.
        if (false == CoopManager.IsSynchronize
            || Singleton<CoopManager>.I.IsRoomOwner())
        {
            m_ItemGauge.AddGauge(this.GetScoreValue1_2(EnemyScoreIndex.E_1_2_AFTER_GET_ITEM));
            var value = (int)m_ItemGauge.Gauge;
            this.SetParameterInt(ParameterKey_GaugeValue, value);
        }

    }

    private void DropGaugeItem(Vector3 targetPos)
    {
        if( null == m_ItemGauge )
        {
            return;
        }

        // 最後のアイテム投げる時の役目を行う
        // Bussu攻撃を当てて回復する攻撃を追加した時は
        // ここを消す必要あり
        if (this.GetParameter<int>(ParameterKey_ItemNum) == MAX_ITEM_NUM)
        {
            this.m_EventDamage = 0;
        }

        // 投げた数を減らす
        this.m_ItemNum--;

        // The lowered count is published at once, so a later DropItemBullet increments from this
        // value.
        this.SetParameterInt(ParameterKey_ItemNum, m_ItemNum);

        // クライアントは見た目として配置だけする
        if (CoopManager.IsSynchronize
            && false == Singleton<CoopManager>.I.IsRoomOwner())
        {
            // A client also sends its lowered count to the host, which accepts it in
            // HandleCoopEvent only if it is lower than the host's own.
            this.SendParameterToHost(ParameterKey_ItemNum, this.m_ItemNum);
        }

        // The item is placed locally on every peer; the gauge gain happens later in the pickup
        // callback, on the host.
        m_ItemGauge.DropItem(GetThunderItem(), targetPos);
        //-- アイテムを取る音
        if (Singleton<SoundManager>.IsValid())
        {
            // The pickup sound plays only when a sound manager exists.
            Singleton<SoundManager>.I.PlaySplitSE(GET_ITEM_SE, false, 0, false, false);
        }
    }

    private void ResetItemGauge()
    {
        if( null == m_ItemGauge )
        {
            return;
        }
        // The UI reset and the gauge-max flag are cleared together, so peers end the gauge max
        // state through HandleCoopEvent.
        m_ItemGauge.ResetGauge();

        SetParameterBool(ParameterKey_IsGaugeMax, false);
    }


    #region MonsterGauge周り
    /// <summary>
    /// ゲージMax時、UI側で呼び出される。
    /// </summary>
    public void OnGaugeFilled()
    {
        //-- 攻撃をヒットさせないようにする。
        this.SetNormalHitMode(false);
        // Entering the down state here makes the boss take real damage; the "OnMonsterDown"
        // message then lets events run OnDownAction.
        this.SetParameterBool(ParameterKey_IsDown, true);
        this.SetParameterBool(ParameterKey_IsGaugeMax, true);
        OnMessageTrriger("OnMonsterDown");
    }

    /// <summary>
    /// ゲージが0になったら、カットインの終了を行う。
    /// </summary>
    public void OnGaugeEmpty()
    {
        // Clearing the flag lets peers end their gauge max display.
        this.SetParameterBool(ParameterKey_IsGaugeMax, false);
    }

    #endregion

    #region アイテムを投げる攻撃

    private void DropItemBullet(Action<GameObject> onHitCallback)
    {
        AttackTable.HitData hitData = null;
        // Hit data comes from enemy skill 0: the first of its attacks with any hit data supplies
        // its last entry; if none has hit data, nothing is thrown and the count does not change.
        int skillId = this.GetEnemySkillId(0);
        if (false == ActionSkillTable.Datas.ContainsKey(skillId))
        {
            return;
        }
        ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];
        foreach (int attackId in actionSkillData.attackIds)
        {
            if (false == AttackTable.Datas.ContainsKey(attackId))
            {
                continue;
            }
            AttackTable.Data attackData = AttackTable.Datas[attackId];
            int hitDataCount = attackData.hitDatas.Count - 1;
            if (hitDataCount < 0)
            {
                continue;
            }
            hitData = attackData.hitDatas[hitDataCount];
            break;
        }

        if (null == hitData)
        {
            return;
        }

        // NOTE：ネコ以外には弾が飛ばないため、
        //       ダミーで対応とのことですが・・・
        //       4人取るとダゲキして、計算が狂ってしまうため
        var velocity = this.myTransform.forward * this.GetRandom().Next(5, 10) * 2.5f;
        velocity = Quaternion.Euler(0f, this.GetRandom().Next(-20, 25), 0f) * velocity;

        // The bullet is fired by the first friendly character, so GetFriends must not be empty;
        // IsEnableShootItemBullet counts bullets on that same character.
        var target = Singleton<CharacterManager>.I.GetFriends()[0];
        var targetPos = (this.m_NormalHitTrans != null) ? this.m_NormalHitTrans.position : this.myTransform.position;
        var initPos = (this.m_ShootTransform != null) ? this.m_ShootTransform.position : this.myTransform.position;
        // The start point is lowered by 4 units from the hand transform.
        initPos.y -= 4;// この距離からスタート

        // The count is raised and published before the shot.
        ++m_ItemNum;
        SetParameterInt(ParameterKey_ItemNum, m_ItemNum);

        // ユニークバレットを実装(生成)
        BulletController bulletController = target.Shoot(
            hitData,
            DROP_BULLET_ID,
            0.0f,
            initPos,
            Util.LookRotation(Vector3.forward),
            0, 0, null, false, 0f, ignoreCollisionTime :10f);//ignoreCollisionTimeは当たらないように大きめの設定;
        if (null == bulletController)
        {
            return;
        }

        // Only a PumpkinBombGetItem bullet gets the arc and the callback; any other controller
        // type returns here.
        var dropObject = bulletController as PumpkinBombGetItem;
        if (null == dropObject)
        {
            return;
        }

        // 放物線状に飛ばす
        dropObject.SetEndPosition(targetPos + velocity, iTween.EaseType.easeOutQuad, 3.5f, 1.1f, 10f);
        dropObject.onHitCallback = onHitCallback;
    }

    /// <summary>
    /// アイテム弾が撃てるか
    /// </summary>
    private bool IsEnableShootItemBullet()
    {
        //-- 発射済み小判弾の数を調べ一定数を超えていたら撃たない、
        List<BulletController> usingBullet = new List<BulletController>();
        Character target = Singleton<CharacterManager>.I.GetFriends()[0];
        // Null entries are skipped; only bullets with a PumpkinBombGetItem component count.
        for (int i = 0; i < target.bullets.Count; ++i)
        {
            GameObject bulletObj = target.bullets[i];
            if (null == bulletObj)
            {
                continue;
            }

            var bullet = bulletObj.GetComponent<PumpkinBombGetItem>();
            if (null != bullet)
            {
                usingBullet.Add(bullet);
            }
        }

        // Allows a throw only while fewer than MAX_ITEM_NUM (3) item bullets are in flight.
        return usingBullet.Count < MAX_ITEM_NUM;
    }

    #endregion
}
