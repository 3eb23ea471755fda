/*
 * Builds up skill balls over time and links them to a damage barrier. While below the limit,
 * Update adds a ball each time accumulationTimeMax seconds pass, and every added ball creates the
 * barrier or adds a hit to it. Starting the granting skill spends useBallCount balls and picks the
 * tap action from the ball count. Each hit the barrier takes removes one ball. In co-op only the
 * owner's original or standalone character adds balls and broadcasts the count, and other copies
 * copy it through OnCoopEvent. The status ends only when the granting skill finishes without being
 * an action skill.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class CharacterStatusSongDiffuser : CharacterStatusSkillBallBase {
    private int skillId;
    /// <summary>
    /// Ball index taken when the granting skill starts; ChangeTapActionObject uses it in place of
    /// the live count.
    /// </summary>
    private int tapActionIndex;
    private float accumulationTime;
    private float accumulationTimeMax;
    private int useBallCount;
    private int barrierEffectId;
    private int barrierTime;
    private CharacterStatusDamageBarrierSkill skillBarrier;

    #region アクセサ
    public void SetSkillId(int Id) {
        this.skillId = Id;
    }
    #endregion

    #region 機能
    public override void Setup(Character owner, AttackTable.HitData hit) {
        // Hits carrying another status id are ignored.
        if(hit.effect != GetStatusId()) return;

        base.Setup(owner, hit);
        accumulationTime = 0;

        //value => barrierTime
        barrierTime = hit.value;

        //statVal2 => 使用玉数,チャージ時間
        var temp = string.Format("{0:D4}", hit.statVal2);
        useBallCount = int.Parse(temp.Substring(2,2));
        accumulationTimeMax = float.Parse(temp.Substring(0,2));

        barrierEffectId = hit.barrierEffect;
    }

    protected override void Update() {
        // The build-up resets to 0 while at the limit, so after balls are spent the next one takes
        // a full charge time.
        if (!IsMax()) {
            accumulationTime += Time.deltaTime;
            if (accumulationTime >= accumulationTimeMax) {
                accumulationTime = 0;
                // No barrier is added when AddSkillBall refuses, such as at the limit or on a
                // remote copy.
                if (AddSkillBall()) {
                    AddDamageBarrier();
                }
            }
        } else {
            accumulationTime = 0;
        }

        base.Update();
    }

    protected override int GetStatusId() {
        return 276;
    }

    protected override bool AddSkillBall()
    {
        // CO-OP中、自分のキャラクターでなければ実行しない.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        // Remote copies get their count only from OnCoopEvent, so adding locally would put them
        // out of step.
        if(isCoop && owner != null && !owner.IsOriginal && !owner.IsStandalone)
        {
            return false;
        }

        if (!base.AddSkillBall())
        {
            return false;
        }

        UpdateCoopSkillBall();

        return true;
    }

    private void UpdateCoopSkillBall()
    {
        // 同期
        if (CoopManager.IsSynchronize)
        {
            if (owner.IsOriginal || owner.IsStandalone)
            {
                Coop_Model_LevelupBullet model = new Coop_Model_LevelupBullet(owner, GetStatusId());
                model.currentLevel = currentSkillBallNum;
                // Only the level is read by receivers here; index and id are fixed at 0.
                model.bulletIndex = 0; // 配列に対応
                model.bulletId = 0;
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_LevelupBullet>(model);
            }
        }
    }

    public override bool OnCoopEvent(Coop_Model_CharacterStatusEvent model)
    {
        if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop)
        {
            return false;
        }

        Coop_Model_LevelupBullet levelupBullet = model as Coop_Model_LevelupBullet;
        if (levelupBullet == null)
        {
            return false;
        }

        // The sender ignores the event, so its own count is not overwritten.
        if (owner.IsOriginal || owner.IsStandalone)
        {
            return false;
        }

        // Calls the base method directly so that catching up neither broadcasts again nor adds
        // barriers; the count is then set to the sent level, which also covers a lower level.
        for (int i = currentSkillBallNum; i < levelupBullet.currentLevel; i++)
        {
            base.AddSkillBall();
        }

        bool isMax = IsMax();

        this.currentSkillBallNum = levelupBullet.currentLevel;
        UpdateSkillBalls(isMax);
        return true;
    }

    public override bool ChangeTapActionObject()
    {
        PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
        if(state == null) return false;

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner != null && !owner.IsOriginal && !owner.IsStandalone)
        {
            // Remote copies do not get the skill start by another path here, so it is run now to
            // spend the balls and set tapActionIndex.
            OnActionSkillStart(giveEffectSkillId);
        }

        if(!state.ChangeTapActionObject(tapActionIndex))
        {
            return false;
        }

        return true;
    }

    #region スキルイベント
    public override void OnActionSkillStart(int actionSkillId)
    {
        base.OnActionSkillStart(actionSkillId);

        if (actionSkillId != giveEffectSkillId) return;

        // For example, three balls give index 2, while no balls give maxSkillBallNum.
        tapActionIndex = currentSkillBallNum - 1;
        if(tapActionIndex < 0)
        {
            tapActionIndex = maxSkillBallNum;
        }

        ApplySkillBall(-useBallCount);

        // The test runs after the balls are spent; when the barrier refuses the lowered hit count,
        // the reference is dropped, so AddDamageBarrier stops adding hits to it.
        if(skillBarrier != null && currentSkillBallNum <= useBallCount && !skillBarrier.AddHitCount(-useBallCount))
        {
            // すでにヒットカウントが0ならダメトーンはいらない
            skillBarrier = null;
        }
    }

    public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
    {
        base.OnActionSkillFinish(skill);

        // Finishing as an action skill keeps the balls and the status; only OnNotActionSkillFinish
        // clears them.
        if (skill.skillId != giveEffectSkillId) return false;

        return true;
    }

    public override bool OnNotActionSkillFinish(ActionSkillTable.Data skill)
    {
        base.OnNotActionSkillFinish(skill);

        if (skill.skillId != giveEffectSkillId) return false;

        PlayRemoveSkillBallEffects();
        RemoveSkillBalls();
        End();
        return true;
    }

    public override bool IsCancel()
    {
        return false;
    }
    #endregion

    //被ダメ時に減るダメージバリアを装着
    private void AddDamageBarrier()
    {
        // A DamageBarrierSkill already on the owner that was not created here gets no extra hits.
        CharacterStatus barrier = owner.GetStatus(Refer.Status.DamageBarrierSkill);
        if (barrier == null)
        {
            AttackTable.HitData hitData = new AttackTable.HitData();
            hitData.Num0 = 1;
            hitData.Num1 = 0;
            hitData.Num2 = barrierEffectId;
            skillBarrier = owner.SetupDamageBarrier<CharacterStatusDamageBarrierSkill>(hitData, false);
            // Each time the barrier takes damage, one ball is removed and the new count is sent.
            skillBarrier.SetDamageAction(()=>{
                ApplySkillBall(-1);
            });

            // 9999 or more, or a negative value, sets the timer to -1, marked as no time limit.
            if(barrierTime >= 9999 || barrierTime < 0)
            {
                // 無期限
                skillBarrier.timer = -1;
            }
            else
            {
                skillBarrier.timer = barrierTime;
            }
            owner.SetStatusList(skillBarrier);
        }
        //すでにバリアがあるなら追加
        else if (skillBarrier != null)
        {
            skillBarrier.AddHitCount(1);
        }
    }

    private void ApplySkillBall(int add)
    {
        // Taken before the change, so UpdateSkillBalls can tell that the count has left the max
        // state and replace the max effects.
        bool isMax = IsMax();

        // Clamped at zero, e.g. two balls minus three leaves none.
        this.currentSkillBallNum = Mathf.Max(0, this.currentSkillBallNum + add);
        UpdateCoopSkillBall();
        UpdateSkillBalls(isMax);
    }
    #endregion

    #region 静的情報アクセス
    /// <summary>
    /// The same ids as CharacterStatusSkillBall.GetEffectIds, plus the barrier effect when it is
    /// positive.
    /// </summary>
    public static void GetEffectIds(List<int> ids, QuestGenerateModel.Attack.HitInfo hitInfo, int barrierEffect = -1)
    {
        int maxBallNum = 1;
        if (0 < hitInfo.num2)
        {
            maxBallNum = hitInfo.num2;
        }

        if (0 < hitInfo.num1)
        {
            // 通常
            for (int i = 0; i < maxBallNum; i++)
            {
                ids.Add(hitInfo.num1 + i);
            }

            // 最終
            ids.Add(hitInfo.num1 + maxBallNum);

            // 最大
            ids.Add(hitInfo.num1 + maxBallNum + 1);
        }

        if (0 < barrierEffect)
        {
            ids.Add(barrierEffect);
        }
    }
    public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<string> o_seNameList)
    {
    }
    #endregion
}
