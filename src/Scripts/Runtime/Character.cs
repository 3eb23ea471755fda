/*
 * Character behaviour on the 3D stage: timed protection flags, target-priority decay,
 * camera-dependent outline width, hit flash on toon renderers, buff-rate lookups, enemy setup from
 * the monster table, bullet firing and CharacterController movement. The Update* timers count down
 * with TimeManager's DeltaTime3D and clear their flag once the timer drops below zero. Every
 * bullet path ends in the typed Shoot. The object[] entry points unpack positional argument
 * arrays, apply options such as bullet-id filters, shadow-clone offsets or parabola and
 * cannon-shell trajectories, and then call it; it spawns the main bullet plus any shadow-clone or
 * funnel copies. Enemy setup runs SetDefenceParam before building StatusAilments, because that
 * object is constructed from the defence blocks just filled. UpdatePosition takes PushVelocity on
 * each call and combines it with move, gravity and knock-back velocity before moving the
 * CharacterController.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Character : StageObject
{
    #region No Damage
    /// <summary>
    /// Counts down the no-damage window. Nothing happens unless IsNoDamage is set and the timer is
    /// still positive.
    /// </summary>
    private void UpdateNoDamage()
    {
        if (!IsNoDamage)
            return;

        if (NoDamageTimer <= 0.0f)
            return;

        // Example: with a timer of 0.01 and a DeltaTime3D of 0.016, the timer becomes -0.006; it
        // is clamped to 0 and IsNoDamage is cleared. The flag is cleared only when the subtraction
        // goes below zero.
        NoDamageTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (NoDamageTimer < 0.0f)
        {
            NoDamageTimer = 0.0f;
            IsNoDamage = false;
        }
    }

    /// <summary>
    /// Starts a window that UpdateIgnoreEnemyAttack counts down. A time of 0 or less still sets the
    /// flag, but the update method returns early on a non-positive timer, so the flag is not
    /// cleared there.
    /// </summary>
    public void SetIgnoreEnemyAttack(float time)
    {
        IsIgnoreEnemyAttack = true;
        IgnoreEnemyAttackTimer = time;
    }

    /// <summary>
    /// Same countdown pattern as UpdateNoDamage, driven by IgnoreEnemyAttackTimer. The flag and
    /// timer are reset together once the timer passes zero.
    /// </summary>
    private void UpdateIgnoreEnemyAttack()
    {
        if (!IsIgnoreEnemyAttack)
            return;

        if (IgnoreEnemyAttackTimer <= 0.0f)
            return;

        IgnoreEnemyAttackTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (IgnoreEnemyAttackTimer < 0.0f)
        {
            IgnoreEnemyAttackTimer = 0.0f;
            IsIgnoreEnemyAttack = false;
        }
    }

    /// <summary>
    /// Starts the status-damage immunity window. As with SetIgnoreEnemyAttack, a non-positive time
    /// leaves the flag set without a countdown to clear it.
    /// </summary>
    public void SetIgnoreStatusDamage(float time)
    {
        IsIgnoreStatusDamage = true;
        IgnoreStatusDamageTimer = time;
    }

    /// <summary>
    /// Counts IgnoreStatusDamageTimer down by 3D delta time and drops IsIgnoreStatusDamage once the
    /// timer goes below zero.
    /// </summary>
    private void UpdateIgnoreStatusDamage()
    {
        if (!IsIgnoreStatusDamage)
            return;

        if (IgnoreStatusDamageTimer <= 0.0f)
            return;

        IgnoreStatusDamageTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (IgnoreStatusDamageTimer < 0.0f)
        {
            IgnoreStatusDamageTimer = 0.0f;
            IsIgnoreStatusDamage = false;
        }
    }
    #endregion No Damage

    /// <summary>
    /// Ticks each enabled attack effect once per call. Disabled entries stay in m_attackEffects
    /// untouched, and an empty collection returns before any enumeration.
    /// </summary>
    private void UpdateAttackEffect()
    {
        if (m_attackEffects.Count == 0)
            return;

        foreach (AttackEffect attackEffect in m_attackEffects.Values)
        {
            if (attackEffect.IsEnabled)
                attackEffect.Update();
        }
    }

    #region Target Priority
    /// <summary>
    /// targetPriority decays linearly in 3D time and rests at 0. Example: a value of 2.0 reaches 0
    /// after two seconds of DeltaTime3D and stays there until something raises it again.
    /// </summary>
    private void UpdateTargetPriority()
    {
        if (targetPriority <= 0f)
            return;

        targetPriority -= Singleton<TimeManager>.I.DeltaTime3D;
        if (targetPriority < 0f)
            targetPriority = 0f;
    }
    #endregion Target Priority

    /// <summary>
    /// Recomputes the outline width from camera distance and field of view, then pushes it to every
    /// toon renderer. The early returns also skip BuffParams.LateUpdate and
    /// controller.MyLateUpdate, so a character without toon renderers or with isUpdateOutline off
    /// never runs those two calls from here.
    /// </summary>
    protected override void LateUpdate()
    {
        if (!UnityEngine.Application.isPlaying)
        {
            // なぜかプレハブだけ選択したときにエラー出るのでかえす
            return;
        }

        if (!Singleton<CameraManager>.IsValid())
        {
            return;
        }
        // The CameraManager is needed both as a camera fallback and for the outline min/max sizes,
        // so the method stops when it is not valid.
        CameraManager cameraManager = Singleton<CameraManager>.I;

        if (toonRenderers.Count <= 0)
        {
            //! 処理負荷削減のためOutLine不要ならここで停止
            return;
        }

        if (!isUpdateOutline)
        {
            //! 処理負荷削減のためOutLine更新不要ならここで停止
            return;
        }

        // Runs only after the outline checks have passed, because of the returns above.
        BuffParams.LateUpdate();

        //アウトラインの見た目をプレイヤーの位置に応じて調整
        Camera cameraCache = dispCamera;

        // A character-specific dispCamera takes priority; the shared 3D root camera is used only
        // when none is set.
        if (cameraCache == null)
        {
            cameraCache = cameraManager.root3D;
        }

        if (cameraCache != null)
        {
            // Distance is measured past the near plane. Example: the camera is 100 units away,
            // near is 0.3 and far is 1000, so dist is 99.7 and clip_rate is 99.7 / 999.7, about
            // 0.1.
            float dist = (cameraCache.transform.position - myTransform.position).magnitude - cameraCache.nearClipPlane;
            //近いと0 遠いと1 に正規化
            float clip_rate = dist / (cameraCache.farClipPlane - cameraCache.nearClipPlane);
            // Mathf.Lerp clamps the rate to 0..1, so characters beyond the far plane get exactly
            // outlineMaxDistanceSize.
            outLineSize = Mathf.Lerp(cameraManager.outlineMinDistanceSize, cameraManager.outlineMaxDistanceSize, (float)clip_rate);

            //視野角に応じても調整
            outLineSize *= cameraCache.fieldOfView / 60f;
        }
        else
        {
            //カメラが見つからなかったら
            outLineSize = 0.003f;
        }

        // Applies the value just computed, or the fixed fallback when no camera was found.
        UpdateOutLineSize();

        if (controller != null)
        {
            controller.MyLateUpdate();
        }
    }

    /// <summary>
    /// Writes outLineSize into the _Outline float of each non-null toon renderer's material.
    /// Subclasses can override it to apply the width differently.
    /// </summary>
    protected virtual void UpdateOutLineSize()
    {
        foreach (Renderer renderer in toonRenderers)
        {
            if (renderer != null)
            {
                renderer.material.SetFloat("_Outline", outLineSize);
            }
        }
    }

    protected override void OnDisable()
    {
        // The base cleanup runs first, and the push velocity is then zeroed, so UpdatePosition
        // starts from no push when the object is enabled again.
        base.OnDisable();

        // 残った移動値を破棄しとかないと。
        PushVelocity = Vector3.zero;
    }

    //ダメージを受けたときに呼ばれる
    protected override void SetHitFlash()
    {
        // The flash colour is applied at once. The tween below then fades _AddColor from
        // hitFlashColor to black.
        foreach (Renderer renderer in toonRenderers)
        {
            if (renderer != null)
            {
                renderer.material.SetColor("_AddColor", hitFlashColor);
            }
        }

        // 念のため既存のモーション終わらす
        iTween.StopAndCompleteByName(this.gameObject, "HitFlash");

        // The tween value runs from 0 to 1, so the colour starts at hitFlashColor and ends at
        // black; with easeInQuad most of the fade happens near the end of the half second.
        System.Action<float> valueUpdateAction = (value) =>
        {
            foreach (Renderer renderer in toonRenderers)
            {
                if (renderer != null)
                {
                    renderer.material.SetColor("_AddColor", Color.Lerp(hitFlashColor, Color.black, value));
                }
            }
        };

        // Each tween gets an id made unique by hitTotalCount, while the shared name HitFlash is
        // what StopAndCompleteByName uses to find an earlier flash on the next hit.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "id", "hit" + hitTotalCount,
            "name", "HitFlash",
            "from", 0.0f,
            "to", 1.0f,
            "time", 0.5f,
            "easetype", iTween.EaseType.easeInQuad,
            "onupdate", valueUpdateAction
        ));

        // The counter is reset before it can reach int.MaxValue, so the increment never overflows
        // and ids cycle through 0 up to int.MaxValue - 1.
        hitTotalCount += 1;
        if (hitTotalCount >= int.MaxValue)
        {
            // オーバーフロー対策
            hitTotalCount = 0;
        }
    }

    protected virtual void UpdateParameter()
    {
    }

    /// <summary>
    /// Returns true when stage geometry or a stage object lies between this character's centre and
    /// the target's centre in the horizontal plane. Returns false when there is no target.
    /// </summary>
    public bool IsHitRaycastTarget()
    {
        if (TargetObject == null)
            return false;

        Vector3 dir = TargetObject.GetCenterPosition() - GetCenterPosition();
        //Y方向を無しにして水平方向だけのベクトルにする
        dir.y = 0f;

        // The ray length is the horizontal distance, so hits behind the target do not count. The
        // << shifts bind tighter than |, which gives one mask with both the Stage and StageObject
        // layer bits.
        return Physics.Raycast(GetCenterPosition(), dir, dir.magnitude, 1 << LayerMask.NameToLayer("Stage") | 1 << LayerMask.NameToLayer("StageObject"));
    }

    /// <summary>
    /// True only when the status exists and its hit type is 1 or 5. Any other hit type, including
    /// one that GetStatusUpValue still treats as a rate, gives false.
    /// </summary>
    public bool IsStatusUpRate(Refer.Status status)
    {
        CharacterStatus a = GetStatus(status);
        if (!a)
        {
            return false;
        }
        else if (a.hit.type == 1 || a.hit.type == 5)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks for the same status inside the MultiBuff container status. Returns 0 when there is no
    /// MultiBuff status, when the inner status is missing, or when its hit type is not 1 or 5.
    /// </summary>
    private float GetMultiStatusUpRate(Refer.Status status)
    {
        CharacterStatusMultiBuff a = GetStatus(Refer.Status.MultiBuff) as CharacterStatusMultiBuff;
        float num = 0f;
        if (a != null)
        {
            CharacterStatus a2 = a.GetStatus(status);
            if (a2 != null && (a2.hit.type == 1 || a2.hit.type == 5))
            {
                // The buff boost is added only for statuses that IsBuffBoostableStatus accepts.
                num = a2.GetRate() + ((!IsBuffBoostableStatus(status)) ? 0f : BuffBoostRate);
            }
        }
        return num;
    }

    /// <summary>
    /// Sums the direct status rate, the buff boost where it applies, and the MultiBuff rate. Unlike
    /// the MultiBuff lookup, the direct status rate is used whatever its hit type. Example: rate
    /// 0.2, boost 0.1 and multi 0.05 give 0.35.
    /// </summary>
    public float GetStatusUpRate(Refer.Status status)
    {
        float multiStatusUpRate = GetMultiStatusUpRate(status);
        CharacterStatus a = GetStatus(status);
        if (a == null)
        {
            return multiStatusUpRate;
        }
        if (IsBuffBoostableStatus(status))
        {
            return a.GetRate() + BuffBoostRate + multiStatusUpRate;
        }
        return a.GetRate() + multiStatusUpRate;
    }

    /// <summary>
    /// The first status wins whenever it yields a non-zero value. A status1 that exists but
    /// computes to 0 falls through to status2, exactly like a missing one.
    /// </summary>
    public int GetStatusUpValue(int baseValue, Refer.Status status1, Refer.Status status2)
    {
        int statusUpValue = GetStatusUpValue(baseValue, status1);
        if (statusUpValue != 0)
        {
            return statusUpValue;
        }
        return GetStatusUpValue(baseValue, status2);
    }

    /// <summary>
    /// Combines a MultiBuff part (a rate of baseValue) with the direct status. Hit type 0 adds the
    /// flat Num0. Types 1, 5 and 9 scale baseValue by the status rate. Any other type yields only
    /// the MultiBuff part.
    /// </summary>
    public int GetStatusUpValue(int baseValue, Refer.Status status)
    {
        // This part is added to every return below, so a missing direct status still returns the
        // MultiBuff contribution.
        int num = Util.Ftoi((float)baseValue * GetMultiStatusUpRate(status));
        CharacterStatus a = GetStatus(status);

        if (a == null)
        {
            return num;
        }
        if (a.hit.type == 0)
        {
            if (IsBuffBoostableStatus(status))
            {
                // Example: Num0 30 with a BuffBoostRate of 0.5 gives Ftoi(45), and the MultiBuff
                // part is then added on top.
                return Util.Ftoi((float)a.hit.Num0 * (1f + BuffBoostRate)) + num;
            }
            return Util.Ftoi((float)a.hit.Num0) + num;
        }
        if (a.hit.type == 1 || a.hit.type == 5 || a.hit.type == 9)
        {
            if (IsBuffBoostableStatus(status))
            {
                // Example: baseValue 200, status rate 0.15 and boost 0.05 give Ftoi(200 * 0.2) =
                // 40, before the MultiBuff part is added.
                return Util.Ftoi((float)baseValue * (a.GetRate() + BuffBoostRate)) + num;
            }
            return Util.Ftoi((float)baseValue * a.GetRate()) + num;
        }
        return num;
    }

    /// <summary>
    /// Registers the clip under its own name and records that name in animationNames. Null clips
    /// and names already known to the Animation component are ignored, so repeated calls with the
    /// same clip add it only once.
    /// </summary>
    public void AddAnimationClip(AnimationClip clip)
    {
        if (clip == null)
        {
            return;
        }

        // 同じエイリアスが登録済みなら何もしない
        if (animation.GetClip(clip.name) != null)
        {
            return;
        }

        animation.AddClip(clip, clip.name);
        animationNames.Add(clip.name);
    }

    /// <summary>
    /// Registers the clip under the given alias. Unlike the one-argument overload, it does not
    /// check whether a clip is already registered under that name before adding it and recording
    /// the alias.
    /// </summary>
    public void AddAnimationClip(AnimationClip clip, string animationClipName)
    {
        if (clip == null)
        {
            return;
        }

        animation.AddClip(clip, animationClipName);
        animationNames.Add(animationClipName);
    }

    /// <summary>
    /// Adapts quest-generation enemy data to the scalar SetupItems overload. gold and exp are cast
    /// to int, and dropId is cast to Refer.ItemType.
    /// </summary>
    public void SetupItems(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy src)
    {
        SetupItems((int)param.gold, (int)param.exp, (Refer.ItemType)src.dropId, src.dropNum, src.cardId, src.cardNum, src.weaponId, src.ornamentId, src.itemId, src.passiveItemId, src.spDropId, src.treasureId, src.randomDropGroupId);
    }

    /// <summary>
    /// Fills combat stats, defence, ailment handling, races, element attack rates and the block
    /// behaviour from the enemy's parameters and its monster table row. The later steps read
    /// monsterData and defence, which are set first here.
    /// </summary>
    public virtual void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
    {
        EnemyExtension.EnemyParam param = enemy.GetParam();
        // The monster row is looked up by monsterId cast to int, so the id must be a valid key of
        // MonsterTable.Datas.
        monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
        // Attack, Hit and Agi are stored both as a base value and as the current value. Defence
        // keeps only the base here; the Defence object gets its own value in SetDefenceParam.
        AttackValue = (int)(baseAttackValue = (XorInt)param.atk);
        baseDefenseValue = (XorInt)param.def;
        Hit = (int)(baseHit = (XorInt)param.hit);
        Agi = (int)(baseAgi = (XorInt)param.agi);
        // Must precede the StatusAilments construction below, which is built from
        // defence.StatusAilmentsBlock and StatusDebuffBlock.
        SetDefenceParam(defence, this, monsterData, enemy);

        statusAilments = new StatusAilments(defence.StatusAilmentsBlock, defence.StatusDebuffBlock);

        Height = monsterData.height;
        Race = monsterData.race;
        Race2 = monsterData.race2;
        Race3 = monsterData.race3;

        // The list is rebuilt with exactly three entries each time, so repeated setup does not
        // keep old races. Equal races are stored more than once.
        Races.Clear();
        Races.Add(Race);
        Races.Add(Race2);
        Races.Add(Race3);

        // モンスターごとの属性攻撃力を取得
        m_baseElementNormalAtkAddRate[1] = param.eFireAtk * 0.01f;
        // Table values are percentages turned into rates, indexed 1 to 5 by element. For example,
        // eWaterAtk 25 stores 0.25. Index 0 is not written here.
        m_baseElementNormalAtkAddRate[2] = param.eWaterAtk * 0.01f;
        m_baseElementNormalAtkAddRate[3] = param.eThunderAtk * 0.01f;
        m_baseElementNormalAtkAddRate[4] = param.eDarkAtk * 0.01f;
        m_baseElementNormalAtkAddRate[5] = param.eLightAtk * 0.01f;

        // The boss level is recorded on the result only in raid or monthly boss modes, and only
        // for an enemy whose data reports IsRaidBoss.
        if (Singleton<InGameManager>.I.IsRaid
            || Singleton<InGameManager>.I.IsMonthlyBoss
            || Singleton<InGameManager>.I.IsMonthlySeriesBoss)
        {
            if (enemy.data != null && true == enemy.data.IsRaidBoss())
            {
                Singleton<InGameManager>.I.result.RaidBossLevel = (XorInt)param.level;
            }
        }

        // The block behaviour is created from the monster row and set up last, after all stats it
        // might read are in place.
        blockType = BlockType.Create((Refer.BlockType)monsterData.blockType, this);
        blockType.Setup();
    }

    /// <summary>
    /// Copies one monster row into a Defence object: owner, defence value, element and weapon-type
    /// blocks, ailment resistances and debuff blocks. It is static so that CreateDefenceParam can
    /// fill a fresh instance with the same rules.
    /// </summary>
    public static void SetDefenceParam(StageObject.Defence _defence, Character _defencer, MonsterTable.Data _monsterData, InGameManager.Enemy _enemy)
    {
        _defence.defencer = _defencer;
        // DefenseValue comes from enemy.param.def directly, not from the GetParam() result that
        // SetupParameterFromEnemyData uses for baseDefenseValue.
        _defence.DefenseValue = (int)_enemy.param.def;

        //! 固有属性
        _defence.AttributeBlock.FireBlock = _monsterData.fireBlock;
        _defence.AttributeBlock.WaterBlock = _monsterData.waterBlock;
        _defence.AttributeBlock.ThunderBlock = _monsterData.thunderBlock;
        _defence.AttributeBlock.DarkBlock = _monsterData.darkBlock;
        _defence.AttributeBlock.LightBlock = _monsterData.lightBlock;

        //! 固有武器属性
        _defence.WeaponAttributeBlock.SlashBlock = _monsterData.slashBlock;
        _defence.WeaponAttributeBlock.BeatBlock = _monsterData.beatBlock;
        _defence.WeaponAttributeBlock.StabBlock = _monsterData.stabBlock;
        _defence.WeaponAttributeBlock.MagicBlock = _monsterData.magicBlock;
        _defence.WeaponAttributeBlock.MonsterBlock = _monsterData.monsterBlock;

        //! 状態異常耐性
        _defence.StatusAilmentsBlock.knockBack[0] = _monsterData.knockBack1;
        // The three knock-back resistances map to indexes 0, 1 and 2 of knockBack, in the table's
        // order 1, 2, 3.
        _defence.StatusAilmentsBlock.knockBack[1] = _monsterData.knockBack2;
        _defence.StatusAilmentsBlock.knockBack[2] = _monsterData.knockBack3;
        _defence.StatusAilmentsBlock.faint = _monsterData.faint;
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Flame, _monsterData.flame);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Slow, _monsterData.slow);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Shock, _monsterData.shock);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.DontMove, _monsterData.dontmove);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Poison, _monsterData.poison);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Dark, _monsterData.dark);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Freeze, _monsterData.freeze);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Sleep, _monsterData.sleep);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Infect, _monsterData.infect);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Stickiness, _monsterData.stickiness);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.TimeScale, _monsterData.timescale);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.TimeStop, _monsterData.timestop);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.ActionCancel, _monsterData.actioncancel);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SuperiorSleep, _monsterData.superiorsleep);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SuperiorFlame, _monsterData.superiorflame);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.LockOn, _monsterData.lockon);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Dominant, _monsterData.dominant);
        _defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.SuperiorFaint, _monsterData.superiorfaint);

        //! 付与BLOCK
        _defence.StatusDebuffBlock.atkDown = _monsterData.atkDown;
        _defence.StatusDebuffBlock.defDown = _monsterData.defDown;
        _defence.StatusDebuffBlock.allElementDown = _monsterData.elementDown;
        _defence.StatusDebuffBlock.sprDown = _monsterData.sprDown;
        _defence.StatusDebuffBlock.allStatusDown = _monsterData.statusDown;
        _defence.StatusDebuffBlock.paramDown = _monsterData.paramDown;
        _defence.StatusDebuffBlock.healAndEnhanceBlock = _monsterData.healAndEnhanceBlock;
        _defence.StatusDebuffBlock.weakBlockDown = _monsterData.weakDown;
    }

    /// <summary>
    /// Builds a new Defence from the same data without touching this character's own defence field.
    /// </summary>
    public static StageObject.Defence CreateDefenceParam(Character _defencer, MonsterTable.Data _monsterData, InGameManager.Enemy _enemy)
    {
        StageObject.Defence newDefence = new StageObject.Defence();
        SetDefenceParam(newDefence, _defencer, _monsterData, _enemy);
        return newDefence;
    }

    /// <summary>
    /// The base class has no animation path and returns an empty string; subclasses override it.
    /// </summary>
    public virtual string GetAnimePath()
    {
        return string.Empty;
    }

    /// <summary>
    /// Non-virtual entry that forwards to ShootImpl, so subclasses change firing behaviour by
    /// overriding ShootImpl.
    /// </summary>
    protected BulletController Shoot(object[] args)
    {
        return ShootImpl(args);
    }

    /// <summary>
    /// The positional layout is: 0 hit id, 1 movement type, 2 speed, 3 rotateY, 4 spawn point name,
    /// 5 offset. Options follow: 6 chase, 7 distance damage rate, 8 choice radius, 9
    /// comma-separated bullet ids, 10 normal-attack flag, 11 shadow-clone flag, 12 warp flag. The
    /// first six are unboxed directly, so a wrong boxed type throws InvalidCastException.
    /// </summary>
    protected virtual BulletController ShootImpl(object[] args)
    {
        int num = (int)args[0];
        int type = (int)args[1];
        float speed = (float)args[2];
        float rotateY = (float)args[3];
        string pos = (string)args[4];
        Vector3 offset = (Vector3)args[5];

        // Ghosts fire nothing unless they are friendship ghosts. This check comes after the
        // unboxing above, so malformed arguments still throw for ghosts.
        if (this.IsGhost && !this.IsFriendshipGhost)
        {
            return null;
        }

        // These defaults are used whenever the optional trailing arguments are absent or of
        // another type. They match the defaults of the typed Shoot.
        bool chaseFlag = false;
        float distanceDamageRate = 0.0f;
        float choiceRadius = 10.0f;
        bool insideFlag = false;
        bool isShadowCloneShot = false; // trueなら本体からは撃たない
        bool normalAttackFlag = false;
        bool isWarpBullet = false;
        {
            //! 弾の追尾設定追加
            if (6 < args.Length)
            {
                // Each optional slot is read only if the array is long enough and the boxed value
                // has the expected type; otherwise the default is kept.
                if (args[6] is bool?)
                {
                    chaseFlag = ((bool?)args[6]).Value;
                }
                if (7 < args.Length)
                {
                    if (args[7] is float?)
                    {
                        distanceDamageRate = ((float?)args[7]).Value;
                    }
                    if (8 < args.Length)
                    {
                        if (args[8] is float?)
                        {
                            choiceRadius = ((float?)args[8]).Value;
                        }
                        if (9 < args.Length)
                        {
                            // 特定の弾のみ発射させる
                            string burretIdsStr = (string)args[9];
                            if (10 < args.Length)
                            {
                                var pArgNormalAttackFlag = args[10] as bool?;
                                if (pArgNormalAttackFlag != null)
                                {
                                    normalAttackFlag = pArgNormalAttackFlag.Value;
                                }
                            }

                            // A non-empty id list switches to a different mode. It fires the
                            // already-spawned bullets in the bullets list whose weapon burretId
                            // matches, and returns null without creating a new main bullet.
                            if (burretIdsStr != null && !string.IsNullOrEmpty(burretIdsStr))
                            {
                                // Entries that do not parse as int are skipped. Example: "3,x,7"
                                // selects burretIds 3 and 7.
                                string[] strs = burretIdsStr.Split(new char[1] { ',' });
                                List<int> burretIds = new List<int>();
                                for (int n = 0; n < strs.Count(); n++)
                                {
                                    int burretId = 0;
                                    if (int.TryParse(strs[n], out burretId))
                                    {
                                        burretIds.Add(burretId);
                                    }
                                }

                                // Each bullet is added at most once, thanks to the break, even if
                                // its id appears twice in the list.
                                List<BulletController> bulletControllers = new List<BulletController>();
                                for (int n = 0; n < bullets.Count; n++)
                                {
                                    GameObject bullet = bullets[n];
                                    if (bullet == null)
                                        continue;

                                    BulletController bulletController = bullet.GetComponent<BulletController>();
                                    if (bulletController == null)
                                        continue;

                                    for (int i = 0; i < burretIds.Count; i++)
                                    {
                                        if (bulletController.weaponData.burretId == burretIds[i])
                                        {
                                            bulletControllers.Add(bulletController);
                                            break;
                                        }
                                    }
                                }

                                for (int n = 0; n < bulletControllers.Count; n++)
                                {
                                    bulletControllers[n].Shoot(num, type, speed, rotateY, pos, offset, chaseFlag, distanceDamageRate, choiceRadius, insideFlag, normalAttackFlag);
                                }

                                return null;
                            }
                            else if (11 < args.Length && !isShadowCloneShot)
                            {
                                // A true shadow-clone flag suppresses the shot from the body. The
                                // exception is a character with a CharacterStatusShadowCloneStand
                                // whose stand transform exists: its local position and yaw are
                                // added to the offset and rotation, and the body fires.
                                var pArg = args[11] as bool?;
                                if (pArg != null && ((bool)pArg) == true)
                                {
                                    isShadowCloneShot = true;

                                    CharacterStatusShadowCloneStand c = GetComponent<CharacterStatusShadowCloneStand>();
                                    if (c != null)
                                    {
                                        Transform trans = c.GetStandTransform();
                                        if (trans != null)
                                        {
                                            offset += trans.localPosition;
                                            rotateY += trans.localRotation.eulerAngles.y;
                                            //  立ちモーションの存在する影分身なら、弾の生成もシャドウクローン本体からでおk
                                            isShadowCloneShot = false;
                                        }
                                    }
                                }
                                else if (12 < args.Length && !isShadowCloneShot)
                                {
                                    // The warp flag is read only when the id list is empty and the
                                    // shadow-clone flag is absent or false.
                                    var pArg2 = args[12] as bool?;
                                    if (pArg2 != null)
                                    {
                                        isWarpBullet = pArg2.Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Reached only for a shadow-clone shot without a usable stand transform; nothing is fired
        // and null is returned.
        if (isShadowCloneShot)
        {
            return null;
        }

        // All parsed options are forwarded to the typed Shoot; a null result ends the call before
        // any warp handling.
        BulletController ret = Shoot(num, type, speed, rotateY, pos, offset, chaseFlag, distanceDamageRate, choiceRadius, insideFlag, normalAttackFlag);
        if (ret == null)
        {
            return null;
        }

        // Warp bullets are registered with the stand component so that it can react when they hit;
        // characters without the component just get the plain bullet.
        if (isWarpBullet)
        {
            CharacterStatusShadowCloneStand stand = GetComponent<CharacterStatusShadowCloneStand>();
            if (stand != null)
            {
                stand.AddWarpBulletForHit(ret);
            }
        }
        return ret;
    }
    /// <summary>
    /// 弾を撃つ
    /// </summary>
    /// <param name="hitId">HIT ID</param>
    /// <param name="type">移動タイプ</param>
    /// <param name="speed">移動速度(エディットしてないキャラは-1)</param>
    /// <param name="rotateY">生成位置の回転角度(エディットしてないキャラは0)</param>
    /// <param name="name">発射位置</param>
    public BulletController Shoot(int hitId, int type, float speed = 0f, float rotateY = 0f, string name = "", Vector3 offset = default(Vector3), bool chaseFlag = false, float distanceDamageRate = 0.0f, float choiceRadius = 10.0f, bool insideFlag = false, bool normalAttackFlag = false)
    {
        // Fires the main bullet for hit data hitId of the current attack, then spawns shadow-clone
        // and funnel copies if those statuses are active. Returns null when there is no current
        // attack.
        if (currentAttack == null)
            return null;

        // メインの弾発射
        int skillId = -1;
        // 弾を出してるのはスキルか？
        CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE;
        {
            CharacterStateAction sa;
            // skillId stays -1 and skillType stays NONE unless the current state is a
            // CharacterStateAction and the shot is not a normal attack. The clone statuses below
            // use skillType to decide whether they may copy the shot.
            if (this.StateContext != null
                && this.StateContext.CurrentState != null)
            {
                sa = this.StateContext.CurrentState as CharacterStateAction;
                if (sa != null
                    && normalAttackFlag == false)
                {
                    skillId = sa.SkillId;
                    skillType = sa.SkillType;
                }
            }
        }

        // The attack value is computed once and reused: copies scale it rather than recomputing
        // it.
        int attackValue = GetAttackValue(currentAttack.hitDatas[hitId]);

        BulletController ret = Shoot(currentAttack.hitDatas[hitId], type, speed, rotateY, name, offset, attackValue, Hit, chaseFlag, distanceDamageRate, choiceRadius, insideFlag, normalAttackFlag);

        if (ret.attackCollision != null)
        {
            // 実際に使われたスキルのID
            ret.attackCollision.skillId = skillId;
        }

        // An active ChargeShootBullet status blocks both the shadow-clone copies and the funnel
        // copies below.
        bool isShadowCloneActable = true;

        // 禁則ステータスがあるかどうかをチェックして処理を分ける
        {
            // チャージショット禁則
            CharacterStatus c = GetStatus(Refer.Status.ChargeShootBullet);
            if (c != null)
            {
                isShadowCloneActable = false;
            }
        }

        // 影分身処理
        {
            CharacterStatus status = GetStatus(Refer.Status.ShadowClone);
            if (status != null)
            {
                if (isShadowCloneActable)
                {
                    CharacterStatusShadowClone characterStatusShadowClone = (CharacterStatusShadowClone)status;
                    if (characterStatusShadowClone != null)
                    {
                        if (characterStatusShadowClone.IsCloneableSkillType(skillType))
                        {
                            ShadowClone[] shadowClones = characterStatusShadowClone.ShadowClones;
                            foreach (var s in shadowClones)
                            {
                                if (s == null)
                                    continue;

                                // 影分身の攻撃力の計算 
                                float atk = (attackValue * characterStatusShadowClone.AttackScale);
                                // Example: attackValue 1000 with AttackScale 0.3 gives a clone
                                // bullet computed from 300.
                                int atkValue = Util.Ftoi(atk);

                                // Clone shots start at each clone's shootTransform position and
                                // always use fixed chase, distance-rate and radius defaults rather
                                // than the caller's values.
                                ret = Shoot(currentAttack.hitDatas[hitId], type, speed, s.shootTransform.position, rotateY, atkValue, Hit, s.shootTransform, false, 0.0f, 10.0f, false, false);

                                if (ret.attackCollision != null)
                                {
                                    // 実際に使われたスキルのID
                                    ret.attackCollision.skillId = skillId;

                                    // シャドクロのダメージは蓄積しない
                                    if (Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP == false)
                                    {
                                        // Damage from clone bullets is kept from adding SP unless
                                        // the player's info allows it.
                                        ret.attackCollision.isForcedCutSpAdd = true;
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        // 弾の複製処理
        {
            // Funnel copies follow the same pattern as shadow clones but keep the caller's chase,
            // distance-rate and radius settings.
            CharacterStatus status = GetStatus(Refer.Status.BulletCloneFunnel);
            if (status != null)
            {
                if (isShadowCloneActable)
                {
                    CharacterStatusBulletCloneFunnel characterStatusBulletCloneFunnel = (CharacterStatusBulletCloneFunnel)status;
                    if (characterStatusBulletCloneFunnel != null)
                    {
                        if (characterStatusBulletCloneFunnel.IsCloneableSkillType(skillType))
                        {
                            for (int i = 0; i < characterStatusBulletCloneFunnel.BulletClones.Length; i++)
                            {
                                BulletCloneFunnel bulletCloneFunnel = characterStatusBulletCloneFunnel.BulletClones[i];
                                if (bulletCloneFunnel == null)
                                    continue;

                                // 影分身の攻撃力の計算 
                                float atk = (attackValue * characterStatusBulletCloneFunnel.AttackScale);
                                int atkValue = Util.Ftoi(atk);

                                // w = 0 makes the matrix apply only rotation and scale to the
                                // offset, not translation. Example: offset (0,0,1) from a funnel
                                // yawed 90 degrees becomes about (1,0,0) before being added to the
                                // funnel's position.
                                Vector4 offsetV = bulletCloneFunnel.shootTransform.localToWorldMatrix * new Vector4(offset.x, offset.y, offset.z, 0);
                                ret = Shoot(currentAttack.hitDatas[hitId], type, speed, bulletCloneFunnel.shootTransform.position + new Vector3(offsetV.x, offsetV.y, offsetV.z), rotateY, atkValue, Hit, bulletCloneFunnel.shootTransform, chaseFlag, distanceDamageRate, choiceRadius, false, false);

                                if (ret.attackCollision != null)
                                {
                                    // 実際に使われたスキルのID
                                    ret.attackCollision.skillId = skillId;
                                }
                            }
                        }
                    }
                }
            }
        }

        // ret holds the bullet created last: the main bullet when no copies were made, otherwise
        // the last clone or funnel bullet. That bullet is the one that receives the shoot delay.
        if (ret != null)
        {
            // 射撃ディレイを入れる
            ret.delay = GetShootDelay();
        }

        return ret;
    }

    /// <summary>
    /// Expects the six standard arguments followed by height, minimum and maximum distance, height
    /// offset and a force-target flag. All are unboxed directly, so a missing slot or a wrong boxed
    /// type throws.
    /// </summary>
    protected BulletController ShootParabolaBullet(object[] args)
    {
        int num = (int)args[0];
        int type = (int)args[1];
        float speed = (float)args[2];
        float rotateY = (float)args[3];
        string pos = (string)args[4];
        Vector3 offset = (Vector3)args[5];

        float height = (float)args[6];
        float distanceMin = (float)args[7];
        float distanceMax = (float)args[8];
        float heightOffset = (float)args[9];
        bool forceFindStageTarget = (bool)args[10];
        // The bullet is spawned with the standard options first; its trajectory is configured
        // afterwards only if it turns out to be a parabola bullet.
        BulletController controller = Shoot(num, type, speed, rotateY, pos, offset);
        BulletParabolaController parabolaBulletController = controller as BulletParabolaController;

        // Non-parabola bullets are returned as spawned, without the height or distance settings.
        if (parabolaBulletController == null)
        {
            return controller;
        }

        // With forced targeting and a target present, the arc ends at the target's position;
        // otherwise the end point follows from direction and distance.
        if (forceFindStageTarget == true && TargetObject != null)
        {
            parabolaBulletController.SetEndPosition(TargetObject.myTransform.position);
        }
        else
        {
            // The character's forward vector is turned by rotateY around the world Y axis.
            // Example: rotateY 90 turns a forward of (0,0,1) into about (1,0,0).
            Vector3 euler = Quaternion.Euler(0,rotateY,0) * myTransform.forward;
            parabolaBulletController.SetDirection(euler);

            // The distance is picked at random between distanceMin and distanceMax on each shot,
            // so repeated shots land at varying ranges.
            float distance = UnityEngine.Random.Range(distanceMin, distanceMax);
            parabolaBulletController.SetDistance(distance);
            parabolaBulletController.SetHeightOffset(heightOffset);
        }

        // Setup runs after the end point, or the direction and distance, have been set on the
        // controller.
        parabolaBulletController.Setup(speed, height);

        return controller;
    }

    /// <summary>
    /// Expects hit id, type, spawn point name, offset, force-target flag, destination and
    /// no-gravity time. The bullet is spawned with zero speed and rotation, then configured as a
    /// cannon shell.
    /// </summary>
    protected BulletController ShootCannonShellBulletTidemark(object[] args)
    {
        int num = (int)args[0];
        int type = (int)args[1];
        string pos = (string)args[2];
        Vector3 offset = (Vector3)args[3];

        bool forceFindStageTarget = (bool)args[4];
        Vector3 destination = (Vector3)args[5];
        float noGravityTime = (float)args[6];

        // とりあえず生成しておく
        BulletController controller = Shoot(num, type, 0f, 0f, pos, offset);

        // Bullets that are not cannon shells are returned without trajectory setup.
        BulletCannonShellController parabolaBulletController = controller as BulletCannonShellController;

        if (parabolaBulletController == null)
        {
            return controller;
        }


        // Without forced targeting, destination is an offset from the shell's spawn position.
        // Example: (0,0,5) from a spawn at (10,1,0) ends at (10,1,5).
        if (forceFindStageTarget == true && TargetObject != null)
        {
            destination = TargetObject.myTransform.position;
        }
        else
        {
            // 自分の弾発射位置を基準にして距離を求める
            destination += parabolaBulletController.transform.position;
        }

        parabolaBulletController.SetupTidemark(noGravityTime, destination);

        return controller;
    }

    /// <summary>
    /// Same as ShootCannonShellBulletTidemark, with two extra arguments: a maximum Y angle and a
    /// minimum distance rate, which limit the destination before the trajectory is set up.
    /// </summary>
    protected BulletController ShootCannonShellBulletTidemarkLimitYAngle(object[] args)
    {
        int num = (int)args[0];
        int type = (int)args[1];
        string pos = (string)args[2];
        Vector3 offset = (Vector3)args[3];

        bool forceFindStageTarget = (bool)args[4];
        Vector3 destination = (Vector3)args[5];

        float noGravityTime = (float)args[6];
        float maxAngleY = (float)args[7];
        float minDistanceRate = (float)args[8];

        // とりあえず生成しておく
        BulletController controller = Shoot(num, type, 0f, 0f, pos, offset);

        BulletCannonShellController parabolaBulletController = controller as BulletCannonShellController;

        if (parabolaBulletController == null)
        {
            return controller;
        }


        if (forceFindStageTarget == true && TargetObject != null)
        {
            destination = TargetObject.myTransform.position;
        }
        else
        {
            // 自分の弾発射位置を基準にして距離を求める
            destination += parabolaBulletController.transform.position;
        }

        // 制限かける
        destination = parabolaBulletController.SetEndPositionYAngleLimit(maxAngleY, minDistanceRate, destination);

        // Uses the limited destination returned by the controller, not the raw one computed above.
        parabolaBulletController.SetupTidemark(noGravityTime, destination);

        return controller;
    }

    /// <summary>
    /// 条件を指定して弾を撃つ
    /// </summary>
    protected BulletController ShootByConditions(object[] args)
    {
        // Requires exactly eight arguments; anything else fires nothing.
        if (Util.Size(args) != 8)
        {
            return null;
        }

        int num = (int)args[0];
        int type = (int)args[1];
        float speed = (float)args[2];
        float rotateY = (float)args[3];
        string pos = (string)args[4];
        Vector3 offset = (Vector3)args[5];
        int condition = (int)args[6];
        string parameters = (string)args[7];
        // parameters must be a non-null string. For condition 0 it needs a '|' separator, because
        // paramArray[1] is indexed directly.
        string[] paramArray = parameters.Split('|');

        BulletController ret = null;
        switch (condition)
        {
            case 0: // checks a int-type character parameter
                // Condition 0 fires only when the stored int parameter equals the threshold.
                // Example: "phase|2" fires only while SetIntParameter has stored 2 under "phase".
                // The null check on the dictionary comes before TryGetIntParameter, which relies
                // on it.
                if (m_characterIntParam != null)
                {
                    string key = paramArray[0];
                    if (string.IsNullOrEmpty(key) == false)
                    {
                        int threshold;
                        if (int.TryParse(paramArray[1], out threshold))
                        {
                            int value;
                            if (TryGetIntParameter(key, out value) && value == threshold)
                            {
                                ret = Shoot(num, type, speed, rotateY, pos, offset);
                            }
                        }
                    }
                }
                break;

            case 1: // checks if the character is controlled by a user controller
                // Condition 1 fires only for characters driven by a UserController. Any other
                // condition value returns null.
                if (controller is UserController)
                {
                    ret = Shoot(num, type, speed, rotateY, pos, offset);
                }
                break;
        }

        return ret;
    }

    /// <summary>
    /// Expects a string key and a boxed int. The dictionary is created on first use, even when the
    /// key turns out to be empty. Empty keys are ignored, and a repeated key overwrites the earlier
    /// value.
    /// </summary>
    protected void SetIntParameter(object[] args)
    {
        string key = (string)args[0];
        int value = (int)args[1];

        if (m_characterIntParam == null)
        {
            m_characterIntParam = new Dictionary<string, int>();
        }

        if (string.IsNullOrEmpty(key))
        {
            return;
        }

        m_characterIntParam[key] = value;
    }

    /// <summary>
    /// Requires the dictionary to exist, so callers check m_characterIntParam first, as
    /// ShootByConditions does.
    /// </summary>
    protected bool TryGetIntParameter(string key, out int value)
    {
        return m_characterIntParam.TryGetValue(key, out value);
    }

    public void CallAttackData(int hit_id)
    {
    }

    /// <summary>
    /// The base implementation returns the root transform whatever the attacker is.
    /// </summary>
    public override Transform GetWeakPointTransform(StageObject attacker)
    {
        return rootTransform;
    }

    //--------------------------------------------------------------------------
    public virtual List<ExtWeakPointInfo> GetExtWeakPointsTransform(StageObject attacker)
    {
        // The base class has no extra weak points and returns null, so callers must handle null.
        return null;
    }

    /// <summary>
    /// Yaw-only rotation toward the target's weak point, or along the current forward when there is
    /// no target; the Y component is dropped so the character does not tilt.
    /// </summary>
    public Quaternion GetTargetObjectLookQuaternion()
    {
        Vector3 dir = myTransform.forward;
        if (TargetObject != null)
        {
            dir = TargetObject.GetWeakPointTransform(null).position - myTransform.position;
        }
        dir.y = 0f;
        return Util.LookRotation(dir);
    }

    public virtual float GetMoveToActionRotationSpeed()
    {
        return 30f;
    }

    public virtual void UpdatePosition()
    {
        // The push is taken and cleared before any early return, so a push that cannot be applied
        // this call is discarded rather than carried into the next one.
        Vector3 pushVelocity = PushVelocity;
        PushVelocity = Vector3.zero;

        if (null == characterController)
            return;

        if (IsStatusActive(Refer.Status.TimeStop))
            return;

        // Gravity is added as a fixed velocity, not accumulated. With the default gravity of
        // (0,-9.81,0), a grounded or falling character is pushed down at 9.81 units per second.
        Vector3 velocity = (MoveDirection * MoveSpeed);
        if (IsGravity)
            velocity += Physics.gravity;
        float deltaTime = DeltaTime3D;

        // 回転処理
        if (IsEnableRotate())
            UpdateRotation();

        // 回転とかの衝突判定とりたくないときがあるので
        if (!characterController.enabled)
            return;

        // Rotation above still runs when the controller is disabled; only the move itself is
        // skipped.
        if (!gameObject.activeInHierarchy)
            return;

        // The final velocity sums movement, gravity, push and knock-back, then may be smoothed or
        // zeroed below.
        Vector3 resultVelocity = velocity;
        resultVelocity += pushVelocity;

        // ノックバックの影響を受けている場合は加算する
        if (statusAilments != null && statusAilments.IsDuringKnockBackPushed)
        {
            resultVelocity += statusAilments.KnockBackPushedVelocity;
        }

        if (isSlipping) // 氷攻撃で滑っているとき 
        {
            // While slipping, the velocity moves only a fraction deltaTime toward the new value
            // each call. Example: at 0.016 s per frame about 1.6 percent of the change applies, so
            // the character keeps sliding on its old velocity.
            resultVelocity = Vector3.Lerp(prevVelocity, resultVelocity, deltaTime);
        }

        if (IsInvalidDirection)
        {
            // 何を送っても移動しない
            resultVelocity = Vector3.zero;
        }

        // Move is skipped for a zero velocity. prevVelocity is still updated, so slipping starts
        // from rest next time.
        if (Vector3.zero != resultVelocity)
            characterController.Move(resultVelocity * deltaTime);

        // Stores the velocity used this call, including smoothing, as the base for the next
        // slipping interpolation. The early returns above leave it unchanged.
        prevVelocity = resultVelocity;
    }
}
