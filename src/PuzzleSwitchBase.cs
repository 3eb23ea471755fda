/*
 * A hittable puzzle switch that cycles through three symbols (Alpha, Beta and Gamma) and keeps
 * every switch sharing its objectId on the same symbol. A non-skill hit advances the symbol
 * through LogicChange on the owner side. A coop mirror instead sends a HIT packet to the host, and
 * the host's HandleCoopEvent advances it there. State packets from the host set the matching state
 * directly. Each state's OnEnter writes the symbol into the placement data, updates the animator
 * and pushes the same state to peer switches, while LogicChange and OnLogicChange are empty hooks
 * for subclasses.
 */
using System;
using UnityEngine;

public class PuzzleSwitchBase : PlacementObject
{
    //==========================================
    // データ
    //==========================================

    public enum StateID {
        /// <summary>
        /// State ids run 3, 4 and 5, with Max at 6.
        /// </summary>
        ALPHA = 3,
        BETA,
        GAMMA,

        Max,
    }

    [Serializable]
    public new class QuestData : StageObject.QuestData {
        /// <summary>
        /// Defaults to Gamma here, while Symbol falls back to Alpha when the placement data is not
        /// an InGameManager.PuzzleSwitch.
        /// </summary>
        public SymbolType symbolType = SymbolType.Gamma;
    }

    public enum SymbolType
    {
        Alpha,
        Beta,
        Gamma,
        COUNT
    }

    Animator animator;

    public SymbolType Symbol { 
        get
        {
            // The symbol lives in the placement data rather than in a field; without
            // InGameManager.PuzzleSwitch data, reads return Alpha and writes are dropped.
            var data = baseData as InGameManager.PuzzleSwitch;
            if (data == null)
            {
                return SymbolType.Alpha;
            }
            return data.symbolType;
        } 
        set 
        {
            var data = (baseData as InGameManager.PuzzleSwitch);
            if (data == null)
            {
                return;
            }
            data.symbolType = value;
        }
    }

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        
        // After base setup, hp and maxHp are both set to int.MaxValue, overriding whatever the
        // quest data supplied.
        baseData.questData.hp = baseData.questData.maxHp = int.MaxValue;
    }

    // 呼び出しの早い順
    protected override void Awake()
    {
        base.Awake();
        // The state context must exist before Start, which sets the first state through it.
        this.StateContext = new PuzzleSwitchStateContext();
        animator = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();

        IsTargetable = true;
        IsAttackable = true;

        // The starting state comes from the stored symbol, and values outside the three symbols
        // fall back to Alpha.
        switch (Symbol)
        {
            case SymbolType.Alpha:
                ChangeToAlpha();
                break;
            case SymbolType.Beta:
                ChangeToBeta();
                break;
            case SymbolType.Gamma:
                ChangeToGamma();
                break;
            default:
                ChangeToAlpha();
                break;
        }
        
        // CoopMode is assigned only after the initial state change, so the MIRROR guard in the
        // ChangeTo methods sees whatever mode was in place before. In coop, the room owner holds
        // the original and the other players mirror it.
        var coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (coop)
        {
            if (Singleton<CoopManager>.I.IsRoomOwner())
            {
                CoopMode = StageObject.CoopModeType.ORIGINAL;
            }
            else
            {
                CoopMode = StageObject.CoopModeType.MIRROR;
            }
        }
    }

    /// <summary>
    /// Effect id created by IsSkill when a skill hit is blocked.
    /// </summary>
    static readonly int invalidEffectId = 3132;
    protected override void HitReaction(Collider collider)
    {
        var ac = collider.GetComponent<AttackCollision>();
        if(ac == null)
        {
            return;
        }
        
        // Skill hits return here, so they skip both the base reaction and the symbol change.
        if(IsSkill(ac))
        {
            return;
        }

        base.HitReaction(collider);
        SwitchReaction();
    }


    protected override void HitReaction(AttackCollision ac)
    {
        if(IsSkill(ac))
        {
            return;
        }
        base.HitReaction(ac);
        SwitchReaction();
    }
    EffectController effect;
    bool IsSkill(AttackCollision ac)
    {
        var player = ac.Attacker as Player;
        if (player == null)
        {
            return false;
        }
        
        // A blocked skill plays the guard sound and replaces any earlier blocked-hit effect, so
        // only one stays alive.
        if (player.IsActionSkill(ac.skillId))
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.guard);
            if (effect != null)
            {
                Singleton<EffectManager>.I.Destroy(effect);
                effect = null;
            }
            effect = Singleton<EffectManager>.I.Create(invalidEffectId, transform);
            return true;
        }
        return false;
    }

    void SwitchReaction()
    {
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            // A mirror does not change its own symbol; it asks the host, which handles the request
            // in the HIT case of HandleCoopEvent.
            Coop_Model_Hit packet = new Coop_Model_Hit();
            packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketToHost(packet);
        }
        else
        {
            // Cycles by symbol value modulo 3: Alpha 0 goes to Beta 1, Beta goes to Gamma 2, and
            // Gamma 2 + 1 = 3 wraps to Alpha 0.
            LogicChange((SymbolType)(((int)this.Symbol + 1) % 3));
        }
    }

    /// <summary>
    /// Empty in this class, so a hit has a visible result only where a subclass overrides this
    /// method.
    /// </summary>
    protected virtual void LogicChange(SymbolType type)
    {
    }

    protected virtual void OnLogicChange()
    {

    }

    // ステートを切り替える
    protected virtual void ChangeToAlpha()
    {
        // Mirrors never pick their own state; they only apply states received in HandleCoopEvent.
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            return;
        }

        var state = new PuzzleSwitchBaseStateAlpha(this);
        StateContext.SetState(state);
    }
    
    protected virtual void ChangeToBeta()
    {
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            return;
        }

        var state = new PuzzleSwitchBaseStateBeta(this);
        StateContext.SetState(state);
    }

    protected virtual void ChangeToGamma()
    {
        if (CoopMode == StageObject.CoopModeType.MIRROR)
        {
            return;
        }

        var state = new PuzzleSwitchBaseStateGamma(this);
        StateContext.SetState(state);
    }

    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.SWITCHBASE_ALPHA:
                {
                    var convModel = model as Coop_Model_PuzzleSwitchBaseAlpha;
                    var state = convModel.ToState();
                    // Received states go straight to the state context, bypassing the MIRROR guard
                    // in the ChangeTo methods.
                    StateContext.SetState(state, false);
                    return true;
                }
            case PACKET_TYPE.SWITCHBASE_BETA:
                {
                    var convModel = model as Coop_Model_PuzzleSwitchBaseBeta;
                    var state = convModel.ToState();
                    StateContext.SetState(state, false);
                    return true;
                }
            case PACKET_TYPE.SWITCHBASE_GAMMA:
                {
                    var convModel = model as Coop_Model_PuzzleSwitchBaseGamma;
                    var state = convModel.ToState();
                    StateContext.SetState(state, false);
                    return true;
                }
            case PACKET_TYPE.HIT: //オリジナルの状態変化
                {
                    // Host side of a mirror's hit: advances the symbol the same way SwitchReaction
                    // does locally.
                    LogicChange((SymbolType)(((int)this.Symbol + 1) % 3));
                    return true;
                }
        }
        return base.HandleCoopEvent(model);
    }

    public class PuzzleSwitchBaseStateAlpha : PlacementObjectStateIdle
    {
        public PuzzleSwitchBaseStateAlpha(PuzzleSwitchBase p)
            :base(p)
        {
        }

        public override int GetID()
        {
            return (int)PuzzleSwitchBase.StateID.ALPHA;
        }
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            var prev = owner as PuzzleSwitchBase;

            if (prev == null)
            {
                return;
            }

            // Symbol is written before peers are visited, so the symbol check below stops the
            // chain when peers push the state back to this switch.
            prev.Symbol = PuzzleSwitchBase.SymbolType.Alpha;
            // The animator's symbol value is 0 for Alpha, 1 for Beta and 2 for Gamma.
            prev.animator.SetInteger("symbol", 0);

            // OnLogicChange fires only when the state actually changes, not when Alpha is entered
            // again.
            if (!(prev_state is PuzzleSwitchBaseStateAlpha))
            {
                prev.OnLogicChange();
            }

            // Every switch registered under the same objectId is moved to Alpha unless it already
            // shows Alpha. Each peer repeats this loop until all of them match, and peers in
            // MIRROR mode ignore the call.
            var list = Singleton<StageManager>.I.GetPuzzleSwitches(prev.objectId);
            foreach (var ps in list)
            {
                if (ps == prev)
                {
                    continue;
                }
                if (ps.Symbol == PuzzleSwitchBase.SymbolType.Alpha)
                {
                    continue;
                }
                ps.ChangeToAlpha();
            }
        }
    }

    public class PuzzleSwitchBaseStateBeta : PlacementObjectStateIdle
    {
        public PuzzleSwitchBaseStateBeta(PuzzleSwitchBase p)
            :base(p)
        {
        }

        public override int GetID()
        {
            return (int)PuzzleSwitchBase.StateID.BETA;
        }
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            var prev = owner as PuzzleSwitchBase;

            if (prev == null)
            {
                return;
            }

            prev.Symbol = PuzzleSwitchBase.SymbolType.Beta;
            prev.animator.SetInteger("symbol", 1);

            if (!(prev_state is PuzzleSwitchBaseStateBeta))
            {
                prev.OnLogicChange();
            }

            // Same propagation as Alpha, applied with Beta.
            var list = Singleton<StageManager>.I.GetPuzzleSwitches(prev.objectId);
            foreach (var ps in list)
            {
                if (ps == prev)
                {
                    continue;
                }
                if (ps.Symbol == PuzzleSwitchBase.SymbolType.Beta)
                {
                    continue;
                }
                ps.ChangeToBeta();
            }
        }
    }

    public class PuzzleSwitchBaseStateGamma : PlacementObjectStateIdle
    {
        public PuzzleSwitchBaseStateGamma(PuzzleSwitchBase p)
            :base(p)
        {
        }

        public override int GetID()
        {
            return (int)PuzzleSwitchBase.StateID.GAMMA;
        }
        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            var prev = owner as PuzzleSwitchBase;

            if (prev == null)
            {
                return;
            }

            prev.Symbol = PuzzleSwitchBase.SymbolType.Gamma;
            prev.animator.SetInteger("symbol", 2);

            if (!(prev_state is PuzzleSwitchBaseStateGamma))
            {
                prev.OnLogicChange();
            }

            // Same propagation as Alpha, applied with Gamma.
            var list = Singleton<StageManager>.I.GetPuzzleSwitches(prev.objectId);
            foreach (var ps in list)
            {
                if (ps == prev)
                {
                    continue;
                }
                if (ps.Symbol == PuzzleSwitchBase.SymbolType.Gamma)
                {
                    continue;
                }
                ps.ChangeToGamma();
            }
        }
    }
}
