/*
 * A confirmation menu for event-board resets, built on UI_ExploreResetMenu. Open passes the cost
 * and callback to the base, then sets the question and ticket header. DisableMessage returns the
 * gold-shortage message text.
 */
using UnityEngine;

public class UI_EventBoardQuestMenu : UI_ExploreResetMenu
{
	[SerializeField]
	private UILabel		labelQuestion;

	[SerializeField]
	private UILabel labelHave;

	public void Open (int resetCost, string question, System.Action<bool> onComplete)
	{
		Open (resetCost, onComplete);

		labelQuestion.text = question;
		labelHave.text = MessageManager.I.GetMessage (Message.Common_msg.VOTE_TICKET_NUM_HEADER);
	}

	protected override string DisableMessage()
	{
		return MessageManager.I.GetMessage (Message.Common_msg.ERR_CITY_UNION_GOLD_NOT_ENOUGH);
	}
}
