using UnityEngine;
using System;
public partial class Character : StageObject
{
  /// <summary>
  /// Caps num0 for effects listed in BASIC_ENHANCE_STATUSES. A limit of zero or below means no cap.
  /// For example, num0 = 150 with a limit of 100 becomes 100, while num0 = 80 is left as it is.
  /// </summary>
  public void ApplyEnhanceUpperLimit ( AttackTable.HitData hit , int enhanceUpperLimit  ) 
  {
    // 0:8 if (...)
    if ( enhanceUpperLimit <= 0 ) {
      // 0:12 return;
      return;
    }

    // 0:8 if (...)
    if ( 0 <= Array.FindIndex ( BASIC_ENHANCE_STATUSES , s => {
      // The enum is cast to int because hit.effect is stored as a plain int.
      return (((int)s) == hit.effect);
    }  )) {
      // 0:12 hit.num0 = Mathf.Min(hit.num0 , enhanceUpperLimit);
      hit.num0 = Mathf.Min(hit.num0, enhanceUpperLimit);
    }
  }

  /// <summary>
  /// Caps hit.value for Regen only. PartyRegen and SimpleRegen ids are not matched. A limit of zero
  /// or below means no cap: value 500 with a limit of 300 becomes 300.
  /// </summary>
  public void ApplySimpleRegenUpperLimit ( AttackTable.HitData hit , int healUpperLimit  ) 
  {
    if ( healUpperLimit <= 0 ) {
      return;
    }

    if ( hit.effect == (int)Refer.Status.Regen ) {
      hit.value = Mathf.Min(hit.value, healUpperLimit);
    }
  }

  /// <summary>
  /// Works on a copy, so src keeps its effect and type. Party variants are mapped to their
  /// single-target ids. MonsterRegen becomes Regen only when this character is a Player, and its
  /// type is then reset to 0. Every other effect is copied unchanged.
  /// </summary>
  public AttackTable.HitData CreateOverrideStatusData ( AttackTable.HitData src  ) 
  {
    AttackTable.HitData data = new AttackTable.HitData(src);
    switch ((Refer.Status)data.effect) {
      case Refer.Status.PartyRegen:
        data.effect = (int)Refer.Status.Regen;
        break;
      case Refer.Status.PartySPRegen:
        data.effect = (int)Refer.Status.SPRegen;
        break;
      case Refer.Status.MonsterRegen:
        if (this is Player) {
          data.effect = (int)Refer.Status.Regen;
          data.type = 0;
        }
        break;
    }

    return data;
  }

  /// <summary>
  /// Replaces any status with the same id. OnTimeupStatus runs before RemoveStatus so the old
  /// status gets its time-up handling. The fresh setup skips the bad-status list and uses skillId
  /// -1. A fixedBuffTime above zero overrides the timer from Setup; zero or less keeps it. If
  /// BlockGoodStatus rejects the new status, the old one has already been removed, so the character
  /// ends up with neither.
  /// </summary>
  public CharacterStatus OverrideStatus ( StageObject attacker , AttackTable.HitData hit , float  upRate , float  fixedBuffTime = 0   ) 
  {
    // 0:4 CharacterStatus s ...
    CharacterStatus s = GetStatus(((Refer.Status)hit.effect));
    // 0:4 if (...)
    if (s != null) {
      // 0:8 s.OnTimeupStatus()
      s.OnTimeupStatus();
      // 0:8 RemoveStatus(s);
      this.RemoveStatus(s);
    }

    // 0:4 CharacterStatus s2 ...
    CharacterStatus s2 = SetupStatusImpl(attacker, upRate, false, -1, hit);
    // 0:4 if (...)
    if (s2 != null) {
      // 0:8 if (BlockGoodStatus(s2))
      if (BlockGoodStatus(s2)) {
        // 0:12 return null;
        return null;
      }

      // 0:8 if (...)
      if (0 < fixedBuffTime) {
        // 0:12 s2.timer = fixedBuffTime;
        s2.timer = fixedBuffTime;
      }

      // 0:8 s2 = AddStatus(s2);
      s2 = AddStatus(s2);
    }

    return s2;
  }

  /// <summary>
  /// Order matters here. The good-status block and IsLock are decided before AddStatus. The AnyBuff
  /// event, bad-status bookkeeping and SyncEffect run only if AddStatus returns a status.
  /// TotalBadStatusNum counts only for user-controlled characters.
  /// </summary>
  public CharacterStatus SetupStatus ( StageObject attacker , float  upRate , int attackId , int hitId , bool badStatusBlock , int skillId  ) 
  {
    // 0:4 CharacterStatus s ...
    CharacterStatus s = null;
    // 0:4 s = SetupStatusImpl(attacker, upRate, attackId, hitId, badStatusBlock, skillId, false);
    s = SetupStatusImpl(attacker, upRate, attackId, hitId, badStatusBlock, skillId, false);
    // 0:4 if (s != null)
    if (s != null) {
      // 0:8 if (BlockGoodStatus(s))
      if (BlockGoodStatus(s)) {
        // 0:12 return null;
        return null;
      }

      // 0:8 if (...)
      if (EquipWeapon != null && EquipWeapon.IsLockSkill(skillId)) {
        // 0:12 s.IsLock = true;
        s.IsLock = true;
      }

      // 0:8 s = AddStatus(s);
      s = AddStatus(s);
      // 0:8 if (s != null)
      if (s != null) {
        // 0:12 if (ecn != null)
        if (AnyBuff != null) {
          // 0:16 ecn.Invoke(this, attacker, s);
          AnyBuff.Invoke(this, attacker, s);
        }

        // 0:12 if (CheckCharacterBadStates((Refer.Status)s.statusId))
        if (CheckCharacterBadStates(((Refer.Status)s.statusId))) {
          // 0:16 Util.SafeInvoke (...)
          Util.SafeInvoke ( OnBadStatusCallback );
          // 0:16 if (controller != null && controller.IsUser())
          if (controller != null && controller.IsUser()) {
            // 0:20 InGameManager.Result result ...
            InGameManager.Result result = Singleton<InGameManager>.I.result;
            // 0:20 result.TotalBadStatusNum ++
            result.TotalBadStatusNum++;
          }
        }

        // 0:12 CharacterEffect.SyncEffect(this, (Refer.Status)s.statusId);
        CharacterEffect.SyncEffect(this, ((Refer.Status)s.statusId));
      }
    }

    return s;
  }

  /// <summary>
  /// AnyBuff fires only when the status adder changes, so the same attacker re-applying a status
  /// sends no new event. This path sets no IsLock and calls no SyncEffect.
  /// </summary>
  public CharacterStatus SetupStatusFromAilments ( StageObject attacker , int attackId , int hitId , bool isFaint , bool isFromeHit , bool isDebuffStatusDown = false  ) 
  {
    // 0:4 CharacterStatus s ...
    CharacterStatus s = null;
    // 0:4 s = SetupStatusImplFromAilments(attacker, attackId, hitId, isFaint, isFromeHit, isDebuffStatusDown);
    s = SetupStatusImplFromAilments(attacker, attackId, hitId, isFaint, isFromeHit, isDebuffStatusDown);
    // 0:4 if (s != null)
    if (s != null) {
      // 0:8 if (BlockGoodStatus(s))
      if (BlockGoodStatus(s)) {
        // 0:12 return null;
        return null;
      }

      // 0:8 s = AddStatus(s);
      s = AddStatus(s);
      // 0:8 if (s != null)
      if (s != null) {
        // 0:12 if (s.StatusAdder != attacker)
        if (s.StatusAdder != attacker) {
          // 0:16 s.SetStatusAdder(attacker);
          s.SetStatusAdder(attacker);
          // 0:16 if (ecn != null)
          if (AnyBuff != null) {
            // 0:20 ecn.Invoke(this, attacker, s);
            AnyBuff.Invoke(this, attacker, s);
          }
        }

        // 0:12 if (CheckCharacterBadStates((Refer.Status)s.statusId))
        if (CheckCharacterBadStates(((Refer.Status)s.statusId))) {
          // 0:16 Util.SafeInvoke (...)
          Util.SafeInvoke ( OnBadStatusCallback );
          // 0:16 if (controller != null && controller.IsUser())
          if (controller != null && controller.IsUser()) {
            // 0:20 InGameManager.Result result ...
            InGameManager.Result result = Singleton<InGameManager>.I.result;
            // 0:20 result.TotalBadStatusNum ++
            result.TotalBadStatusNum++;
          }
        }
      }
    }

    return s;
  }

  /// <summary>
  /// Destroys st and returns true when an active DebuffHealEnhanceBlock can block enhancements and
  /// st is a cancelable good status (not bad, debuff or rule). After a true result, callers must
  /// not use st. A null st returns false.
  /// </summary>
  public bool BlockGoodStatus ( CharacterStatus st  ) 
  {
    // 0:4 CharacterStatusDebuffHealEnhanceBlock gs ...
    CharacterStatusDebuffHealEnhanceBlock gs = GetStatus(Refer.Status.DebuffHealEnhanceBlock) as CharacterStatusDebuffHealEnhanceBlock;
    // 0:4 if (gs != null && gs.BlockableEnhance() && st != null && !st.IsBad() && !st.IsDebuff() && !st.IsRule() && st.IsCancel())
    if (gs != null && gs.BlockableEnhance() && st != null && !st.IsBad() && !st.IsDebuff() && !st.IsRule() && st.IsCancel()) {
      // 0:8 st.PreDestroy();
      st.PreDestroy();
      // 0:8 Object.Destroy(st);
      UnityEngine.Object.Destroy(st);
      // 0:8 return true;
      return true;
    }

    // 0:4 return false;
    return false;
  }

  /// <summary>
  /// Checked in order. First, Stun counts as barriered when ailments are prevented or faint is
  /// zero, and no barrier is consumed. Next, a StatusBlock that lists the id is notified. Then the
  /// StatusBarrier checks run only if the ailment could land or the id is in blockNoBadStatus: the
  /// character's own StatusBarrier is tried before the one inside MultiBuff, and the barrier sound
  /// plays only for the own one. Last, the invalidBadStatus buff param blocks without notifying
  /// anything.
  /// </summary>
  private bool IsBarrierStatus ( Refer.Status _statusId  ) 
  {
    // 0:4 if (_statusId == Refer.Status.Stun)
    if (_statusId == Refer.Status.Stun) {
      // 0:8 if (defence.IsPreventStatusAilments || defence.StatusAilmentsBlock.faint == 0)
      if (this.defence.IsPreventStatusAilments || this.defence.StatusAilmentsBlock.faint == 0) {
        // 0:12 return true;
        return true;
      }
    }

    // 0:4 CharacterStatusStatusBlock _ssb ...
    CharacterStatusStatusBlock _ssb = GetStatus(Refer.Status.StatusBlock) as CharacterStatusStatusBlock;
    // 0:4 if (_ssb != null && _ssb.IsBlockedStatus(_statusId))
    if (_ssb != null && _ssb.IsBlockedStatus(_statusId)) {
      // 0:8 _ssb.OnBarriered();
      _ssb.OnBarriered();
      // 0:8 return true;
      return true;
    }

    // 0:4 var blockVal = defence.StatusAilmentsBlock.GetBlockValue(_statusId);
    var blockVal = defence.StatusAilmentsBlock.GetBlockValue(_statusId);
    // 0:4 if (!defence.IsPreventStatusAilments && blockVal != 0 || CheckBlockStatus(_statusId))
    if (!defence.IsPreventStatusAilments && blockVal != 0 || CheckBlockStatus(_statusId)) {
      // 0:8 CharacterStatusStatusBarrier bs ...
      CharacterStatusStatusBarrier bs = GetStatus(Refer.Status.StatusBarrier) as CharacterStatusStatusBarrier;
      // 0:8 CharacterStatus s ...
      CharacterStatus s = GetStatus(Refer.Status.MultiBuff);
      // 0:8 CharacterStatus s2 ...
      CharacterStatus s2 = null;
      // 0:8 if (s != null)
      if (s != null) {
        // 0:12 s2 = (s as CharacterStatusMultiBuff).GetStatus(Refer.Status.StatusBarrier);
        s2 = (s as CharacterStatusMultiBuff).GetStatus(Refer.Status.StatusBarrier);
      }

      // 0:8 if (bs != null && IsBlockedBadStatus(_statusId))
      if (bs != null && IsBlockedBadStatus(_statusId)) {
        // 0:12 bs.OnBarriered();
        bs.OnBarriered();
        // 0:12 SoundManager.I.Play(SoundManager.SE.status_barrier);
        Singleton<SoundManager>.I.Play(SoundManager.SE.status_barrier, false, 0f);
        // 0:12 return true;
        return true;
      }

      // 0:8 if (s2 != null && IsBlockedBadStatus(_statusId))
      if (s2 != null && IsBlockedBadStatus(_statusId)) {
        // 0:12 CharacterStatusStatusBarrier csb ...
        CharacterStatusStatusBarrier csb = s2 as CharacterStatusStatusBarrier;
        // 0:12 csb.OnBarriered();
        csb.OnBarriered();
        // 0:12 return true;
        return true;
      }

      // 0:8 if (BuffParams.addParam.invalidBadStatus && IsBlockedBadStatus(_statusId))
      if (BuffParams.addParam.invalidBadStatus && IsBlockedBadStatus(_statusId)) {
        // 0:12 return true;
        return true;
      }
    }

    // 0:4 return false;
    return false;
  }

  /// <summary>
  /// The character's own StatusDownBarrier is checked before the one inside MultiBuff, and only the
  /// own one plays the sound. A MultiBuff entry blocks even if it does not cast to the barrier
  /// type; only the OnBarriered call is skipped.
  /// </summary>
  private bool IsBarrierStatusDown ( Refer.Status _statusId  ) 
  {
    // 0:4 CharacterStatusStatusDownBarrier bs ...
    CharacterStatusStatusDownBarrier bs = GetStatus(Refer.Status.StatusDownBarrier) as CharacterStatusStatusDownBarrier;
    // 0:4 CharacterStatus s ...
    CharacterStatus s = GetStatus(Refer.Status.MultiBuff);
    // 0:4 CharacterStatus s2 ...
    CharacterStatus s2 = null;
    // 0:4 if (s != null)
    if (s != null) {
      // 0:8 s2 = (s as CharacterStatusMultiBuff).GetStatus(Refer.Status.StatusDownBarrier);
      s2 = (s as CharacterStatusMultiBuff).GetStatus(Refer.Status.StatusDownBarrier);
    }

    // 0:4 if (bs != null && IsDownStatus(_statusId))
    if (bs != null && IsDownStatus(_statusId)) {
      // 0:8 bs.OnBarriered();
      bs.OnBarriered();
      // 0:8 SoundManager.I.Play(SoundManager.SE.status_barrier);
      Singleton<SoundManager>.I.Play(SoundManager.SE.status_barrier, false, 0f);
      // 0:8 return true;
      return true;
    }

    // 0:4 if (s2 != null && IsDownStatus(_statusId))
    if (s2 != null && IsDownStatus(_statusId)) {
      // 0:8 CharacterStatusStatusDownBarrier prm ...
      CharacterStatusStatusDownBarrier prm = s2 as CharacterStatusStatusDownBarrier;
      // 0:8 if (prm != null)
      if (prm != null) {
        // 0:12 prm.OnBarriered();
        prm.OnBarriered();
      }

      // 0:8 return true;
      return true;
    }

    // 0:4 return false;
    return false;
  }

  /// <summary>
  /// Linear membership test on badStatuses. An empty array matches nothing.
  /// </summary>
  public static bool CheckCharacterBadStates ( Refer.Status status  ) 
  {
    // 0:4 return Array.IndexOf (badStatuses, status) >= 0;
    return Array.IndexOf ( badStatuses , status  ) >= 0;
  }

  /// <summary>
  /// Linear membership test on blockNoBadStatus.
  /// </summary>
  public static bool CheckBlockStatus ( Refer.Status status  ) 
  {
    // 0:4 return Array.IndexOf (blockNoBadStatus, status) >= 0;
    return Array.IndexOf ( blockNoBadStatus , status  ) >= 0;
  }

  /// <summary>
  /// True for ids in either list, so barriers treat both as blockable.
  /// </summary>
  public static bool IsBlockedBadStatus ( Refer.Status status  ) 
  {
    // 0:4 if (CheckCharacterBadStates(status))
    if (CheckCharacterBadStates(status)) {
      // 0:8 return true;
      return true;
    }

    // 0:4 return CheckBlockStatus(status);
    return CheckBlockStatus(status);
  }

  /// <summary>
  /// Setup runs only when the component is created. An existing Poison is returned as it is.
  /// isFromHit chooses hit-based values over the weapon parameters.
  /// </summary>
  public CharacterStatusPoison Poison ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusPoison p ...
    CharacterStatusPoison p = GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
    // 0:4 if (p == null)
    if (p == null) {
      // 0:8 p = gameObject.AddComponent<CharacterStatusPoison>();
      p = this.gameObject.AddComponent<CharacterStatusPoison>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 p.Setup(this, hit, attacker);
        p.Setup(this, hit, attacker);
      } else {
        // 0:12 p.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        p.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }
    }

    // 0:4 return p;
    return p;
  }

  /// <summary>
  /// isFromHit is not read here, so both paths use the hit-based Setup. A repeat hit returns the
  /// existing status.
  /// </summary>
  public CharacterStatusSuperiorPoison SuperiorPoison ( AttackTable.HitData hit , bool isFromHit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusSuperiorPoison p ...
    CharacterStatusSuperiorPoison p = GetStatus(Refer.Status.SuperiorPoison) as CharacterStatusSuperiorPoison;
    // 0:4 if (p == null)
    if (p == null) {
      // 0:8 p = gameObject.AddComponent<CharacterStatusSuperiorPoison>();
      p = this.gameObject.AddComponent<CharacterStatusSuperiorPoison>();
      // 0:8 p.Setup(this, hit, attacker);
      p.Setup(this, hit, attacker);
    }

    // 0:4 return p;
    return p;
  }

  /// <summary>
  /// Weapon path takes one parameter. Only the first application runs Setup.
  /// </summary>
  public CharacterStatusSpPoison SpPoison ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusSpPoison p ...
    CharacterStatusSpPoison p = GetStatus(Refer.Status.SpPoison) as CharacterStatusSpPoison;
    // 0:4 if (p == null)
    if (p == null) {
      // 0:8 p = gameObject.AddComponent<CharacterStatusSpPoison>();
      p = this.gameObject.AddComponent<CharacterStatusSpPoison>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 p.Setup(this, hit, attacker);
        p.Setup(this, hit, attacker);
      } else {
        // 0:12 p.Setup(this, hit, weaponParamStatVal1, attacker);
        p.Setup(this, hit, weaponParamStatVal1, attacker);
      }
    }

    // 0:4 return p;
    return p;
  }

  /// <summary>
  /// Only the first application runs Setup. Later hits return the existing component.
  /// </summary>
  public CharacterStatusPoison Poison ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusPoison p ...
    CharacterStatusPoison p = GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
    // 0:4 if (p == null)
    if (p == null) {
      // 0:8 p = gameObject.AddComponent<CharacterStatusPoison>();
      p = this.gameObject.AddComponent<CharacterStatusPoison>();
      // 0:8 p.Setup(this, hit, attacker);
      p.Setup(this, hit, attacker);
    }

    // 0:4 return p;
    return p;
  }

  public CharacterStatusSuperiorPoison SuperiorPoison ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusSuperiorPoison p ...
    CharacterStatusSuperiorPoison p = GetStatus(Refer.Status.SuperiorPoison) as CharacterStatusSuperiorPoison;
    // 0:4 if (p == null)
    if (p == null) {
      // 0:8 p = gameObject.AddComponent<CharacterStatusSuperiorPoison>();
      p = this.gameObject.AddComponent<CharacterStatusSuperiorPoison>();
      // 0:8 p.Setup(this, hit, attacker);
      p.Setup(this, hit, attacker);
    }

    // 0:4 return p;
    return p;
  }

  public CharacterStatusSpPoison SpPoison ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusSpPoison p ...
    CharacterStatusSpPoison p = GetStatus(Refer.Status.SpPoison) as CharacterStatusSpPoison;
    // 0:4 if (p == null)
    if (p == null) {
      // 0:8 p = gameObject.AddComponent<CharacterStatusSpPoison>();
      p = this.gameObject.AddComponent<CharacterStatusSpPoison>();
      // 0:8 p.Setup(this, hit, attacker);
      p.Setup(this, hit, attacker);
    }

    // 0:4 return p;
    return p;
  }

  /// <summary>
  /// A running SuperiorFaint prevents Stun. The normal attack is checked for cancel before the
  /// component is added. Idle is skipped during predation so that state is not interrupted.
  /// </summary>
  virtual public CharacterStatusStun Stun ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 if (GetStatus(Refer.Status.SuperiorFaint) != null)
    if (GetStatus(Refer.Status.SuperiorFaint) != null) {
      // 0:8 return null;
      return null;
    }

    // 0:4 CharacterStatusStun s ...
    CharacterStatusStun s = GetStatus(Refer.Status.Stun) as CharacterStatusStun;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusStun>();
      s = this.gameObject.AddComponent<CharacterStatusStun>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
      // 0:8 if (!IsPredation())
      if (!IsPredation()) {
        // 0:12 Idle();
        Idle(false);
      }
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Same flow as Stun without the SuperiorFaint check. The predation state is tested directly
  /// here.
  /// </summary>
  virtual public CharacterStatusForceActionCancel SetForceActionCancel ( AttackTable.HitData hit  ) 
  {
    // 0:4 CharacterStatusForceActionCancel s ...
    CharacterStatusForceActionCancel s = GetStatus(Refer.Status.ForcedCancelAttack) as CharacterStatusForceActionCancel;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusForceActionCancel>();
      s = this.gameObject.AddComponent<CharacterStatusForceActionCancel>();
      // 0:8 s.Setup(this, hit);
      s.Setup(this, hit);
      // 0:8 if (!(StateContext.CurrentState is CharacterStatePredation))
      if (!(this.StateContext.CurrentState is CharacterStatePredation)) {
        // 0:12 Idle();
        Idle(false);
      }
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Only on first application: cancel check, Setup, and forcing Idle. A repeat Freeze changes
  /// nothing.
  /// </summary>
  public CharacterStatusFreeze Freeze ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusFreeze s ...
    CharacterStatusFreeze s = GetStatus(Refer.Status.Freeze) as CharacterStatusFreeze;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusFreeze>();
      s = this.gameObject.AddComponent<CharacterStatusFreeze>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusFreeze Freeze ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusFreeze s ...
    CharacterStatusFreeze s = GetStatus(Refer.Status.Freeze) as CharacterStatusFreeze;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusFreeze>();
      s = this.gameObject.AddComponent<CharacterStatusFreeze>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Any Freeze is removed first. Unlike Freeze, Setup and Idle run again on an existing
  /// DevilFreeze, so every hit refreshes it.
  /// </summary>
  public CharacterStatusDevilFreeze DevilFreeze ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 RemoveStatus(Refer.Status.Freeze);
    RemoveStatus(Refer.Status.Freeze);
    // 0:4 CharacterStatusDevilFreeze s ...
    CharacterStatusDevilFreeze s = GetStatus(Refer.Status.DevilFreeze) as CharacterStatusDevilFreeze;
    // 0:4 if (null == s)
    if (null == s) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusDevilFreeze>();
      s = this.gameObject.AddComponent<CharacterStatusDevilFreeze>();
    }

    // 0:4 s.Setup(this, hit, attacker);
    s.Setup(this, hit, attacker);
    // 0:4 Idle();
    Idle(false);
    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Same as the two-argument version. isFromHit chooses hit values over the weapon parameters, on
  /// new and existing components alike.
  /// </summary>
  public CharacterStatusDevilFreeze DevilFreeze ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 RemoveStatus(Refer.Status.Freeze);
    RemoveStatus(Refer.Status.Freeze);
    // 0:4 CharacterStatusDevilFreeze s ...
    CharacterStatusDevilFreeze s = GetStatus(Refer.Status.DevilFreeze) as CharacterStatusDevilFreeze;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusDevilFreeze>();
      s = this.gameObject.AddComponent<CharacterStatusDevilFreeze>();
    }

    // 0:4 if (isFromHit)
    if (isFromHit) {
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
    } else {
      // 0:8 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
    }

    // 0:4 Idle();
    Idle(false);
    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Only on first application: cancel check, Setup, Idle.
  /// </summary>
  public CharacterStatusShock Shock ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusShock s ...
    CharacterStatusShock s = GetStatus(Refer.Status.Shock) as CharacterStatusShock;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusShock>();
      s = this.gameObject.AddComponent<CharacterStatusShock>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusShock Shock ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusShock s ...
    CharacterStatusShock s = GetStatus(Refer.Status.Shock) as CharacterStatusShock;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusShock>();
      s = this.gameObject.AddComponent<CharacterStatusShock>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Returned as CharacterStatusShock; CharacterStatusDontMove has to convert to that type for this
  /// to compile.
  /// </summary>
  public CharacterStatusShock DontMove ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusDontMove s ...
    CharacterStatusDontMove s = GetStatus(Refer.Status.DontMove) as CharacterStatusDontMove;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusDontMove>();
      s = this.gameObject.AddComponent<CharacterStatusDontMove>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusShock DontMove ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusDontMove s ...
    CharacterStatusDontMove s = GetStatus(Refer.Status.DontMove) as CharacterStatusDontMove;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusDontMove>();
      s = this.gameObject.AddComponent<CharacterStatusDontMove>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// A running SuperiorSleep prevents plain Sleep.
  /// </summary>
  public CharacterStatusSleep Sleep ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 if (GetStatus(Refer.Status.SuperiorSleep) != null)
    if (GetStatus(Refer.Status.SuperiorSleep) != null) {
      // 0:8 return null;
      return null;
    }

    // 0:4 CharacterStatusSleep s ...
    CharacterStatusSleep s = GetStatus(Refer.Status.Sleep) as CharacterStatusSleep;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusSleep>();
      s = this.gameObject.AddComponent<CharacterStatusSleep>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  private CharacterStatusSleep Sleep ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 if (GetStatus(Refer.Status.SuperiorSleep) != null)
    if (GetStatus(Refer.Status.SuperiorSleep) != null) {
      // 0:8 return null;
      return null;
    }

    // 0:4 CharacterStatusSleep s ...
    CharacterStatusSleep s = GetStatus(Refer.Status.Sleep) as CharacterStatusSleep;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusSleep>();
      s = this.gameObject.AddComponent<CharacterStatusSleep>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }

      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Capped by superiorSleepCount against num0. With num0 = 2 and the count at 2, nothing is
  /// applied. Plain Sleep is removed first. This path does not force Idle.
  /// </summary>
  public CharacterStatus SuperiorSleep ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 if (superiorSleepCount >= hit.num0)
    if (superiorSleepCount >= hit.num0) {
      // 0:8 return null;
      return null;
    }

    // 0:4 RemoveStatus(Refer.Status.Sleep);
    RemoveStatus(Refer.Status.Sleep);
    // 0:4 CharacterStatusSuperiorSleep s ...
    CharacterStatusSuperiorSleep s = GetStatus(Refer.Status.SuperiorSleep) as CharacterStatusSuperiorSleep;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 CheckNormalAttackCancel();
      CheckNormalAttackCancel();
      // 0:8 s = gameObject.AddComponent<CharacterStatusSuperiorSleep>();
      s = this.gameObject.AddComponent<CharacterStatusSuperiorSleep>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Capped by superiorFlameCount against the limit taken from the hit. Plain Burning is removed
  /// first. There is no attack cancel or Idle here.
  /// </summary>
  public CharacterStatusSuperiorBurning SuperiorBurning ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 if (superiorFlameCount >= CharacterStatusSuperiorBurning.CalcSuperiorBurningLimit(hit))
    if (superiorFlameCount >= CharacterStatusSuperiorBurning.CalcSuperiorBurningLimit(hit)) {
      // 0:8 return null;
      return null;
    }

    // 0:4 RemoveStatus(Refer.Status.Burning);
    RemoveStatus(Refer.Status.Burning);
    // 0:4 CharacterStatusSuperiorBurning s ...
    CharacterStatusSuperiorBurning s = GetStatus(Refer.Status.SuperiorBurning) as CharacterStatusSuperiorBurning;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusSuperiorBurning>();
      s = this.gameObject.AddComponent<CharacterStatusSuperiorBurning>();
      // 0:8 s.SetupSuperiorBurning(this, hit, attacker);
      s.SetupSuperiorBurning(this, hit, attacker);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Forces Idle but, unlike the movement ailments, does no normal-attack cancel check.
  /// </summary>
  public CharacterStatusConfusion Confusion ( AttackTable.HitData hit  ) 
  {
    // 0:4 CharacterStatusConfusion s ...
    CharacterStatusConfusion s = GetStatus(Refer.Status.Confusion) as CharacterStatusConfusion;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusConfusion>();
      s = this.gameObject.AddComponent<CharacterStatusConfusion>();
      // 0:8 s.Setup(this, hit);
      s.Setup(this, hit);
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  private CharacterStatusConfusion Confusion ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2  ) 
  {
    // 0:4 CharacterStatusConfusion s ...
    CharacterStatusConfusion s = GetStatus(Refer.Status.Confusion) as CharacterStatusConfusion;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusConfusion>();
      s = this.gameObject.AddComponent<CharacterStatusConfusion>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit);
        s.Setup(this, hit);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
      }
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Any Stealth is ended on every hit, even when the character is already covered.
  /// </summary>
  public CharacterStatusChocolateCovered ChocolateCovered ( AttackTable.HitData hit  ) 
  {
    // 0:4 CharacterStatusChocolateCovered s ...
    CharacterStatusChocolateCovered s = GetStatus(Refer.Status.ChocolateCovered) as CharacterStatusChocolateCovered;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusChocolateCovered>();
      s = this.gameObject.AddComponent<CharacterStatusChocolateCovered>();
      // 0:8 s.Setup(this, hit);
      s.Setup(this, hit);
    }

    // 0:4 CharacterStatusStealth cs ...
    CharacterStatusStealth cs = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
    // 0:4 if (cs != null)
    if (cs != null) {
      // 0:8 cs.End();
      cs.End();
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusChocolateCovered ChocolateCovered ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2  ) 
  {
    // 0:4 CharacterStatusChocolateCovered s ...
    CharacterStatusChocolateCovered s = GetStatus(Refer.Status.ChocolateCovered) as CharacterStatusChocolateCovered;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusChocolateCovered>();
      s = this.gameObject.AddComponent<CharacterStatusChocolateCovered>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit);
        s.Setup(this, hit);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
      }
    }

    // 0:4 CharacterStatusStealth cs ...
    CharacterStatusStealth cs = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
    // 0:4 if (cs != null)
    if (cs != null) {
      // 0:8 cs.End();
      cs.End();
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Only the first application runs Setup. The invalid-counter handling is done by the caller.
  /// </summary>
  public CharacterStatusHpSpControl HpSpControl ( AttackTable.HitData hit  ) 
  {
    // 0:4 CharacterStatusHpSpControl s ...
    CharacterStatusHpSpControl s = GetStatus(Refer.Status.HpSpControl) as CharacterStatusHpSpControl;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusHpSpControl>();
      s = this.gameObject.AddComponent<CharacterStatusHpSpControl>();
      // 0:8 s.Setup(this, hit);
      s.Setup(this, hit);
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusInfect Infect ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusInfect s ...
    CharacterStatusInfect s = GetStatus(Refer.Status.Infect) as CharacterStatusInfect;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusInfect>();
      s = this.gameObject.AddComponent<CharacterStatusInfect>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusInfect Infect ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusInfect s ...
    CharacterStatusInfect s = GetStatus(Refer.Status.Infect) as CharacterStatusInfect;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusInfect>();
      s = this.gameObject.AddComponent<CharacterStatusInfect>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// The weapon value is passed to Setup as a float.
  /// </summary>
  public CharacterStatusStickiness Stickiness ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusStickiness s ...
    CharacterStatusStickiness s = GetStatus(Refer.Status.Stickiness) as CharacterStatusStickiness;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusStickiness>();
      s = this.gameObject.AddComponent<CharacterStatusStickiness>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal2, attacker);
        s.Setup(this, hit, (float)weaponParamStatVal2, attacker);
      }
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusStickiness Stickiness ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusStickiness s ...
    CharacterStatusStickiness s = GetStatus(Refer.Status.Stickiness) as CharacterStatusStickiness;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusStickiness>();
      s = this.gameObject.AddComponent<CharacterStatusStickiness>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
      // 0:8 Idle();
      Idle(false);
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatusLockOn LockOn ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusLockOn s ...
    CharacterStatusLockOn s = GetStatus(Refer.Status.LockOn) as CharacterStatusLockOn;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusLockOn>();
      s = this.gameObject.AddComponent<CharacterStatusLockOn>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Setup runs on every hit, so an existing Dominant is refreshed.
  /// </summary>
  public CharacterStatusDominant Dominant ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusDominant s ...
    CharacterStatusDominant s = GetStatus(Refer.Status.Dominant) as CharacterStatusDominant;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusDominant>();
      s = this.gameObject.AddComponent<CharacterStatusDominant>();
    }

    // 0:4 s.Setup(this, hit, attacker);
    s.Setup(this, hit, attacker);
    // 0:4 return s;
    return s;
  }

  public CharacterStatusLockOn LockOn ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusLockOn s ...
    CharacterStatusLockOn s = GetStatus(Refer.Status.LockOn) as CharacterStatusLockOn;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusLockOn>();
      s = this.gameObject.AddComponent<CharacterStatusLockOn>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// RemoveStatusAll runs only when TimeStop is newly applied. Statuses added while it runs survive
  /// a repeat TimeStop.
  /// </summary>
  public CharacterStatusTimeStop TimeStop ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 CharacterStatusTimeStop s ...
    CharacterStatusTimeStop s = GetStatus(Refer.Status.TimeStop) as CharacterStatusTimeStop;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 RemoveStatusAll();
      RemoveStatusAll();
      // 0:8 s = gameObject.AddComponent<CharacterStatusTimeStop>();
      s = this.gameObject.AddComponent<CharacterStatusTimeStop>();
      // 0:8 s.Setup(this, hit, attacker);
      s.Setup(this, hit, attacker);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Generic get-or-add for debuffs, keyed by statusType. Setup runs on creation only, and Idle is
  /// never forced.
  /// </summary>
  public T DebuffSetup < T > ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , Refer.Status statusType  ) where T : CharacterStatusDebuffBase
  {
    // 0:4 T s ...
    T s = GetStatus(statusType) as T;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<T>();
      s = this.gameObject.AddComponent<T>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit);
        s.Setup(this, hit);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
      }
    }

    // 0:4 return s;
    return s;
  }

  public CharacterStatus SetStatus < T > ( AttackTable.HitData hit , Refer.Status findStatus = Refer.Status.None  ) where T : CharacterStatus
  {
    // 0:4 return SetStatus(hit,typeof(T),findStatus);
    return SetStatus(hit, typeof(T), findStatus);
  }

  /// <summary>
  /// None means the lookup uses hit.effect. Setup runs on both new and existing components, so
  /// every hit refreshes the values. type must be a CharacterStatus subclass for the as-cast to
  /// give a component.
  /// </summary>
  public CharacterStatus SetStatus ( AttackTable.HitData hit , Type type , Refer.Status findStatus = Refer.Status.None  ) 
  {
    // 0:4 if (findStatus == Refer.Status.None)
    if (findStatus == Refer.Status.None) {
      // 0:8 findStatus = (Refer.Status)hit.effect;
      findStatus = (Refer.Status)hit.effect;
    }

    // 0:4 CharacterStatus s ...
    CharacterStatus s = GetStatus(findStatus);
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent(type) as CharacterStatus;
      s = this.gameObject.AddComponent(type) as CharacterStatus;
    }

    // 0:4 s.Setup(this, hit);
    s.Setup(this, hit);
    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// An existing component is kept untouched and the new hit's values are ignored.
  /// </summary>
  public CharacterStatus SetStatusNotOverride < T > ( AttackTable.HitData hit  ) where T : CharacterStatus
  {
    // 0:4 CharacterStatus s ...
    CharacterStatus s = GetStatus(((Refer.Status)hit.effect));
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<T>();
      s = this.gameObject.AddComponent<T>();
      // 0:8 s.Setup(this, hit);
      s.Setup(this, hit);
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Speed-related statuses are cleared first, keyed by this id. Setup then runs on both new and
  /// existing components.
  /// </summary>
  public CharacterStatusSpeedUp SpeedUp ( AttackTable.HitData hit  ) 
  {
    // 0:4 RemoveSpeedRelatedStatus(Refer.Status.SpeedUp);
    RemoveSpeedRelatedStatus(Refer.Status.SpeedUp);
    // 0:4 CharacterStatusSpeedUp s ...
    CharacterStatusSpeedUp s = GetStatus(Refer.Status.SpeedUp) as CharacterStatusSpeedUp;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusSpeedUp>();
      s = this.gameObject.AddComponent<CharacterStatusSpeedUp>();
    }

    // 0:4 s.Setup(this, hit);
    s.Setup(this, hit);
    // 0:4 return s;
    return s;
  }

  private CharacterStatusSpeedDown SpeedDown ( AttackTable.HitData hit , StageObject attacker  ) 
  {
    // 0:4 RemoveSpeedRelatedStatus(Refer.Status.SpeedDown);
    RemoveSpeedRelatedStatus(Refer.Status.SpeedDown);
    // 0:4 CharacterStatusSpeedDown s ...
    CharacterStatusSpeedDown s = GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusSpeedDown>();
      s = this.gameObject.AddComponent<CharacterStatusSpeedDown>();
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Speed-related statuses are cleared first. Setup runs only on a newly added component.
  /// </summary>
  public CharacterStatusSpeedDown SpeedDown ( AttackTable.HitData hit , bool isFromHit , int weaponParamStatVal1 , int weaponParamStatVal2 , StageObject attacker  ) 
  {
    // 0:4 RemoveSpeedRelatedStatus(Refer.Status.SpeedDown);
    RemoveSpeedRelatedStatus(Refer.Status.SpeedDown);
    // 0:4 CharacterStatusSpeedDown s ...
    CharacterStatusSpeedDown s = GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusSpeedDown>();
      s = this.gameObject.AddComponent<CharacterStatusSpeedDown>();
      // 0:8 if (isFromHit)
      if (isFromHit) {
        // 0:12 s.Setup(this, hit, attacker);
        s.Setup(this, hit, attacker);
      } else {
        // 0:12 s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
        s.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2, attacker);
      }
    }

    // 0:4 return s;
    return s;
  }

  /// <summary>
  /// Same clearing as SpeedUp, keyed by DebuffSpeedDown. Setup runs on every hit.
  /// </summary>
  public CharacterStatusDebuffSpeedDown SetupDebuffSpeedDown ( AttackTable.HitData hit  ) 
  {
    // 0:4 RemoveSpeedRelatedStatus(Refer.Status.DebuffSpeedDown);
    RemoveSpeedRelatedStatus(Refer.Status.DebuffSpeedDown);
    // 0:4 CharacterStatusDebuffSpeedDown s ...
    CharacterStatusDebuffSpeedDown s = GetStatus(Refer.Status.DebuffSpeedDown) as CharacterStatusDebuffSpeedDown;
    // 0:4 if (s == null)
    if (s == null) {
      // 0:8 s = gameObject.AddComponent<CharacterStatusDebuffSpeedDown>();
      s = this.gameObject.AddComponent<CharacterStatusDebuffSpeedDown>();
    }

    // 0:4 s.Setup(this, hit);
    s.Setup(this, hit);
    // 0:4 return s;
    return s;
  }

}
