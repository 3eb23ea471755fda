using UnityEngine;

/// <summary>
/// モデルの切り替えを行います。
/// </summary>
public class CharacterStatusTransform : CharacterStatus
{
    protected const int DefaultAfterModelIndex = 1; // 変換後のモデルインデックス

    EffectController groundEffectCon = null;
    EffectController specialEffectCon = null;

    #region クエストに渡すデータ

    protected int buffEffectId = -1;        // バフエフェクト
    protected int groundEffectId = -1;      // 足元のエフェクト
    protected int finishEffectId = -1;      // 終了時のエフェクト
    protected int specialEffectId = -1;      // 特定の行動時に出現するエフェクト

    protected int afterModelIndex = DefaultAfterModelIndex;  // 変換後のモデルインデックス

    #endregion

    /// <summary>
    /// Set by the first Setup and cleared in OnDestroy; while it is true, Setup only refreshes the
    /// timer.
    /// </summary>
    protected bool playFlag = false;
    class BuffData
    {
        public int checkCategory1;
        public int checkCategory2;
        public int checkCategory3;
        public float upRate;
    }
    /// <summary>
    /// Filled in Setup from the attack table and read by GetRate.
    /// </summary>
    private BuffData buffData = new BuffData();

    /// <summary>
    /// When false, the effect ids and bonus data are not read and the fields keep their defaults.
    /// </summary>
    protected bool IsSetData = true;
    /// <summary>
    /// When false, the model, shaders and effects are left untouched on both setup and end.
    /// </summary>
    protected bool IsChangeBody = true;

    #region メソッド

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        if (this.playFlag)
        {
            // A repeat Setup keeps the current effects, model and bonus data.
            timer = GetEffectTime();
            return;
        }

        if (IsSetData)
        {
            // A num0 of 500 gives ground 500, buff 501 and finish 502.
            this.groundEffectId = hit.num0;
            this.buffEffectId = hit.num0 + 1;
            this.finishEffectId = hit.num0 + 2;
            this.specialEffectId = hit.num2;

            var attackId = hit.attackId;
            // The bonus is taken from the second hit of this attack, so the attack entry must
            // define one.
            var hitIndex = 1;

            //攻撃力を変えるデータ取得
            AttackTable.Data data = AttackTable.Datas[attackId];
            AttackTable.HitData buffHitData = data.hitDatas[hitIndex];
            // value is a percentage: 30 gives 0.3.
            this.buffData.upRate = buffHitData.value * 0.01f;
            this.buffData.checkCategory1 = buffHitData.num0;
            this.buffData.checkCategory2 = buffHitData.num1;
            this.buffData.checkCategory3 = buffHitData.num2;
        }

        base.Setup(owner, hit, this.buffEffectId);
        this.statusId = (int)Refer.Status.Transform;

        // Set before the IsChangeBody check, so a status without a model change still counts as
        // active.
        this.playFlag = true;
        if (!IsChangeBody)
        {
            return;
        }

        // モデルの切り替え
        bool isActiveStealthShader = false;
        // The stealth shader is removed before the swap and set up again afterwards.
        if (owner.IsActiveStealthShader)
        {
            // ステルス無効
            owner.ResetStealthShader();
            isActiveStealthShader = true;
        }

        var player = owner as Player;
        // Nothing is swapped unless the owner is a Player with both model 0 and the target model.
        if (player == null || !player.ModelRendererUnit.IsExist(0) || !player.ModelRendererUnit.IsExist(this.afterModelIndex))
        {
            return;
        }

        SetChangeModel(true);

        bool effectChange = false;
        //エフェクト用シェーダーの適用
        SkinnedMeshRenderer[] smrs = player.ModelRendererUnit.GetCurrentMeshRenderers();
        for (int i = 0, length = smrs.Length; i < length; ++i)
        {
            // Only renderers that use a toon material are added, and the default shader is set up
            // again only if at least one was added.
            if (smrs[i] != null && Singleton<GraphicsManager>.I.IsToonRenderesMaterial(smrs[i].sharedMaterial))
            {
                owner.ToonRenderers.Add(smrs[i]);
                effectChange = true;
            }
        }

        PlayGroundEffect();
        PlaySpecialEffect();
        if (effectChange)
        {
            owner.SetupDefaultShader();

        }


        if (isActiveStealthShader)
        {
            // ステルス有効
            owner.SetupStealthShader();
        }
    }

    private void SetChangeModel( bool isActive )
    {
        // Deactivating returns to model index 0.
        int index = isActive ? this.afterModelIndex : 0;
        var player = owner as Player;

        if(player != null)
            player.ModelRendererUnit.ChangeModelExclusively(index);
    }

    private void PlayGroundEffect()
    {
        // エフェクト再生
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (this.groundEffectId <= 0)
        {
            return;
        }

        // A new effect is created only when none is alive. It is parented to the target cursor and
        // scaled by the owner's radius.
        if (groundEffectCon == null || groundEffectCon.IsDestroyed)
        {
            var trans = owner.transform;
            groundEffectCon = Singleton<EffectManager>.I.Create(this.groundEffectId, trans);
            if (groundEffectCon != null)
            {
                groundEffectCon.Parent = owner.GetTargetCursorTransform();
                groundEffectCon.LocalScale = Vector3.one * owner.GetRadius();
                groundEffectCon.isDependScale = false;
                groundEffectCon.isDependRotation = false;
            }
        }
    }

    private void PlaySpecialEffect()
    {
        // エフェクト再生
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (this.specialEffectId <= 0)
        {
            return;
        }

        var trans = owner.statusTransform;
        // A new effect is created only when none is alive; it sits on the status transform with
        // zero offset and unit scale.
        if (specialEffectCon == null || specialEffectCon.IsDestroyed)
        {
            specialEffectCon = Singleton<EffectManager>.I.Create(this.specialEffectId, trans);
            if (specialEffectCon != null)
            {
                specialEffectCon.Parent = trans;
                specialEffectCon.LocalPosition = Vector3.zero;
                specialEffectCon.LocalRotation = Quaternion.identity;
                specialEffectCon.LocalScale = Vector3.one;
            }
        }
    }

    public float GetRate(int category)
    {
        // A match on any of the three categories gives upRate plus the owner's BuffBoostRate; 0.3
        // plus 0.1 gives 0.4. Any other category gives 0.
        if (buffData.checkCategory1 == category || buffData.checkCategory2 == category || buffData.checkCategory3 == category)
        {
            return this.buffData.upRate + (float)owner.BuffBoostRate;
        }
        return 0.0f;
    }

    /// <summary>
    /// 持続効果か（死亡時解除対象）
    /// </summary>
    public override bool IsBad()
    {
        return false;
    }

    protected override void UpdateTimer()
    {
        //変形演出終了でデスト
        //死亡中は終了しない
        this.timer -= Singleton<TimeManager>.I.DeltaTime3D;
        var currnetState = (Character.StateID)this.owner.StateContext.CurrentState.GetID();

        // The timer keeps running below zero, so the status is destroyed on the first frame the
        // owner is back in state 0.
        if ( this.timer <= 0 && (int)currnetState == 0)
        {
            Object.Destroy(this);
        }
    }

    /// <summary>
    /// エフェクト持続時間取得
    /// </summary>
    protected override float GetEffectTime()
    {
        // バフ対応
        var time = base.GetEffectTime();
        // The base duration is passed through the owner's buff-time adjustment.
        return owner.GetBuffTime(time);
    }

    protected override void OnEnable()
    {
        //RushAttack中に表示されると、敵上にエフェクトが出てしまうバグ回避
        PlaySpecialEffect();
        PlayGroundEffect();
        base.OnEnable();
    }

    protected override void OnDestroy()
    {
        // 開放演出用
        if (Singleton<EffectManager>.IsValid() && this.finishEffectId > 0)
        {
            // The finish effect is created on the owner's transform before teardown.
            Singleton<EffectManager>.I.Create(this.finishEffectId, owner.transform);
        }

        playFlag = false;
        base.OnDestroy();

        if (!IsChangeBody)
        {
            return;
        }

        // モデルの戻し
        ChangeEnd();
    }

    protected virtual void ChangeEnd()
    {
        bool isActiveStealthShader = false;
        if (owner.IsActiveStealthShader)
        {
            // ステルス無効
            owner.ResetStealthShader();
            isActiveStealthShader = true;
        }

        var player = owner as Player;
        // Same condition as the swap in Setup. All current renderers are removed from
        // ToonRenderers, and then the model goes back to index 0.
        if (player != null && player.ModelRendererUnit.IsExist(0) && player.ModelRendererUnit.IsExist(this.afterModelIndex))
        {
            SkinnedMeshRenderer[] smrs = player.ModelRendererUnit.GetCurrentMeshRenderers();
            for (int i = 0, length = smrs.Length; i < length; ++i)
            {
                if (smrs[i] != null)
                {
                    owner.ToonRenderers.Remove(smrs[i]);
                }
            }

            SetChangeModel(false);
        }

        if (groundEffectCon != null)
        {
            // Only managed effects are destroyed through EffectManager; the reference is cleared
            // either way.
            if (groundEffectCon.isManaged && Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(groundEffectCon, true);
            }
            groundEffectCon = null;
        }

        if (specialEffectCon != null)
        {
            if (specialEffectCon.isManaged && Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(specialEffectCon, true);
            }
            specialEffectCon = null;
        }

        if (isActiveStealthShader)
        {
            // ステルス有効
            owner.SetupStealthShader();
        }
    }
    #endregion

}
