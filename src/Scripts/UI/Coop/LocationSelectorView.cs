/*
 * Drives the co-op location selection screen. Show unboxes its parameter as InputData and builds
 * the stamp deck menu, the location list and the category tabs; Hide waits for the list's close
 * animation before hiding the roots. Choosing a location, a category tab or a join mode is not
 * resolved here; each choice is sent as a view event through m_Manager to all controllers. A
 * ChangeLocationList model event coming back re-filters the existing banners and refreshes the
 * tabs without rebuilding anything.
 */
namespace CoopPortal
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class LocationSelectorView : StackableViewBase
	{
		public const string AssetPath = "UI/Prefabs/Coop/LocationSelectorView";

		private const string StampDeckMenuPath = "UI/Prefabs/UI_StampDeckMenu";

		[SerializeField] GameObject m_FooterRoot;
		[SerializeField] GameObject m_HeaderRoot;


		[SerializeField] UI_StampDeckButton m_BtnStampDeckEdit;
		[SerializeField] GameObject m_BtnFollowerRoomSerch;


		[SerializeField] GameObject m_LocationListRoot;
		[SerializeField] LocationList m_LocationList;
		[SerializeField] LocationCategoryTab[] m_LocationCategoryTabs;

		UI_StampDeckMenu m_StampDeckMenu;
		/// <summary>
		/// Top-level locations from the last Show; OnSelectLocation checks these for locks.
		/// </summary>
		LocationModel[] m_locations;

		/// <summary>
		/// Parameter passed to Show as an object, and rebuilt from ChangeLocationListEvent when the
		/// category changes.
		/// </summary>
		public struct InputData
		{
			public LocationModel[] locationList;
			public EventModel eventData;
			public LocationCategoryData[] categoryDataList;
			public int currentCategory;

			public InputData(LocationModel[] locations, EventModel eventData, LocationCategoryData[] categoryDataList, int currentCategory)
			{
				this.locationList = locations;
				this.eventData = eventData;
				this.categoryDataList = categoryDataList;
				this.currentCategory = currentCategory;
			}

			LocationModel[] GetLocationList(int category)
			{
				// Category 0 or below returns the whole array itself; a positive category returns
				// a new array of the locations whose CategoryId matches.
				if(category <= 0)
				{
					return locationList;
				}
				List<LocationModel> retLocationList = new List<LocationModel>();
				for(int i = 0; i < locationList.Length; i++)
				{
					if(locationList[i].CategoryId == category)
					{
						retLocationList.Add(locationList[i]);
					}
				}
				return retLocationList.ToArray();
			}

			/// <summary>
			/// Counts the locations in the category whose status is New; category 0 counts all of
			/// them. The result is passed to each tab's Setup.
			/// </summary>
			public int GetLocationNewCount(int category)
			{
				var locationModels = GetLocationList(category);
				var wk = 0;
				for(int i = 0; i < locationModels.Count(); i++)
				{
					if(locationModels[i].GetStatus() == global::QuestModel.Param.Status.New)
					{
						wk++;
					}
				}
				return wk;
			}

			/// <summary>
			/// Returns the first entry with the given category, or null when none matches.
			/// </summary>
			public LocationCategoryData GetCategoryData(int category)
			{
				for(int i = 0; i < categoryDataList.Length; i++)
				{
					if(categoryDataList[i].category == category)
					{
						return categoryDataList[i];
					}
				}
				return null;
			}
		}


		public override void RecvModelEvent(ModelEventBase evBase)
		{
			var evid = evBase.GetEventId();
			// Only ChangeLocationList is handled; other event ids are ignored.
			switch(evid)
			{
				case ModelEventId.ChangeLocationList:
				{
					var evLocList = (ChangeLocationListEvent)evBase;
					UpdateSelectedLocationCategory(evLocList);
				}
				break;
			}
		}


		public override IEnumerator Show(object param)
		{
			// The parameter must be an InputData, or the unboxing cast throws.
			var data = (InputData)param;

			Setup(data);

			m_FooterRoot.SetActive(true);
			m_HeaderRoot.SetActive(true);
			m_LocationListRoot.SetActive(true);

			if(data.eventData.HasRaidReward())
			{
				// The dialog is parented to this view's parent, and Show does not wait for it to
				// close.
				UI_RewardItemsDialog.LoadAndShow(transform.parent, data.eventData.GetRaidRewardData(), () =>
				{
					// 再表示時に表示されないように
					data.eventData.ClearRaidReward();
				});
			}

			yield break;
		}

		public override IEnumerator Hide()
		{
			// The completion callback sets this flag, and the loop yields one frame at a time
			// until then, so the roots are hidden only after the animation ends.
			bool isFinished = false;
			GetCurrentLocation().PlayCloseAnimation(() =>
			{
				isFinished = true;
			});
			while(!isFinished)
			{
				yield return null;
			}
			m_FooterRoot.SetActive(false);
			m_HeaderRoot.SetActive(false);
			m_LocationListRoot.SetActive(false);
		}

		void Setup(InputData data)
		{
			// The stamp menu is created only once, then the list is rebuilt and the tabs are set
			// up from the same data.
			CreateStampDeckMenu();
			CreateLocationList(data);
			SetupLocationTabs(data);
			m_BtnFollowerRoomSerch.SetActive(m_Manager.Config.IsEnableFollowerRoomSerch);
		}

		private void CreateLocationList(InputData data)
		{
			// Only locations without a Parent become banners and are kept for the lock checks in
			// OnSelectLocation.
			m_locations = data.locationList.Where(loc => loc.Parent == null).ToArray();

			var currentList = GetCurrentLocation();
			// Since GetCurrentLocation returns m_LocationList, this always activates the list
			// object.
			m_LocationList.gameObject.SetActive(currentList == m_LocationList);
			currentList.Open(m_locations, data.eventData, OnSelectLocation, data.currentCategory);
		}

		private void UpdateSelectedLocationCategory(ChangeLocationListEvent eventData)
		{
			// Only UpdateShowList runs here, so the banners from the last Show are reused; the
			// event's location list feeds only the tab counts.
			var data = new InputData(eventData.LocationList, eventData.EventData, eventData.CategoryDataList, eventData.CurrentCategory);
			m_LocationList.UpdateShowList(data.currentCategory);
			SetupLocationTabs(data);
		}

		private LocationList GetCurrentLocation()
		{
			LocationList ret = m_LocationList;
			return ret;
		}

		private void CreateStampDeckMenu()
		{
			// Later Show calls keep the menu already created.
			if(m_StampDeckMenu != null) return;

			var asset = Resources.Load(StampDeckMenuPath) as GameObject;
			var newStampDeck = GameObject.Instantiate(asset) as GameObject;
			// Without OutGameManager, the menu is left without a parent.
			if(Singleton<OutGameManager>.IsValid())
			{
				newStampDeck.transform.parent = Singleton<OutGameManager>.I.Menu.transform;
			}

			// 念の為スケールを親に合わせる
			newStampDeck.transform.localScale = Vector3.one;

			m_StampDeckMenu = newStampDeck.GetComponent<UI_StampDeckMenu>();
			m_StampDeckMenu.Close();
			// When the menu closes, the edit button's new-stamp icon is refreshed from
			// HasNewStamp.
			m_StampDeckMenu.m_OnClose = () =>
			{
				if(m_BtnStampDeckEdit != null)
				{
					m_BtnStampDeckEdit.SetNewIcon(m_StampDeckMenu.HasNewStamp());
				}
			};

			newStampDeck.gameObject.SetActive(false);

			m_BtnStampDeckEdit.gameObject.SetActive(true);
			m_BtnStampDeckEdit.SetStampNum(m_Manager.Config.StampCount);
			m_BtnStampDeckEdit.m_OnClick = OnClickStampEdit;
		}

		void SetupLocationTabs(InputData data)
		{
			var isSelected = false;
			int newCount = 0;

			int currentCategory = data.currentCategory;
			if(currentCategory >= m_LocationCategoryTabs.Length)
			{
				currentCategory = 1;
			}

			for(int i = 0; i < m_LocationCategoryTabs.Length; i++)						// カテゴリー文ループ
			{
				var tab = m_LocationCategoryTabs[i];
				// A tab is selected when its Category equals the incoming currentCategory; it gets
				// its category data (null if none matches) and its New count.
				isSelected = tab.Category == data.currentCategory;
				newCount = data.GetLocationNewCount(tab.Category);
				m_LocationCategoryTabs[i].Setup(data.GetCategoryData(tab.Category), newCount, isSelected, OnSelectCategoryTab);
			}
		}


		void OnClickStampEdit()
		{
			if(m_StampDeckMenu != null)
			{
				m_StampDeckMenu.Open();
			}
		}

		void OnSelectLocation(int locationId)
		{
			if(m_locations != null)
			{
				// A locked location shows its lock message in an OK dialog and sends no event; an
				// id not found in m_locations still sends the event.
				var location = m_locations.FirstOrDefault(loc => loc.LocationData.locationId == locationId);
				if(location != null && location.IsLocked)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, location.LockedMessage, null, false);
					return;
				}
				if(location != null)
				{
					// The chosen location's category is stored in GlobalDataManager before the
					// event is sent.
					Singleton<GlobalDataManager>.I.LocationListCategory = location.CategoryId;
				}
			}
			m_Manager.SendViewEvent(new SelectLocationViewEvent(locationId), ControllerFilter.All);
		}

		void OnClickRoomList(GameObject obj)
		{
			// The three room buttons differ only in the JoinMode they send to all controllers.
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.PublicRoomNoQuest), ControllerFilter.All);
		}

		void OnClickFollowerRoomList(GameObject obj)
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.FollowerRoomNoQuest), ControllerFilter.All);
		}


		void OnClickInputNumber(GameObject obj)
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.SpecificRoomNoQuest), ControllerFilter.All);
		}

		/// <summary>
		/// カテゴリタブを選択した
		/// </summary>
		void OnSelectCategoryTab(int categoryId)
		{
			// The tab choice is only forwarded; RecvModelEvent re-filters the list when a
			// ChangeLocationList event arrives.
			m_Manager.SendViewEvent(new SelectLocationCategoryViewEvent(categoryId), ControllerFilter.All);
		}
	}
}
