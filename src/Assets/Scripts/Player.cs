/*
 * Handles the player character's battle reactions: being caught by an enemy predator and handing
 * control to a surviving ally, landing hits and the chain, gauge and status effects they drive,
 * starting skills with their SP cost and damage-up rates, and working out the sensor radius used
 * for targeting. PredactionAndAllDeath leads into SetPredationUnableAct, which in two-player coop
 * calls OnBuddyPredationUnableAct to bring in a buddy. PlaySkill gathers the rates, spends SP
 * through UseActionSkillSp and then calls Skill, which copies the chargeMode and spBeforeSkill
 * fields into the new action state, so those fields must be set first. GetSensorRadius builds on
 * GetWeaponDefaultRadius and GetSensorRadiusSkilled, and GetNearestCharacterInsideSensorArea
 * filters what the sensor area reports.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Character
{
    // 死亡
    public override void PredactionAndAllDeath(int effectId, Character predator)
    {
        // Reacts to being caught by an enemy predator. Each guard below returns with no change:
        // the player must be switchable, a stage must exist, the predator must be a living enemy,
        // and the stage's event script must contain the text PredationOut. Only after all of them
        // pass is the character idled and, for the locally controlled character outside
        // four-player coop, control handed to an ally.
        if (!IsEnableChangePlayer())
        {
            return;
        }

        if (!Singleton<StageManager>.IsValid())
        {
            return;
        }

        if (predator == null || predator.IsDead() || !predator.IsEnemy())
        {
            return;
        }

        // The event script comes from the current stage data; a null or empty script ends the
        // method here, so stages without one never reach this path.
        string strEventScript = Singleton<StageManager>.I.CurrentStage.data.ev;
        if (string.IsNullOrEmpty(strEventScript))
        {
            return;
        }

        if (!strEventScript.Contains("PredationOut"))
        {
            return;
        }
        // A character that is appearing, returning or already disabled by predation is skipped, so
        // a second predation while the first is active does nothing.
        if (IsAppearing || IsReturning || IsPredactionUnableAct())
        {
            return;
        }

        // In synchronized coop a copy that is neither the original nor standalone returns here;
        // the original side runs the logic and broadcasts it through SetPredationUnableAct.
        if (CoopManager.IsSynchronize && !IsOriginal && !IsStandalone)
        {
            return;
        }

        // Set only when a replacement ally took over; it decides below whether the coop party
        // death handler runs.
        bool isNeedGoNextStage = false;
        Idle();
        if (Singleton<CharacterManager>.I.myChara == this && !Singleton<CoopManager>.I.IsCoop4)
        {
            // In two-player coop, when this slot belongs to the local player, the candidates are
            // the party members; otherwise they are the alive friends found by CharacterManager.
            List<Player> players = (Singleton<CoopManager>.I.IsCoop2p && Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo)) ? Singleton<InGameManager>.I.partyMembers : Singleton<CharacterManager>.I.SearchAliveFriends();
            bool isAllPlayableModeAI = Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsAllPlayableModeAI();

            // ChangePlayer picks the replacement from the list and returns null when none is
            // found; the second argument is false when every playable character is AI-driven.
            var next = ChangePlayer(players, !isAllPlayableModeAI);
            if (next != null)
            {
                // The user input component is removed from this character so input no longer
                // drives it once control has moved.
                GameObject.Destroy(this.gameObject.GetComponent<UserController>());

                if (isAllPlayableModeAI)
                {
                    //全キャラAIの場合はFriendAIControllerに切り替える
                    Singleton<InGameManager>.I.SetupPlayableAIPlayer(this, next);
                    this.characterController.enabled = true;
                }
                else
                {
                    // 次の味方キャラの座標に合わせる
                    var pos = this.myTransform.position;
                    // Height is zeroed before the replacement takes the position, so a position of
                    // (3, 1.5, 8) puts the ally at (3, 0, 8).
                    pos.y = 0;
                    next.myTransform.position = pos;
                }
                // The main camera now follows the replacement.
                Singleton<StageManager>.I.mainCamera.TargetCharacter = next;
                isNeedGoNextStage = true;
            }
            else
            {
                // 次の味方がいない

                // 今まで操作していたキャラは，交替に失敗した場合
                // フラグを立てておいて，復活状態に戻れるようにしておく
                if(!Singleton<CoopManager>.I.IsCoop2p){
                    // Outside two-player coop, myChara becomes null, so later code sees no locally
                    // controlled character while LastPlayingPlayer keeps this one.
                    Singleton<InGameManager>.I.LastPlayingPlayer = this;
                    Singleton<CharacterManager>.I.myChara = null;
                }
            }
        }
        // The unable-to-act state is applied in every case that passed the guards, with isSync
        // true so it is broadcast when coop synchronization is on.
        SetPredationUnableAct(effectId, predator, true);
        // In two-player coop, when no ally took over, the party death handler runs after the
        // unable-to-act state is in place.
        if (Singleton<CoopManager>.I.IsCoop2p && !isNeedGoNextStage)
        {
            Singleton<CoopManager>.I.OnCoopPartyDeath();
        }
    }

    private void OnBuddyPredationUnableAct()
    {
        // Runs in two-player coop from SetPredationUnableAct. When the game is single player, this
        // slot is not the local player's and this character is now disabled by predation, the
        // first buddy that is alive and not disabled becomes a standalone AI player placed at this
        // character's position, and every such buddy is told to follow the current leader.
        if (Singleton<CoopManager>.I.IsSinglePlayer() && !Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo) && IsPredactionUnableAct())
        {
            // The leader is the player in the current character slot, looked up before the buddy
            // list is walked.
            Player leader = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
            Character next = null;
            List<Player> players = Singleton<InGameManager>.I.buddyMembers;
            if (players.Count > 0)
            {
                // count rises only for buddies that pass the alive check, so count == 0 picks the
                // first eligible buddy even when earlier entries were skipped; with buddies [dead,
                // alive A, alive B], A is set up and both A and B get ChangeLeader.
                int count = 0;
                foreach (Player player in players)
                {
                    if (!player.IsAlive() || player.IsPredactionUnableAct())
                    {
                        continue;
                    }

                    if (count == 0)
                    {
                        next = player;

                        if (Singleton<InGameManager>.IsValid())
                        {
                            var change = (next as Player);
                            int id = Singleton<InGameManager>.I.GetPlayerSlotNo(change);

                            // FriendAIControllerクラスの生成
                            var ai = change.gameObject.GetComponent<FriendAIController>();
                            // An existing FriendAIController is reused; one is added only when the
                            // object has none.
                            if (null == ai)
                            {
                                ai = change.gameObject.AddComponent<FriendAIController>();
                            }
                            ai.owner = next;
                            // The AI is configured from the buddy's equipped weapon type, and the
                            // controller field is then pointed at it so this AI drives the
                            // character.
                            ai.SetupAIController(change.EquipWeapon.type, 0);

                            //交代したAIキャラのFriendAIControllerをセット
                            change.controller = ai;

                            // Marked standalone, so the synchronized-copy guard in
                            // PredactionAndAllDeath no longer returns early for this buddy.
                            change.CoopMode = StageObject.CoopModeType.STANDALONE;

                            // CoopManager records the buddy both by slot number and by the unit
                            // held in InGameManager.players at that slot.
                            Singleton<CoopManager>.I.buddyPlayerSlotNo = id;
                            Singleton<CoopManager>.I.buddyPlayer = Singleton<InGameManager>.I.players[id].unit;

                            // The buddy appears where this disabled character stands, and the
                            // appearance animation and UI cue play for it.
                            change.transform.position = this.transform.position;
                            Singleton<InGameManager>.I.PlayAppearAnimation(change);
                            Singleton<InGameManager>.I.InGameUI.PlayAppearBuddyChara(change);

                            // The quest event controller is optional and is notified only when
                            // present.
                            if(Singleton<InGameManager>.I.QuestTypeEventController != null){
                                Singleton<InGameManager>.I.QuestTypeEventController.OnAppearPlayer(change);
                            }
                        }
                    }
                    // Every eligible buddy, including the new standalone one, is pointed at the
                    // leader captured before the loop.
                    player.ChangeLeader(leader);
                    count += 1;
                }
            }
        }
    }


    // ダメージを食らわない用のコンポーネント
    public CharacterPredationUnableAct PredationUnableAct
    {
        get
        {
            return predationUnableAct;
        }
    }

    public void SetPredationUnableAct(int effectId, Character predator, bool isSync)
    {
        // The CharacterPredationUnableAct component is added the first time and reused afterwards,
        // so every later call runs Setup on that same component.
        if (predationUnableAct == null)
        {
            predationUnableAct = gameObject.AddComponent<CharacterPredationUnableAct>();
        }

        predationUnableAct.Setup(this, predator, effectId);

        // The state is broadcast only when coop synchronization is on and isSync is true; passing
        // false applies it locally without sending a packet. Object ids for this character and the
        // predator come from StageManager.
        if (CoopManager.IsSynchronize)
        {
            if (isSync)
            {
                Coop_Model_CharacterPredationUnableAct broadData = new Coop_Model_CharacterPredationUnableAct();
                broadData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                broadData.predatorId = Singleton<StageManager>.I.GetStageObjectId(predator);
                broadData.effectId = effectId;

                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(broadData, true, null);
            }
        }

        //AIプレイヤー死亡時に行動不可になった場合
        if (Singleton<CoopManager>.I.IsCoop2p)
        {
            // In two-player coop a buddy may have to take over; OnBuddyPredationUnableAct checks
            // its own conditions before doing anything.
            OnBuddyPredationUnableAct();
        }
    }
    public void EndPredationUnableAct()
    {
        // Does nothing when the component was never added.
        if (predationUnableAct != null)
        {
            predationUnableAct.PredationEnd();
        }
    }

    public override bool IsPredactionUnableAct()
    {
        // True only when the component exists and reports Enable, so before the first predation it
        // is false.
        return predationUnableAct != null && predationUnableAct.Enable;
    }

    /// <summary>
    /// Overwrites the timer with the given time rather than adding to it.
    /// </summary>
    public override void SetInvalidChangeTime(float time)
    {
        // 状態異常による交替不可
        invalidChangeRecastTimer = time;
    }

    // 攻撃当たった
    public override void OnHitAttack(StageObject other, DamageData damage)
    {
        // Hit data for index 0 may be null; each use below checks it first.
        AttackTable.HitData data = damage.GetHitData(0);

        // Only hits dealt by this player raise the chain count and end stealth.
        if (damage.Attacker == this)
        {
            Singleton<InGameManager>.I.CountUpChain();
            // バフ付与アクション
            EndStealth();
        }

        // 自爆ダメージでないか(自爆)、ガードされていない、攻撃ダメージをプレイヤーが与えた
        if (!damage.IsGuard &&
            !InGameUtility.IsAdventureSkill(damage.SkillId) &&
            damage.Attacker != other &&
            0 < damage.DamageValue &&
            gameObject.activeSelf &&
            !IsDead())
        {
            // The reactions below run only for a hit that was not guarded, not an adventure skill,
            // not on the attacker itself and with positive damage, while this object is active and
            // alive.
            if (psAttackHitParam != null)
            {
                psAttackHitParam.UpdateAttackHit(this, AttackHitParam.AttackHitUpParam.ParamUpType.AttackHit);
            }

            // Normal and special attacks feed the normal-attack chain bonus; action skills feed
            // the skill chain bonus below.
            if (InGameUtility.IsNormalAttack(damage.SkillId) || InGameUtility.IsSpecialAttack(damage.SkillId))
            {
                if (normalAtkChainDamageUp != null)
                {
                    normalAtkChainDamageUp.HitReaction();
                }
            }

            if (skillAtkChainDamageUp != null)
            {
                if (InGameUtility.IsActionSkill(damage.SkillId))
                {
                    skillAtkChainDamageUp.HitReaction();
                }
            }

            // Each special action receives the hit in list order.
            for (int i = 0; i < specialActions.Count; i++)
            {
                specialActions[i].OnHitAttack(other, damage);
            }

            // Gauge gain is the hit's gaugeVal times the controller's rate, converted by Util.Ftoi
            // and capped by the current action state when it limits burst gauge; gaugeVal 10 at
            // rate 1.5 gives 15, a limit of 12 cuts it to 12, and that 12 is also added to the
            // state's total.
            if (burstSkillGaugeController != null && burstSkillGaugeController.IsEnableUpdateGaugeVal)
            {
                if (data != null)
                {
                    int arange = Util.Ftoi(data.gaugeVal * burstSkillGaugeController.GetAddGaugeRate(this));
                    PlayerStateAction ps = this.StateContext.CurrentState as PlayerStateAction;
                    if (ps != null && ps.IsBurstGaugeLimited())
                    {
                        arange = Mathf.Min(arange, ps.GetBurstGaugeLimit());
                        ps.AddTotalBurstHealVal(arange);
                    }
                    burstSkillGaugeController.AddGaugeVal(arange);
                }
            }

            // For the same-enemy chain effect the count is keyed by the root skill of the hit's
            // skill and the target's stage object id, so derived skills share one count per enemy.
            if (data != null && data.effect == (int)AttackTable.Effect.SameEnemyHitChain)
            {
                int skillId = skillHierarchyMemory.GetRootSkillId(damage.SkillId);
                int enemyId = Singleton<StageManager>.I.GetStageObjectId(other);
                sameEnemyChain.CountUp(skillId, enemyId, 1);
            }

            ChainEffect(damage);

            // Every status receives the hit after the chain effect has been updated.
            ForEachStatus((CharacterStatus s) => { s.OnHitAttack(other, damage); });
        }

        // 攻撃命中数
        if (!damage.IsGuard && !InGameUtility.IsAdventureSkill(damage.SkillId) && damage.Attacker != other && 0 < damage.DamageValue)
        {
            // The hit counter uses the same tests minus the active and alive checks, so it still
            // counts when this player is inactive or dead.
            ++TotalAttackHitCount;
        }

        // The ground-carving effect with id num2 spawns on the target only for enemies without an
        // equipped weapon that were hit from behind, as CharacterUtility.IsBack decides.
        if (data != null && data.effect == (int)AttackTable.Effect.CarveGround && 0 < data.num2)
        {
            Character target = other as Character;
            if (target != null && target.EquipWeapon == null && target.IsEnemy() && CharacterUtility.IsBack(this, other))
            {
                Singleton<EffectManager>.I.Create(data.num2, other.myTransform);
            }
        }
    }

    public void ChainEffect(DamageData damage)
    {
        // Grows the chain visual while counting is on and below its maximum. A hit counts only
        // when the current action state's skill id equals the hit's skill id, so hits from other
        // skills leave the chain unchanged.
        if (isChainCount && ChainCount < maxChainCount)
        {
            CharacterStateAction css = this.StateContext.CurrentState as CharacterStateAction;
            if (css != null && css.SkillId == damage.SkillId)
            {
                EffectController chainEffect;
                // In low multi mode the per-hit effect is not created.
                if (!Singleton<InGameManager>.I.IsLowMultiMode(this))
                {
                    chainEffect = Singleton<EffectManager>.I.Create(chainEffectId, rootTransform);
                    ChainEffectSetParent(chainEffect);
                }

                // The new scale is the current counter effect's scale plus effectExpandRate on
                // each axis, so a scale of 1 with a rate of 0.2 becomes 1.2; with no counter
                // effect it stays Vector3.one.
                Vector3 ChainEffectScale = Vector3.one;
                if (chainCountEffect != null)
                {
                    ChainEffectScale = chainCountEffect.LocalScale;
                    ChainEffectScale += Vector3.one * effectExpandRate;
                }

                ChainCount++;

                // Reaching the maximum stops further counting and, outside low multi mode, swaps
                // the counter effect for the one with id chainEffectId + 1, which is kept from
                // auto-destroying.
                if (ChainCount == maxChainCount)
                {
                    isChainCount = false;
                    // 最大値の場合だけ別
                    if (!Singleton<InGameManager>.I.IsLowMultiMode(this) && chainCountEffect != null)
                    {
                        Singleton<EffectManager>.I.Destroy(chainCountEffect);
                        chainCountEffect = Singleton<EffectManager>.I.Create(chainEffectId + 1, rootTransform);
                        ChainEffectSetParent(chainCountEffect);
                        chainCountEffect.IsAutoDestroy = false;
                    }
                }

                // The scale computed before the swap is applied afterwards, so the maximum effect
                // keeps the grown size.
                if (chainCountEffect != null)
                {
                    chainCountEffect.LocalScale = ChainEffectScale;
                }
            }
        }
    }

    protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
    {
        // Returns the base damage font unchanged.
        DamageFont damageFont = base.PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);
        return damageFont;
    }

    // 索敵領域内のキャラ
    public override List<Character> GetCharactersInsideSensorArea()
    {
        // Without a sensor area an empty list is returned, so callers can iterate without a null
        // check.
        if (SensorArea == null)
        {
            return new List<Character>();
        }
        return SensorArea.GetCharactersInside(
            (owner, chara) =>
            {
                // The filter drops null entries and the owner's own game object.
                return !(owner == null || chara == null) && owner.gameObject != chara.gameObject;
            });
    }

    // 索敵領域内の最も近いキャラ
    public override Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation)
    {
        // Distances are compared as squared lengths from this transform to each target's
        // weak-point transform, which keeps the order without a square root.
        List<Character> inside = GetCharactersInsideSensorArea();

        Character nearest = null;

        // 誰もいない
        if (inside.Count == 0)
        {
            return null;
        }

        // 一人しかいない
        if (inside.Count == 1)
        {
            // With one character the relationship is checked but no distance is computed.
            if (IsMatchedRerationShip(inside[0], targetRelation))
            {
                nearest = inside[0];
            }
        }
        else if (1 < inside.Count)
        {
            // Starting from positive infinity means the first matching target always becomes
            // nearest; if none match, null is returned.
            float neareastDist = float.PositiveInfinity;

            for (int i = 0; i < inside.Count; i++)
            {
                Character target = inside[i];

                if (IsMatchedRerationShip(target, targetRelation))
                {
                    float currentDist = (target.GetWeakPointTransform().position - myTransform.position).sqrMagnitude;

                    if (currentDist < neareastDist)
                    {
                        nearest = target;
                        neareastDist = currentDist;
                    }
                }
            }
        }

        return nearest;
    }

    public override void LostTarget()
    {
        base.LostTarget();
        // The sensor area is rebuilt after the base target-loss handling.
        SetupSensorArea();
    }

    public override void ResetNonTargetingTimer()
    {
        base.ResetNonTargetingTimer();
        // The timer is zeroed after the base reset runs.
        NonTargetingTimer = 0.0f;
    }

    private void CounterAttack()
    {
        // Any counter effect is destroyed and the field cleared before the next step is chosen.
        if (counterEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(counterEffect);
            counterEffect = null;
        }

        {
            CharacterStateAction css = this.StateContext.CurrentState as CharacterStateAction;
            // Outside an action state, or when the playing action object does not loop, the
            // character idles; only a looping action is pushed on to its next action.
            if (css == null)
            {
                Idle();
                return;
            }

            ActionObjectTable aot = css.actions[css.nowPlayingActionId].aot;
            if (!aot.currentActionObj.isLoop)
            {
                Idle();
                return;
            }

            css.ForcePlayNextAction();
        }
    }

    public override void StepIn(Vector3 dir)
    {
        // The step-in state faces dir and is set with synchronization on.
        PlayerStateStepIn ps = new PlayerStateStepIn(this);
        ps.Forward = dir;
        this.StateContext.SetState(ps, true);
    }

    public bool IsEnablePlaySkill(int actionskillId)
    {
        // 死んでいる
        if (IsDead())
        {
            // Returns false at the first failed check in order; SP only matters when the skill
            // needs it, and the buff blocks apply only to the skill in slot 0 or slot 1.
            return false;
        }
        // スキル発動中
        if (IsSkillPlaying)
        {
            return false;
        }
        // スキル封印状態かどうか
        if (GetStatus(Refer.Status.SkillBan) != null)
        {
            return false;
        }
        // バインドによる行動制限
        if (IsBindStatus())
        {
            return false;
        }
        // 必要ソウル取得
        if (IsNeedSpSkill(actionskillId) && !HasSkillSp(actionskillId))
        {
            return false;
        }
        // 移動中の発動不可アクションスキル(ステップ1,2,効果は全て)
        if ((BuffParams.addParam.invalidActionSkill1 && GetSlotActionSkillId(0) == actionskillId)
         || (BuffParams.addParam.invalidActionSkill2 && GetSlotActionSkillId(1) == actionskillId))
        {
            return false;
        }
        // アクションスキルのリキャスト
        if (IsCoolTimeSkillBySkillID(actionskillId))
        {
            return false;
        }

        return true;
    }

    public bool PlaySkill(int actionSkillId, CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE, bool skillVoice = true, bool isSync = true)
    {
        // Packs the flags into PlaySkillParam with isForcePlaySkill false and defers to the
        // overload below.
        Character.PlaySkillParam playSkillParam = new Character.PlaySkillParam(skillType, skillVoice, isSync, false);
        return PlaySkill(actionSkillId, playSkillParam);
    }

    public bool PlaySkill(int actionSkillId, Character.PlaySkillParam playSkillParam)
    {
        // Carrying is dropped first, and a carrying style change is dropped unless this skill
        // belongs to it; both happen even when the method then returns false because a skill is
        // already playing.
        if (isCarrying())
        {
            RemoveCarrying();
        }
        if (IsCarryingStyleChange() && !IsCarryingStyleChangeSkill(actionSkillId))
        {
            RemoveCarryingStyleChange();
        }
        // スキル発動中
        if (IsSkillPlaying)
        {
            return false;
        }

        //ソウル使用
        int useSP = UseActionSkillSp(actionSkillId, playSkillParam.isSync, playSkillParam.isForcePlaySkill);

        // actionUpRate stays zero in this method; every boost is gathered into sumUpRate, which
        // Skill receives as upRateToTheEnd. chargeMode is saved into m_prevChargeMode before the
        // status blocks below can overwrite it.
        float actionUpRate = 0f;
        float chargeUp = 0f;

        // 保存
        m_prevChargeMode = chargeMode;

        if (EquipWeapon != null)
        {
            // 1.「チャージ名スキル: チャージ威力アップ」
            // - チャージタイプ(n)の発動時は、ダメージ量がD
            CardModel.Param.ExtendData extendData = GetExtendData();

            // With extend data carrying charge boosts, the boost is read at the special attack
            // index for 2 + chargeMode; otherwise the card's default rate is read for 2 +
            // chargeMode - 1, plus the burst drive bonus while burst driving. chargeMode -1 means
            // no charge and adds nothing.
            if (extendData != null && 0 < extendData.attack.chargeAtkBoost.Count)
            {
                if (chargeMode != -1)
                {
                    int start = extendData.GetSpecialAttackIdx(2 + chargeMode);
                    // An index outside the boost list leaves chargeUp at zero.
                    if (0 <= start && extendData.attack.chargeAtkBoost.Count > start)
                    {
                        chargeUp = extendData.attack.chargeAtkBoost[start];
                    }
                }
            }
            else
            {
                if (chargeMode != -1)
                {
                    chargeUp = unit.Card.GetDefaultDataSpecialAttackActionUpRate(2 + chargeMode - 1, CurrentWeaponSubType);

                    if (IsBurstDriving())
                    {
                        chargeUp += Singleton<GlobalDataManager>.I.m_Player.info.advancedJobCalcInfoByJob.burstDriveSpecialAttackActionUpRate;
                    }
                }
            }

            // 2.「チャージ威力上昇: 遠距離時 」リーダー時全キャラ効果。
            // - チャージ後にスキルを発動したときにダメージDから、Xの割合で威力上昇
            if (chargeUpInfos != null)
            {
                // Each charge-up info whose chargeMode is at or below the current one adds its
                // damage rate; with chargeMode 2, infos at modes 0, 2 and 3 add only the first
                // two.
                for (int i = 0; i < chargeUpInfos.Count; ++i)
                {
                    if (chargeUpInfos[i].chargeMode <= chargeMode)
                    {
                        chargeUp += chargeUpInfos[i].damageUpRate;
                    }
                }
            }
            if(chargeMode >= 0)
            {
                // Charge level bonuses apply only for chargeMode 0 or higher.
                for(int i = 0; i < m_chargeLevelDamageUpInfoList.Count; ++i)
                {
                    chargeUp += m_chargeLevelDamageUpInfoList[i].GetChargeLevelRate(chargeMode);
                }
            }
            if (chargeParamUpInfos != null)
            {
                for (int i = 0; i < chargeParamUpInfos.Count; ++i)
                {
                    if (chargeParamUpInfos[i].chargeMode <= chargeMode)
                    {
                        chargeUp += chargeParamUpInfos[i].GetParamUpRate(Refer.PassiveSkillParameterUpCategory.AddAttackSkillBuff);
                    }
                }
            }

            if (SkillDamageUpDashTime != null)
            {
                SkillDamageUpDashTime.OnActionSkillStart();
            }

            // chargeDamageUpRate is added once whenever a charge is held.
            if (chargeMode != -1)
                chargeUp += chargeDamageUpRate;
        }

        // ダメージあがるやつ
        {
            CharacterStatusSkillAtkUpTimes buff = GetStatus(Refer.Status.SkillAtkUpTimes) as CharacterStatusSkillAtkUpTimes;
            if (buff != null)
            {
                buff.OnActionSkillStart();
            }
        }

        // 「集中Lv2」
        bool isMentalConcentrationLv2 = false;
        float mentalConcentrationAtkUp = 0f;
        CharacterStatusMentalConcentration mc = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
        // Several statuses below force chargeMode to Charge0 and set isMentalConcentrationLv2;
        // that flag later forces chargeMode to Charge2 after the sound is chosen, so the
        // intermediate value only picks the sound.
        if (mc != null && mc.RealStatausId == (int)Refer.Status.MentalConcentrationLv2)
        {
            mentalConcentrationAtkUp = mc.GetActionSkillUpRate();
            chargeMode = (int)Refer.ChargeMode.Charge0;
            isMentalConcentrationLv2 = true;
            mc.OnActionSkillStart();
        }

        // メンタルユーセージ 追加ダメージ
        float addDamageForMentalUpsage = 0f;
        {
            CharacterStatusMentalUpsage buff = GetStatus(Refer.Status.MentalUpsage) as CharacterStatusMentalUpsage;
            if (buff != null)
            {
                addDamageForMentalUpsage = buff.GetMentalUpsageActionSkillUpRate();
                chargeMode = (int)Refer.ChargeMode.Charge0;
                isMentalConcentrationLv2 = true;
                buff.OnActionSkillStart();
            }
        }

        // 「まずは撃つ一枚」used by バーストコンボ(Charge)
        float burstComboCharge = 0f;
        // Burst combo charge adds its rate and is told the skill started.
        CharacterStatus burstComboChargeStatus = GetStatus(Refer.Status.BurstComboCharge);
        if (burstComboChargeStatus != null)
        {
            burstComboCharge += burstComboChargeStatus.GetRate();
            burstComboChargeStatus.OnActionSkillStart();
        }

        //「ラウンドディフューザー　火」used by フレイムディロウザー
        {
            // The three diffuser statuses are only notified with the skill id and add nothing to
            // the rate here.
            CharacterStatus buff = GetStatus(Refer.Status.FlameDiffuser);
            if (buff != null)
            {
                buff.OnActionSkillStart(actionSkillId);
            }
        }
        //「ラウンドディフューザー　闇」used by カウンター・ディロウザー
        {
            CharacterStatus buff = GetStatus(Refer.Status.CounterDiffuser);
            if (buff != null)
            {
                buff.OnActionSkillStart(actionSkillId);
            }
        }
        //「ラウンドディフューザー　歌」used by ソングディロウザー
        {
            CharacterStatus buff = GetStatus(Refer.Status.SongDiffuser);
            if (buff != null)
            {
                buff.OnActionSkillStart(actionSkillId);
            }
        }

        // アクションスキル威力アップ
        float shieldLevelBuffActionSkillUpRatio = 0f;
        {
            CharacterStatusShieldLevelBuff buff = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
            if (buff != null)
            {
                shieldLevelBuffActionSkillUpRatio += buff.GetActionSkillUpRatio();
                // The boost parameter adds its ratio only when hasShieldLevelBuffBoost is set.
                if (hasShieldLevelBuffBoost)
                {
                    shieldLevelBuffActionSkillUpRatio += shieldLevelBuffBoostParam.actionSkillUpRatio;
                }
                chargeMode = (int)Refer.ChargeMode.Charge0;
                isMentalConcentrationLv2 = true;
                buff.OnActionSkillStart();
            }
        }

        // ダブルソードの追撃成功後アクションスキル威力アップ
        float doubleSwordPursuitSuccessUp = 0f;
        {
            CharacterStatusDoubleSwordPursuitSuccessBuff buff = GetStatus(Refer.Status.DoubleSwordPursuitSuccessBuff) as CharacterStatusDoubleSwordPursuitSuccessBuff;
            if (buff != null)
            {
                doubleSwordPursuitSuccessUp += buff.GetActionSkillUpRatio();
                chargeMode = (int)Refer.ChargeMode.Charge0;
                isMentalConcentrationLv2 = true;
                buff.OnActionSkillStart();
            }
        }

        // 「忌憚なき真実」
        mc = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
        // The status is fetched again because this check looks for a different real status id;
        // FrankTruth adds its rate to mentalConcentrationAtkUp, sets Charge1 and registers a
        // finish callback.
        if (mc != null && mc.RealStatausId == Refer.StatusId.FrankTruth)
        {
            mentalConcentrationAtkUp += mc.GetActionSkillUpRate();
            mc.OnActionSkillStart();

            chargeMode = (int)Refer.ChargeMode.Charge1;
            isMentalConcentrationLv2 = true;
            mc.SetActionSkillFinishCallback(MentalConcentrationLv2FinishCallBack);
        }

        // アクションスキル攻撃力総上昇(終了後反映)
        float sumUpRate = chargeUp + mentalConcentrationAtkUp + 
            addDamageForMentalUpsage + 
            burstComboCharge + 
            shieldLevelBuffActionSkillUpRatio +
            doubleSwordPursuitSuccessUp;

        // ボイス
        {
            // An action skill with no charge that is not a baton touch skill plays the skill
            // cut-in sound and effect; otherwise a charge sound plays only when the rate summed so
            // far is positive, before the dash-time, temporary and SP-based rates are added, with
            // Charge3 and Full sharing one sound.
            if (ActionSkillTable.Datas[actionSkillId].IsActionSkill())
            {
                // アクションスキル
                if (chargeMode == (int)Refer.ChargeMode.NONE && !ActionSkillTable.Datas[actionSkillId].IsBatonTouchSkill())
                {
                    Singleton<SoundManager>.I.Play(SoundManager.SE.skill_cam);
                    PlayEffect(EffectManager.Effect.SkillCam, name, Vector3.zero);
                }
                else if (0 < sumUpRate)
                {
                    switch (chargeMode)
                    {
                        case (int)Refer.ChargeMode.Charge0:
                            Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo1);
                            break;
                        case (int)Refer.ChargeMode.Charge1:
                            Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo2);
                            break;
                        case (int)Refer.ChargeMode.Charge2:
                            Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo3);
                            break;
                        case (int)Refer.ChargeMode.Charge3:
                            Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo4);
                            break;
                        case (int)Refer.ChargeMode.Full:
                            Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo4);
                            break;
                    }
                }
            }
        }

        //チャージエフェクト削除
        if (EnableKeepCharge)
        {
            // With EnableKeepCharge the held charge effect is removed once the skill starts.
            if (m_ChargeEffect != null)
            {
                Singleton<EffectManager>.I.Destroy(m_ChargeEffect);
                m_ChargeEffect = null;
            }
        }

        // アクションスキル消費によるAT
        float actUpRateByNeedSp = 0f;
        // Each SP-based param reads either UsedSpBySkill or the SP just spent, depending on
        // isReferenceFinUsedSp.
        for (int i = 0; i < actUpByNeedSpParams.Count; ++i)
        {
            if (actUpByNeedSpParams[i].isReferenceFinUsedSp)
            {
                actUpRateByNeedSp += GetActUpRateByNeedSp(UsedSpBySkill, actUpByNeedSpParams[i]);
            }
            else
            {
                actUpRateByNeedSp += GetActUpRateByNeedSp(useSP, actUpByNeedSpParams[i]);
            }
        }

        // 鎧の湾曲
        if (SkillDamageUpDashTime != null)
        {
            // The dash-time rate is read after OnActionSkillStart was called on it above.
            sumUpRate += SkillDamageUpDashTime.GetRate();
        }

        // アクションスキル威力UPはここで反映
        sumUpRate += actionUpRateTmp + actUpRateByNeedSp;

        // Any of the forcing statuses leaves chargeMode at Charge2 for the action state that Skill
        // creates.
        if (isMentalConcentrationLv2)
        {
            chargeMode = (int)Refer.ChargeMode.Charge2;
        }

        // アクションスキルでなければ、威力上昇なし
        if (!ActionSkillTable.Datas[actionSkillId].IsActionSkill())
        {
            // Skills that are not action skills get no rate increase, whatever was summed.
            sumUpRate = 0f;
        }

        CharacterStateAction s = Skill(
            actionSkillId,
            playSkillParam.skillType,
            actionUpRate,
            sumUpRate,
            skillVoice: playSkillParam.skillVoice,
            isSync: playSkillParam.isSync);

        // ソウルスキルの発動を通知
        IsSkillPlaying = true;

        // 環境光の色を変更する
        isChangeAmbientColor = true;

        return (null != s);
    }

    public float GetActUpRateByNeedSp(int _neededSp, PassiveSkill.ActUpByNeedSp _actUpByNeedSp)
    {
        // SP times the per-SP rate, capped at rateMax; 3 SP at 0.1 gives 0.3, and with rateMax
        // 0.25 the result is 0.25.
        float upRate = _neededSp * _actUpByNeedSp.rate;
        return (upRate < _actUpByNeedSp.rateMax) ? upRate : _actUpByNeedSp.rateMax;
    }

    public int UseActionSkillSp(int actionSkillId, bool isSync, bool isForcePlaySkill)
    {
        //AT武器のアクションスキル発動時、必要なSPを減らす	
        int useSp = GetNeedSPforActionSkill(actionSkillId);

        //スキル使用前のSPを保存
        if (!isForcePlaySkill)
        {
            // A forced play keeps the earlier spBeforeSkill.
            spBeforeSkill = Sp;
        }

        // G00-02 実装用 ソウル追加
        if (unit.Card.cardId == 10180530 || unit.Card.cardId == 10180520)
        {
            // For the two listed card ids an active SpMax status makes the skill free: 0 is
            // returned before any SP is taken or counted; otherwise spBeforeSkill is refreshed
            // even on forced plays.
            CharacterStatusSpMax maxUp = GetStatus(Refer.Status.SpMax) as CharacterStatusSpMax;
            if (maxUp != null)
            {
                return 0;
            }
            // ソウル最大時にアクションスキル使用でソウルが+4後に-5ではなく、+3後に-5にする為に+4後に一用変数に保存しておく

            spBeforeSkill = Sp;
        }

        // SP is deducted, the result kept in spAfterSkill and the use counter raised.
        AddSp(-useSp);
        spAfterSkill = Sp;
        ++UseActionSkillSpCount;

        if (CoopManager.IsSynchronize)
        {
            if (isSync)
            {
                Coop_Model_Sp broadData = new Coop_Model_Sp(-useSp);
                broadData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                // Only the original copy sends the SP change, so non-original copies never send
                // it.
                if (IsOriginal)
                {
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(broadData, false, null);
                }
            }
        }

        return useSp;
    }

    public CharacterStateAction Skill(int skillId, CharacterStateAction.SKILL_TYPE skillType, float upRate = 0f, float upRateToTheEnd = 0f, bool isNoDamage = false, bool skillVoice = true, bool isSync = true)
    {
        //	設定されていないスキルを呼んだ！！！
        if (!IsValidSkill(skillId))
        {
            // Returns null for a skill that is not valid for this player, leaving state untouched.
            // Otherwise the new PlayerStateAction takes chargeMode and spBeforeSkill from the
            // fields as they are now, so callers set them first.
            return null;
        }

        PlayerStateAction s = new PlayerStateAction(this);

        s.Setup(skillId);       //	スキルとしてセットアップする -> 状態を変更する
        s.SkillType = skillType;
        s.ActionUpRate = upRate;
        s.ActionUpRateToTheEnd = upRateToTheEnd;
        s.IsNoDamage = isNoDamage;
        s.ActionChargeMode = chargeMode;
        s.SpBeforeSkill = spBeforeSkill;
        s.PlaySkillVoice = skillVoice;
        // The state is an absolute play only when the skill's special attack index is
        // StyleAbsolute.
        s.IsAbsolutePlay = GetSpecialAttackSkillIndex(skillId) == (int)Refer.SkillSpecialAttackIndex.StyleAbsolute;
        s.FunnelAttackEnable = true;
        this.StateContext.SetState(s, isSync);

        // Rods and bows keep IsFirstAttack; every other weapon type clears it.
        switch (EquipWeapon.type)
        {
            case Refer.WeaponType.Rod:
            case Refer.WeaponType.Bow:
                break;
            default:
                IsFirstAttack = false;
                break;
        }

        return s;
    }

    public override CharacterStateAction Skill(int skillId)
    {
        // Same as calling the overload with isNoDamage false.
        return Skill(skillId, false);
    }

    public override CharacterStateAction Skill(int skillId, bool isNoDamage)
    {
        if (isCarrying())
        {
            RemoveCarrying();
        }
        if (IsCarryingStyleChange() && !IsCarryingStyleChangeSkill(skillId))
        {
            RemoveCarryingStyleChange();
        }
        // This path spends SP itself instead of going through UseActionSkillSp, so it leaves
        // spAfterSkill and the use counter as they were.
        int useSP = GetNeedSPforActionSkill(skillId);

        if (IsChangingChanger() &&
            ActionSkillTable.Datas.ContainsKey(skillId) &&
            0 < InGameUtility.GetUseNeedSp(skillId, this))
        {
            // While a changer is active and the skill costs SP, the cost is raised to at least the
            // card's minimum normal attack cost; a cost of 2 with a minimum of 3 becomes 3.
            useSP = Mathf.Max(useSP, unit.Card.GetDefaultDataNormalAttackSPCostMin(CurrentWeaponSubType));
        }

        // Zero or negative cost skips spending and leaves spBeforeSkill unchanged.
        if (0 < useSP)
        {
            spBeforeSkill = Sp;
            AddSp(-useSP);	// ソウル消費
            if (CoopManager.IsSynchronize)
            {
                Coop_Model_Sp broadData = new Coop_Model_Sp(-useSP);
                broadData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                if (IsOriginal)
                {
                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(broadData, false, null);
                }
            }
        }

        return Skill(skillId, CharacterStateAction.SKILL_TYPE.NONE, isNoDamage: isNoDamage);
    }

    public float GetWeaponDefaultRadius()
    {
        // Starts at 4 and keeps it when nothing below applies, including when no weapon is
        // equipped.
        float radius = 4f;

        if (EquipWeapon != null)
        {
            CardModel.Param.DefaultData defaultData = null;

            if (unit != null && unit.Card != null)
            {
                defaultData = unit.Card.GetDefaultData(CurrentWeaponSubType);
                if (defaultData != null)
                {
                    // The card's default data for the current weapon subtype wins when present.
                    radius = defaultData.sensorRadius;
                }
            }

            if (defaultData == null)
            {
                // 武器毎に分岐したい場合はここに挿入
                int weaponArrayIndex = (int)EquipWeapon.type - 1;
                // Otherwise the global list is indexed by weapon type minus one; past the end of
                // the list, bows and rods fall back to 6 and other types keep 4.
                if (Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius.Count > weaponArrayIndex)
                {
                    radius = Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius[weaponArrayIndex];
                }
                else
                {
                    switch (EquipWeapon.type)
                    {
                        case Refer.WeaponType.Bow:
                        case Refer.WeaponType.Rod:
                            radius = 6f;
                            break;
                    }
                }
            }
        }

        return radius;
    }

    // 索敵半径
    public override float GetSensorRadius()
    {
        // ステージワールドオブジェクトの場合は個別の値を返す
        if (this.stageEnemyData != null)
        {
            // Stage world objects with enemy data use their own range and skip every multiplier
            // below.
            return this.stageEnemyData.param.range;
        }

        // 武器による基準値
        float radius = GetWeaponDefaultRadius();

        // 倍率
        float mag = 1f;

        if (EquipWeapon != null)
        {
            // チャージ状態
            int currentChargeMode = -1;
            bool isActionSkill = false;
            // During a PlayerStateAction the charge mode stored in that state is used; otherwise
            // the chargeMode field is.
            if (this.StateContext.CurrentState != null && this.StateContext.CurrentState is PlayerStateAction)
            {
                PlayerStateAction css = this.StateContext.CurrentState as PlayerStateAction;
                currentChargeMode = css.ActionChargeMode;
                isActionSkill = IsActionSkill(css.SkillId);    //	アクションスキル判定
            }
            else
            {
                currentChargeMode = chargeMode;
            }

            // アクションスキル
            if (isActionSkill)
            {
                // 武器別の倍率
                int weaponArrayIndex = (int)EquipWeapon.type - 1;
                // Action skills use the action range boost table for this weapon and charge mode,
                // plus each charge-up info's action sensor rate at or below that mode; when the
                // table lacks the entry or there is no charge, mag stays 1.
                if (Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost.Count > weaponArrayIndex &&
                    currentChargeMode != -1 &&
                    Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponArrayIndex].boost.Count > currentChargeMode)
                {
                    mag = Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponArrayIndex].boost[currentChargeMode];

                    // 「チャージ威力上昇: 索敵範囲拡大」
                    if (chargeUpInfos != null)
                    {
                        foreach (var info in chargeUpInfos)
                        {
                            if (info.chargeMode <= currentChargeMode)
                            {
                                mag += info.actionSencerUpRate;
                            }
                        }
                    }
                }
            }
            // 通常攻撃/バーストアタック
            else
            {
                // 武器別の倍率
                int weaponArrayIndex = (int)EquipWeapon.type - 1;
                if (Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost.Count > weaponArrayIndex &&
                    currentChargeMode != -1 &&
                    Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponArrayIndex].boost.Count > currentChargeMode)
                {
                    bool bIgnoreChargeRangeBoost = false;
                    // The loop body is empty: the increment ORs in each special action's flag and
                    // the loop stops after the first that asks to ignore the boost, so with flags
                    // false, true, false only the first two are asked.
                    for (int i = 0; i < specialActions.Count && !bIgnoreChargeRangeBoost; bIgnoreChargeRangeBoost |= specialActions[i].IsIgnoreChargeRangeBoost(), i++)
                    {
                    }
                    if (!bIgnoreChargeRangeBoost)
                    {
                        // When ignored, mag stays 1, but the charge-up sensor rates below are
                        // still added.
                        mag = Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponArrayIndex].boost[currentChargeMode];
                    }

                    // 「チャージ威力上昇: 索敵範囲拡大」
                    if (chargeUpInfos != null)
                    {
                        foreach (var info in chargeUpInfos)
                        {
                            if (info.chargeMode <= currentChargeMode)
                            {
                                mag += info.sencerUpRate;
                            }
                        }
                    }
                }
            }
        }

        // An AI controller can scale the radius by its sensorAreaUpRate; zero or less keeps the
        // rate at 1.
        float npcRate = 1.0f;

        if (Singleton<InGameManager>.IsValid() && this.unit != null && this.unit.Card != null)
        {
            if (this.controller is PlayableAIController)
            {
                PlayableAIController ctrl = this.controller as PlayableAIController;
                if (ctrl != null && 0 < ctrl.CurrentAIInfo.sensorAreaUpRate)
                {
                    npcRate = ctrl.CurrentAIInfo.sensorAreaUpRate;
                }
            }
            else if (this.controller is FriendAIController && FriendAIController.friendAIInfo.sensorAreaUpRate > 0)
            {
                npcRate = FriendAIController.friendAIInfo.sensorAreaUpRate;
            }
        }

        // GetSensorRadiusSkilled scales the radius by 1 + sensorUpRate and adds three flat values,
        // so 4 with rate 0.5 and flats summing to 1 gives 7; mag and npcRate then multiply, so mag
        // 1.2 and npcRate 1 give 8.4.
        return GetSensorRadiusSkilled(radius) * mag * npcRate;
    }

    // スキルの作用を考慮した索敵半径
    // 標的索敵や範囲表示など
    public float GetSensorRadiusSkilled(float radius)
    {
        // 索敵範囲UP + 定数
        return (1f + sensorUpRate) * radius + sensorUpValue + sensorUpValueForAction + sensorUpValueForStatus;
    }

    // シールド防御の倍率を取得
    private float GetShieldUpRate()
    {
        // Adds one to shieldUpRate, so 0.2 gives a multiplier of 1.2 and zero leaves shield
        // defense unchanged.
        return 1.0f + shieldUpRate;
    }
}
