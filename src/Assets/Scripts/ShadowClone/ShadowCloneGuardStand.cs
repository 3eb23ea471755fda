/*
 * Drives a guard stand whose animation follows a request state in mRequestType, which starts at
 * StartUp and then moves to Normal. The state switches to Charge while the user controller is
 * charging and back to Normal when it stops. Skill_01, Skill_02 and ChargeAttack return to Normal
 * or Charge once their clip ends. Each Update refreshes doGuard, steps that state, runs the base
 * update, then enables the push and Alma colliders only while charging. SetupStand prepares those
 * colliders, an HP bar and a StageObject on the stand effect; DestroyGuardStand removes the last
 * two on warp start and destroy. Automatic attacks are switched off.
 */
using UnityEngine;

public partial class ShadowCloneGuardStand : ShadowCloneAutoStand {

    /// <summary> 再生アニメーションタイプ </summary>
    public enum eGuardAnimType
    {
        /// <summary>
        /// The values double as the statusId passed to PlayGuard and cast back there, so Charge is
        /// 1, ChargeAttack 2 and Skill_01 3.
        /// </summary>
        Normal = 0,
        Charge,
        ChargeAttack,
        Skill_01,
        Skill_02,

        StartUp = 100,
    }

    /// <summary> コリジョンタイプ </summary>
    private enum CollidertType
    {
        /// <summary>
        /// The values index into the stand effect's CapsuleCollider array in SetupStand.
        /// </summary>
        Hit = 0,
        Pusher,      // 押されコリジョン
        Alma,        // プレイヤーがしがみつくコリジョン
    }

    public StageObject mAlma;

    // コリジョン
    private Collider mPushCollider;
    private Collider mAlmaCollider;

    // コライダープッシュリスナー
    private CharacterPushListener mCharaPusher;

    // ガード開始フラグ
    private bool   doGuard   = false;

    // アニメーション切り替え用変数
    protected eGuardAnimType mRequestType = eGuardAnimType.StartUp;

    // 初期化済みフラグ
    private bool   initFlag = true;

    // HPバー表示時間
    protected readonly float DispHpBarTime = 3f;
    // HPバーの色変え用変数
    protected Color BarrierHpColor = Color.cyan;

    // HPバー
    protected UI_Life       hpBar;
    // HPバー親
    protected GameObject    hpBarParentPanel;

    #region 再生アニメーション制御系
    /// <summary>
    /// アクション済みか
    /// </summary>
    protected bool IsActionRequest()
    {
        // While a skill request is active, UpdateAutoGuard only waits for its clip to end.
        return  mRequestType == eGuardAnimType.Skill_01
            ||  mRequestType == eGuardAnimType.Skill_02;
    }

    /// <summary>
    /// スタンド発生モーション中か
    /// </summary>
    protected bool IsStartUpRequest()
    {
        return mRequestType == eGuardAnimType.StartUp;
    }
    #endregion

    /// <summary>
    /// グアードスタンド用
    /// </summary>
    private Refer.Status GetStatusId()
    {
        return (Refer.Status.ChargeAndGuardStand);
    }

    protected override void RemoveStand()
    {
        owner.RemoveStatus(GetStatusId());
    }

    #region Setup
    public override void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit)
    {
        base.Setup(id, owner, effectId, finishEffectId, hit);

        // Setup returns to StartUp with initFlag set, so PlayGuard drops requests until
        // UpdateAutoGuard sees the startup clip finish.
        mRequestType = eGuardAnimType.StartUp;
		initFlag = true;
    }
	
    /// <summary>
    /// セットアップ
    /// </summary>
	protected override void SetupStand()
    {
        base.SetupStand();

        if (standEffectController != null)
        {
            // コリジョン格納
            CapsuleCollider[] colls = standEffectController.gameObject.GetComponentsInChildren<CapsuleCollider>();
            // At least three CapsuleColliders are required. With fewer, both fields keep their
            // previous values, and the block below is skipped while they are null.
            if (2 < colls.Length)
            {
                this.mPushCollider = colls[(int)CollidertType.Pusher];
                this.mAlmaCollider = colls[(int)CollidertType.Alma];
            }

            if (this.mAlmaCollider != null)
            {
                var angle = standEffectController.gameObject.GetComponentsInChildren<Rigidbody>(true);
                foreach (Rigidbody rigid in angle)
                {
                    // Every Rigidbody under the effect, inactive ones included, is fully frozen.
                    rigid.constraints = RigidbodyConstraints.FreezeAll;
                }

                if (this.mAlmaCollider != null && this.mPushCollider != null)
                {
                    // Both colliders start disabled and non-trigger; UpdateChargeGuardCollision
                    // turns them on only while charging.
                    mPushCollider.enabled = false;
                    mAlmaCollider.enabled = false;
                    mPushCollider.isTrigger = false;
                    mAlmaCollider.isTrigger = false;

                    CharacterPushListener push = mPushCollider.gameObject.GetComponent<CharacterPushListener>();
                    if (push != null)
                    {
                        // Any existing listener is removed at once, so the one added next is the
                        // only one and points at this owner.
                        DestroyImmediate(push);
                    }

                    // 押されフラグ用
                    mCharaPusher = mPushCollider.gameObject.AddComponent<CharacterPushListener>();
                    mCharaPusher.parentChara = this.owner;
                }
            }
        }

        SetupHpBar();

        if (standEffectController != null)
        {
            // パーティクルにはStageObject持たせてはいけない
            StageObject standObj = standEffectController.gameObject.GetComponent<StageObject>();
            if (standObj != null)
            {
                // DestroyImmediate removes an existing StageObject before a fresh one is added and
                // kept in mAlma, so the effect carries only that one.
                DestroyImmediate(standObj);
            }

            // プレイヤーがしがみつくコリジョンにStageObjectをアタッチ
            this.mAlma = standEffectController.gameObject.AddComponent<StageObject>();
        }
    }

    public void ReStart(Character owner, AttackTable.HitData hit)
    {
        // Requests animation 3, which is Skill_01, through the usual PlayGuard checks.
        PlayGuard(3, false);
    }

    // HpBar設定
    public void SetupHpBar()
    {
        // スタンド用専用HP-Barを用意する
        if (!Singleton<UIManager>.IsValid())
        {
            return;
        }
        // An existing bar is kept; after DestroyGuardStand nulls both fields, a new one is
        // borrowed from CachedObjectManager.
        if (this.hpBarParentPanel != null && this.hpBar != null)
        {
            return;
        }
        this.hpBarParentPanel = Singleton<UIManager>.I.UIHpBars.gameObject;
        this.hpBar = Singleton<CachedObjectManager>.I.BorrowObject((GameObject)Resources.Load("UI/Prefabs/UI_Life")).GetComponent<UI_Life>();
        this.hpBar.parent = owner;
        this.hpBar.transform.parent = this.hpBarParentPanel.transform;
        this.hpBar.transform.localScale = Vector3.one;
        this.hpBar.color = this.BarrierHpColor;
        this.hpBar.isUseStand = true;
        if (this.owner != null)
        {
            this.hpBar.SetupLevel(false, 0);
        }
        this.HideHpBar();
    }

    public void SetHpSlider(int HpValue, int MaxHpValue)
    {
        if (this.hpBar == null)
        {
            return;
        }
        if (HpValue <= 0)
        {
            this.hpBar.fillAmount = 0f;
            return;
        }
        // Fill is the HP ratio, so 30 of 120 gives 0.25. Zero or negative HP, or a MaxHpValue of
        // zero or less, gives 0.
        this.hpBar.fillAmount = ((MaxHpValue > 0) ? ((float)HpValue / (float)MaxHpValue) : 0f);
    }

    public void HideHpBar()
    {
        if (this.hpBar == null)
        {
            return;
        }
        this.hpBar.DispOff();
    }

    public void ShowHpBar()
    {
        if (this.hpBar == null)
        {
            return;
        }
        // DispOn receives DispHpBarTime, which is 3.
        this.hpBar.DispOn(this.DispHpBarTime);
    }
    #endregion

    /// <summary>
    /// アニメーション再生要求
    /// </summary>
    /// <param name="statusId"></param>
    /// <param name="isSkill"></param>
    public override void PlayGuard(int statusId = 0, bool isSkill = false) 
    {
        if (!IsValidAutoGuard())
        {
            return;
        }

        // 比較条件はスクリプトの変更に影響が及ぶので修正は慎重に
        if (this.initFlag) return;
        // When the current request is a skill or StartUp, isSkill is forced true for the base
        // call, whatever the caller passed.
        if (this.IsActionRequest() || this.IsStartUpRequest())
        {
            isSkill = true;
        }

        // mRequestType changes only after the validity and init checks pass, so a rejected request
        // leaves the state unchanged.
        this.mRequestType = (eGuardAnimType)statusId;
        base.PlayGuard(statusId, isSkill);
    }

    protected override void Update()
    {
        //ガードをするかを判定する
        CheckGuardFlag();
        
        // 自動ガード
        UpdateAutoGuard();

        base.Update();

        // チャージしていたらしがみつくコリジョン有効に
        UpdateChargeGuardCollision();
    }

    /// <summary>
    /// ガードフラグ更新
    /// </summary>
    private void CheckGuardFlag()
    {
        // doGuard mirrors the user controller's charge each frame; when the charge is off, the
        // stand's rotation is also reset.
        this.doGuard = false;
        if (IsChargeAtUserController() == true)
        {
            this.doGuard = true;
        }
        else
        {
            this.doGuard = false;
            this.ResetGuardStandRotation();
        }
    }


    // 自動：攻撃
    protected override void UpdateAutoAttack()
    {
    }


    /// <summary>
    /// 自動ガード
    /// </summary>
    protected virtual void UpdateAutoGuard()
    {
        // スタンド開始時
        if (this.mRequestType == eGuardAnimType.StartUp)
        {
            var id = GetActionSkillId();
            // StartUp ends once the check on the Normal clip, named from the action skill id,
            // reports it is no longer playing. Only this path clears initFlag.
            if (false == IsAnimationPlaying((int)eGuardAnimType.Normal, CreateSkillAnimClipName(id)))
            {
				this.initFlag = false;
                PlayGuard((int)eGuardAnimType.Normal, false);
            }
            return;
        }

        // 装着中
        if (IsActionRequest())
        {
            // A skill request returns to Normal when its own clip stops playing.
            if (false == IsAnimationPlaying((int)this.mRequestType, string.Empty))
            {
                PlayGuard((int)eGuardAnimType.Normal);
            }
            return;
        }

        // ガード開始要求が出ている場合
        if (this.doGuard)
        {
            if (this.mRequestType == eGuardAnimType.Normal)
            {
                // While guarding, Normal moves to Charge, and a ChargeAttack whose clip has ended
                // also returns to Charge.
                PlayGuard((int)eGuardAnimType.Charge);
            }
            if (this.mRequestType == eGuardAnimType.ChargeAttack && IsAnimationPlaying((int)eGuardAnimType.ChargeAttack, string.Empty) == false)
            {
                PlayGuard((int)eGuardAnimType.Charge);
            }
        }
        // 盾構え解除された場合
        else
        {
            // When the guard is released, Charge goes straight back to Normal; ChargeAttack goes
            // back only after its clip ends.
            if (this.mRequestType == eGuardAnimType.Charge)
            {
                PlayGuard((int)eGuardAnimType.Normal);
                return;
            }
            if (this.mRequestType == eGuardAnimType.ChargeAttack && IsAnimationPlaying((int)eGuardAnimType.ChargeAttack, string.Empty) == false)
            {
                PlayGuard((int)eGuardAnimType.Normal);
            }
        }
    }

    /// <summary>
    /// チャージガード時のコリジョン有効/無効制御
    /// </summary>
    protected virtual void UpdateChargeGuardCollision()
    {
        // IsCharge and doGuard both come from IsChargeAtUserController, so the colliders follow
        // the same charge state as the guard requests.
        if (this.IsCharge())
        {
            if (this.mAlmaCollider != null && this.mPushCollider != null)
            {
                this.mAlmaCollider.enabled = true;
                this.mPushCollider.enabled = true;
            }
        }
        else
        {
            if (this.mAlmaCollider != null && this.mPushCollider != null)
            {
                this.mAlmaCollider.enabled = false;
                this.mPushCollider.enabled = false;
            }
        }
    }


    /// <summary>
    /// 自動攻撃:有効判定
    /// </summary>
    protected override bool IsValidAutoAttack()
    {
        // Returning false here, together with the empty UpdateAutoAttack, keeps this stand from
        // attacking on its own.
        return false;
    }
    /// <summary>
    /// 自動ガード:有効判定
    /// </summary>
    protected virtual bool IsValidAutoGuard()
    {
        bool isFlag = true;
        // Guarding is off during a cannon warp or while a Player owner is returning.
        if (this.isCannonWarp)
        {
            isFlag = false;
        }

        var player = (this.owner as Player);
        if ((player != null) && (player.IsReturning))
        {
            isFlag = false;
        }
        if (!isFlag &&
            (this.owner != null) && (this.owner.TargetObject == null))
        {
            // スタンドの回転情報を初期化
            // ターゲットのない時にスタンドの前に別キャラが入られると困る
            this.ResetGuardStandRotation();
        }

        return isFlag;
    }

    public bool IsCharge()
    {
        // プレイヤーチャージ（ミラースタンド対応）
        if (this.IsChargeAtUserController() == true)
        {
            return true;
        }
        return false;
    }

    public bool IsChargeAttack()
    {
        bool isFlag = false;
        if (owner == null)
        {
            return false;
        }
        // True only for a target that is not a PlacementObject; a null owner or a missing target
        // gives false.
        if (owner.TargetObject != null && !(owner.TargetObject as PlacementObject))
        {
            isFlag = true;
        }
        return isFlag;
    }

    /// <summary> スタンドの回転リセット </summary>
    private void ResetGuardStandRotation()
    {
        if (this.standEffectController != null)
        {
            this.standEffectController.myTransform.localRotation = Quaternion.identity;
        }
    }

    #region ワープ制御
    // ワープ開始
    public override void OnStartWarpEffect()
    {
        // DestroyGuardStand then removes the Alma StageObject and returns the HP bar; SetupHpBar
        // borrows a fresh bar when it next runs.
        base.OnStartWarpEffect();

        // ワープ開始時に再セットアップの必要がないスタンドには、その様な毎回生成削除が行われないようにしてある
        this.DestroyGuardStand();
    }

    // ワープ完了
    public override void OnCompleteWarpEffect()
    {
        base.OnCompleteWarpEffect();
    }
    #endregion

    protected virtual void DestroyGuardStand()
    {
        if (this.mAlma != null)
        {
            Object.Destroy(this.mAlma);
            this.mAlma = null;
        }
        if (this.hpBar != null)
        {
            this.hpBar.Release();
            this.hpBar = null;
            this.hpBarParentPanel = null;
        }
    }

    private void OnDestroy()
    {
        this.DestroyGuardStand();
    }
}
