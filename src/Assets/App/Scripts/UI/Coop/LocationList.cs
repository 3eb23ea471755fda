/*
 * Builds a vertical list of banner GameObjects for co-op locations. Open creates campaign banners
 * first, then one banner per location, sorted by boss and event flags. UpdateShowList filters
 * these banners by category and stacks the visible ones at fixed intervals. m_BunnerList owns
 * every created banner, and m_ShowBunnerList holds the visible subset in display order; both are
 * rebuilt on each non-empty Open. Clicks end in SelectLocation or the notification manager, and
 * PlayCloseAnimation animates only the visible subset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	public class LocationList : MonoBehaviour
	{
		/// <summary>
		/// Vertical spacing in local units between consecutive visible banners, used by
		/// BannerListReposition.
		/// </summary>
		[SerializeField] private int m_itemHeight = 160;
		/// <summary>
		/// Local y of the first visible banner; with the default values the banner at index 2 sits
		/// at 300 - 160 * 2 = -20.
		/// </summary>
		[SerializeField] protected float m_ListTopHeight = 300f;

		/// <summary>
		/// Activated instead of the list when IsEmpty finds nothing to show.
		/// </summary>
		[SerializeField] protected GameObject m_CoopDisable;
		[SerializeField] protected UILabel m_dummyLabel;
		[SerializeField] public UIScrollView m_scrollView;

		/// <summary>
		/// Every banner created by the last non-empty Open, campaign banners first; these are
		/// destroyed on the next non-empty Open.
		/// </summary>
		protected List<GameObject> m_BunnerList = new List<GameObject>();
		/// <summary>
		/// The subset of m_BunnerList that passed the current category filter, in the same order;
		/// it is also the set animated on close.
		/// </summary>
		protected List<GameObject> m_ShowBunnerList = new List<GameObject>();

		protected const string NormalLocationBunnerAssetPath = "UI/Prefabs/Portal/UI_PortalMissionListItem";
		protected const string EventLocationBunnerAssetPath = "UI/Prefabs/Portal/UI_PortalEventLocationListItem";

		protected OnSelectLocation m_OnSelectLocation;

		public delegate void OnSelectLocation(int locationId);

		public void Open(
			LocationModel[] locations,
			EventModel eventData,
			OnSelectLocation onSelectLocation,
			int category = 0
		)
		{
			// With no locations and no campaign banner, Open returns early, and the banners and
			// callback from the previous Open stay in place.
			if(IsEmpty(locations, eventData))
			{
				m_CoopDisable.SetActive(true);
				return;
			}
			m_CoopDisable.SetActive(false);

			m_OnSelectLocation = onSelectLocation;
			// Old banners are destroyed before new ones are made, so repeated Open calls do not
			// pile up objects.
			ClearLocationBannerList();
			CreateLocationBannerList(locations, eventData);

			UpdateShowList(category);
		}

		/// <summary>
		/// True only when both sources are empty: there are zero locations, and either there is no
		/// event data or the event has no campaign banner.
		/// </summary>
		private bool IsEmpty(LocationModel[] locations, EventModel eventData)
		{
			bool info = true;
			info &= locations.Length <= 0;
			info &= eventData == null || eventData.HasCampaignBanner == false;
			return info;
		}

		private void CreateLocationBannerList(LocationModel[] locations, EventModel eventData)
		{
			// Campaign banners are added before any location banner, so they head the list under
			// every filter that keeps them.
			if(eventData != null && eventData.HasCampaignBanner)
			{
				for(int i = 0; i < eventData.CampaignBanner.Count; i++)
				{
					var data = eventData.CampaignBanner.List[i];
					var locationBanner = GenerateCampaignBanner(data);
					m_BunnerList.Add(locationBanner);
				}
			}

			// OrderBy puts false before true. Locations with monthly boss data come first, then
			// those with raid boss data, then non-event before event locations, and ties keep the
			// input order by index. For example, [event A, normal B with raid boss, normal C]
			// becomes B, C, A.
			var targetList = locations
				.Select((loc, i) => new
				{
					dat = loc,
					idx = i,
				})
				.OrderBy(loc => loc.dat.GetMonthlyBossData() == null)
				.ThenBy(loc => loc.dat.GetRaidBossData() == null)
				.ThenBy(loc => loc.dat.IsEventLocation)
				.ThenBy(loc => loc.idx);

			foreach(var loc in targetList)
			{
				// Event locations use the event banner prefab; all others use the normal mission
				// prefab.
				var locationBanner = loc.dat.IsEventLocation
					? GenerateMissionEventBanner(loc.dat)
					: GenerateMissionBanner(loc.dat);
				m_BunnerList.Add(locationBanner);
			}
		}

		private void ClearLocationBannerList()
		{
			for(int i = 0; i < m_BunnerList.Count; i++)
			{
				// DestroyImmediate removes each banner at once, before the new banners are
				// created.
				GameObject.DestroyImmediate(m_BunnerList[i]);
			}
			m_BunnerList.Clear();
			m_ShowBunnerList.Clear();
		}

		private GameObject GenerateMissionBanner(LocationModel location)
		{
			var asset = Resources.Load(NormalLocationBunnerAssetPath) as GameObject;
			var banner = GameObject.Instantiate(asset) as GameObject;
			// Parented under this list, so the localPosition values set in BannerListReposition
			// are relative to it.
			banner.transform.parent = gameObject.transform;
			banner.transform.localPosition = Vector3.zero;
			banner.transform.localScale = Vector3.one;

			var locationComponent = banner.GetComponent<UI_PortalMissionListItem>();
			SetupMissionBanner(locationComponent, location);
			return banner;
		}

		protected virtual void SetupMissionBanner(
			UI_PortalMissionListItem locationBanner,
			LocationModel location
		)
		{
			// The banner receives this GameObject along with the location data.
			locationBanner.Setup(location.LocationData, gameObject);
			locationBanner.SetQuestStatus(location.GetStatus());
			locationBanner.BeginLoadStampPrefab(location.LocationData);
		}

		private GameObject GenerateMissionEventBanner(LocationModel location)
		{
			var asset = Resources.Load(EventLocationBunnerAssetPath) as GameObject;
			var banner = GameObject.Instantiate(asset) as GameObject;
			banner.transform.parent = this.gameObject.transform;
			banner.transform.localPosition = Vector3.zero;
			banner.transform.localScale = Vector3.one;

			// Param carries what the event banner shows; enable is 0 for a locked location and 1
			// otherwise.
			var param = new LocationEventModel.Param()
			{
				locationId = location.LocationData.locationId,
				name = location.LocationData.name,
				category = location.CategoryId,
				bannerImg = location.BannerImageName,
				limitTimeInfo = location.EventLimmitTimeInfo,
				message = location.LocationData.message,
				enable = location.LocationData.IsLocked ? 0 : 1,
			};

			var locationComponent = banner.GetComponent<UI_PortalEventLocationListItem>();
			// The banner's selection callback goes to OnSelectEventLocation and from there to
			// SelectLocation.
			locationComponent.Open(param, OnSelectEventLocation);
			SetupMissionEventBanner(locationComponent, location);
			return banner;
		}

		protected virtual void SetupMissionEventBanner(
			UI_PortalEventLocationListItem eventLocationBanner,
			LocationModel location
		)
		{
			eventLocationBanner.SetBoostCampaignIcon(location.LocationData.gameType);
			eventLocationBanner.SetQuestStatus(location.GetStatus());
			eventLocationBanner.BeginLoadStampPrefab(location.LocationData);
			var monthlyBossData = location.GetMonthlyBossData();
			// Monthly data is set only for locations that have a monthly boss.
			if(monthlyBossData != null)
			{
				eventLocationBanner.SetMonthlyData(monthlyBossData);
			}
		}


		private GameObject GenerateCampaignBanner(CoopQuestModel.CoopCampaignBanner campaignBanner)
		{
			var asset = Resources.Load(LocationListCampaignItem.AssetPath);
			var loadObj = (GameObject)Instantiate(asset);
			// Passing false keeps the prefab's local transform values under this list instead of
			// preserving its world position.
			loadObj.transform.SetParent(transform, false);
			var bannerItem = loadObj.GetComponent<LocationListCampaignItem>();
			bannerItem.Setup(campaignBanner, OnSelectCampaignBanner);

			return loadObj;
		}

		public void UpdateShowList(int category)
		{
			for(int i = 0; i < m_BunnerList.Count; i++)
			{
				m_BunnerList[i].gameObject.SetActive(false);
			}

			m_ShowBunnerList.Clear();

			// Category 0 or below shows every banner. A positive category shows normal banners
			// whose MissionData.category equals it, event banners whose IsCategoryMatch returns
			// true, and any other banner kind, such as campaign banners, always.
			if(category <= 0)
			{
				for(int i = 0; i < m_BunnerList.Count; i++)
				{
					m_BunnerList[i].SetActive(true);
					m_ShowBunnerList.Add(m_BunnerList[i]);
				}
			}
			else
			{
				for(int i = 0; i < m_BunnerList.Count; i++)
				{
					var missionBunner = m_BunnerList[i].GetComponent<UI_PortalMissionListItem>();
					if(missionBunner != null)
					{
						if(missionBunner.MissionData.category == category)
						{
							missionBunner.gameObject.SetActive(true);
							m_ShowBunnerList.Add(missionBunner.gameObject);
						}
					}
					else
					{
						var missionEventBanner = m_BunnerList[i].GetComponent<UI_PortalEventLocationListItem>();
						if(missionEventBanner != null)
						{
							if(missionEventBanner.IsCategoryMatch(category))
							{
								missionEventBanner.gameObject.SetActive(true);
								m_ShowBunnerList.Add(missionEventBanner.gameObject);
							}
						}
						else
						{
							m_BunnerList[i].SetActive(true);
							m_ShowBunnerList.Add(m_BunnerList[i]);
						}
					}
				}
			}

			// Visible banners are restacked from the top after every filter change, so hidden
			// banners leave no gaps.
			BannerListReposition();
		}

		protected virtual void BannerListReposition()
		{
			for(int i = 0; i < m_ShowBunnerList.Count; i++)
			{
				m_ShowBunnerList[i].SetActive(true);
				// Banner i gets y = m_ListTopHeight - m_itemHeight * i.
				m_ShowBunnerList[i].transform.localPosition = Vector3.up * (m_ListTopHeight - (float)m_itemHeight * (float)i);
			}
			// Resets the scroll view for the new layout of the banners.
			m_scrollView.ResetPosition();
		}

		void OnClickMissionItem(GameObject obj)
		{
			// The click target is a child of the banner, so the component is read from its parent.
			var banner = obj.transform.parent.GetComponent<UI_PortalMissionListItem>();
			int locationId = banner.MissionData.locationId;
			SelectLocation(locationId);
		}

		void OnSelectEventLocation(LocationEventModel.Param param)
		{
			int locationId = param.locationId;
			SelectLocation(locationId);
		}

		void OnSelectCampaignBanner(string url)
		{
			// Does nothing when the notification manager is not available.
			if(Singleton<NotificationManager>.IsValid() == false)
			{
				return;
			}
			Singleton<NotificationManager>.I.Open(url, null);
		}

		void SelectLocation(int locationId)
		{
			// The callback comes from the last non-empty Open; before one is set, selections are
			// dropped.
			if(m_OnSelectLocation != null)
			{
				m_OnSelectLocation(locationId);
			}
		}

		public void PlayCloseAnimation(System.Action onComplete)
		{
			// Only the banners visible under the current filter are animated.
			UI_Util.ListAnimtion(m_ShowBunnerList, 900f, 0.2f, 0.4f, 0.15f, 5, onComplete);
		}
	}
}
