/*
 * Manages a fixed set of bullet slots for a character status. Each slot holds one BulletController
 * and a level, and that level chooses which attack hit data the bullet uses. Setup decodes packed
 * settings from the hit data, sizes the per-slot lists to bulletNum and then calls SetupBullet,
 * which rebuilds existing bullets or creates new ones at level 0. On the owning or standalone
 * side, Update runs LevelupProcedure, which asks each bullet whether it is ready and rebuilds it
 * one level higher, keeping its position and rotation, and broadcasts the new level in co-op.
 * Other clients apply that level through OnCoopEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class CharacterStatusShootBulletLevelUp : CharacterStatusShootBullet
{
    /// <summary>
    /// Effect spawned where a bullet stood when it is removed. Setup fills it from the low five
    /// decimal digits of hit.num1.
    /// </summary>
    [SerializeField]
    private int removeEffectId;

    /// <summary>
    /// Taken from the last two decimal digits of hit.statVal1. This class only stores it; the
    /// subclasses below use it to cap levels or to size hit-data blocks.
    /// </summary>
    [SerializeField]
    protected int maxBulletLevel;
    /// <summary>
    /// SE name built from hit.statVal1 / 100. An empty value means level-ups are silent.
    /// </summary>
    [SerializeField]
    private string levelupSE;

    /// <summary>
    /// One entry per slot, null while the slot has no live bullet. IsBulletExist depends on that
    /// null.
    /// </summary>
    [SerializeField]
    protected List<BulletController> bulletControllers;
    /// <summary>
    /// Level per slot. GetBulletHitId turns it into an index into the attack's hit data, and
    /// CreateBullet reads it when building a bullet.
    /// </summary>
    [SerializeField]
    protected List<int> currentBulletLevels;

    /// <summary>
    /// Level-up parameter saved from a bullet when it is hidden and given back to it when it is
    /// shown again.
    /// </summary>
    [SerializeField]
    protected List<int> currentLevelupEffects;

    /// <summary>
    /// Slot count, replaced by hit.value when that is positive. The lists are sized from it only
    /// when they are null, so lists that already exist keep their length.
    /// </summary>
    [SerializeField]
    protected int bulletNum = 1;
    /// <summary>
    /// Number of hit-data entries that one level moves forward; see GetBulletHitId.
    /// </summary>
    [SerializeField]
    protected int hitDataOffset = 1;

    //アクション回数アップスキルの効果
    [SerializeField]
    private float actionUpRate = 0.0f;
    [SerializeField]
    private float actionUpRateToTheEnd = 0.0f;

    // レベルを同期させる
    [SerializeField]
    private bool levelupSync = false;

    /// <summary>
    /// Clip names collected from a bullet's Animation. PlayBulletAnimationCoroutine treats entry 0
    /// as the looping idle clip.
    /// </summary>
    private List<string> animationNames;
    /// <summary>
    /// One running appearance coroutine per slot. The list is created on the first
    /// PlayBulletAnimation call.
    /// </summary>
    private List<Coroutine> playBulletAnimationCoroutines;

    /// <summary>
    /// SetupBullet runs last so that bullets are created with the decoded speed, levels, offset and
    /// owner rates already in place.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit, int effectId, int skillId)
    {
        if(0 < hit.value)
        {
            bulletNum = hit.value;
        }

        base.Setup(owner, hit, effectId, skillId);

        if(null == bulletControllers)
        {
            bulletControllers = new List<BulletController>(bulletNum);
            for(int i=0;i<bulletNum;i++)
            {
                bulletControllers.Add(null);
            }
        }

        if(null == currentLevelupEffects)
        {
            currentLevelupEffects = new List<int>(bulletNum);
            for(int i=0;i<bulletNum;++i)
            {
                currentLevelupEffects.Add(0);
            }
        }

        if(null == currentBulletLevels)
        {
            currentBulletLevels = new List<int>(bulletNum);
            for(int i=0;i<bulletNum;++i)
            {
                currentBulletLevels.Add(0);
            }
        }

        if(0 < hit.num1)
        {
            // hit.num1 packs two values. For example, 3012345 gives removeEffectId 12345 and
            // bulletSpeed 30. A quotient of 0 leaves bulletSpeed unchanged.
            removeEffectId = hit.num1 % 100000;
            if(0 < (hit.num1 / 100000))
            {
                bulletSpeed = hit.num1 / 100000;
            }
        }

        // 最大レベル設定、レベルアップ時SE設定
        if(0 < hit.statVal1)
        {
            // statVal1 packs the max level and the SE id. For example, 1205 gives max level 5
            // (1205 % 100) and SE id 12 (1205 / 100).
            maxBulletLevel = GetMaxLevelFromSettingData(hit.statVal1);
            levelupSE = GetLevelupSeIdFromSettingData(hit.statVal1);
        }

        // 弾のヒットデータを進める数
        if( 0 < hit.statVal2 )
        {
            hitDataOffset = hit.statVal2;
        }

        // レベルの同期をとる
        if(0 < hit.statGain)
        {
            // Only a statGain of exactly 1 turns sync on, and 2 or more turns it off. A value of 0
            // or below keeps the current value.
            levelupSync = (1 == hit.statGain) ? true : false;
        }
        // The rates are reset first, so an owner that is not a Player passes zero rates to its
        // bullets.
        actionUpRate = 0.0f;
        actionUpRateToTheEnd = 0.0f;

        Player player = owner as Player;
        if (player != null)
        {
            actionUpRate = player.ActionUpRate;
            actionUpRateToTheEnd = player.ActionUpRateToTheEnd;
        }

        SetupBullet();
    }
    /// <summary>
    /// This id is passed into the co-op level-up packet that ChangeBulletLevel builds.
    /// </summary>
    protected override int GetStatusId()
    {
        return (int)Refer.Status.ShootBulletLevelup;
    }

    /// <summary>
    /// A slot that already has a bullet (Setup called again) plays the remove effect and is rebuilt
    /// through HideBullet and ShowBullet, which keeps its level and level-up parameter. An empty
    /// slot is reset to level 0 and created fresh. The appearance animation then starts for every
    /// slot.
    /// </summary>
    protected virtual void SetupBullet()
    {
        for(int i=0;i<bulletNum;++i)
        {
            if(IsBulletExist(i))
            {
                CreateRemoveBulletEffect(i);
                HideBullet(i);
                ShowBullet(i);
            }
            else
            {
                currentBulletLevels[i] = 0;
                CreateBullet(i);
            }

            PlayBulletAnimation(i);
        }
    }

    /// <summary>
    /// Returns null for an out-of-range slot, a missing hit, an unknown attackId, or a computed hit
    /// index past the end of the attack's hitDatas list.
    /// </summary>
    protected override AttackTable.HitData GetBulletHitData(int index)
    {
        if(index < 0||currentBulletLevels.Count <= index) { return null; }

        if(null==hit) { return null; }

        if(AttackTable.Datas.ContainsKey(hit.attackId)==false) { return null; }

        int hitId = GetBulletHitId(index);
        if(AttackTable.Datas[hit.attackId].hitDatas.Count <= hitId) { return null; }

        return AttackTable.Datas[hit.attackId].hitDatas[hitId];
    }
    /// <summary>
    /// Hit entries follow the status's own entry. With orderId 4, hitDataOffset 2 and level 3, the
    /// index is 4 + 1 + 2*3 = 11.
    /// </summary>
    protected virtual int GetBulletHitId(int index)
    {
        return hit.orderId + 1 + hitDataOffset * currentBulletLevels[index];
    }

    /// <summary>
    /// Refuses to overwrite a live bullet, so callers must destroy the slot first. The bullet is
    /// built at the slot's current level and placed at the owner's offset for that slot.
    /// </summary>
    protected override bool CreateBullet(int index)
    {
        if(index < 0 || bulletNum <= index) { return false; }

        if(null != bulletControllers[index] ) { return false; }

        // Controllerの作成
        bulletControllers[index] = CreateBullet(index, 0f, GetBulletOffsetPosition(index));
        if(null==bulletControllers[index]) { return false; }

        {
            // 特殊なアニメーションを持っていたらレベルに応じたアニメーションを再生する
            Transform changeTransform = bulletControllers[index].myTransform.FindChild("level_change");
            if(changeTransform != null)
            {
                // Plays the clip whose position in the level_change child's Animation matches the
                // slot level, so level 2 plays the third clip. If the level is past the clip
                // count, no clip plays.
                int i = 0;
                foreach (AnimationState anim in changeTransform.animation)
                {
                    if (i == currentBulletLevels[index])
                    {
                        changeTransform.animation.Play(anim.name);
                        break;
                    }

                    i++;
                }
            }

            bulletControllers[index].SetLevel(currentBulletLevels[index]);
        }

        {
            // 攻撃力などのBufを設定する
            AttackCollision attackCollision = bulletControllers[index].attackCollision;
            // Copies the owner's action-up rates onto the new bullet's attack.
            if (attackCollision != null)
            {
                attackCollision.attack.ActionUpRate = actionUpRate;
                attackCollision.attack.ActionUpRateToTheEnd = actionUpRateToTheEnd;
            }

            // ChainChaseBulletController bullets are lifted to height 0.6, the same floor that
            // KeepPosition enforces.
            if(bulletControllers[index] is ChainChaseBulletController)
            {
                Vector3 pos = bulletControllers[index].myTransform.position;
                bulletControllers[index].myTransform.position = new Vector3(pos.x, 0.6f, pos.z);
            }
        }

        return true;
    }
    /// <summary>
    /// Looks for a child of the owner named Otomo1_pos for slot 0, Otomo2_pos for slot 1, and so
    /// on, and uses its local position. Returns zero if the owner, its transform or the child is
    /// missing.
    /// </summary>
    private Vector3 GetBulletOffsetPosition(int index)
    {
        Transform find = null;
        string offsetName = "Otomo" + (index+1).ToString() + "_pos";
        if ((owner != null) && (owner.myTransform != null))
        {
            find = owner.myTransform.Find(offsetName);
            if (find != null)
            {
                return find.localPosition;
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Stops the slot's appearance coroutine before removing the bullet, then nulls the slot so
    /// IsBulletExist reports it empty. Returns false for a bad index or an already empty slot.
    /// </summary>
    protected virtual bool DestroyBullet(int index)
    {
        if(index < 0 || bulletNum <= index) { return false; }

        if(null == bulletControllers[index] ) { return false; }

        StopBulletAnimation(index);
        bulletControllers[index].RemoveBullet();
        bulletControllers[index] = null;

        return true;
    }

    protected virtual bool DestroyBullet()
    {
        for(int i=0;i<bulletNum;++i)
        {
            DestroyBullet(i);
        }
        return true;
    }

    /// <summary>
    /// Sets isForcedCutSpAdd on the bullet's attack collision. Returns false when the bullet has no
    /// attack collision.
    /// </summary>
    protected override bool SetupBullet(BulletController bc)
    {
        if(null == bc.attackCollision) { return false; }
       
        bc.attackCollision.isForcedCutSpAdd = true;
       
        return true;
    }

    /// <summary>
    /// Saves the level-up parameter before destroying the bullet so ShowBullet can restore it.
    /// currentBulletLevels is left untouched.
    /// </summary>
    protected virtual void HideBullet(int index)
    {
        if(false == IsBulletExist(index)) { return; }
        if(bulletControllers[index] == null) { return; }

        currentLevelupEffects[index] = bulletControllers[index].GetLevelupParameter();

        DestroyBullet(index);
    }
    protected override void HideBullet()
    {
        for(int i=0;i<bulletNum;++i)
        {
            HideBullet(i);
        }
    }

    /// <summary>
    /// Acts only on an empty slot. Recreates the bullet at the stored level and restores the saved
    /// level-up parameter.
    /// </summary>
    protected virtual bool ShowBullet(int index)
    {
        if(IsBulletExist(index)){ return false; }

        if(CreateBullet(index) == false) { return false; }

        if(bulletControllers[index] == null) { return false; }

        bulletControllers[index].SetLevelupParameter(currentLevelupEffects[index]);

        return true;
    }
    protected override void ShowBullet()
    {
        for(int i=0;i<bulletNum;++i)
        {
            ShowBullet(i);
        }
    }

    // 引数で指定された番号の弾の、レベルを上げる
    protected virtual bool SetBulletLevel(int index, int lv)
    {
        if (false == IsBulletExist(index)) { return false; }

        // Levels can only rise here. An equal or lower level is refused, so a repeated or late
        // co-op packet does nothing.
        if (lv <= currentBulletLevels[index]) { return false; }

        // レベルが変更されたら音を鳴らす
        if(ChangeBulletLevel(index, lv)) PlayLevelupSE();

        return true;
    }
    /// <summary>
    /// Applies a level by rebuilding the bullet. The level is stored first because CreateBullet
    /// reads it, and position and rotation are saved before DestroyBullet clears the slot. If
    /// recreation fails, this returns false with the new level already stored and the slot empty.
    /// </summary>
    protected bool ChangeBulletLevel(int index, int lv)
    {
        currentBulletLevels[index] = lv;

        // 位置と回転を覚えておく
        Vector3 storePosition = bulletControllers[index].myTransform.position;
        Quaternion storeQuaternion = bulletControllers[index].myTransform.rotation;

        // 弾の削除
        DestroyBullet(index);

        // 弾の作成
        if(CreateBullet(index) == false) { return false; }
        bulletControllers[index].myTransform.position = storePosition;
        bulletControllers[index].myTransform.rotation = storeQuaternion;

        // Only the owning or standalone side broadcasts. OnCoopEvent applies packets of this type
        // on the other clients.
        if (CoopManager.IsSynchronize)
        {
            if (owner.IsOriginal ||
                owner.IsStandalone)
            {
                var bulletLevelParam = new Coop_Model_LevelupBullet(owner, GetStatusId());
                bulletLevelParam.bulletId = GetProjectileWeaponId(index);
                bulletLevelParam.currentLevel = currentBulletLevels[index];
                bulletLevelParam.bulletIndex = index;
                CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_LevelupBullet>(
                    bulletLevelParam, true);
            }
        }
        return true;
    }
    protected void PlayLevelupSE()
    {
        if (false == string.IsNullOrEmpty(levelupSE))
        {
            SoundManager.I.PlaySplitSE(levelupSE);
        }
    }
    /// <summary>
    /// Raises the slot by one level through the virtual SetBulletLevel, so any subclass rules
    /// apply.
    /// </summary>
    private bool LevelupBullet(int index)
    {
        return SetBulletLevel(index, currentBulletLevels[index] + 1);
    }

    /// <summary>
    /// Every frame, stops the animation coroutines of slots that lost their bullet. A non-owning
    /// co-op client returns before LevelupProcedure, so its levels change only through OnCoopEvent.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // アニメーションチェック
        for (int i = 0; i < bulletNum; ++i)
        {
            if (false == IsBulletExist(i))
            {
                StopBulletAnimation(i);
            }
        }

        // クライアント側の弾はサーバーからのレベルアップフラグを見ての
        // レベルアップします。詳細はLevelUPProcedureを見て下さい
        if (CoopManager.IsValid() && CoopManager.I.IsCoop)
        {
            if ((owner != null) && (false == owner.IsOriginal) && (false == owner.IsStandalone))
            {
                return;
            }
        }

        LevelupProcedure();
    }

    protected virtual void LevelupProcedure()
    {
        for(int i=0;i<bulletNum;++i)
        {
            // 弾がない場合は次へ
            if(false == IsBulletExist(i)){ continue; }

            // レベルアップするかチェックする
            if(false == bulletControllers[i].IsLevelup()) { continue; }

            // レベルアップを同期する場合全ての弾をレベルアップして終了
            if(levelupSync)
            {
                // With sync on, the first ready bullet raises every slot by one. SetBulletLevel
                // rejects the empty slots, and the break keeps any slot from rising twice in one
                // frame.
                for(int j=0;j<bulletControllers.Count;++j)
                {
                    LevelupBullet(j);
                }
                break;
            }

            // 個別のレベルアップ
            LevelupBullet(i);
        }
    }

    /// <summary>
    /// Bounds are checked against bulletNum, not against the list length.
    /// </summary>
    protected bool IsBulletExist(int index)
    {
        if(index < 0 || bulletNum <= index) { return false; }
        return bulletControllers[index] != null;
    }

    /// <summary>
    /// Creates the effect under the owner, then moves it to the bullet's parent at the bullet's
    /// local position with identity rotation. Returns false if the slot is empty or the effect
    /// could not be created.
    /// </summary>
    private bool CreateRemoveBulletEffect(int index)
    {
        if(false == IsBulletExist(index)) { return false; }

        EffectController createEffect =EffectManager.I.Create(removeEffectId, owner.transform);
        if(createEffect == null) { return false; }

        createEffect.isManaged = false;
        createEffect.myTransform.parent = bulletControllers[index].myTransform.parent;
        createEffect.myTransform.localPosition = bulletControllers[index].myTransform.localPosition;
        createEffect.myTransform.localRotation = Quaternion.identity;

        return true;
    }

    /// <summary>
    /// The remove effects are spawned before DestroyBullet because they read the live bullets'
    /// transforms.
    /// </summary>
    protected override void OnDestroy()
    {
        for(int i=0;i<bulletNum;++i)
        {
            CreateRemoveBulletEffect(i);
        }
        DestroyBullet();
        base.OnDestroy();
    }

    /// <summary>
    /// Passes each hit from the owner's attack to every live bullet's level-up parameter.
    /// </summary>
    public override void OnHitAttack(StageObject other, DamageData damage)
    {
        for (int i = 0; i < bulletNum; ++i)
        {
            if(IsBulletExist(i))
            {
                bulletControllers[i].AddLevelupParameter(other, damage);
            }
        }
    }

    /// <summary>
    /// Passes the highest slot level plus one; for example, levels 0, 2, 1 pass 3. Fails when the
    /// current state is not a PlayerStateAction or when bulletNum is 0.
    /// </summary>
    public override bool ChangeTapActionObject()
    {
        PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
        if(state == null) { return false; }

        int max = -1;
        for(int i=0;i<bulletNum;++i)
        {
            if(max < currentBulletLevels[i])
            {
                max = currentBulletLevels[i];
            }
        }
        if(max < 0) { return false; }

        return state.ChangeTapActionObject(max + 1);
    }

    // 他端末から受け取った弾のレベルを反映する
    public override bool OnCoopEvent(Coop_Model_CharacterStatusEvent model)
    {
        // Ignored outside co-op, for a packet of another type or with a bad index, and on the
        // owning or standalone side, which is the side that sends. Returns true even if
        // SetBulletLevel then refuses the level.
        if(false == CoopManager.IsValid() || false == CoopManager.I.IsCoop) { return false; }

        Coop_Model_LevelupBullet levelupModel = model as Coop_Model_LevelupBullet;
        if(levelupModel == null) { return false; }

        if(levelupModel.bulletIndex < 0 || bulletNum <= levelupModel.bulletIndex) { return false; }

        if(owner.IsOriginal || owner.IsStandalone) { return false; }

        SetBulletLevel(levelupModel.bulletIndex, levelupModel.currentLevel);
        return true;
    }

    /// <summary>
    /// Collects the bullet's clip names and needs at least three of them. It then restarts the
    /// slot's appearance coroutine, stopping any earlier coroutine for that slot first.
    /// </summary>
    private bool PlayBulletAnimation(int index)
    {
        if(null == bulletControllers) { return false; }
        if(index < 0 || bulletControllers.Count <= index) { return false; }
        if(null == bulletControllers[index]) { return false; }

        Transform trans = bulletControllers[index].myTransform;
        if(trans == null) { return false; }
        if(trans.animation == null) { return false; }

        if(null == animationNames)
        {
            animationNames = new List<string>();
        }
        foreach(AnimationState anim in trans.animation)
        {
            animationNames.Add(anim.name);
        }
        if(animationNames.Count < 3) { return false; }

        if(null == playBulletAnimationCoroutines)
        {
            playBulletAnimationCoroutines = new List<Coroutine>(bulletNum);
            for(int i=0;i<bulletNum;++i)
            {
                playBulletAnimationCoroutines.Add(null);
            }
        }

        if(null != playBulletAnimationCoroutines[index])
        {
            StopCoroutine(playBulletAnimationCoroutines[index]);
            playBulletAnimationCoroutines[index] = null;
        }
        playBulletAnimationCoroutines[index] = StartCoroutine(PlayBulletAnimationCoroutine(index));
        return true;
    }

    private bool StopBulletAnimation(int index)
    {
        if(null == playBulletAnimationCoroutines) { return false; }
        if(playBulletAnimationCoroutines.Count <= index) { return false; }
        if(null == playBulletAnimationCoroutines[index]) { return false; }

        StopCoroutine(playBulletAnimationCoroutines[index]);
        playBulletAnimationCoroutines[index] = null;
        return true;
    }

    // 出現アニメーションを再生し、終わったら待機アニメーションに戻す
    private IEnumerator PlayBulletAnimationCoroutine(int index)
    {
        // While the appearance clip plays, the bullet is held still at the owner's origin. Slot 0
        // uses the name at index 1, slot 1 the name at index 2. Afterwards the bullet goes back to
        // its old parent, gets bulletSpeed again, and the coroutine clears its own slot entry.
        bulletControllers[index].Speed = 0f;
        Transform trans = bulletControllers[index].myTransform;
        Transform parent = trans.parent;
        trans.parent = owner.myTransform;
        trans.localPosition = Vector3.zero;

        Animation animation = trans.animation;
        animation.wrapMode = WrapMode.Once;
        Motion.Play(animation, animationNames[index + 1]);
        while(animation.IsPlaying(animationNames[index + 1]))
        {
            yield return null;
        }

        animation.wrapMode = WrapMode.Loop;
        Motion.Play(animation, animationNames[0]);
        trans.parent = parent;
        bulletControllers[index].Speed = bulletSpeed;
        playBulletAnimationCoroutines[index] = null;
    }

    /// <summary>
    /// Works without an instance. Adds the effect ids of the projectile weapon num0 and the remove
    /// effect taken from num1's low five digits.
    /// </summary>
    public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
    {
        int id = hitInfo.num0;
        GlobalDataManager.ProjectileWeapon pw =ProjectileWeaponManager.I.GetProjectileWeapon(id);
        if(pw != null) { ids.AddRange( pw.GetEffectIds() ); }
       
        int removeEffectId = hitInfo.num1 % 100000;
        if(0 < removeEffectId)
        {
            ids.Add(removeEffectId % 100000);
        }
    }
    /// <summary>
    /// Adds the level-up SE name derived from statVal1. Adds nothing when the hundreds part is zero
    /// or negative.
    /// </summary>
    public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
    {
        // レベルアップSEの設定
        string levelupId = GetLevelupSeIdFromSettingData(hitInfo.statVal1);
        if (string.IsNullOrEmpty(levelupId))
        {
            return;
        }
        o_seNameList.Add(levelupId);
    }

    // 指定された数値から最大レベルを取得
    public static int GetMaxLevelFromSettingData(int n)
    {
        return (n % 100);
    }
    // 指定された数値からレベルアップ時のSEを取得
    public static string GetLevelupSeIdFromSettingData(int n)
    {
        // For example, 1205 / 100 gives SE id 12. Values under 100 give no SE.
        int seId = (n / 100);
        if (seId <= 0)
        {
            return string.Empty;
        }

        // SE名の生成
        return SoundManager.GetSeName(seId);
    }

    /// <summary>
    /// Raises any ChainChaseBulletController that is below height 0.6 back to 0.6. Other bullet
    /// types and empty slots are skipped.
    /// </summary>
    public void KeepPosition()
    {
        foreach (BulletController bc in bulletControllers)
        {
            if(bc == null) continue;
            if(bc is ChainChaseBulletController)
            {
                if(bc.myTransform.position.y < 0.6f)
                    bc.myTransform.SetPositionY(0.6f);
            }
        }
    }
}
