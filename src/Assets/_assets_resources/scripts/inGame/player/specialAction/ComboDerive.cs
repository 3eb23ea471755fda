/*
 * Lets a player branch out of a normal-attack combo into a derive state, then swaps in derive idle
 * and walk motions and turns the next charge attack into the derive finish. Setup reads the attack
 * count that unlocks the derive, the two derive motions and whether the finish attack is attached.
 * ChargeStartAction turns the derive on once the combo has reached that count, and ResetCharge or
 * a disconnect turns it off again. SetDeriveFlag broadcasts each change from the original player,
 * and HandleCoopEvent applies the received value on the other clients.
 */
using UnityEngine;

public class ComboDerive : SpecialAction
{
    const Refer.SpecialActionType finishType = Refer.SpecialActionType.ComboDeriveFinish;

    // 派生実行しているか？
    public bool isDerive = false;
    // 派生中のタッチダウン時のモーション
    string deriveIdleMotion = null;
    // 派生中の移動モーション
    string deriveWalkMotion = null;
    // 派生タイプが終結攻撃
    bool isFinishAtttack = false;
    // 何回目の攻撃から派生が可能となるか（デフォルトは3回目の終結攻撃）
    int deriveNum = 3;

    public override int GetID()
    {
        return 21;
    }

    public override void Setup(Player player)
    {
        base.Setup(player);

        // The derive threshold stays at its default of 3 unless extend data has an entry for this
        // action's id and the attack number list is long enough to hold that index.
        CardModel.Param.ExtendData extendData = player.GetExtendData();
        int index = extendData.GetSpecialAttackIdx(GetID());
        if (index >= 0 && extendData.attack.num.Count > index)
        {
            deriveNum = extendData.attack.num[index];
        }

        // モーション変更
        deriveIdleMotion = owner.unit.GetComboDeriveIdleMotion(owner.jobStyleScene);
        deriveWalkMotion = owner.unit.GetComboDeriveWalkMotion(owner.jobStyleScene);

        // The flag decides whether ChargeStartAction enters the derive state, so a player without
        // the finish action can still start the special attack but never derives.
        isFinishAtttack = player.CanAttachSpecialAction(Refer.SpecialActionType.ComboDeriveFinish);
    }

    public override void ChargeStartAction(UserController uc)
    {
        // 通常攻撃後
        if (uc.NormalAttackIndex >= deriveNum)
        {
            // 長押し使用出来る特別処理の種類
            uc.SpecialActionType = (Refer.SpecialActionType)GetID();

            if (isFinishAtttack)
            {
                SetDeriveFlag(true);
            }

            uc.InvokeSpecialAttack(skillId, false);
        }
    }

    /// <summary>
    /// 派生フラグの設定
    /// </summary>
    void SetDeriveFlag(bool derive)
    {
        // Returning on an unchanged value keeps repeated resets from sending duplicate packets.
        if (isDerive == derive)
        {
            return;
        }

        isDerive = derive;

        // Only the owning client broadcasts, and only in synchronized play; remote copies get the
        // value through HandleCoopEvent instead.
        if (CoopManager.IsSynchronize && owner.IsOriginal)
        {
            Coop_Model_SpecialAction coopModel = new Coop_Model_SpecialAction(GetID());
            coopModel.Val = isDerive ? (int)1 : (int)0;
            coopModel.dest_object_id = GetOwnerObjectId();
            CoopManager.I.SendInGameEventPacketBroadcast(coopModel, true, null);
        }
    }


    public override void OnTouchUp()
    {
        owner.RemoveAttackInChargeStatus();
    }

    public override Refer.SpecialActionType PreprocessForExecuteChargeAttack(Refer.SpecialActionType type)
    {
        // While derived, any charge attack type passed in is replaced by the finish attack.
        if (isDerive)
        {
            return Refer.SpecialActionType.ComboDeriveFinish;
        }
        return base.PreprocessForExecuteChargeAttack(type);
    }


    /// <summary>
    /// 長押しリセット
    /// 特定のスキルで使用
    /// </summary>
    public override void ResetCharge()
    {
        // Clearing the flag here also sends the off state to the other clients when this player is
        // the original.
        SetDeriveFlag(false);
        owner.RemoveAttackInChargeStatus();
    }


    public override bool CanChangeMotion(Refer.DefaultSettingMotion motionType)
    {
        switch (motionType)
        {
            case Refer.DefaultSettingMotion.idle:
            case Refer.DefaultSettingMotion.walk:
            case Refer.DefaultSettingMotion.run:
            case Refer.DefaultSettingMotion.chargeIdle:
            case Refer.DefaultSettingMotion.chargeWalk:
            case Refer.DefaultSettingMotion.skillIdle:
            case Refer.DefaultSettingMotion.skillWalk:
            case Refer.DefaultSettingMotion.skillIdle2:
            case Refer.DefaultSettingMotion.skillWalk2:
            case Refer.DefaultSettingMotion.chargeIdle2:
            case Refer.DefaultSettingMotion.chargeWalk2:
                // These motion types may only be swapped while derived; otherwise the base class
                // decides.
                if (isDerive)
                {
                    return true;
                }
                break;
        }
        return base.CanChangeMotion(motionType);
    }

    /// <summary>
    /// Returns the derive motions without checking isDerive; the idle and walk types listed here
    /// match those that CanChangeMotion allows while derived.
    /// </summary>
    public override string GetMotion(Refer.DefaultSettingMotion motionType)
    {
        switch (motionType)
        {
            case Refer.DefaultSettingMotion.idle:
            case Refer.DefaultSettingMotion.chargeIdle:
            case Refer.DefaultSettingMotion.skillIdle:
            case Refer.DefaultSettingMotion.skillIdle2:
            case Refer.DefaultSettingMotion.chargeIdle2:
                {
                    return deriveIdleMotion;
                }
            case Refer.DefaultSettingMotion.walk:
            case Refer.DefaultSettingMotion.run:
            case Refer.DefaultSettingMotion.chargeWalk:
            case Refer.DefaultSettingMotion.skillWalk:
            case Refer.DefaultSettingMotion.skillWalk2:
            case Refer.DefaultSettingMotion.chargeWalk2:
                {
                    return deriveWalkMotion;
                }
        }
        return base.GetMotion(motionType);
    }

    // 通信時に派生状態が同期された時
    public override void HandleCoopEvent(Coop_Model_SpecialAction model)
    {
        // ビックリマーク使った後に、ダメージを受けると相手側も特殊攻撃状態を解除されてしまう対策
        if (model.Val == 1)
        {
            // ビックリマークを使った状態をONにする
            isDerive = true;
        }
        else if (model.Val == 0)
        {
            // ビックリマークを使っていない状態にする
            isDerive = false;
        }

        base.HandleCoopEvent(model);
    }

    // 通信切断
    public override void OnDisconnect()
    {
        base.OnDisconnect();
        // Clears the derive locally, and broadcasts the off state too if still synchronized.
        SetDeriveFlag(false);
    }
}
