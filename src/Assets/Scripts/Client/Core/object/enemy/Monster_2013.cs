/*
 * Runs a boss enemy with two child parts, left and right, that are found through the stage data,
 * attached to the boss's bones, and driven through shared AI parameters. Start looks up the paired
 * stage entries for the boss and the parts. Update binds the AI parameters late if the controller
 * was not ready in Start, then finds the spawned part instances and advances each state machine:
 * the parts' break, lottery and repair cycle, and the boss's link-attack handshake, cannon charge
 * and summon flags. Mode changes go through MonsterStateModeChange and come back through the
 * OnPreModeChange and OnModeChange hooks. Only an instance where IsOriginal or IsStandalone holds
 * makes decisions; other instances only mirror state.
 */
using System.Collections.Generic;
using System.Linq;
using static Refer;
using UnityEngine;

/// <summary>
/// 統括.
/// </summary>
public class Monster_2013 : BossMonster
{
    /// <summary>
    /// 動作状態.
    /// </summary>
    public enum eModeType
    {
        /// <summary>
        /// These numbers are cast into and out of the boss's "ModeType" AI int parameter. The
        /// ModeType getter casts whatever the parameter holds, so an int with no name here becomes
        /// an unnamed enum value and matches no branch.
        /// </summary>
        NORMAL = 0x00,          // 通常時.
        SHELL_CHARGE = 0x02,    // チャージ.
        SHELL_FIRING = 0x03,    // 発射.
        /// <summary>
        /// Only SHELL_END and SHELL_END_BROKEN are accepted by the boss's ModeChange(int), and
        /// entering either one destroys the cannon's HitListener.
        /// </summary>
        SHELL_END = 0x06,       // 終了時.
        /// <summary>
        /// SHELL_BROKEN is set directly from Damage when the charge hit counter reaches zero. It
        /// does not go through a mode-change state.
        /// </summary>
        SHELL_BROKEN = 0x07,    // 砲身破壊.
        SHELL_END_BROKEN = 0x08,// 砲身破壊で終了.
    }

    /// <summary>
    /// ポップ動作状態.
    /// </summary>
    [System.Flags]
    public enum ePopEnemyModeType
    {
        /// <summary>
        /// Update adds and removes POP with |= and &amp;= ~, and PopEnemy adds FIRST_POP, so each
        /// value must stay a separate bit.
        /// </summary>
        NONE = 0x00,       // なし.
        POP = 0x01,        // ポップ.
        FIRST_POP = 0x02,  // 初回ポップ.
    }

    /// <summary>
    /// 連係攻撃状態.
    /// </summary>
    public enum eLinkAttackType
    {
        /// <summary>
        /// Both the boss and each part cast these values to and from their own "LinkAttackType" int
        /// parameter. The boss's Update moves START to WAIT, moves WAIT to WAIT_ALL once both parts
        /// report WAIT, pushes ATTACK to the parts while it is in ATTACK, and resets everyone to
        /// NONE once both parts report END.
        /// </summary>
        NONE = 0x00,    // なし.
        START = 0x01,   // 開始.
        WAIT = 0x02,    // 待機.
        WAIT_ALL = 0x03,// 全て待機.
        ATTACK = 0x04,  // 攻撃.
        END = 0x05,     // 終了.
    }

    /// <summary>
    /// 子の動作状態.
    /// </summary>
    public abstract class SubMonster : BossMonster
    {
        /// <summary>
        /// 動作状態.
        /// </summary>
        public enum eModeType
        {
            /// <summary>
            /// DEFAULT is the only mode in which the boss counts a part as alive, and the only mode
            /// in which Death turns the part into BROKEN. The mode hooks move a part from BROKEN to
            /// REPAIR_BEGIN, then REPAIR_START, then REPAIR_SUCCESS (which ends in DEFAULT) or
            /// REPAIR_FAILURE (which ends back in BROKEN).
            /// </summary>
            DEFAULT = 0,        // デフォルト.
            /// <summary>
            /// While a part is BROKEN, its Damage returns 0 and the repair lottery runs in Update.
            /// </summary>
            BROKEN = 0x01,      // 破損.
            REPAIR_BEGIN = 0x02,// 修理開始
            /// <summary>
            /// REPAIR_START is the only mode in which CanFaint can return true, in which a Stun
            /// cancels the repair, and in which RepairCount counts down.
            /// </summary>
            REPAIR_START = 0x03,// 修理中.
            REPAIR_SUCCESS = 0x04,  // 修理成功.
            REPAIR_FAILURE = 0x05,  // 修理失敗.
        }

        /// <summary>
        /// 親モンスターのストリームデータ val1.
        /// </summary>
        protected abstract int GetStageDataParentMonsterVal1();

        /// <summary>
        /// 相方モンスターのストリームデータ val1.
        /// </summary>
        protected abstract int GetStageDataOppositeMonsterVal1();

        /// <summary>
        /// 親モンスターのストリームデータ clusterId.
        /// </summary>
        protected abstract int GetStageDataParentMonsterClusterId();

        /// <summary>
        /// 相方モンスターのストリームデータ clusterId.
        /// </summary>
        protected abstract int GetStageDataOppositeMonsterClusterId();

        /// <summary>
        /// 親のボーン名.
        /// </summary>
        protected abstract string GetParentBoneName();

        /// <summary>
        /// 損傷エフェクト再生.
        /// </summary>
        protected abstract void PlayEffectBroken();

        /// <summary>
        /// 損傷エフェクト終了.
        /// </summary>
        protected abstract void StopEffectBroken();

        /// <summary>
        /// 砲身破壊になるまでの時間相殺最小時間（秒）.
        /// </summary>
        protected const float repairLotteryTimeCntMin = 5f;

        /// <summary>
        /// 砲身破壊になるまでの時間相殺最大時間（秒）.
        /// </summary>
        protected const float repairLotteryTimeCntMax = 10f;

        /// <summary>
        /// 砲身破壊になるまでの合計時間（秒）.
        /// </summary>
        protected const float repairLotteryTimeCntTotalMax = 30f;

        /// <summary>
        /// 砲身破壊になる確率.
        /// </summary>
        protected const float repairLotteryRate = 50f;

        /// <summary>
        /// 親モンスター.
        /// </summary>
        protected InGameManager.Enemy parentMonsterData;

        /// <summary>
        /// 親モンスター.
        /// </summary>
        protected Monster_2013 parentMonster;

        /// <summary>
        /// 相方モンスター.
        /// 親から見たもう一方の奴.
        /// </summary>
        protected InGameManager.Enemy oppositeMonsterData;

        /// <summary>
        /// 相方モンスター.
        /// 親から見たもう一方の奴.
        /// </summary>
        protected SubMonster oppositeMonster;

        /// <summary>
        /// 本体.
        /// </summary>
        protected GameObject body;

        /// <summary>
        /// 砲身破壊.
        /// </summary>
        protected GameObject bodyBraek;

        /// <summary>
        /// アタッチ済み.
        /// </summary>
        protected bool isAttach;

        /// <summary>
        /// 修理カウント（秒）.
        /// </summary>
        public float RepairCount { get; set; }

        /// <summary>
        /// 自分が修理中かどうか.
        /// </summary>
        protected AIRuntimeController aiRuntimeController;
        /// <summary>
        /// This stays null until the AI runtime controller is found, or when the parameter is
        /// missing or is not a bool. In that case IsRepair works on isRepairValue alone.
        /// </summary>
        protected AISystem.BoolParameter isRepairParameter;
        protected bool isRepairValue;
        /// <summary>
        /// The getter copies the parameter into the cached field whenever the parameter is bound,
        /// so a value written into the parameter elsewhere wins over the last value set here. The
        /// partner part reads this value every Update.
        /// </summary>
        public bool IsRepair
        {
            get
            {
                if (isRepairParameter != null)
                {
                    this.isRepairValue = isRepairParameter.Value;
                }
                return this.isRepairValue;
            }
            set
            {
                // The cached field is written first, so the value still holds while the parameter
                // is unbound. Binding in Start or Update then overwrites it with false.
                this.isRepairValue = value;
                if (isRepairParameter != null)
                {
                    this.isRepairParameter.Value = value;
                }
            }
        }

        /// <summary>
        /// 相方モンスターが修理中かどうか.
        /// </summary>
        protected AISystem.BoolParameter isOppositeMonsterRepairParameter;
        protected bool isOppositeMonsterRepairValue;
        /// <summary>
        /// Update copies the partner part's IsRepair into this value every frame once the partner
        /// is found. While it is true, the repair lottery countdown is paused.
        /// </summary>
        public bool IsOppositeMonsterRepair
        {
            get
            {
                if (this.isOppositeMonsterRepairParameter != null)
                {
                    this.isOppositeMonsterRepairValue = this.isOppositeMonsterRepairParameter.Value;
                }
                return this.isOppositeMonsterRepairValue;
            }
            set
            {
                this.isOppositeMonsterRepairValue = value;
                if (this.isOppositeMonsterRepairParameter != null)
                {
                    this.isOppositeMonsterRepairParameter.Value = value;
                }
            }
        }

        /// <summary>
        /// 動作状態.
        /// </summary>
        protected AISystem.IntParameter modeTypeParameter;
        protected SubMonster.eModeType modeTypeValue;
        /// <summary>
        /// The getter returns only the cached field and never reads the parameter back. A value
        /// written into the "ModeType" parameter elsewhere therefore does not change this part's
        /// mode; only the setter, used by Awake, Start, Update and the mode hooks, changes it.
        /// </summary>
        public SubMonster.eModeType ModeType
        {
            get
            {
                return this.modeTypeValue;
            }
            set
            {
                this.modeTypeValue = value;
                // Every write is pushed into the AI parameter once it is bound, so the AI side can
                // see the part's mode.
                if (this.modeTypeParameter != null)
                {
                    this.modeTypeParameter.Value = (int)value;
                }
            }
        }

        /// <summary>
        /// 連係攻撃状態.
        /// </summary>
        protected AISystem.IntParameter linkAttackTypeParameter;
        /// <summary>
        /// There is no cached value. While the parameter is unbound, the getter reads NONE and the
        /// setter drops the write, so the boss's handshake writes have no effect on a part whose
        /// parameters are not bound yet.
        /// </summary>
        public eLinkAttackType LinkAttackType
        {
            get
            {
                return (this.linkAttackTypeParameter != null) ? (eLinkAttackType)this.linkAttackTypeParameter.Value : eLinkAttackType.NONE;
            }

            set
            {
                if (this.linkAttackTypeParameter != null)
                {
                    this.linkAttackTypeParameter.Value = (int)value;
                }
            }
        }

        /// <summary>
        /// 砲身破壊になる計算が可能かどうか.
        /// </summary>
        protected AISystem.BoolParameter isRepairPossibleParameter;
        /// <summary>
        /// This reads false while unbound, and writes before binding are dropped. Within this class
        /// it becomes true only through the lottery in Update and is reset to false only when the
        /// AI parameters are bound.
        /// </summary>
        public bool IsRepairPossible
        {
            get
            {
                return (this.isRepairPossibleParameter != null) ? this.isRepairPossibleParameter.Value : false;
            }

            set
            {
                if (this.isRepairPossibleParameter != null)
                {
                    this.isRepairPossibleParameter.Value = value;
                }
            }
        }

        /// <summary>
        /// 砲身破壊になる抽選カウント（秒）.
        /// </summary>
        protected float repairLotteryTimeCnt;

        /// <summary>
        /// 砲身破壊になる抽選処理された時間（秒）.
        /// </summary>
        protected float repairLotteryTimeCntTotal;

        /// <summary>
        /// 撃破されている.
        /// </summary>
        protected bool isSubMonsterDead;

        /// <summary>
        /// 初期化.
        /// </summary>
        protected override void Awake()
        {
            // At this point the AI parameters are not bound, so ModeType only sets the cached
            // field. Start or the late binding in Update pushes it into the parameter later.
            base.Awake();
            this.ModeType = eModeType.DEFAULT;
            this.RepairCount = 0f;
        }

        /// <summary>
        /// 開始.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // The controller may not be an EnemyAIController, or its runtime controller may not
            // exist yet. Update repeats this same binding on every frame while aiRuntimeController
            // is still null.
            EnemyAIController ai = this.controller as EnemyAIController;
            if (null != ai)
            {
                this.aiRuntimeController = ai.aiRuntimeController;
                if (null != this.aiRuntimeController)
                {
                    // Each lookup uses "as", so a missing parameter or one of the wrong type
                    // leaves the field null. The matching property then falls back to its cached
                    // value, or to NONE or false.
                    this.isRepairParameter = this.aiRuntimeController.controller.GetParameter("IsRepair") as AISystem.BoolParameter;
                    this.IsRepair = false;
                    this.isOppositeMonsterRepairParameter = this.aiRuntimeController.controller.GetParameter("IsOppositeMonsterRepair") as AISystem.BoolParameter;
                    this.IsOppositeMonsterRepair = false;
                    this.modeTypeParameter = this.aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
                    // Start resets the AI side to DEFAULT, while the late binding in Update pushes
                    // the current cached mode instead.
                    this.ModeType = eModeType.DEFAULT;
                    this.linkAttackTypeParameter = this.aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
                    this.LinkAttackType = eLinkAttackType.NONE;
                    this.isRepairPossibleParameter = this.aiRuntimeController.controller.GetParameter("IsRepairPossible") as AISystem.BoolParameter;
                    this.IsRepairPossible = false;
                }
            }

            // ステージデータ.

            foreach(var kvp in Singleton<InGameManager>.I.stages)
            {
                // Searches for the stage whose enemy list holds this part's own stage entry. Only
                // the first stage that matches is used, because of the break below.
                if (kvp.Value.enemies.Contains(this.stageEnemyData))
                {
                    // 同じグループの Enemy List.
                    var ar = kvp.Value.enemies.FindAll(
                        delegate (InGameManager.Enemy o)
                        {
                            // Only entries in the same group as this part are candidates for its
                            // parent and partner.
                            return o.data.group == this.stageEnemyData.data.group;
                        });

                    // When appear is 0, the parent and partner are matched by val1. Otherwise they
                    // are matched by clusterId. Each subclass supplies the expected values through
                    // the abstract getters. When nothing matches, Find leaves the field null;
                    // Attach then fails, and the first Update destroys the part.
                    if (this.stageEnemyData.data.appear == 0)
                    {
                        // 単体.
                        this.parentMonsterData = ar.Find(
                            delegate (InGameManager.Enemy o)
                            {
                                return o.data.val1 == GetStageDataParentMonsterVal1();
                            });

                        this.oppositeMonsterData = ar.Find(
                            delegate (InGameManager.Enemy o)
                            {
                                return o.data.val1 == GetStageDataOppositeMonsterVal1();
                            });
                    }
                    else
                    {
                        // 群れ.
                        this.parentMonsterData = ar.Find(
                            delegate (InGameManager.Enemy o)
                            {
                                return o.data.clusterId == GetStageDataParentMonsterClusterId();
                            });

                        this.oppositeMonsterData = ar.Find(
                            delegate (InGameManager.Enemy o)
                            {
                                return o.data.clusterId == GetStageDataOppositeMonsterClusterId();
                            });
                    }

                    // Stops at the first stage that holds this part, so the parent and partner
                    // always come from that one stage's group.
                    break;
                }
            }
            
            // trans.

            this.bodyBraek = StageObject.FindTransformInChildren(this.myTransform, "body_braek").gameObject;
            // The "body" child and the "body_braek" child must both exist, because .gameObject is
            // read directly from each search result and ChangeMaterial toggles both objects.
            this.body = StageObject.FindTransformInChildren(this.myTransform, "body").gameObject;

            // Starts with the intact body shown and the broken body hidden.
            this.ChangeMaterial(false);
        }

        /// <summary>
        /// 更新.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            // Retries the binding done in Start for parts whose AI controller was not ready then.
            // Every parameter is resolved again and given its initial value.
            if (null == this.aiRuntimeController)
            {
                EnemyAIController ai = this.controller as EnemyAIController;
                if (null != ai)
                {
                    this.aiRuntimeController = ai.aiRuntimeController;
                    if (null != this.aiRuntimeController)
                    {
                        this.isRepairParameter = this.aiRuntimeController.controller.GetParameter("IsRepair") as AISystem.BoolParameter;
                        this.IsRepair = false;
                        this.isOppositeMonsterRepairParameter = this.aiRuntimeController.controller.GetParameter("IsOppositeMonsterRepair") as AISystem.BoolParameter;
                        this.IsOppositeMonsterRepair = false;
                        this.modeTypeParameter = this.aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
                        // Pushes the cached mode rather than DEFAULT, so a mode set by a hook
                        // before binding is not lost.
                        this.ModeType = this.modeTypeValue;
                        this.linkAttackTypeParameter = this.aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
                        this.isRepairPossibleParameter = this.aiRuntimeController.controller.GetParameter("IsRepairPossible") as AISystem.BoolParameter;
                        this.IsRepairPossible = false;
                        this.Idle(false);
                    }
                }
            }

            // The && binds tighter than ||. The part is destroyed when it cannot attach (no parent
            // data, parent not spawned, or bone missing), or when the parent is dead but has not
            // entered its last action. Attach is checked on every frame, so the part is not kept
            // waiting for a parent that is missing. The short-circuit also keeps parentMonster
            // from being read while it is null.
            if (!this.Attach() || 
                parentMonster.IsDead() && !parentMonster.IsLastAction)
            {
                DeathSubMonster();
                return;
            }

            // 相方のモードチェンジをキャッシュ.

            if (null == this.oppositeMonster &&
                this.oppositeMonsterData != null)
            {
                // Looks up the partner among this group's live enemies by stage entry identity.
                // The lookup is retried each frame while it yields null, and "as SubMonster" also
                // gives null for an enemy of another type.
                this.oppositeMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
                    delegate (Character o)
                    {
                        return o.stageEnemyData == this.oppositeMonsterData;
                    }) as SubMonster;
            }
            if (null != this.oppositeMonster)
            {
                // Mirrors the partner's repair flag so this part's lottery pauses while the
                // partner is repairing.
                this.IsOppositeMonsterRepair = this.oppositeMonster.IsRepair;
            }

            // Only an instance where IsOriginal or IsStandalone holds runs the lottery and the
            // repair timers. Other instances only follow the mode changes.
            if (this.IsOriginal || this.IsStandalone)
            {
                if (this.ModeType == eModeType.BROKEN)
                {
                    // The lottery runs only while broken, while no repair is allowed yet, and
                    // while the partner is not repairing.
                    if (this.IsRepairPossible == false && this.IsOppositeMonsterRepair == false)
                    {
                        // 抽選カウントダウン.
                        float delta = Singleton<TimeManager>.I.DeltaTime3D;
                        // repairLotteryTimeCnt is drawn from 5 to 10 seconds when the part breaks.
                        // repairLotteryTimeCntTotal counts all time spent in this countdown since
                        // the break and is never reset on a redraw.
                        this.repairLotteryTimeCnt -= delta;
                        this.repairLotteryTimeCntTotal += delta;

                        // The check against the 30-second total sits in the else branch, so it
                        // runs only on frames where the countdown has not expired. Each countdown
                        // lasts at least 5 seconds, so it is still reached. For example, draws of
                        // 8 s and then 9 s followed by failed rolls pass 30 s during the fourth
                        // countdown, which forces IsRepairPossible.
                        if (0f > this.repairLotteryTimeCnt)
                        {
                            // 抽選.
                            float random = Random.Range(0f, 100f);
                            // Random.Range(0f, 100f) compared against a rate of 50 gives a 50%
                            // chance. For example, a roll of 63 fails and draws a new 5 to 10
                            // second countdown, and a roll of 20 allows the repair.
                            if (repairLotteryRate > random)
                            {
                                this.IsRepairPossible = true;
                            }
                            else
                            {
                                this.repairLotteryTimeCnt = Random.Range(repairLotteryTimeCntMin, repairLotteryTimeCntMax);
                            }
                        }
                        else if (repairLotteryTimeCntTotalMax <= this.repairLotteryTimeCntTotal)
                        {
                            // 無条件.
                            this.IsRepairPossible = true;
                        }
                    }
                }

                if (this.ModeType == eModeType.REPAIR_BEGIN)
                {
                    // REPAIR_START is requested only once the state context has returned to
                    // CharacterStateIdle, so it does not cut off the state that is running.
                    if (this.StateContext.CurrentState is CharacterStateIdle)
                    {
                        this.ModeChange(SubMonster.eModeType.REPAIR_START);
                    }
                }

                if (this.ModeType == eModeType.REPAIR_START)
                {
                    // 修理カウントダウン.
                    this.RepairCount -= Singleton<TimeManager>.I.DeltaTime3D;

                    if (0f > this.RepairCount)
                    {
                        this.ModeChange(SubMonster.eModeType.REPAIR_SUCCESS);
                    }
                }
            }
        }

        /// <summary>
        /// モンスターが消去されたときの処理.
        /// </summary>
        protected override void OnDestroy()
        {
            // Stops the broken effect first, so it does not outlive the part.
            StopEffectBroken();
            // When a part that is broken or repairing is removed while the parent still exists and
            // is not in its last action, its HP is set back to MaxHp.
            if (this.ModeType != eModeType.DEFAULT &&
                null != this.parentMonster &&
                !this.parentMonster.IsLastAction)
            {
                this.Hp = MaxHp;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// アイドルモーションを再生.
        /// </summary>
        public override void PlayMotionIdle()
        {
            // Clears the current animation before queuing the idle clips.
            this.animation.Stop();

            // In DEFAULT and BROKEN, motion 900 plays first. In the repair modes, only motion 0 is
            // queued.
            if (this.ModeType == eModeType.DEFAULT || this.ModeType == eModeType.BROKEN)
            {
                // ひるみガード.
                this.animation.CrossFadeQueued(this.GetMotionName(900));
            }

            if (this.ModeType == eModeType.BROKEN)
            {
                // While broken, motion 2 is queued in place of the normal idle motion 0.
                this.animation.CrossFadeQueued(this.GetMotionName(2));
            }
            else
            {
                this.animation.CrossFadeQueued(this.GetMotionName(0));
            }
        }

        /// <summary>
        /// スタン（怯み無効時 0だけダメージ）.
        /// </summary>
        /// <param name="hit">ヘッドデータ.</param>
        /// <param name="attacker">攻撃者.</param>
        public override CharacterStatusStun Stun(AttackTable.HitData hit, StageObject attacker)
        {
            // Being stunned while repairing cancels the repair. The method then returns null
            // without calling base.Stun, so no stun status is returned for that hit.
            if (this.ModeType == eModeType.REPAIR_START)
            {
                // 修理失敗.
                this.ModeChange(SubMonster.eModeType.REPAIR_FAILURE);
                return null;
            }
            return base.Stun(hit, attacker);
        }

        /// <summary>
        /// ダメージ.
        /// </summary>
        public override int Damage(DamageData damage)
        {
            // In BROKEN, REPAIR_BEGIN and REPAIR_FAILURE, and during the parent's last action, the
            // hit returns 0 before base.Damage runs. This requires parentMonster to be set, which
            // Attach in Update guarantees.
            if (this.ModeType == SubMonster.eModeType.BROKEN)
            {
                // 何もしない.
                return 0;
            }

            if (this.ModeType == SubMonster.eModeType.REPAIR_BEGIN)
            {
                // 何もしない.
                return 0;
            }

            if (this.ModeType == SubMonster.eModeType.REPAIR_FAILURE)
            {
                // 何もしない.
                return 0;
            }

            if (parentMonster.IsLastAction)
            {
                // 何もしない.
                return 0;
            }

            // During REPAIR_START the hit still reaches base.Damage, but with zero damage and zero
            // element damage. Stun can still end the repair.
            if (this.ModeType == SubMonster.eModeType.REPAIR_START)
            {
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
            }

            // After a successful repair and until OnModeChange returns the part to DEFAULT, hits
            // are also flagged as guarded.
            if (this.ModeType == SubMonster.eModeType.REPAIR_SUCCESS)
            {
                // ガード.
                damage.IsGuard = true;
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
            }

            int result = base.Damage(damage);

            if (this.ModeType == SubMonster.eModeType.REPAIR_START)
            {
                // The HP bar is hidden after base.Damage, so it stays hidden while the part
                // repairs.
                HideHpBar();
            }

            return result;
        }

        /// <summary>
        /// 撃破される.
        /// </summary>
        public void DeathSubMonster()
        {
            // The flag is set before base.Death so that ModeChange ignores any later requests and
            // the REPAIR_SUCCESS hook does not restore HP. Calling base.Death skips the override
            // below, which would only break the part.
            this.isSubMonsterDead = true;
            this.StopEffectBroken();
            // 撃破される.
            base.Death();
        }

        /// <summary>
        /// これによるアイテムドロップ.
        /// </summary>
        public void DropItemsSubMonster()
        {
            // The boss's Death calls this for both parts so that their items drop together with
            // its own.
            DropItems(items.ToArray());
        }

        /// <summary>
        /// 撃破される.
        /// </summary>
        public override void Death()
        {
            // The override never removes the part. During the BROKEN mode change, ModeType is
            // still DEFAULT until OnModeChange runs, so this check is what stops repeated lethal
            // hits from starting the change again.
            if (this.StateContext.CurrentState is MonsterStateModeChange)
            {
                // 撃破されない.
                return;
            }

            // Broken or repairing parts ignore lethal damage. Only a part in DEFAULT breaks, and
            // the real removal goes through DeathSubMonster.
            if (this.ModeType != eModeType.DEFAULT)
            {
                // 撃破されない.
                return;
            }

            // 撃破されずに壊れる.
            ModeChange(eModeType.BROKEN);
        }

        /// <summary>
        /// ひるみ可能かどうか.
        /// </summary>
        protected override bool CanFaint()
        {
            // The part can only flinch while repairing. This works with the stun hardening reset
            // in the REPAIR_START hook, so a Stun can cause REPAIR_FAILURE.
            return (this.ModeType == eModeType.REPAIR_START && base.CanFaint());
        }

        /// <summary>
        /// アタッチ.
        /// </summary>
        public bool Attach()
        {
            // Once attached, the part stays attached and keeps its parentMonster reference. Later
            // calls do no search.
            if (this.isAttach)
            {
                return true;
            }

            if (this.parentMonsterData == null)
            {
                return false;
            }

            // 親を見る.

            this.parentMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
                delegate (Character o)
                {
                    return o.stageEnemyData == this.parentMonsterData;
                }) as Monster_2013;

            if (null == this.parentMonster)
            {
                return false;
            }

            // ボーンをさがす.

            Transform bone = StageObject.FindTransformInChildren(this.parentMonster.myTransform, GetParentBoneName());
            // The bone name comes from the subclass. If the bone is not found, the attach fails,
            // and Update's caller destroys the part.
            if (null == bone)
            {
                return false;
            }

            // アタッチする.

            this.isAttach = true;
            // After reparenting, the local position, rotation and scale are reset so the part sits
            // exactly on the bone and takes its position from the parent.
            this.myTransform.parent = bone;
            this.myTransform.localPosition = Vector3.zero;
            this.myTransform.localRotation = Quaternion.identity;
            this.myTransform.localScale = Vector3.one;

            return true;
        }

        /// <summary>
        /// モードチェンジ.
        /// </summary>
        /// <param name="mode"></param>
        public void ModeChange(SubMonster.eModeType mode)
        {
            ModeChange((int)mode);
        }

        /// <summary>
        /// モードチェンジ.
        /// </summary>
        /// <param name="mode"></param>
        public void ModeChange(int mode)
        {
            // Only an instance where IsOriginal or IsStandalone holds starts a mode change.
            // Requests are also ignored when the part is in CharacterStateDead or has been
            // destroyed through DeathSubMonster.
            if (!IsOriginal && !IsStandalone)
            {
                // オリジナルではない場合は実行しない.
                return;
            }

            if( this.StateContext.CurrentState is CharacterStateDead)
            {
                // 死亡状態遷移＝終了.
                return;
            }

            if (this.isSubMonsterDead)
            {
                return;
            }

            // ModeType changes only inside the hooks, so this check filters a repeated request
            // only after the hook for that mode has run.
            if ((int)ModeType == mode)
            {
                return;
            }

            // Each mode maps to an enemy skill slot: BROKEN 8, REPAIR_BEGIN 4, REPAIR_START 5,
            // REPAIR_SUCCESS 6, REPAIR_FAILURE 7. DEFAULT and unknown values return without
            // changing state.
            int skillId = 0;
            if (mode == (int)SubMonster.eModeType.BROKEN)
            {
                skillId = GetEnemySkillId(8);
            }
            else if (mode == (int)SubMonster.eModeType.REPAIR_BEGIN)
            {
                skillId = GetEnemySkillId(4);
            }
            else if (mode == (int)SubMonster.eModeType.REPAIR_START)
            {
                skillId = GetEnemySkillId(5);
            }
            else if (mode == (int)SubMonster.eModeType.REPAIR_SUCCESS)
            {
                skillId = GetEnemySkillId(6);
            }
            else if (mode == (int)SubMonster.eModeType.REPAIR_FAILURE)
            {
                skillId = GetEnemySkillId(7);
            }
            else
            {
                return;
            }

            // Idle(false) is called before the mode-change state replaces the current one.
            this.Idle(false);

            // モードチェンジ.
            MonsterStateModeChange state = new MonsterStateModeChange(this);
            // Setup receives the mode value as its id. OnPreModeChange and OnModeChange branch on
            // the same SubMonster.eModeType values.
            state.Setup(mode, skillId, 0f);
            this.StateContext.SetState(state, true);
        }

        /// <summary>
        /// スキルモードチェンジフック.
        /// </summary>
        /// <param name="id">モードチェンジID.</param>
        public override void OnPreModeChange(int id)
        {
            // BROKEN swaps the body to the broken object and starts the effect here, but leaves
            // ModeType at DEFAULT until OnModeChange. The other modes set ModeType already at this
            // stage.
            if (id == (int)SubMonster.eModeType.BROKEN)
            {
                // 砲筒の見た目切り替え・エフェクト再生.
                this.ChangeMaterial(true);
                this.PlayEffectBroken();
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_BEGIN)
            {
                this.ModeType = eModeType.REPAIR_BEGIN;
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_START)
            {
                // ひるみ耐性をリセット.
                this.ModeType = eModeType.REPAIR_START;
                // The repairing part becomes targetable, and its stun hardening is reset so that a
                // Stun can land and cancel the repair.
                this.IsTargetable = true;
                this.statusAilments.ResetHarding(Refer.Status.Stun);
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_SUCCESS)
            {
                // 見た目を元に戻す.
                this.ModeType = eModeType.REPAIR_SUCCESS;
                // On success, the intact body comes back and the effect stops before HP is
                // restored in OnModeChange.
                this.ChangeMaterial(false);
                this.StopEffectBroken();
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_FAILURE)
            {
                this.ModeType = eModeType.REPAIR_FAILURE;
                // A failed repair makes the part untargetable at once. OnModeChange then returns
                // it to BROKEN.
                this.IsTargetable = false;
            }

        }

        /// <summary>
        /// スキルモードチェンジフック.
        /// </summary>
        /// <param name="id">モードチェンジID.</param>
        public override void OnModeChange(int id)
        {
            // Entering BROKEN hides the HP bar, makes the part untargetable and starts a new
            // lottery with a 5 to 10 second countdown and a total of 0.
            if (id == (int)SubMonster.eModeType.BROKEN)
            {
                ModeType = eModeType.BROKEN;
                this.HideHpBar();
                IsTargetable = false;
                this.repairLotteryTimeCnt = Random.Range(repairLotteryTimeCntMin, repairLotteryTimeCntMax);
                this.repairLotteryTimeCntTotal = 0f;
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_BEGIN)
            {
                // NONE
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_START)
            {
                // NONE
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_SUCCESS)
            {
                // 完全回復.
                if(!this.isSubMonsterDead)
                {
                    // HP is filled to MaxHp unless the part was destroyed during the mode change.
                    // ModeType then goes back to DEFAULT, so the boss counts the part as alive
                    // again.
                    this.Hp = this.MaxHp;
                }                
                this.ModeType = eModeType.DEFAULT;
            }
            else if (id == (int)SubMonster.eModeType.REPAIR_FAILURE)
            {
                // After a failed repair, the part returns to BROKEN with a new lottery countdown
                // and total. IsRepairPossible is not cleared here.
                this.ModeType = eModeType.BROKEN;
                this.HideHpBar();
                IsTargetable = false;
                this.repairLotteryTimeCnt = Random.Range(repairLotteryTimeCntMin, repairLotteryTimeCntMax);
                this.repairLotteryTimeCntTotal = 0f;
            }

        }

        /// <summary>
        /// 修理カウント（秒）の設定.
        /// </summary>
        /// <param name="time"></param>
        public virtual void SetupRepairCompletionTime(float time)
        {
            // Sets the REPAIR_START countdown that Update decreases with DeltaTime3D.
            this.RepairCount = time;
        }

        /// <summary>
        /// 見た目の切り替え.
        /// </summary>
        /// <param name="isBroken">砲筒が壊れているかどうか.</param>
        private void ChangeMaterial(bool isBroken)
        {
            // Exactly one of the two body objects is active at a time. Both are found in Start.
            body.SetActive(!isBroken);
            bodyBraek.SetActive(isBroken);
        }

        /// <summary>
        /// 怯み状態待機モーションを取得.
        /// </summary>
        public override void PlayMotionIdleStun()
        {
            // none.
        }

        /// <summary>
        /// ダメージモーションを取得.
        /// </summary>
        public override void PlayMotionDamage()
        {
            // none.
        }

        /// <summary>
        /// 歩きモーションを取得.
        /// </summary>
        public override void PlayMotionWalk()
        {
            // none.
        }

        /// <summary>
        /// 走りモーションを取得.
        /// </summary>
        public override void PlayMotionRun()
        {
            // none.
        }

        /// <summary>
        /// ガードモーションを取得.
        /// </summary>
        public override void PlayMotionGuard()
        {
            // none.
        }

        /// <summary>
        /// 位置を更新.
        /// </summary>
        public override void UpdatePosition()
        {
            // none.
        }

        /// <summary>
        /// モンスター出現Botの表示するかどうか.
        /// </summary>
        public override bool IsShowNameBossAppear()
        {
            // Returning false here, together with the false from IsDisplayMinimap below, keeps the
            // part out of the boss appearance display and off the minimap.
            return false;
        }

        public override bool IsDisplayMinimap()
        {
            return false;
        }

        /// <summary>
        /// ノックバック可能かどうか.
        /// </summary>
        protected override bool CanKnockBack()
        {
            return false;
        }
    }

    /// <summary>
    /// 動作状態.
    /// </summary>
    private AIRuntimeController aiRuntimeController;
    /// <summary>
    /// Like the other boss flags below, this getter returns only the cached value. Writes are
    /// pushed into the AI parameter but are never read back from it.
    /// </summary>
    private AISystem.BoolParameter isLeftSubMonsterAliveParameter;
    private bool isLeftSubMonsterAliveValue;
    private bool isLeftSubMonsterAlive
    {
        get
        {
            return this.isLeftSubMonsterAliveValue;
        }
        set
        {
            this.isLeftSubMonsterAliveValue = value;
            if (null != this.isLeftSubMonsterAliveParameter)
            {
                this.isLeftSubMonsterAliveParameter.Value = this.isLeftSubMonsterAliveValue;
            }
        }
    }

    /// <summary>
    /// 動作状態.
    /// </summary>
    private AISystem.BoolParameter isRightSubMonsterAliveParameter;
    private bool isRightSubMonsterAliveValue;
    private bool isRightSubMonsterAlive
    {
        get
        {
            return this.isRightSubMonsterAliveValue;
        }
        set
        {
            this.isRightSubMonsterAliveValue = value;
            if (null != this.isRightSubMonsterAliveParameter)
            {
                this.isRightSubMonsterAliveParameter.Value = this.isRightSubMonsterAliveValue;
            }
        }
    }

    /// <summary>
    /// ポップするかどうか.
    /// </summary>
    private AISystem.BoolParameter isPopEnemyParameter;
    private bool isPopEnemyValue;
    private bool isPopEnemy
    {
        get
        {
            return this.isPopEnemyValue;
        }
        set
        {
            this.isPopEnemyValue = value;
            if (null != this.isPopEnemyParameter)
            {
                this.isPopEnemyParameter.Value = this.isPopEnemyValue;
            }
        }
    }

    /// <summary>
    /// ポップするかどうか.
    /// </summary>
    private AISystem.IntParameter popEnemyModeTypeParameter;
    private ePopEnemyModeType popEnemyModeTypeValue;
    private ePopEnemyModeType PopEnemyModeType
    {
        get
        {
            return this.popEnemyModeTypeValue;
        }
        set
        {
            this.popEnemyModeTypeValue = value;
            if (null != this.popEnemyModeTypeParameter)
            {
                this.popEnemyModeTypeParameter.Value = (int)this.popEnemyModeTypeValue;
            }
        }
    }

    /// <summary>
    /// 連係攻撃状態.
    /// </summary>
    private AISystem.IntParameter linkAttackTypeParameter;
    private eLinkAttackType linkAttackValue;
    /// <summary>
    /// Unlike the alive flags, this getter copies the AI parameter into the cache whenever the
    /// parameter is bound. A START, ATTACK or END written into the parameter elsewhere is therefore
    /// picked up by Update.
    /// </summary>
    private eLinkAttackType LinkAttackType
    {
        get
        {
            if (null != this.linkAttackTypeParameter)
            {
                this.linkAttackValue = (eLinkAttackType)this.linkAttackTypeParameter.Value;
            }
            return this.linkAttackValue;
        }

        set
        {
            this.linkAttackValue = value;
            if (null != this.linkAttackTypeParameter)
            {
                this.linkAttackTypeParameter.Value = (int)this.linkAttackValue;
            }
        }
    }

    /// <summary>
    /// 動作状態.
    /// </summary>
    private AISystem.IntParameter modeTypeParameter;
    private eModeType modeTypeValue;
    /// <summary>
    /// The getter also reads the parameter back, so a mode value written into "ModeType" elsewhere,
    /// such as SHELL_CHARGE, takes effect here.
    /// </summary>
    private eModeType ModeType
    {
        get
        {
            if (null != this.modeTypeParameter)
            {
                this.modeTypeValue = (eModeType)this.modeTypeParameter.Value;
            }
            return this.modeTypeValue;
        }

        set
        {
            this.modeTypeValue = value;
            if (null != this.modeTypeParameter)
            {
                this.modeTypeParameter.Value = (int)this.modeTypeValue;
            }
        }
    }

    /// <summary>
    /// 動作状態.
    /// </summary>
    private AISystem.BoolParameter isLastActionParameter;
    private bool isLastActionValue;
    /// <summary>
    /// Parts read this flag to refuse damage, to skip their destroy-on-parent-death check and to
    /// skip restoring HP in OnDestroy. Death sets it first to block re-entry.
    /// </summary>
    public bool IsLastAction
    {
        get
        {
            return this.isLastActionValue;
        }
        set
        {
            this.isLastActionValue = value;
            if (null != this.isLastActionParameter)
            {
                this.isLastActionParameter.Value = this.isLastActionValue;
            }
        }
    }

    /// <summary>
    /// 左モンスター.
    /// </summary>
    private InGameManager.Enemy lMonsterData;
    /// <summary>
    /// Found lazily in Update from lMonsterData. It is non-null on the deciding instance past the
    /// early returns in Update.
    /// </summary>
    private SubMonster lMonster;

    /// <summary>
    /// 右モンスター.
    /// </summary>
    private InGameManager.Enemy rMonsterData;
    private SubMonster rMonster;

    /// <summary>
    /// ポップの芽.
    /// </summary>
    private Dictionary<int, InGameManager.Enemy> popEnemyDataMasters = new Dictionary<int, InGameManager.Enemy>();

    /// <summary>
    /// ポップするモンスターデータ.
    /// </summary>
    private InGameManager.Enemy[] popEnemyDatas;

    /// <summary>
    /// 湧く場所.
    /// </summary>
    private Transform sponeTransform;

    /// <summary>
    /// 砲身.
    /// </summary>
    private GameObject mouseCannonGameObject;
    /// <summary>
    /// Added to the cannon object when SHELL_CHARGE starts and destroyed when a SHELL_END or
    /// SHELL_END_BROKEN mode is entered.
    /// </summary>
    private HitListener mouseCannonHitListener;

    /// <summary>
    /// チャージ動作制御.
    /// </summary>
    private class ChargeState
    {
        /// <summary>
        /// time is the charge time left in seconds, attackCnt is the number of cannon hits still
        /// needed, and isDamage makes sure only one hit per frame is counted.
        /// </summary>
        public float time;
        public int attackCnt;
        public bool isDamage;

        /// <summary>
        /// 砲筒に与える １ダメージ相当の回数.
        /// </summary>
        public enum eAttackCnt
        {
            /// <summary>
            /// A charge starts at Max (100). A hit from an Axe user removes 10 and any other hit
            /// removes 1, so 10 axe hits, 100 other hits, or for example 5 axe hits plus 50 others
            /// break the cannon.
            /// </summary>
            Normal = 1,
            Axe = 10,
            Max = 100,
        }
    }
    private ChargeState chargeState = new ChargeState();

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// 開始.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Same late-binding pattern as in the parts: if the controller is not ready yet, Update
        // repeats these lookups.
        EnemyAIController ai = this.controller as EnemyAIController;
        if (null != ai)
        {
            this.aiRuntimeController = ai.aiRuntimeController;
            if (null != this.aiRuntimeController)
            {
                // The lookup key must match the AI parameter name character for character.
                // Otherwise the parameter stays null and the left alive flag is never pushed.
                this.isLeftSubMonsterAliveParameter = this.aiRuntimeController.controller.GetParameter("IsLefttSubMonsterAlive") as AISystem.BoolParameter;
                this.isLeftSubMonsterAlive = false;
                this.isRightSubMonsterAliveParameter = this.aiRuntimeController.controller.GetParameter("IsRightSubMonsterAlive") as AISystem.BoolParameter;
                this.isRightSubMonsterAlive = false;
                this.isPopEnemyParameter = this.aiRuntimeController.controller.GetParameter("IsPopEnemy") as AISystem.BoolParameter;
                this.isPopEnemy = false;
                this.linkAttackTypeParameter = this.aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
                this.LinkAttackType = eLinkAttackType.NONE;
                this.modeTypeParameter = this.aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
                this.ModeType = eModeType.NORMAL;
                this.isLastActionParameter = this.aiRuntimeController.controller.GetParameter("IsLastAction") as AISystem.BoolParameter;
                this.IsLastAction = false;
                this.popEnemyModeTypeParameter = this.aiRuntimeController.controller.GetParameter("PopEnemyMode") as AISystem.IntParameter;
                this.PopEnemyModeType = ePopEnemyModeType.NONE;
            }
        }

        // trans.

        this.sponeTransform = StageObject.FindTransformInChildren(this.myTransform, "Summon_pos");
        // "MouseCol_pos" must exist, because .gameObject is read from the search result directly.
        // This object receives the HitListener during a charge.
        this.mouseCannonGameObject = this.SearchTransform("MouseCol_pos", false).gameObject;

        // ステージデータ.

        foreach (var kvp in Singleton<InGameManager>.I.stages)
        {
            // The parts are found the same way they find the boss. For example, a boss with val1
            // 10 looks for the left part at val1 11 and the right part at val1 12 in its group, or
            // at clusterId +1 and +2 when appear is not 0.
            if (kvp.Value.enemies.Contains(this.stageEnemyData))
            {
                // 同じグループの Enemy List.
                var ar = kvp.Value.enemies.FindAll(
                    delegate (InGameManager.Enemy o)
                    {
                        return o.data.group == this.stageEnemyData.data.group;
                    });

                if (this.stageEnemyData.data.appear == 0)
                {
                    // 単体.
                    this.lMonsterData = ar.Find(
                        delegate (InGameManager.Enemy o)
                        {
                            return o.data.val1 == this.stageEnemyData.data.val1 + 1;
                        });

                    this.rMonsterData = ar.Find(
                        delegate (InGameManager.Enemy o)
                        {
                            return o.data.val1 == this.stageEnemyData.data.val1 + 2;
                        });
                }
                else
                {
                    // 群れ.
                    this.lMonsterData = ar.Find(
                        delegate (InGameManager.Enemy o)
                        {
                            return o.data.clusterId == this.stageEnemyData.data.clusterId + 1;
                        });

                    this.rMonsterData = ar.Find(
                        delegate (InGameManager.Enemy o)
                        {
                            return o.data.clusterId == this.stageEnemyData.data.clusterId + 2;
                        });
                }

                break;
            }
        }

        // A second pass over the same stage collects every other entry in the group, meaning every
        // entry that is not the boss or either part, as candidates for summoning.
        foreach (var kvp in Singleton<InGameManager>.I.stages)
        {
            if (kvp.Value.enemies.Contains(this.stageEnemyData))
            {
                // 同じグループの Enemy List.
                List<InGameManager.Enemy> list = kvp.Value.enemies.FindAll(
                    delegate (InGameManager.Enemy o)
                    {
                        if (o.data.group != this.stageEnemyData.data.group)
                        {
                            return false;
                        }
                        if (this.stageEnemyData.data.appear == 0)
                        {
                            // 単体の場合は left, self, right が入っていない場合.
                            if (o.data.val1 != this.stageEnemyData.data.val1 &&
                                o.data.val1 != this.stageEnemyData.data.val1 + 1 &&
                                o.data.val1 != this.stageEnemyData.data.val1 + 2)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            // 群れの場合は left, self, right が入っていない場合.
                            if (o.data.clusterId != this.stageEnemyData.data.clusterId &&
                                o.data.clusterId != this.stageEnemyData.data.clusterId + 1 &&
                                o.data.clusterId != this.stageEnemyData.data.clusterId + 2)
                            {
                                return true;
                            }
                        }
                        return false;
                    });

                // 同じグループの Enemy List を val1 で整理
                foreach (var ts in list)
                {
                    var val1 = ts.data.val1;
                    // Candidates are keyed by val1 even when matching is by clusterId, and only
                    // the first entry for each val1 is kept. For example, entries with val1 20, 20
                    // and 21 give two keys, 20 and 21.
                    if (this.popEnemyDataMasters.ContainsKey(val1))
                    {
                        continue;
                    }

                    this.popEnemyDataMasters.Add(val1, ts);
                }

                break;
            }
        }
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (null == this.aiRuntimeController)
        {
            EnemyAIController ai = this.controller as EnemyAIController;
            if (null != ai)
            {
                this.aiRuntimeController = ai.aiRuntimeController;
                if (null != this.aiRuntimeController)
                {
                    this.isLeftSubMonsterAliveParameter = this.aiRuntimeController.controller.GetParameter("IsLefttSubMonsterAlive") as AISystem.BoolParameter;
                    this.isLeftSubMonsterAlive = false;
                    this.isRightSubMonsterAliveParameter = this.aiRuntimeController.controller.GetParameter("IsRightSubMonsterAlive") as AISystem.BoolParameter;
                    this.isRightSubMonsterAlive = false;
                    this.isPopEnemyParameter = this.aiRuntimeController.controller.GetParameter("IsPopEnemy") as AISystem.BoolParameter;
                    this.isPopEnemy = false;
                    this.linkAttackTypeParameter = this.aiRuntimeController.controller.GetParameter("LinkAttackType") as AISystem.IntParameter;
                    this.LinkAttackType = eLinkAttackType.NONE;
                    this.modeTypeParameter = this.aiRuntimeController.controller.GetParameter("ModeType") as AISystem.IntParameter;
                    // Keeps the cached mode rather than resetting it to NORMAL.
                    this.ModeType = this.modeTypeValue;
                    this.isLastActionParameter = this.aiRuntimeController.controller.GetParameter("IsLastAction") as AISystem.BoolParameter;
                    this.IsLastAction = false;
                    this.popEnemyModeTypeParameter = this.aiRuntimeController.controller.GetParameter("PopEnemyMode") as AISystem.IntParameter;
                    this.PopEnemyModeType = ePopEnemyModeType.NONE;
                    this.Idle(false);
                }
            }
        }

        // 左がいない場合、倒したことにする.

        if (null == this.lMonster)
        {
            // The found enemy is cast to Monster_2018. An enemy of another type gives null, and on
            // the deciding instance that counts as the left part being gone.
            if(this.lMonsterData != null)
            {
                this.lMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
                    delegate (Character o)
                    {
                        return o.stageEnemyData == this.lMonsterData;
                    }) as Monster_2018;
            }
            
            if (this.IsOriginal || this.IsStandalone)
            {
                // If the left part is still missing, the boss goes straight to base.Death. That
                // skips this class's Death override, so there are no item drops and no last-action
                // sequence. Instances where neither IsOriginal nor IsStandalone holds just wait.
                if (null == this.lMonster ||
                    this.lMonsterData == null)
                {
                    base.Death();
                    return;
                }
            }
        }
        else
        {
            // The left part counts as alive only while it is in DEFAULT. Broken or repairing
            // counts as down.
            this.isLeftSubMonsterAlive = (SubMonster.eModeType.DEFAULT == this.lMonster.ModeType);
        }

        // 右がいない場合、倒したことにする.

        if (null == this.rMonster)
        {
            if (this.rMonsterData != null)
            {
                // Same lookup for the right part, with a cast to Monster_2019.
                this.rMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
                    delegate (Character o)
                    {
                        return o.stageEnemyData == this.rMonsterData;
                    }) as Monster_2019    ;
            }

            if (this.IsOriginal || this.IsStandalone)
            {
                if (null == this.rMonster ||
                    this.rMonsterData == null)
                {
                    base.Death();
                    return;
                }
            }
        }
        else
        {
            this.isRightSubMonsterAlive = (SubMonster.eModeType.DEFAULT == this.rMonster.ModeType);
        }

        if (this.IsOriginal || this.IsStandalone)
        {
            // The link-attack handshake runs only in NORMAL. Both part references are non-null
            // here, because the earlier returns already handled missing parts on the deciding
            // instance.
            if (this.ModeType == eModeType.NORMAL)
            {
                // If either part is down, any handshake in progress is cancelled on the boss and
                // on both parts.
                if (!this.isLeftSubMonsterAlive || !this.isRightSubMonsterAlive)
                {
                    // どちらかがやられた.

                    this.LinkAttackType = eLinkAttackType.NONE;
                    this.lMonster.LinkAttackType = eLinkAttackType.NONE;
                    this.rMonster.LinkAttackType = eLinkAttackType.NONE;
                }
                else if (this.LinkAttackType == eLinkAttackType.START)
                {
                    // 開始.

                    this.LinkAttackType = eLinkAttackType.WAIT;
                    // The boss moves itself to WAIT and tells both parts to START.
                    this.lMonster.LinkAttackType = eLinkAttackType.START;
                    this.rMonster.LinkAttackType = eLinkAttackType.START;
                }
                else if (this.LinkAttackType == eLinkAttackType.WAIT)
                {
                    // 待機.

                    if (this.lMonster.LinkAttackType == eLinkAttackType.WAIT && this.rMonster.LinkAttackType == eLinkAttackType.WAIT)
                    {
                        // When both parts report WAIT, the boss moves to WAIT_ALL.
                        this.LinkAttackType = eLinkAttackType.WAIT_ALL;
                    }
                }
                else if (this.LinkAttackType == eLinkAttackType.ATTACK)
                {
                    // 攻撃.

                    if (this.lMonster.LinkAttackType == eLinkAttackType.WAIT && this.rMonster.LinkAttackType == eLinkAttackType.WAIT)
                    {
                        // While the boss is in ATTACK, parts that are still in WAIT are told to
                        // attack.
                        this.lMonster.LinkAttackType = eLinkAttackType.ATTACK;
                        this.rMonster.LinkAttackType = eLinkAttackType.ATTACK;
                    }
                }
                else if (this.LinkAttackType == eLinkAttackType.END)
                {
                    // 終了.

                    if (this.lMonster.LinkAttackType == eLinkAttackType.END && this.rMonster.LinkAttackType == eLinkAttackType.END)
                    {
                        // The sequence ends only once both parts report END. Then all three return
                        // to NONE.
                        this.LinkAttackType = eLinkAttackType.NONE;
                        this.lMonster.LinkAttackType = eLinkAttackType.NONE;
                        this.rMonster.LinkAttackType = eLinkAttackType.NONE;
                    }
                }
            }
            else
            {
                if (this.ModeType == eModeType.SHELL_CHARGE)
                {
                    // The one-hit latch is cleared every frame, so Damage counts at most one
                    // cannon hit per frame.
                    this.chargeState.isDamage = false;
                    this.chargeState.time -= Singleton<TimeManager>.I.DeltaTime3D;
                    // For example, after SetupChargeTime(10), ten seconds of DeltaTime3D in
                    // SHELL_CHARGE switch the boss to SHELL_FIRING through ChangeModeType. No
                    // mode-change state is used for this.
                    if (0 >= this.chargeState.time)
                    {
                        // お時間となりました.
                        this.ChangeModeType(Monster_2013.eModeType.SHELL_FIRING);
                    }
                }
            }

            // POP stays set while both parts are broken or repairing and is cleared as soon as
            // either part is back in DEFAULT. This runs in every boss mode. FIRST_POP is left as
            // it is.
            if (this.lMonster.ModeType != SubMonster.eModeType.DEFAULT &&
                this.rMonster.ModeType != SubMonster.eModeType.DEFAULT)
            {
                // ポップ.
                this.PopEnemyModeType |= ePopEnemyModeType.POP;
            }
            else
            {
                // やめる.
                this.PopEnemyModeType &= ~ePopEnemyModeType.POP;
            }

        }
    }

    /// <summary>
    /// ダメージ.
    /// </summary>
    /// <param name="damage"></param>
    public override int Damage(DamageData damage)
    {
        if (this.IsOriginal || this.IsStandalone)
        {
            // During the last action, every hit returns 0 without reaching base.Damage.
            if (this.IsLastAction)
            {
                return 0;
            }

            // While either part is still in DEFAULT, hits whose SkillId passes IsActionSkill are
            // turned into guarded hits with no damage.
            if (this.lMonster.ModeType == SubMonster.eModeType.DEFAULT ||
                this.rMonster.ModeType == SubMonster.eModeType.DEFAULT)
            {
                if (this.IsActionSkill(damage.SkillId))
                {
                    damage.IsGuard = true;
                    damage.DamageValue = 0;
                    damage.ElementDamageValue = 0;
                }
            }

            // In every mode except NORMAL and SHELL_CHARGE, the boss takes no damage.
            if (this.ModeType != eModeType.NORMAL &&
                this.ModeType != eModeType.SHELL_CHARGE)
            {
                // 常に無敵.
                damage.IsGuard = true;
                damage.DamageValue = 0;
                damage.ElementDamageValue = 0;
            }
            else if (this.ModeType == eModeType.SHELL_CHARGE)
            {
                // A second hit in the same frame returns 0 without reaching base.Damage.
                if (this.chargeState.isDamage)
                {
                    return 0;
                }

                // 弾が当たった.
                this.chargeState.isDamage = true;

                // Guarded hits, including those guarded above, and hits with no damage set the
                // latch but do not lower the counter. Counted hits are zeroed, so the cannon never
                // loses HP itself.
                if (!damage.IsGuard)
                {
                    if (0 < damage.DamageValue || 0 < damage.ElementDamageValue)
                    {
                        damage.DamageValue = 0;
                        damage.ElementDamageValue = 0;
                        Character character = damage.Attacker as Character;
                        if (null != character &&
                            null != character.EquipWeapon && 
                            character.EquipWeapon.type == WeaponType.Axe)
                        {
                            // 斧は強力.
                            this.chargeState.attackCnt -= (int)ChargeState.eAttackCnt.Axe;
                        }
                        else
                        {
                            // 通常は貧弱.
                            this.chargeState.attackCnt--;
                        }
                        // For example, from 100, nine axe hits leave 10, and one more leaves 0,
                        // which breaks the cannon straight into SHELL_BROKEN.
                        if (0 >= this.chargeState.attackCnt)
                        {
                            // 砲筒破壊.
                            this.ChangeModeType(Monster_2013.eModeType.SHELL_BROKEN);
                        }
                    }
                }
            }
        }
        // Every hit that reaches this line goes through base.Damage, with its zeroed values where
        // they were zeroed. On instances where neither IsOriginal nor IsStandalone holds, the
        // damage passes through unchanged.
        return base.Damage(damage);
    }

    /// <summary>
    /// 死んだときの処理.
    /// </summary>
    public override void Death()
    {
        // IsLastAction is set before anything else, so any later call returns at once and the
        // parts stop reacting to the boss's death.
        if (this.IsLastAction)
        {
            return;
        }

        this.IsLastAction = true;

        // The boss's own items and both parts' items drop here. lMonster and rMonster must both be
        // set.
        DropItems(items.ToArray());
        this.lMonster.DropItemsSubMonster();
        this.rMonster.DropItemsSubMonster();

        this.IsTargetable = false;

        // 手足は非表示.

        this.lMonster.IsTargetable = false;
        // The parts' body objects are hidden by these names on every instance, before the return
        // for instances where neither IsOriginal nor IsStandalone holds.
        Transform ltb = StageObject.FindTransformInChildren(this.lMonster.myTransform, "mns_00000350_L_body");
        ltb.gameObject.SetActive(false);

        this.rMonster.IsTargetable = false;
        Transform rtb = StageObject.FindTransformInChildren(this.rMonster.myTransform, "mns_00000350_R_body");
        rtb.gameObject.SetActive(false);

        // Only an instance where IsOriginal or IsStandalone holds freezes the parts and runs the
        // death action.
        if (!this.IsOriginal && !this.IsStandalone)
        {
            return;
        }

        // 左右も立ったままにして固定.

        {
            // Each part is put into CharacterStateImmobile so it stays in place while the boss
            // plays its death action.
            this.lMonster.Idle(false);
            CharacterStateImmobile state = new CharacterStateImmobile(this.lMonster);
            this.lMonster.StateContext.SetState(state, true);
        }
        {
            this.rMonster.Idle(false);
            CharacterStateImmobile state = new CharacterStateImmobile(this.rMonster);
            this.rMonster.StateContext.SetState(state, true);
        }

        // 本体.

        CharacterStateAction deathAction = new CharacterStateAction(this);
        // When the action completes, both parts are destroyed through DeathSubMonster, and then
        // base.Death runs. Because IsLastAction is already true, the parts' own Update check does
        // not destroy them earlier.
        deathAction.SetupSkillPath("act_12013004", Character.ActingActionMode.Normal, delegate ()
        {
            // 倒れるモーションが終わった時点で左右を撃破させる.
            lMonster.DeathSubMonster();
            rMonster.DeathSubMonster();
            // Dead遷移で自身が消える.
            base.Death();
        });
        this.StateContext.SetState(deathAction, true);
    }

    /// <summary>
    /// アイドルモーションを再生.
    /// </summary>
    public override void PlayMotionIdle()
    {
        // Every mode except NORMAL uses motion 114 as its idle, played with Motion.CrossFade and
        // stored in currentAnimationName.
        if (this.ModeType != eModeType.NORMAL)
        {
            this.currentAnimationName = this.GetMotionName(114);
            Motion.CrossFade(this.animation, this.currentAnimationName, -1f);
        }
        else
        {
            base.PlayMotionIdle();
        }
    }

    /// <summary>
    /// 動作状態を変更.
    /// </summary>
    /// <param name="type">変更する状態タイプ.</param>
    public void ChangeModeType(eModeType type)
    {
        this.ChangeModeType((int)type);
    }

    /// <summary>
    /// 動作状態を変更.
    /// </summary>
    /// <param name="type">変更する状態タイプ.</param>
    public void ChangeModeType(int type)
    {
        // Sets the mode directly, without a mode-change state. chargeState.time is not reset here,
        // so SetupChargeTime sets the charge duration.
        this.ModeType = (eModeType)type;

        if(this.ModeType == eModeType.SHELL_CHARGE)
        {
            // チャージ開始.
            this.chargeState.attackCnt = (int)ChargeState.eAttackCnt.Max;
            // Starting a charge resets the counter to 100 and adds a HitListener to the cannon
            // object that sends its hits to this boss.
            this.mouseCannonHitListener = this.mouseCannonGameObject.AddComponent<HitListener>();
            this.mouseCannonHitListener.SetSendCharacter(this);
        }
        else if (this.ModeType == eModeType.SHELL_FIRING)
        {
            // Only an instance where IsOriginal or IsStandalone holds calls Idle(false) when
            // firing starts.
            if (this.IsOriginal || this.IsStandalone)
            {
                this.Idle(false);
            }
        }

        if( this.ModeType == eModeType.SHELL_END ||
            this.ModeType == eModeType.SHELL_END_BROKEN)
        {
            // The listener added at SHELL_CHARGE is destroyed when either end mode is entered.
            Destroy(this.mouseCannonHitListener);
        }
    }

    /// <summary>
    /// チャージ時間を設定.
    /// </summary>
    /// <param name="time">チャージ時間.</param>
    public void SetupChargeTime(int time)
    {
        // The charge time is given in whole seconds and is counted down as a float in Update.
        this.chargeState.time = time;
    }

    /// <summary>
    /// モードチェンジ.
    /// </summary>
    /// <param name="mode"></param>
    public void ModeChange(eModeType mode)
    {
        ModeChange((int)mode);
    }

    /// <summary>
    /// モードチェンジ.
    /// </summary>
    /// <param name="mode"></param>
    public void ModeChange(int mode)
    {
        if (!IsOriginal && !IsStandalone)
        {
            // オリジナルではない場合は実行しない.
            return;
        }

        int skill_id = 0;

        // Only the two end modes are accepted, each with its own fixed skill id. Any other value
        // returns without changing state.
        if (mode == (int)eModeType.SHELL_END)
        {
            skill_id = 12013110;
        }
        else if (mode == (int)eModeType.SHELL_END_BROKEN)
        {
            skill_id = 12013111;
        }
        else
        {
            return;
        }

        // モードチェンジ.
        MonsterStateModeChange state = new MonsterStateModeChange(this);
        state.Setup(mode, skill_id, 0f);
        this.StateContext.SetState(state, true);
    }

    /// <summary>
    /// スキルモードチェンジフック.
    /// </summary>
    /// <param name="id">モードチェンジID.</param>
    public override void OnPreModeChange(int id)
    {
        // The end mode is applied when the mode change starts, which also removes the cannon
        // listener.
        if (id == (int)eModeType.SHELL_END ||
            id == (int)eModeType.SHELL_END_BROKEN)
        {
            this.ChangeModeType(id);
        }
    }

    /// <summary>
    /// スキルモードチェンジフック.
    /// </summary>
    /// <param name="id">モードチェンジID.</param>
    public override void OnModeChange(int id)
    {
        if (id == (int)eModeType.SHELL_END ||
            id == (int)eModeType.SHELL_END_BROKEN)
        {
            // When the end action finishes, the boss returns to NORMAL, and the link-attack
            // handshake runs again.
            ChangeModeType(eModeType.NORMAL);
        }
    }

    /// <summary>
    /// 倒されたときに出現する敵データを取得.
    /// </summary>
    private InGameManager.Enemy[] GetPopEnemyData()
    {
        int total = 0;
        Dictionary<int, int> popEnemyCnts = new Dictionary<int, int>();
        Dictionary<int, int> popEnemyMaxCnts = new Dictionary<int, int>();
        foreach (var key in this.popEnemyDataMasters.Keys)
        {
            // Counts the live enemies in this group whose val1 matches each candidate key. The
            // total is compared against the boss's val2, and each key's limit is its candidate's
            // val2.
            var cnt = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).FindAll(
            delegate (Character o)
            {
                return o.stageEnemyData.data.val1 == key;
            }).Count;
            total += cnt;

            popEnemyCnts.Add(key, cnt);
            popEnemyMaxCnts.Add(key, this.popEnemyDataMasters[key].data.val2);
        }

        // 召喚上限
        var subMonsterSummonCnt = this.stageEnemyData.data.val2;

        // 召喚数が上限数に達している.
        if (subMonsterSummonCnt <= total)
        {
            // Once the live candidates reach the boss's val2, nothing is summoned and null is
            // returned.
            return null;
        }

        List<InGameManager.Enemy> list = new List<InGameManager.Enemy>();
        foreach (var val1 in this.popEnemyDataMasters.Keys)
        {
            var data = this.popEnemyDataMasters[val1];
            var cnt = popEnemyCnts[val1];
            var maxCnt = popEnemyMaxCnts[val1];
            // Each key adds one entry per free slot. For example, with a cap of 4, key 20 (max 3,
            // live 1) and key 21 (max 2, live 0) give a total of 1 and the list [20, 20, 21, 21].
            for (var i = cnt; i < maxCnt; i++)
            {
                list.Add(data);
            }
        }

        // return.
        if (0 < list.Count)
        {
            // The list is shuffled by ordering on new Guids and cut to the room left under the
            // cap. In the example, 4 − 1 = 3 random entries are returned. Take returns fewer
            // entries if the list is shorter.
            return list.OrderBy(i => System.Guid.NewGuid()).Take(subMonsterSummonCnt - total).ToArray();
        }
        // When every key is already at its own maximum, the list is empty and null is returned.
        return null;
    }

    /// <summary>
    /// 倒されたときに出現する敵データの設定.
    /// </summary>
    private void SetupPopEnemyData()
    {
        this.popEnemyDatas = this.GetPopEnemyData();
        // isPopEnemy tells the AI whether anything will be summoned. It is false when
        // GetPopEnemyData returns null.
        this.isPopEnemy = (null != this.popEnemyDatas);
    }

    /// <summary>
    /// 倒されたときに出現する敵の召喚エフェクト再生.
    /// </summary>
    /// <param name="cnt"></param>
    private void PopEnemyEffect(int cnt)
    {
        if (null == this.popEnemyDatas)
        {
            return;
        }

        // The index must fall within the entries from SetupPopEnemyData. Out-of-range indexes
        // return without doing anything.
        if (0 > cnt || this.popEnemyDatas.Count() <= cnt)
        {
            return;
        }

        // エフェクト.
        Singleton<EffectManager>.I.Create
                    (
                        2650,
                        this.GetPopEnemySpawnPosition(cnt),
                        Quaternion.identity
                    );
    }

    /// <summary>
    /// 倒されたときに出現する敵を作成.
    /// </summary>
    /// <param name="cnt"></param>
    private void PopEnemy(int cnt)
    {
        if (null == this.popEnemyDatas)
        {
            return;
        }

        if (0 > cnt || this.popEnemyDatas.Count() <= cnt)
        {
            return;
        }

        InGameManager.Enemy enemyData = this.popEnemyDatas[cnt];
        if (enemyData == null)
        {
            return;
        }

        // In a synchronized session, only the room owner spawns the enemy. Other clients return.
        // Without synchronization, the enemy is spawned locally.
        bool isSynchronize = CoopManager.IsSynchronize;
        bool isRoomOwner = isSynchronize && Singleton<CoopManager>.I.IsRoomOwner();

        if (isSynchronize && !isRoomOwner)
        {
            // マルチで誰か他の人がオーナーの場合.
            return;
        }

        QuestGenerateModel.Stage.Enemy data = ((InGameManager.Enemy)this.baseData).data;

        if (null == data)
        {
            return;
        }

        // The boss's own spawn point must exist, or nothing is spawned.
        EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
        if (null == spawnPoint)
        {
            return;
        }
        List<InGameManager.Enemy> eList = new List<InGameManager.Enemy>();

        // A new Enemy is built from the candidate's param and data, so each summon gets its own
        // stage entry rather than sharing the master entry.
        InGameManager.Enemy eTmp = new InGameManager.Enemy(enemyData.param, enemyData.data);
        eTmp.isItemDroped = true;

        eList.Add(eTmp);

        KeyValuePair<int, List<InGameManager.Enemy>> op = new KeyValuePair<int, List<InGameManager.Enemy>>(eTmp.data.spawnId, eList);
        // Spawns through StageManager using a single-entry list keyed by the candidate's spawnId.
        // A null result means nothing was spawned.
        int[] spawnEnemyStageObjectIDs = Singleton<StageManager>.I.SpawnEnemies(op, false, false);

        if (spawnEnemyStageObjectIDs == null)
        {
            return;
        }

        foreach (var kvp in spawnEnemyStageObjectIDs.Select((v, i) => new { v, i }))
        {
            Monster m = Singleton<StageManager>.I.GetStageObject(kvp.v) as Monster;

            if (null == m)
            {
                continue;
            }

            // 初回ポップ.
            this.PopEnemyModeType |= ePopEnemyModeType.FIRST_POP;

            // Each spawned monster gets hate toward the boss's TargetObject and is placed at the
            // slot for this index, facing the same way as the boss.
            m.AddHate(TargetObject, 1f, 1f);
            m.myTransform.position = this.GetPopEnemySpawnPosition(cnt);
            m.myTransform.rotation = this.myTransform.rotation;

            // In a synchronized session, the final position and facing are broadcast so that other
            // clients place the summon in the same spot.
            if (isSynchronize)
            {
                Coop_Model_Position packet = new Coop_Model_Position();
                packet.position = m.myTransform.position;
                packet.direction = m.myTransform.rotation.eulerAngles.y;
                packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(m);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, true, null);
            }
        }
    }

    /// <summary>
    /// 倒されたときに出現する敵を作成する位置を取得.
    /// </summary>
    /// <param name="cnt"></param>
    private Vector3 GetPopEnemySpawnPosition(int cnt)
    {
        Vector3 p = Vector3.zero;
        // Integer division plus the sign flip on odd indexes gives offsets 0, −1, +1, −2, +2 for
        // indexes 0 to 4. Each offset is doubled along the boss's right axis and pushed one unit
        // forward. For example, index 3 lands 4 units to the boss's left and 1 unit ahead of
        // "Summon_pos".
        int dist = (cnt + 1)/ 2;
        dist = ((cnt % 2 != 1 ) ? dist : -dist);
        Vector3 vd = this.myTransform.rotation * (Vector3.right * dist * 2 + Vector3.forward);
        p = this.sponeTransform.position + vd;
        return p;
    }

    /// <summary>
    /// 怯み状態待機モーションを取得.
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        // none.
    }

    /// <summary>
    /// ダメージモーションを取得.
    /// </summary>
    public override void PlayMotionDamage()
    {
        // none.
    }

    /// <summary>
    /// 歩きモーションを取得.
    /// </summary>
    public override void PlayMotionWalk()
    {
        // none.
    }

    /// <summary>
    /// 走りモーションを取得.
    /// </summary>
    public override void PlayMotionRun()
    {
        // none.
    }

    /// <summary>
    /// ガードモーションを取得.
    /// </summary>
    public override void PlayMotionGuard()
    {
        // none.
    }

    /// <summary>
    /// 位置を更新.
    /// </summary>
    public override void UpdatePosition()
    {
        // none.
    }

    /// <summary>
    /// ノックバック可能かどうか.
    /// </summary>
    protected override bool CanKnockBack()
    {
        // The boss never takes knockback, the same as its parts.
        return false;
    }
}
