/*
 * Shows one of two messages held in text, separated by ':'. Each hit records whether the attack
 * passes the ConditionalChecker.
 */
using UnityEngine;
using System;

public class ConditionalAlternativeDialogObject : DialogObject
{
	public ConditionalAlternativeDialogObject()
	{
	}
	
	ConditionalChecker conditionalChecker;
	bool textFlag;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;
		conditionalChecker = new ConditionalChecker(po);
	}
	
	protected override void HitReaction(Collider collider)
	{
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		textFlag = conditionalChecker.IsValidAttackable(ac);

		// timer acts as a cooldown; the animation plays even when the object is dead.
		if (timer <= 0)
		{
			if (anime != null)
			{
				anime.Play();
			}
			if (IsDead()) { return; }
			openTalkEvent();
			timer = restTime;
		}
	}

	void openTalkEvent()
	{
		InGameManager.I.SetDialogWindowType(windowType);
		// With "A:B", a valid attack shows A and an invalid one shows B; text with no ':' always
		// shows A.
		string[] textArray = text.Split(':');
		if (textArray.Length >= 2 && !textFlag)
		{
			InGameManager.I.ShowMessageDialogEvent(textArray[1]);
		}
		else
		{
			InGameManager.I.ShowMessageDialogEvent(textArray[0]);
		}
	}
}
