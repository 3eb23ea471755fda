/*
 * Lays out the room quest changer's location banners and fills them in. Shown banners are stacked
 * downward from the list top at a fixed spacing. Normal and event banners are both set to Normal
 * quest status, and event banners also get monthly boss data when the location has any.
 */
using UnityEngine;

namespace CoopPortal
{
public class ChangeLocationList : LocationList
{
	public ChangeLocationList()
	{

	}

	protected override void BannerListReposition()
	{
		// Fixed vertical pitch per banner: the banner at index 2 sits at m_ListTopHeight minus
		// 390.
		int num = 195;
		for (int i = 0; i < this.m_ShowBunnerList.Count; i++)
		{
			this.m_ShowBunnerList[i].transform.localPosition = Vector3.up * (this.m_ListTopHeight - (float)num * (float)i);
		}
	}

	protected override void SetupMissionBanner(UI_PortalMissionListItem locationBanner, LocationModel location)
	{
		locationBanner.Setup(location.LocationData, base.gameObject);
		locationBanner.SetQuestStatus(global::QuestModel.Param.Status.Normal);
		locationBanner.BeginLoadStampPrefab(location.LocationData);
	}

	protected override void SetupMissionEventBanner(UI_PortalEventLocationListItem eventLocationBanner, LocationModel location)
	{
		eventLocationBanner.SetBoostCampaignIcon(location.LocationData.gameType);
		eventLocationBanner.SetQuestStatus(global::QuestModel.Param.Status.Normal);
		eventLocationBanner.BeginLoadStampPrefab(location.LocationData);
		Assets.App.Scripts.UI.Coop.Model.EventMonthlyBossData eventMonthlyBossData = location.GetMonthlyBossData();
		if (eventMonthlyBossData != null)
		{
			eventLocationBanner.SetMonthlyData(eventMonthlyBossData);
		}
	}
}
}
