/*
 * Drives a networked character from received state packets. Each frame, while the stage allows
 * user control, it converts every state packet in the owner's receive queue into a state. It
 * applies that state only if the packet's sequence number is accepted for its sender, and then
 * erases the packets that were handled.
 */
using UnityEngine;

public class NetworkController : ControllerBase {
	public override Identity GetIdentity() {
		return Identity.Network;
	}
	public override bool Thinking() {
		return false;
	}
	// Update is called once per frame
	public void Update () {
		if ( StageManager.IsValid() == false ) {
			return;
		}
		if ( StageManager.I.IsUserControlable() == false ) {
			return;
		}
		foreach( var model in owner.PacketReceiver.packets ) {
			Coop_Model_StatePacket packet = model as Coop_Model_StatePacket;
			if ( packet != null ) {
				IState state = packet.ToState();
				if ( state != null ) {
					if ( this.owner is Monster && this.owner.IsDead() == true ) {
						// 死亡状態ならステート変化処理はしない
					} else {
						if ( owner.IsValidSequenceNo( model.ClientId, model.SendNo ) == true ) {
							owner.SetSequenceNo( model.ClientId, model.SendNo );
							owner.StateContext.SetState(state, false);
						}
					}
				}
				
				// State packets are queued for deletion even when skipped for a dead monster or a
				// rejected sequence number. Packets of any other type are not queued here.
				owner.PacketReceiver.AddDeleteQueue( model );
			}
		}
		owner.PacketReceiver.EraseUsedPacket();
	}
}
