/*
 * Runs an extra part of the 2056 boss that never plays its own motions, orbits its parent at a
 * fixed horizontal offset and dies as soon as the parent is dead. SetParentMonster records the
 * offset and forwards the parent's combination-skill event to this part's AI. UpdatePosition then
 * turns the offset a little each frame and faces the parent unless target rotation was switched
 * on. Death effects, status, knockback, minimap and boss name display are all turned off.
 */
using UnityEngine;

public class Monster_2057 : DummyMonster
{
    /// <summary>
    /// Fraction of a half turn applied per unit of DeltaTime3D in UpdatePosition.
    /// </summary>
    private const float rotateSpeedRate = 0.05f;

    private Monster_2056 parentMonster;

    public override bool IsMainBody
    {
        get
        {
            return false;
        }
    }

    bool IsTargetRotate = false;
    Vector3 parentVec = Vector3.zero;

    protected override void Awake()
    {
        base.Awake();
        this.sizeType = Monster.SizeType.Large;
    }

    protected override void Start()
    {
        base.Start();
        // Shadows are set up only in play mode.
        if (UnityEngine.Application.isPlaying)
        {
            this.SetupShadow();
        }
    }

    public void SetupShadow()
    {
        if (shadows.Count == 0)
        {
            string[] names = { "Root" };
            SearchShadows(names, myTransform, ref shadows);
        }
        base.SetupShadow(0.8f, false, false);
    }

    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        base.SetParentMonster(parent, parentTransform);

        parentMonster = parent as Monster_2056;

        if (parentTransform != null)
        {
            // Offset from the parent's root to the given transform; it stays zero when no
            // transform is passed.
            parentVec = parentTransform.position - parentMonster.myTransform.position;
        }

        // 2056から拾ってくる
        parentMonster.OnStartCombinationSkill += () =>
        {
            // 自分が死んでいないか
            if (this != null)
            {
                // The Unity null check stops the forwarded message once this part has been
                // destroyed.
                this.OnMessageTrriger("OnStartCombinationSkill");
            }
        };
        // Returns whether this component is enabled.
        return enabled;
    }

    /// <summary>
    /// Left empty, so status ailments never apply to this part.
    /// </summary>
    public override void Status(StatusData status)
    {
        // やられた時の処理は止める
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // BOSS本体より先に死ぬと不都合があるので、同時に死亡させる
        if (parentMonster != null && parentMonster.IsDead())
        {
            this.Death();
        }
    }


    /// <summary>
    /// 動作終了時
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        // Facing the target lasts only until the current action ends.
        IsTargetRotate = false;

        base.OnActionEnd(skill);
    }

    /// <summary>
    /// Every motion other than idle falls back to idle.
    /// </summary>
    public override void PlayMotionIdleStun() { this.PlayMotionIdle(); }
    public override void PlayMotionWalk() { this.PlayMotionIdle(); }
    public override void PlayMotionRun() { this.PlayMotionIdle(); }
    public override void PlayMotionDamage() { this.PlayMotionIdle(); }
    public override void PlayMotionGuard() { this.PlayMotionIdle(); }


    // 再生しないので回転とポジション調整だけ行う
    public override void UpdatePosition()
    {
        if (parentMonster != null)
        {
            // Turns the offset about Y by 180 × DeltaTime3D × 0.05 degrees; with a DeltaTime3D of
            // 0.02 that is 0.18 degrees per frame, so the part circles the parent.
            parentVec = Quaternion.Slerp(Quaternion.Euler(Vector3.zero), Quaternion.Euler(0, 180, 0), Singleton<TimeManager>.I.DeltaTime3D * rotateSpeedRate) * parentVec;

            myTransform.position = parentVec + parentMonster.myTransform.position;
            // ターゲット優先から、2056優先に変更
            if (!IsTargetRotate || TargetObject == null)
            {
                TargetRotate = Util.LookRotation(myTransform.position, parentMonster.transform.position);
            }


            if (IsEnableRotate())
            {
                UpdateRotation();
            }
        }
    }

    public override void ShowExplamationMark()
    {
    }

    #region ダメージを食らったときの処理はすべて切る ここから
    protected override void DeadPlayEffect()
    {
    }

    protected override void DeadPlaySE()
    {
    }

    protected override bool CanKnockBack()
    {
        return false;
    }
    #endregion ダメージを食らったときの処理はすべて切る ここまで

    #region FuncFlag
    /// <summary>
    /// ボスっぽいモーションを出す
    /// </summary>
    public override bool IsShowNameBossAppear()
    {
        return false;
    }

    /// <summary>
    /// ミニマップにモンスターを表示するかどうかフラグ
    /// </summary>
    public override bool IsDisplayMinimap()
    {
        return false;
    }
    #endregion

    #region ActionObjectから実行されるメソッド群
    /// <summary>
    /// Switches UpdatePosition between facing the target and facing the parent; with no target it
    /// still faces the parent.
    /// </summary>
    void SetRotateTarget(bool enable)
    {
        IsTargetRotate = enable;
    }
    #endregion ActionObjectから実行されるメソッド群
}
