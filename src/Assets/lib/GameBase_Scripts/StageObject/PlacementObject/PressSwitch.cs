/*
 * Floor switch that turns on while a qualifying player or stage object rests in its trigger, and
 * turns off when that presser leaves. Start runs WaitForPress, which waits for the Playing stage
 * state, arms the switch through press, and one frame later turns it off if nothing has pressed
 * it. Trigger callbacks filter the collider and call SwitchReaction. SwitchReaction updates
 * onSwitch and onSwitchCount, then either sends the change to the host (mirror mode) or applies it
 * through LogicChange. HandleCoopEvent applies packets from other members through the same
 * counting and state changes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class PressSwitch : SwitchBase
{
	/// <summary>
	/// Number of presses counted on this side; in coop it keeps the switch on until every counted
	/// presser has left.
	/// </summary>
	protected int onSwitchCount = 0;
	protected bool onSwitch = false;
	public bool press = false;
    /// <summary>
    /// Set by the first press and read by WaitForPress to decide whether to start the switch off.
    /// </summary>
    private bool stayFlag;
    /// <summary>
    /// Rigidbody of the stage object currently on the switch; it is set in OnTriggerStay and
    /// cleared on exit, so Update only wakes stage objects, never players.
    /// </summary>
    private Rigidbody rb;
	protected override void Start()
	{
        base.Start();
        StartCoroutine( WaitForPress() );
    }

    protected override void Update()
    {
        base.Update();
        if (onSwitch && rb != null) {
             // rb.WakeUpが1フレームしか有効でないのでインターバル15フレームで定期的にwakeupを呼ぶ
             if( Time.frameCount % 15 == 0 ) {
                 rb.WakeUp();
             }
        }
    }

    /// <summary>
    /// Left empty so presses register only through OnTriggerStay, which also waits until press is
    /// set.
    /// </summary>
    protected override void OnTriggerEnter(Collider collider)
    {
    }
	protected virtual void OnTriggerStay(Collider collider)
	{
        // Acting only while armed and not already on means each stay counts once until an exit
        // turns the switch off again.
        if (press&&!onSwitch)
        {
            GameObject obj = collider.gameObject;
            int layer = obj.layer;
            if (layer == LayerMask.NameToLayer("CharacterPusher"))
            {
                CharacterPushListener CPL = obj.GetComponent<CharacterPushListener>();
                Character chara = CPL.parentChara;
                Player player = chara as Player;
                // Players that are enemies, dead, returning or appearing, puppets, standalone in
                // coop, flying or helpers are ignored.
                if (player == null)
                {
                    return;
                }
                if (player.IsEnemy())
                {
                    return;
                }
				if( player.IsDead() ) {
                	return;
                }
                if (player.IsReturning || player.IsAppearing)
                {
                    return;
                }
                if (player.IsPuppet)
                {
                    return;
                }
                if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && player.IsStandalone)
                {
                    return;
                }
                if (player.IsFlying())
                {
                    return;
                }
                if (Singleton<CharacterManager>.I.IsHelper(chara))
                {
                    return;
                }
                SwitchReaction(true);
            }
            else if (layer == LayerMask.NameToLayer("StageObject"))
            {
                // A collider without its own rigidbody falls back to the rigidbody of its parent
                // transform.
                if (collider.rigidbody == null)
                {
                    rb = collider.gameObject.transform.parent.rigidbody;
                }
                else
                { 
                  rb = collider.rigidbody;
                }
                // rb.WakeUpがずっと呼ばれていないと反応しなくなるので
                SwitchReaction(true);   
            }
        }
    }
	protected virtual void OnTriggerExit(Collider collider)
	{
        // Exit checks fewer conditions than stay, so a dead, returning or flying player leaving
        // still turns the switch off.
        if (press&&onSwitch)
        {
            GameObject obj = collider.gameObject;
            int layer = obj.layer;
            if (layer == LayerMask.NameToLayer("CharacterPusher"))
            {
                CharacterPushListener CPL = obj.GetComponent<CharacterPushListener>();
                Character chara = CPL.parentChara;
                Player player = chara as Player;
                if (player == null)
                {
                    return;
                }
                if (player.IsEnemy())
                {
                    return;
                }
                if (player.IsPuppet)
                {
                    return;
                }
                if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && player.IsStandalone)
                {
                    return;
                }
                if (Singleton<CharacterManager>.I.IsHelper(chara))
                {
                    return;
                }
                SwitchReaction(false);
            }
            else if (layer == LayerMask.NameToLayer("StageObject"))
            {
                rb = null;
                SwitchReaction(false);
            }
        }
    }
    /// <summary>
    /// In mirror mode only the flag and the local count change here; the integer packet (1 for on,
    /// 0 for off) lets the host run LogicChange through HandleCoopEvent.
    /// </summary>
    protected virtual void SwitchReaction(bool valid)
    {
        int count = 0;
        if (valid)
        {
            stayFlag = true;
            onSwitch = true;
            ++onSwitchCount;
            count = 1;
        }
        else
        {
            onSwitch = false;
            --onSwitchCount;
            count = 0;
        }

        //Coop制御
        if (CoopMode == CoopModeType.MIRROR)
        {
            Coop_Model_Integer model = new Coop_Model_Integer();
            model.IntegerValue = count;
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Integer>(model);
        }
        else
        {
            LogicChange(valid);
        }
    }

    /// <summary>
    /// Plays only on a real off-to-on change and only while armed; it is called before Validate so
    /// IsValid still shows the old state.
    /// </summary>
    protected virtual void ValidSE()
    {
        if (!IsValid && press)
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.floor_switch_valid);
        }
    }
    protected virtual void InvalidSE()
    {
        if (IsValid && press)
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.floor_switch_valid);
        }
    }
    protected void LogicChange(bool valid)
    {
        // Example: two members pressing give a count of 2; when one leaves, the count drops to 1
        // and the switch stays on in coop; when the second leaves, it reaches 0 and the switch
        // invalidates.
        if (IsValid && !valid)
        {
            //coop中なら反応中のオブジェクトがあるかどうかを調べる。
            if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
            {
                if (onSwitchCount > 0)
                {
                    return;
                }
            }
            // Zeroing here also clears the count when the switch turns off outside coop, where the
            // count is not consulted.
            onSwitchCount = 0;
            InvalidSE();
            Invalidate();
        }
        else if (!IsValid)
        {
            if (valid)
            {
                ValidSE();
                Validate();
            }
        }
    }
    /// <summary>
    /// Polls once per frame until the stage is Playing.
    /// </summary>
    private IEnumerator WaitForPress()
    {
        while (true)
        {
            if (Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        press = true;

        // The extra frame gives OnTriggerStay a chance to set stayFlag for anything already on the
        // switch; if nothing did, the switch starts off.
        yield return new WaitForEndOfFrame();
 
        if (!stayFlag) {
            Invalidate();
        }
    }
    
    /// <summary>
    /// Disarms the switch, so trigger events are ignored until press is set again, and turns it off
    /// if it is on.
    /// </summary>
    public void Reset()
    {
        press = false;
        if (IsValid)
        {
            Invalidate();
        }
    }

    /// <summary>
    /// Returns true when this class handled the packet; other packet types go to the base handler.
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.INTEGER:
                {
                    Coop_Model_Integer onOff = model as Coop_Model_Integer;
                    bool valid = false;
                    // Same counting as SwitchReaction, applied on the side that receives the
                    // packet.
                    if (onOff.IntegerValue == 1)
                    {
                        ++onSwitchCount;
                        valid = true;
                    }
                    else
                    {
                        --onSwitchCount;
                        valid = false;
                    }
                    LogicChange(valid);
                }
                break;
            case PACKET_TYPE.SWITCHBASE_VALIDATE:
                {
                    // Validate and invalidate packets set the state directly from the packet
                    // instead of calling Validate or Invalidate, with the matching sound played
                    // first.
                    ValidSE();
                    Coop_Model_SwitchBaseValidate settings = model as Coop_Model_SwitchBaseValidate;
                    IState state = settings.ToState();
                    this.StateContext.SetState(state);
                }
                break;
            case PACKET_TYPE.SWITCHBASE_INVALIDATE:
                {
                    InvalidSE();
                    Coop_Model_SwitchBaseInvalidate settings = model as Coop_Model_SwitchBaseInvalidate;
                    IState state = settings.ToState();
                    this.StateContext.SetState(state);
                }
                break;
            default:
                return base.HandleCoopEvent(model);
        }
        return true;
    }
}
