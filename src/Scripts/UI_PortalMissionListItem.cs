/*
 * Fills one banner in the portal mission list with a mission's name and boost-campaign icon. It
 * also keeps the mission so the menu's click handler can read it back. Setup points the banner's
 * button message at the given target, which receives OnClickMissionItem when the banner is tapped.
 */
using UnityEngine;

public class UI_PortalMissionListItem : UI_PortalLocationListItemBase
{

	//---------------------------------------------------------------------------------------
	//! @name SerializeFields.
	//---------------------------------------------------------------------------------------

	[SerializeField]
	UILabel titleLabel;

	[SerializeField]
	UIButtonMessage buttonMessage;

	[SerializeField]
	public UISprite BoostCampaignSprite;

	//! @name Coop Mission Read Status
	//---------------------------------------------------------------------------------------.
	public CoopQuestModel.Mission MissionData { get; private set; }

	/// <summary>
	/// Setup.
	/// </summary>
	public void Setup(CoopQuestModel.Mission mission, GameObject target = null)
	{
		// Read back by UI_PortalMissionListMenu.OnClickMissionItem after a tap on this banner.
		MissionData = mission;

		titleLabel.text = mission.name;

		buttonMessage.target = target;
		buttonMessage.functionName = "OnClickMissionItem";

		UISprite sprite = BoostCampaignSprite.gameObject.GetComponent<UISprite>();
		sprite.spriteName = GetBoostCampaignIconName( mission.gameType );
	}
}
