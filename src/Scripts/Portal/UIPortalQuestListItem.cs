/*
 * Fills one list row with a cooperative quest's name and clear requirement, and points the row's
 * button at OnClickQuestItem on the given target. Setup keeps the quest in QuestData so code
 * holding the row can read which quest it shows.
 */
using UnityEngine;

public class UI_PortalQuestListItem : MonoBehaviour
{
	// ----------------------------------------
	// public methods

	public CoopQuestModel.Quest QuestData {get; private set;}

	
	public void Setup(CoopQuestModel.Quest quest, GameObject target = null)
	{
		QuestData = quest;

		titleLabel.text = quest.name;
		requirementLabel.text = quest.clearRequirement;

		buttonMessage.target = target;
		// The method is looked up by this exact name on the target, so renaming it there breaks
		// the click.
		buttonMessage.functionName = "OnClickQuestItem";
	}


	// ----------------------------------------
	// inspector parameters

	#pragma warning disable 0649
	[SerializeField] private UILabel eventLabel;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel requirementLabel;
	[SerializeField] private UILabel staminaValueLabel;
	[SerializeField] private UISprite beginnerIcon;
	[SerializeField] private UISprite normalIcon;
	[SerializeField] private UISprite headIcon;
	[SerializeField] private UISprite ultimateIcon;
	[SerializeField] private UIButtonMessage buttonMessage;
	#pragma warning restore 0649	
}
