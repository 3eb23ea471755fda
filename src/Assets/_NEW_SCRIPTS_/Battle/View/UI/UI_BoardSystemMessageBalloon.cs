/*
 * Shows a board entry's system message in place of the user message that the base class set.
 */
using UnityEngine;

public class UI_BoardSystemMessageBalloon : UI_BoardTextBalloon
{

	protected override void SetupInfoImpl(BoardMessageModel.Param boardMessageModel)
	{
		m_MessageTextField.text = boardMessageModel.systemMessage;
	}
}
