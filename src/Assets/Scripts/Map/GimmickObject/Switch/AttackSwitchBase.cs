/*
 * Turns hits into switch toggles. Both HitReaction overloads call SwitchReaction, which in mirror
 * co-op mode sends a hit packet carrying IsUnlock and otherwise toggles locally. HandleCoopEvent
 * applies a received hit packet's IsUnlock, then toggles.
 */
using UnityEngine;

public class AttackSwitchBase : SwitchBase
{

	protected override void HitReaction(Collider collider)
	{
		base.HitReaction(collider);
		SwitchReaction();
	}

	protected override void HitReaction(AttackCollision ac)
	{
		base.HitReaction(ac);
		SwitchReaction();
	}

	protected virtual void SwitchReaction()
	{
		// Coop의 경우, Host 로 데미지 전송 처리
		if (CoopMode == CoopModeType.MIRROR)
		{
			// The stage object id lets the receiver find this switch.
			var packet = new Coop_Model_Hit(); 

			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this); 
			packet.IsUnlock = IsUnlock;
			
			Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Hit>(packet, true, null);
		}	
		else
		{
			LogicChange();	
		}
	}

	protected override bool IsValidDamage(Collider collider)
	{
		if (!base.IsValidDamage(collider))
			return false;

		var attackCollision = collider.gameObject.GetComponent<AttackCollision>();

		if (attackCollision == null)
			return false;
		

		// Only hits whose attacker is the local player's character count.
		if (attackCollision.Attacker == null || Singleton<CharacterManager>.I.myChara == null)
			return false;

		return attackCollision.Attacker == Singleton<CharacterManager>.I.myChara;
	}

	protected void LogicChange()
	{
		// Ignores toggles while IsAttackable is false, such as during a subclass's color tween.
		if (!IsAttackable)
			return;
		if (IsValid)
			Invalidate();
		else
			Validate();
	}

	public override bool HandleCoopEvent (Coop_Model_Base model)
	{
		switch(model.packet_type)
		{
			case PACKET_TYPE.HIT:
			{
				var packet = (Coop_Model_Hit)model;
				IsUnlock = packet.IsUnlock;
				LogicChange();
			}
			break;

			default:
				return base.HandleCoopEvent(model);
		}
		// True marks a hit packet as handled; other packet types go to the base class.
		return true;
	}
}
