/*
 * Gathers a player's passive-skill stat bonuses, runs its lifecycle hooks, and sets up its weapon,
 * lock-on target object and shadows. Several passive checks read the party from one of three
 * sources: in 2-player coop, the local deck or the buddy's units, depending on who owns this unit;
 * in 4-player coop, the applied room slots; otherwise, the local hand plus the helper. Those
 * checks add their results into shared rate and value accumulators. Start fixes the special-attack
 * time windows, shadows, shield, controller and weapon renderers, then raises OnStart.
 * CreateTargetObject must run before LockonAttack, UpdateTargetObject or LockonAttackFinish,
 * because they use m_targetRoot without checking it for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// Creates the list on the first call, so hpspRegenerationEx stays null for players that never
    /// get such an entry. Each call appends one entry built from the regen data and the bHp flag as
    /// passed.
    /// </summary>
    private void AddHpSpRegenEx(PassiveSkill.HpSpRegenEx regen, bool bHp)
    {
        if (this.hpspRegenerationEx == null)
        {
            this.hpspRegenerationEx = new List<Player.HpSpRegenEx>();
        }
        this.hpspRegenerationEx.Add(new Player.HpSpRegenEx(regen, bHp));
    }

    /// <summary>
    /// Merges one buff entry into a container passed by ref. The container is created and
    /// initialised with this player and playEffectId only on the first non-null entry, so later
    /// calls keep the first effect id. A null entry leaves the ref as it was, which may still be
    /// null.
    /// </summary>
    private void SetupPassiveSkillBuffParam(PassiveSkillBuffParam.BuffParam inBufffParam, ref PassiveSkillBuffParam outPassiveSkillBuffParam, int playEffectId)
    {
        if (inBufffParam == null)
        {
            return;
        }
        if (outPassiveSkillBuffParam == null)
        {
            outPassiveSkillBuffParam = new PassiveSkillBuffParam();
            outPassiveSkillBuffParam.Init(this, playEffectId);
        }
        outPassiveSkillBuffParam.AddBuffParam(inBufffParam);
    }

    /// <summary>
    /// Counts the party units whose card is of the given tribe, taking the party from the mode
    /// checks below. A unit counts once, however many traits it has.
    /// </summary>
    private int CountOfCharacterType(int CharacterType)
    {
        int tribeCount = 0;
        // Ownership is decided by whether this unit's card ucId appears among the local
        // stockCards. If it does, the local hand is counted; if not, the buddy's units are
        // counted.
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
        {
            bool isMyUnit = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where((CardModel.Param c) => c.ucId == this.unit.Card.ucId).Count<CardModel.Param>() > 0;
            if (isMyUnit)
            {
                using (List<UnitModel.Param>.Enumerator enumerator = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        UnitModel.Param handUnit = enumerator.Current;
                        if (handUnit.Card.IsTribe(CharacterType))
                        {
                            tribeCount++;
                        }
                    }
                    // Returning inside the using block still disposes the enumerator, and the
                    // buddy branch is skipped.
                    return tribeCount;
                }
            }
            // Until buddy info exists, the buddy side counts as having no matching units, so the
            // result is 0.
            if (Singleton<CoopManager>.I.buddyInfo == null)
            {
                return tribeCount;
            }
            foreach (UnitModel.Param buddyUnit in Singleton<CoopManager>.I.buddyInfo.UnitParams)
            {
                if (buddyUnit.Card.IsTribe(CharacterType))
                {
                    tribeCount++;
                }
            }
        }
        else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
        {
            // Only the four room slots are scanned here. An APPLIED slot counts once when it has
            // both client info and a unit param; the local deck and helper are not used in this
            // mode.
            for (int j = 0; j < 4; j++)
            {
                if (Singleton<CoopManager>.I.SlotList[j].status == RoomModel.SlotInfo.Status.APPLIED)
                {
                    CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[j].clientInfo;
                    if (clientInfo != null)
                    {
                        UnitModel.Param unitParam = clientInfo.UnitParam;
                        if (unitParam != null)
                        {
                            if (unitParam.Card.IsTribe(CharacterType))
                            {
                                tribeCount++;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Solo count covers the hand plus the helper. For example, a hand of three with two
            // matching units and a matching helper gives 3.
            using (List<UnitModel.Param>.Enumerator enumerator = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    UnitModel.Param handUnit = enumerator.Current;
                    if (handUnit.Card.IsTribe(CharacterType))
                    {
                        tribeCount++;
                    }
                }
            }
            UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
            if (helper != null && helper.Card.IsTribe(CharacterType))
            {
                tribeCount++;
            }
        }
        return tribeCount;
    }

    /// <summary>
    /// Applies the lone-wolf bonus only when the skill has one and this unit's side of the party
    /// holds exactly one unit.
    /// </summary>
    private void AddLoneWolfUp(PassiveSkill ps)
    {
        if (!ps.HasLoneWolfUp)
        {
            return;
        }
        bool isAlone = false;
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
        {
            bool isMyUnit = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where((CardModel.Param c) => c.ucId == this.unit.Card.ucId).Count<CardModel.Param>() > 0;
            if (isMyUnit)
            {
                // This unit is alone when the local hand holds exactly one unit.
                isAlone = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1);
            }
            else
            {
                // For the buddy's unit, missing buddy info means no bonus; otherwise the buddy
                // must field exactly one unit.
                isAlone = (Singleton<CoopManager>.I.buddyInfo != null && Singleton<CoopManager>.I.buddyInfo.UnitParams.Length == 1);
            }
        }
        else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
        {
            // Counts the slots that hold a unit. Exactly one such slot means alone, whichever slot
            // belongs to this player.
            int appliedCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (Singleton<CoopManager>.I.SlotList[i].status == RoomModel.SlotInfo.Status.APPLIED)
                {
                    CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                    if (clientInfo != null)
                    {
                        UnitModel.Param unitParam = clientInfo.UnitParam;
                        if (unitParam != null)
                        {
                            appliedCount++;
                        }
                    }
                }
            }
            isAlone = (appliedCount == 1);
        }
        else
        {
            // In solo play, the bonus needs this unit's UcId to be in the hand and the hand to
            // hold exactly one unit. Unlike CountOfCharacterType, the helper is not counted here.
            bool isNotInHand = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count((UnitModel.Param x) => x.UcId == this.unit.Card.UcId) == 0;
            if (!isNotInHand)
            {
                isAlone = (Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count == 1);
            }
        }
        if (!isAlone)
        {
            return;
        }
        // ValueType 0 adds flat values; 1 adds percentages as fractions, so LoneWolfUpAtk 20 adds
        // 0.2 to atkUpRate. Any other ValueType adds nothing.
        switch (ps.ValueType)
        {
            case 0:
                this.hpUpValue += ps.LoneWolfUpHp;
                this.spUpValue += ps.LoneWolfUpSp;
                this.atkUpValue += ps.LoneWolfUpAtk;
                this.defUpValue += ps.LoneWolfUpDef;
                this.hitUpValue += ps.LoneWolfUpHit;
                break;
            case 1:
                this.hpUpRate += ps.LoneWolfUpHp / 100f;
                this.spUpRate += ps.LoneWolfUpSp / 100f;
                this.atkUpRate += ps.LoneWolfUpAtk / 100f;
                this.defUpRate += ps.LoneWolfUpDef / 100f;
                this.hitUpRate += ps.LoneWolfUpHit / 100f;
                break;
        }
    }

    /// <summary>
    /// Adds each field of the parameter block onto its accumulator. The sums are plain additions,
    /// so applying the same block twice doubles its effect. CriticalDamageUpRate feeds both the
    /// normal and the action critical rates.
    /// </summary>
    private void AddPassiveSkillParameterUp(PassiveSkillParameterUpBase param)
    {
        this.atkUpRate += param.AtkRate;
        this.defUpRate += param.DefRate;
        this.hitUpRate += param.HitRate;
        this.AttackSpeedRate += param.AtkSpdRate;
        this.AddSpeedRate += param.SpdRate;
        this.damageTakenOffRate += param.DmgCutRate;
        this.SpCostReductionRate += param.SpOffRate;
        this.AddActionSkillBuffRate += param.AddActSkillRate;
        this.AtkNormDamageUpRate += param.AtkNormDamage;
        // Walks the length of passiveElementUpRate, so param.ElementUpRate must be at least that
        // long.
        for (int i = 0; i < this.passiveElementUpRate.Length; i++)
        {
            this.passiveElementUpRate[i] += param.ElementUpRate[i];
        }
        this.sensorUpValue += param.SensorRadiusUp;
        this.reduceChargeTimeRate += param.ReduceChargeTimeRate;
        this.criticalNormalDamageUpRate += param.CriticalDamageUpRate;
        this.criticalActionDamageUpRate += param.CriticalDamageUpRate;
        this.damageHpDinamicallyAbsorptionRate += param.AbsorptionRate;
        this.damageHpDinamicallyAbsorptionRateAS += param.AbsorptionRateAS;
        this.damageHpDinamicallyAbsorptionRateNormal += param.AbsorptionRateNormal;
    }

    /// <summary>
    /// Returns true as soon as any party unit's weapon type, cast to int, is in targets. The party
    /// is chosen by the same three modes as CountOfCharacterType; an empty targets list always
    /// gives false.
    /// </summary>
    private bool checkTargetJobExist(List<int> targets)
    {
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
        {
            // Ownership is found by ucId against the local stockCards, stopping at the first
            // match.
            bool isMyUnit = false;
            for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.stockCards.Count; i++)
            {
                CardModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockCards[i];
                if (this.unit.Card.ucId == param.ucId)
                {
                    isMyUnit = true;
                    break;
                }
            }
            if (isMyUnit)
            {
                for (int j = 0; j < Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count; j++)
                {
                    UnitModel.Param handUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[j];
                    if (targets.Contains((int)handUnit.Card.WeaponType))
                    {
                        return true;
                    }
                }
            }
            else if (Singleton<CoopManager>.I.buddyInfo != null)
            {
                // Reached only for a unit not owned locally, once buddy info exists; with no buddy
                // info the result is false.
                for (int k = 0; k < Singleton<CoopManager>.I.buddyInfo.UnitParams.Length; k++)
                {
                    UnitModel.Param buddyUnit = Singleton<CoopManager>.I.buddyInfo.UnitParams[k];
                    if (targets.Contains((int)buddyUnit.Card.WeaponType))
                    {
                        return true;
                    }
                }
            }
        }
        else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
        {
            // Only APPLIED slots that have both client info and a unit param are checked.
            for (int l = 0; l < 4; l++)
            {
                if (Singleton<CoopManager>.I.SlotList[l].status == RoomModel.SlotInfo.Status.APPLIED)
                {
                    CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[l].clientInfo;
                    if (clientInfo != null)
                    {
                        UnitModel.Param unitParam = clientInfo.UnitParam;
                        if (unitParam != null)
                        {
                            if (targets.Contains((int)unitParam.Card.WeaponType))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // In solo play the helper's weapon type is checked as well as the hand's.
            for (int m = 0; m < Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count; m++)
            {
                UnitModel.Param handUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[m];
                if (targets.Contains((int)handUnit.Card.WeaponType))
                {
                    return true;
                }
            }
            UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
            if (helper != null && targets.Contains((int)helper.Card.WeaponType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A card_id of zero or less returns false without asking the skill.
    /// </summary>
    private bool isEnableParameterUpWithCharaCardId(PassiveSkill ps, int card_id)
    {
        return card_id > 0 && ps.IsParameterUpWithCharaID(card_id);
    }

    /// <summary>
    /// The mental-up attack/hit count is reset before the base class clears abnormal statuses.
    /// </summary>
    public override void RecoverAllAbnormalStatus()
    {
        this.ResetMentalUpsageAtkHitCount();
        base.RecoverAllAbnormalStatus();
    }

    /// <summary>
    /// The base bar is built first; level display is then switched on with the card's level.
    /// </summary>
    public override void SetupHpBar()
    {
        base.SetupHpBar();
        this.hpBar.SetupLevel(true, this.unit.Card.level);
    }

    /// <summary>
    /// No name plate is made without a UI manager or for a ghost. The plate is created from a
    /// resource prefab, linked to this player, parented under hpBarParentPanel at unit scale, and
    /// given the passed name.
    /// </summary>
    public void SetupName(string name)
    {
        if (!Singleton<UIManager>.IsValid())
        {
            return;
        }
        if (this.IsGhost)
        {
            return;
        }
        this.nameOverhead = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Name")) as GameObject).GetComponent<UI_Name>();
        this.nameOverhead.parent = this;
        this.nameOverhead.transform.parent = this.hpBarParentPanel.transform;
        this.nameOverhead.transform.localScale = Vector3.one;
        this.nameOverhead.nameLabel.text = name;
    }

    /// <summary>
    /// Rebuilds the sensor area and re-enables the SP overflow and weapon parts. For a sword-guard
    /// shield that is broken, the disable effect is recreated, pairing with OnDisable, which
    /// destroys it.
    /// </summary>
    private void OnEnable()
    {
        this.SetupSensorArea();
        if (this.m_spOverflowParam != null)
        {
            this.m_spOverflowParam.OnEnable();
        }
        if (this.EquipWeapon != null)
        {
            this.EquipWeapon.OnEnable();
        }
        if (this.m_shieldType == Player.ShieldType.SWORD_GUARD)
        {
            if (this.IsShieldBreak)
            {
                this.CreateShieldDisableEffect();
            }
        }
    }

    /// <summary>
    /// Own parts are switched off first and base.OnDisable runs last. The sword-guard effect is
    /// destroyed whether or not the shield is broken.
    /// </summary>
    protected override void OnDisable()
    {
        if (this.m_spOverflowParam != null)
        {
            this.m_spOverflowParam.OnDisable();
        }
        if (this.EquipWeapon != null)
        {
            this.EquipWeapon.OnDisable();
        }
        if (this.m_shieldType == Player.ShieldType.SWORD_GUARD)
        {
            this.DestroyShieldDisableEffect();
        }
        base.OnDisable();
    }

    /// <summary>
    /// The start-up skill and the quest-start helper monster summon happen only on the first stage.
    /// The same-enemy chain is cleared on every stage entry.
    /// </summary>
    public override void StageIn(bool isFirstStage)
    {
        base.StageIn(isFirstStage);
        if (isFirstStage)
        {
            this.PlayStartUpSkill();
            Singleton<InGameManager>.I.SummonHelperMonsterOnQuestStart(this);
        }
        this.sameEnemyChain.Clear();
    }

    public override void StartUp()
    {
        // The start-up buff fires before the coop resonance effect and sound, and base.StartUp
        // runs last.
        if (this.OnStartUpBuff != null)
        {
            this.OnStartUpBuff.OnBuffStart(true, false);
        }
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.HasCoopResonance() && this.unit != null && this.unit.Card != null)
        {
            int coopResonanceEffect = Singleton<CoopManager>.I.GetCoopResonanceEffect(this.unit.Card.cId);
            // An effect id above zero means there is an effect to show. It is attached to
            // statusTransform at the local origin with unit scale and does not follow rotation.
            if (coopResonanceEffect > 0 && Singleton<EffectManager>.IsValid())
            {
                EffectController effectController = Singleton<EffectManager>.I.Create(coopResonanceEffect, this.statusTransform);
                effectController.Parent = this.statusTransform;
                effectController.LocalPosition = Vector3.zero;
                effectController.LocalScale = Vector3.one;
                effectController.isDependRotation = false;
            }
            string coopResonanceSE = Singleton<CoopManager>.I.GetCoopResonanceSE(this.unit.Card.cId);
            if (!string.IsNullOrEmpty(coopResonanceSE))
            {
                Singleton<SoundManager>.I.PlaySplitSE(coopResonanceSE, false, 0f, false, false, -1f);
            }
        }
        base.StartUp();
    }

    protected override void Start()
    {
        if (this.optionNode != null)
        {
            this.optionNode.gameObject.SetActive(true);
        }
        // Prefers the combined skinned mesh and registers its renderer with the model renderer
        // unit. If that is missing it falls back to "body", which is not registered.
        this.humanTransform = this.SearchTransform("CombinedSkinnedMesh", false);
        if (this.humanTransform == null)
        {
            this.humanTransform = this.SearchTransform("body", false);
        }
        else
        {
            this.m_ModelRendererUnit.InsertMesh(this.humanTransform.GetComponent<SkinnedMeshRenderer>());
        }
        base.Start();
        if (this.unit != null && this.unit.Card != null)
        {
            CardModel.Param.ExtendData extendData = this.GetExtendData();
            // When the card's extend data has any charge-time entries, each special-action window
            // is read through SetupSpecialAttackExtendData. Otherwise each window takes the card
            // default for a fixed index and the current weapon subtype.
            if (extendData != null && 0 < extendData.attack.chargeTime.Count)
            {
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.Counter, ref this.justTouchAttackLimit);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.JustAttack, ref this.justTouchPursuitLimit);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.MovePursuit1, ref this.movePursuitLimit[0]);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.MovePursuit2, ref this.movePursuitLimit[1]);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.MovePursuit3, ref this.movePursuitLimit[2]);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.MovePursuit4, ref this.movePursuitLimit[3]);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.MovePursuit5, ref this.movePursuitLimit[4]);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.MovePursuit6, ref this.movePursuitLimit[5]);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.CounterPursuit1, ref this.counterPursuitLimit[0]);
                this.SetupSpecialAttackExtendData(Refer.SpecialActionType.CounterPursuit2, ref this.counterPursuitLimit[1]);
            }
            else
            {
                this.justTouchAttackLimit = this.unit.Card.GetDefaultDataSpecialAttackTime(0, this.CurrentWeaponSubType);
                this.justTouchPursuitLimit = this.unit.Card.GetDefaultDataSpecialAttackTime(7, this.CurrentWeaponSubType);
                this.movePursuitLimit[0] = this.unit.Card.GetDefaultDataSpecialAttackTime(13, this.CurrentWeaponSubType);
                this.movePursuitLimit[1] = this.unit.Card.GetDefaultDataSpecialAttackTime(14, this.CurrentWeaponSubType);
                this.movePursuitLimit[2] = this.unit.Card.GetDefaultDataSpecialAttackTime(15, this.CurrentWeaponSubType);
                this.movePursuitLimit[3] = this.unit.Card.GetDefaultDataSpecialAttackTime(28, this.CurrentWeaponSubType);
                this.movePursuitLimit[4] = this.unit.Card.GetDefaultDataSpecialAttackTime(29, this.CurrentWeaponSubType);
                this.movePursuitLimit[5] = this.unit.Card.GetDefaultDataSpecialAttackTime(30, this.CurrentWeaponSubType);
                this.counterPursuitLimit[0] = this.unit.Card.GetDefaultDataSpecialAttackTime(16, this.CurrentWeaponSubType);
                this.counterPursuitLimit[1] = this.unit.Card.GetDefaultDataSpecialAttackTime(17, this.CurrentWeaponSubType);
            }
        }
        // The default is captured before the JustTouchTimeUpRate scaling further down, so it keeps
        // the unscaled value. For example, a limit of 0.5 with a rate of 0.2 becomes 0.6 while the
        // default stays 0.5.
        this.justTouchAttackLimitDefault = this.justTouchAttackLimit;
        if (this.metamorphoseTransform != null && Singleton<GraphicsManager>.I.IsToonRenderesMaterial(this.metamorphoseTransform.renderer.material))
        {
            this.toonRenderers.Add(this.metamorphoseTransform.renderer);
        }
        // When the stage enemy data's stageParam is 5, this player becomes an NPC on team 0,
        // targets id 1, and takes that team's HP bar colour.
        if (this.stageEnemyData != null && this.stageEnemyData.data.stageParam == 5)
        {
            this.TeamID = 0;
            this.TargetId = 1;
            this.IsNPC = true;
            this.hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[this.TeamID];
        }
        // Two specific card-id groups get their own shadow: radius 1.5, or a single root shadow
        // using DefaultWalkSpeed as the radius. Every other card gets radius 0.2. The sub shadows
        // are then set up and the shadow root is hidden.
        if (this.hasShadow)
        {
            bool isShadowSet = false;
            if (this.unit != null && this.unit.Card != null)
            {
                if (this.unit.Card.cardId == 10803530)
                {
                    this.SetupShadow(1.5f, false, false);
                    isShadowSet = true;
                }
                else if (this.unit.Card.cardId == 10203880 || this.unit.Card.cardId == 40203880)
                {
                    this.SetupSimpleShadow(Player.DefaultWalkSpeed, false);
                    isShadowSet = true;
                }
            }
            if (!isShadowSet)
            {
                this.SetupShadow(0.2f, false, false);
            }
            this.SetupShadowSub();
            this.SetShadowRootVisible(false, false);
        }
        this.SetupShieldType();
        this.InitializeShieldParam();
        // Coop play gets a network controller only when no controller has been assigned yet.
        if (Singleton<CoopManager>.I.IsCoop && this.controller == null)
        {
            this.controller = base.gameObject.AddComponent<NetworkController>();
        }
        base.SetupDefaultShader();
        if (this.EquipWeapon != null)
        {
            if (null != this.EquipWeapon.model)
            {
                // Weapon renderers are taken out of toonRenderers so they are not treated with the
                // body. For mesh renderers whose shared material is not toon, any toon instance
                // materials are switched to the default shader, and each instance material gets
                // the default outline colour. Every mesh renderer then goes through CheckShader.
                Renderer[] weaponRenderers = this.EquipWeapon.model.GetComponentsInChildren<Renderer>();
                foreach (Renderer item in weaponRenderers)
                {
                    this.toonRenderers.Remove(item);
                }
                MeshRenderer[] weaponMeshRenderers = this.EquipWeapon.model.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer meshRenderer in weaponMeshRenderers)
                {
                    if (!Singleton<GraphicsManager>.I.IsToonRenderesMaterial(meshRenderer.sharedMaterial))
                    {
                        foreach (Material material in meshRenderer.materials)
                        {
                            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(material))
                            {
                                material.shader = this.GetDefaultShader();
                            }
                            material.SetColor("_OutlineColor", Character.defaultOutlineColor);
                        }
                    }
                    CharacterUtility.CheckShader(meshRenderer);
                }
            }
            // The second weapon model, when present, gets the same renderer treatment as the
            // first.
            if (this.EquipWeapon.model2 != null)
            {
                Renderer[] weaponRenderers = this.EquipWeapon.model2.GetComponentsInChildren<Renderer>();
                foreach (Renderer item in weaponRenderers)
                {
                    this.toonRenderers.Remove(item);
                }
                MeshRenderer[] weaponMeshRenderers = this.EquipWeapon.model2.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer meshRenderer in weaponMeshRenderers)
                {
                    if (!Singleton<GraphicsManager>.I.IsToonRenderesMaterial(meshRenderer.sharedMaterial))
                    {
                        foreach (Material material in meshRenderer.materials)
                        {
                            if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(material))
                            {
                                material.shader = this.GetDefaultShader();
                            }
                            material.SetColor("_OutlineColor", Character.defaultOutlineColor);
                        }
                    }
                    CharacterUtility.CheckShader(meshRenderer);
                }
            }
            // The just-touch window is scaled by JustTouchTimeUpRate only when a weapon is
            // equipped.
            this.justTouchAttackLimit += this.justTouchAttackLimit * this.JustTouchTimeUpRate;
        }
        // A rays gauge is created once, hidden, and only when a rod character is in the game and
        // this player is neither a ghost nor an enemy.
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.existRodCharacter)
        {
            if (!this.IsGhost)
            {
                if (!this.IsEnemy())
                {
                    if (this.raysGaugeUI == null)
                    {
                        this.raysGaugeUI = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_RaysGauge")) as GameObject).GetComponent<UI_RaysGauge>();
                        this.raysGaugeUI.parent = this;
                        this.raysGaugeUI.SetDisplay(false);
                    }
                }
            }
        }
        if (Singleton<InGameManager>.IsValid())
        {
            // Looked up by its special-action id only inside a running game; without an
            // InGameManager it keeps its previous value.
            this.GaugeAttackAction = this.GetSpecialAction<GaugeLoopFinish>(26);
        }
        // An enemy with an orb weapon and a positive val2 starts locked to the sub-weapon variant
        // numbered val2. This path reads stageEnemyData without a null check.
        if (this.IsEnemy() && this.unit.Card.WeaponType == Refer.WeaponType.Orb && this.stageEnemyData.data.val2 > 0)
        {
            this.SetupKeepTransformationVariant(this.stageEnemyData.data.val2, false);
        }
        // The OnStart callback runs last, after all setup above.
        if (this.OnStart != null)
        {
            this.OnStart();
        }
    }

    private void SetupKeepTransformationVariant(int no, bool isSync)
    {
        this.m_IsForbiddenChangeSubWeaponType = false;
        // The result of the sub-type change becomes the forbidden-change flag.
        this.m_IsForbiddenChangeSubWeaponType = this.ChaingeSubWeaponType(no, isSync, 0);
    }

    public void PlaySkillCamera(string animName)
    {
        // The camera animation root is snapped to the player's current pose before the clip plays,
        // so the clip runs relative to the player.
        this.m_camAnimRoot.transform.position = this.myTransform.position;
        this.m_camAnimRoot.transform.rotation = this.myTransform.rotation;
        this.m_skillCameraAnimePlayer.Play(animName);
    }

    public void EndSkillCamera()
    {
        this.m_skillCameraAnimePlayer.Stop();
    }

    public GameObject GetTargetRoot()
    {
        return this.m_targetRoot;
    }

    /// <summary>
    /// Builds the target object once; later calls only reset its local position, rotation and
    /// scale. It is parented to the in-game manager and does nothing when that manager is absent.
    /// </summary>
    public void CreateTargetObject()
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }
        if (this.m_targetRoot != null)
        {
            this.m_targetRoot.transform.localPosition = this.myTransform.localPosition;
            this.m_targetRoot.transform.localRotation = Quaternion.identity;
            this.m_targetRoot.transform.localScale = Vector3.one;
            return;
        }
        this.m_targetRoot = new GameObject("SkillTargetObject");
        this.m_targetRoot.transform.parent = Singleton<InGameManager>.I.transform;
        this.m_targetRoot.transform.localPosition = this.myTransform.localPosition;
        this.m_targetRoot.transform.localRotation = Quaternion.identity;
        this.m_targetRoot.transform.localScale = Vector3.one;
        this.m_targetRoot.gameObject.layer = LayerMask.NameToLayer("HitStageOnly");
        // The capsule is 3 high with radius 0.32, centred 1.5 up. The rigidbody has no gravity and
        // a frozen Y position and rotation, so it moves only across the ground plane by velocity.
        // The object starts inactive until lock-on mode begins.
        CapsuleCollider capsuleCollider = this.m_targetRoot.AddComponent<CapsuleCollider>();
        capsuleCollider.center = new Vector3(0f, 1.5f, 0f);
        capsuleCollider.radius = 0.32f;
        capsuleCollider.height = 3f;
        Rigidbody rigidbody = this.m_targetRoot.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        this.m_targetRoot.SetActive(false);
    }

    public void UpdateTargetObject()
    {
        // Acts only in target mode with a controller. A user controller drives the target at the
        // normalized move vector times fTargetObjSpped; any other controller stops it. The camera
        // root follows the target but keeps the player's rotation.
        if (this.IsTargetMode && this.controller != null)
        {
            UserControllerBase userControllerBase = this.controller as UserControllerBase;
            if (userControllerBase != null)
            {
                this.m_targetRoot.rigidbody.velocity = userControllerBase.GetMoveVector().normalized * this.fTargetObjSpped;
            }
            else
            {
                this.m_targetRoot.rigidbody.velocity = Vector3.zero;
            }
            this.m_camAnimRoot.transform.position = this.m_targetRoot.transform.position;
            this.m_camAnimRoot.transform.rotation = this.myTransform.rotation;
        }
    }

    /// <summary>
    /// Expects args[0] to be an int effect id, args[1] a bool mode and args[2] a float speed;
    /// unboxing to another type throws. Turning the mode off ends the lock-on.
    /// </summary>
    public void LockonAttack(object[] args)
    {
        int index = (int)args[0];
        this.IsTargetMode = (bool)args[1];
        this.fTargetObjSpped = (float)args[2];
        if (this.IsTargetMode)
        {
            this.m_targetRoot.SetActive(true);
            // A new effect is created at the player's position only when none exists or the old
            // one is destroyed; a live effect is replayed in place.
            if (this.m_targetEffect == null || this.m_targetEffect.IsDestroyed)
            {
                this.m_targetRoot.transform.localPosition = this.myTransform.localPosition;
                Transform parent = this.m_targetRoot.transform;
                this.m_targetEffect = Singleton<EffectManager>.I.Create(index, parent);
                if (this.m_targetEffect != null)
                {
                    this.m_targetEffect.Parent = this.m_targetRoot.transform;
                    this.m_targetEffect.LocalScale = Vector3.one;
                    this.m_targetEffect.isDependScale = false;
                    this.m_targetEffect.isDependRotation = false;
                }
            }
            else
            {
                this.m_targetEffect.PlayDefault();
            }
        }
        else
        {
            this.LockonAttackFinish();
        }
    }

    /// <summary>
    /// Puts the camera root back on the player, hides the target object and leaves target mode,
    /// which stops UpdateTargetObject from acting.
    /// </summary>
    public void LockonAttackFinish()
    {
        this.m_camAnimRoot.transform.position = this.myTransform.position;
        this.m_camAnimRoot.transform.rotation = this.myTransform.rotation;
        this.m_targetRoot.SetActive(false);
        this.IsTargetMode = false;
    }

    public void SetupWeapon(WeaponModel.Param sourceParam)
    {
        // The old weapon is cleaned up first, so only one weapon model exists at a time.
        this.CleanupWeapon();
        this.EquipWeapon = new Weapon();
        this.EquipWeapon.SetupParameter(sourceParam);
        this.PostSetupWeapon();
    }

    public override void SetupWeapon(int id, int appearanceId = -1)
    {
        this.SetupWeapon(null, id, appearanceId);
    }

    public void SetupWeapon(WeaponModel.Param sourceParam, int id, int appearanceId)
    {
        this.CleanupWeapon();
        this.EquipWeapon = new Weapon();
        // A parameter block takes priority over building a model from id and appearance. The
        // weapon type is always taken from id, even when a parameter block is given.
        if (sourceParam != null)
        {
            this.EquipWeapon.SetupParameter(sourceParam);
        }
        else
        {
            this.EquipWeapon.SetupModel(id, appearanceId);
        }
        this.EquipWeapon.type = (Refer.WeaponType)InGameUtility.GetWeaponType(id);
        this.PostSetupWeapon();
    }

    private void PostSetupWeapon()
    {
        if (this.EquipWeapon == null)
        {
            return;
        }
        // The weapon is attached to the player, on the player's layer, only when a model was
        // produced.
        if (null != this.EquipWeapon.model)
        {
            this.EquipWeapon.SetupWeapon(this, base.gameObject.layer);
        }
    }

    public void CleanupWeapon()
    {
        if (this.EquipWeapon != null)
        {
            this.EquipWeapon.CleanupModel();
            this.EquipWeapon = null;
        }
    }

    public void ShowWeapon()
    {
        if (this.EquipWeapon != null)
        {
            this.EquipWeapon.SetActive(true);
        }
        this.OnShowWeapon();
    }

    public void HideWeapon()
    {
        if (this.EquipWeapon != null)
        {
            this.EquipWeapon.SetActive(false);
        }
        // A ghost is moved, with its hit child, to the HitStageOnly layer; the hit child is
        // switched off and the player becomes untargetable and immune to damage. ShowWeapon does
        // not undo these changes.
        if (this.IsGhost)
        {
            this.gameObject.layer = LayerMask.NameToLayer("HitStageOnly");
            this.myTransform.FindChild("HitForOtherChara").gameObject.layer = LayerMask.NameToLayer("HitStageOnly");
            this.myTransform.FindChild("HitForOtherChara").gameObject.SetActive(false);
            this.IsTargetable = false;
            this.IsNoDamage = true;
        }
        this.OnHideWeapon();
    }

    public override void SetupSensorArea()
    {
        // A radius of zero or less skips sensor setup. Otherwise the area is a full 360 degrees,
        // coloured from the first relationship entry.
        float sensorRadius = this.GetSensorRadius();
        if (sensorRadius <= 0f)
        {
            return;
        }
        this.SetupSensorArea(Relationship.Infos[0].color, 360f, sensorRadius);
    }

    private void SearchShadows(Transform parent, ref List<GameObject> list)
    {
        // Each search helper passes its own bone-name list to the SearchShadows overload, which
        // adds the found shadow objects to the list.
        string[] connectNames = {
            "Foot_R",
            "Foot_L",
            "Spine",
            "Hand_L",
            "Hand_R",
            "Head"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    private void SimpleSearchShadow(Transform parent, ref List<GameObject> list)
    {
        string[] connectNames = {
            "Root"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    private void SearchShadowsChangerBird(Transform parent, ref List<GameObject> list)
    {
        string[] connectNames = {
            "Head_m",
            "Hand_R_m",
            "Hand_L_m",
            "Tail2_m"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    private void SearchShadowsChangerBeast(Transform parent, ref List<GameObject> list)
    {
        string[] connectNames = {
            "Head_m",
            "Hand_R_m",
            "Hand_L_m",
            "Tail2_m"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    private void SearchShadowsChangerHumanoid(Transform parent, ref List<GameObject> list)
    {
        string[] connectNames = {
            "Root_m",
            "R_Arm3_m",
            "L_Arm3_m",
            "R_Leg3_m",
            "L_Leg3_m"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    private void SearchShadowsChangerDragon(Transform parent, ref List<GameObject> list)
    {
        string[] connectNames = {
            "Root_m",
            "R_Arm3_m",
            "L_Arm3_m",
            "R_Leg3_m",
            "L_Leg3_m",
            "Tail2_m"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    private void SearchShadowRoot(Transform parent, ref List<GameObject> list)
    {
        string[] connectNames = {
            "ShadowRoot"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    private void SearchShadowRootSub(Transform parent, ref List<GameObject> list)
    {
        string[] connectNames = {
            "ShadowRootSub"
        };
        this.SearchShadows(connectNames, parent, ref list);
    }

    public override GameObject SetupShadow(float radius, bool isLocal = false, bool isHeight = false)
    {
        // Bones are searched only while the list is empty. SetupSimpleShadow fills the same list
        // with "Root", so whichever setup runs first decides the shadow points.
        if (this.shadows.Count == 0)
        {
            this.SearchShadows(this.myTransform, ref this.shadows);
        }
        return base.SetupShadow(radius, isLocal, isHeight);
    }

    private GameObject SetupSimpleShadow(float radius, bool isLocal = false)
    {
        if (this.shadows.Count == 0)
        {
            this.SimpleSearchShadow(this.myTransform, ref this.shadows);
        }
        return base.SetupShadow(radius, isLocal, false);
    }

    public void SetupShadowSub()
    {
        // Skipped when the weapon subtype is invalid. Sub shadow bones are searched only for orb
        // weapons with an empty sub list. Humanoid subtypes use radius 0.4; every other case,
        // including subtypes with no bone list, uses 1.
        if (!this.IsInvalidWeaponSubType)
        {
            float radius = 1f;
            if (this.shadowsSub.Count == 0 && this.unit.Card.WeaponType == Refer.WeaponType.Orb)
            {
                Refer.ChangerSubType changerSubType = (Refer.ChangerSubType)this.unit.Card.WeaponSubType;
                switch (changerSubType)
                {
                    case Refer.ChangerSubType.Bird:
                        this.SearchShadowsChangerBird(this.myTransform, ref this.shadowsSub);
                        break;
                    case Refer.ChangerSubType.Beast:
                        this.SearchShadowsChangerBeast(this.myTransform, ref this.shadowsSub);
                        break;
                    case Refer.ChangerSubType.Humanoid:
                    case Refer.ChangerSubType.Humanoid_S:
                        radius = 0.4f;
                        this.SearchShadowsChangerHumanoid(this.myTransform, ref this.shadowsSub);
                        break;
                    case Refer.ChangerSubType.Dragon:
                        this.SearchShadowsChangerDragon(this.myTransform, ref this.shadowsSub);
                        break;
                }
            }
            this.SetupShadowSub(radius);
        }
    }

    public void SetShadowVisible(bool isVisible, bool isMain = true)
    {
        // isMain picks the main or sub list. An empty list is filled before use, then every entry
        // is shown or hidden.
        if (isMain)
        {
            if (this.shadows.Count == 0)
            {
                this.SearchShadows(this.myTransform, ref this.shadows);
            }
            this.shadows.ForEach(delegate (GameObject x)
            {
                x.gameObject.SetActive(isVisible);
            });
        }
        else
        {
            if (this.shadowsSub.Count == 0)
            {
                this.SearchShadows(this.myTransform, ref this.shadowsSub);
            }
            this.shadowsSub.ForEach(delegate (GameObject x)
            {
                x.gameObject.SetActive(isVisible);
            });
        }
    }
}
