/*
 * Runs the modal for changing a co-op room's quest, stepping from location to difficulty to quest.
 * Show only sends a request event. The location list arrives later through a ChangeRoomQuestLock
 * model event, which sets the view up when unlocked and closes it when locked. Each step change
 * stores the target in m_RequestStatus and calls ChangeStatus, which tears down the UI of m_Status
 * and opens the requested one. Locations with background paths use the event selector and the rest
 * use the normal one. Picking a quest, or picking a monthly boss location, sends an update event;
 * its completion, like the close button, sends a complete event.
 */
using App.Network;
using Assets.App.Scripts.UI.Coop.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
public class RoomQuestChangerView : StackableViewBase
{
	public override void RecvModelEvent(ModelEventBase evBase)
	{
		ModelEventId eventId = evBase.GetEventId();
		if (eventId != ModelEventId.ChangeRoomQuestLock)
		{
			return;
		}
		// The event id has already identified the payload as a ChangeRoomQuestLockEvent.
		ChangeRoomQuestLockEvent changeRoomQuestLockEvent = (ChangeRoomQuestLockEvent)evBase;
		if (!changeRoomQuestLockEvent.IsLock)
		{
			this.Setup(changeRoomQuestLockEvent.LocationList);
		}
		else
		{
			this.Close();
		}
	}

	public override IEnumerator Show(object param)
	{
		this.m_Manager.SendViewEvent(new RequestRoomQuestChangeViewEvent(), ControllerFilter.All);
		yield break;
	}

	private void Setup(LocationModel[] locations)
	{
		// Each unlock event restarts the flow at location selection with the new list.
		this.m_DialogRoot.SetActive(true);
		this.m_Locations = locations;
		this.m_RequestStatus = RoomQuestChangerView.Status.SelectLocation;
		this.ChangeStatus();
	}

	private void Close()
	{
		this.m_UIStacker.CloseModal(null);
	}

	private ChangeQuestSelector GetCurrentSelector(LocationModel location)
	{
		// Choosing a selector also toggles which one is active, so calling this both picks and
		// shows it. Any location with at least one background path counts as an event location.
		if (Util.Size(location.LocationBGPaths) > 0)
		{
			this.m_NormalSelector.gameObject.SetActive(false);
			this.m_EventSelector.gameObject.SetActive(true);
			return this.m_EventSelector;
		}
		this.m_NormalSelector.gameObject.SetActive(true);
		this.m_EventSelector.gameObject.SetActive(false);
		return this.m_NormalSelector;
	}

	private LocationModel GetCurrentLocation()
	{
		// Returns null when no location matches, and ChangeStatus then skips that step's selector
		// work.
		return (from l in this.m_Locations
		where l.LocationData.locationId == this.m_CurrentLocationId
		select l).FirstOrDefault<LocationModel>();
	}

	private void OnSelectLocation(int locationId)
	{
		// The requested step changes at once, so further taps during the close animation are
		// ignored.
		if (this.m_RequestStatus != RoomQuestChangerView.Status.SelectLocation)
		{
			return;
		}
		this.m_CurrentLocationId = locationId;
		// First throws if no location has this id.
		LocationModel locationModel = this.m_Locations.First((LocationModel loc) => loc.LocationData.locationId == locationId);
		// Monthly boss locations skip both pickers: the first difficulty and the first quest id
		// are sent directly. m_IsRequested blocks OnSelectQuest until the request completes.
		if (locationModel.Event.MonthlyBoss != null && locationModel.Event.MonthlyBoss.Data.locationId == locationId)
		{
			this.m_CurrentDifficuly = locationModel.DifficultList[0].Difficulty;
			int num = locationModel.GetQuestIdList()[0];
			this.m_IsRequested = true;
			this.m_RequestStatus = RoomQuestChangerView.Status.SelectQuest;
			this.m_Manager.SendViewEvent(new UpdateRoomQuestChangeViewEvent(locationId, this.m_CurrentDifficuly, num, new Action<Error>(this.OnCompleteChangeQuest)), ControllerFilter.All);
		}
		else
		{
			this.m_RequestStatus = RoomQuestChangerView.Status.SelectDifficulty;
			// ChangeStatus runs only after the list's close animation has finished.
			this.m_LocationList.PlayCloseAnimation(delegate
			{
				this.ChangeStatus();
			});
		}
	}

	private void OnSelectDifficulty(int difficulty)
	{
		if (this.m_RequestStatus != RoomQuestChangerView.Status.SelectDifficulty)
		{
			return;
		}
		this.m_CurrentDifficuly = difficulty;
		this.m_RequestStatus = RoomQuestChangerView.Status.SelectQuest;
		this.ChangeStatus();
	}

	private void OnSelectQuest(int locationId, int questId)
	{
		// m_IsRequested blocks a second update while one is in flight. Checking m_Status rather
		// than m_RequestStatus means the quest list must already be fully open.
		if (this.m_IsRequested)
		{
			return;
		}
		if (this.m_Status != RoomQuestChangerView.Status.SelectQuest)
		{
			return;
		}
		this.m_IsRequested = true;
		this.m_Manager.SendViewEvent(new UpdateRoomQuestChangeViewEvent(locationId, this.m_CurrentDifficuly, questId, new Action<Error>(this.OnCompleteChangeQuest)), ControllerFilter.All);
	}

	private void OnCompleteChangeQuest(Error error)
	{
		// The error value is not inspected, so the complete event is sent on success and failure
		// alike.
		this.m_IsRequested = false;
		this.m_Manager.SendViewEvent(new CompleteRoomQuestChangeViewEvent(), ControllerFilter.All);
	}

	private void OnClickClose(GameObject button)
	{
		this.m_Manager.SendViewEvent(new CompleteRoomQuestChangeViewEvent(), ControllerFilter.All);
	}

	private void OnClickBack(GameObject button)
	{
		// Back moves one step and clears the choice it leaves: difficulty returns to location and
		// zeroes the location id, quest returns to difficulty and zeroes the difficulty. At the
		// location step it does nothing.
		switch (this.m_Status)
		{
		case RoomQuestChangerView.Status.SelectDifficulty:
			this.m_CurrentLocationId = 0;
			this.m_RequestStatus = RoomQuestChangerView.Status.SelectLocation;
			this.ChangeStatus();
			break;
		case RoomQuestChangerView.Status.SelectQuest:
			this.m_CurrentDifficuly = 0;
			this.m_RequestStatus = RoomQuestChangerView.Status.SelectDifficulty;
			this.ChangeStatus();
			break;
		}
	}

	private void ChangeStatus()
	{
		// The first switch tears down the step currently shown. It relies on m_CurrentLocationId
		// still pointing at the location whose selector was opened.
		switch (this.m_Status)
		{
		case RoomQuestChangerView.Status.SelectLocation:
			this.m_LocationRoot.gameObject.SetActive(false);
			break;
		case RoomQuestChangerView.Status.SelectDifficulty:
		{
			LocationModel currentLocation = this.GetCurrentLocation();
			if (currentLocation != null)
			{
				ChangeQuestSelector currentSelector = this.GetCurrentSelector(currentLocation);
				currentSelector.CloseDifficultSelector();
			}
			break;
		}
		case RoomQuestChangerView.Status.SelectQuest:
		{
			LocationModel currentLocation2 = this.GetCurrentLocation();
			if (currentLocation2 != null)
			{
				ChangeQuestSelector currentSelector2 = this.GetCurrentSelector(currentLocation2);
				currentSelector2.CloseQuestSelector();
			}
			break;
		}
		}
		// The second switch opens the requested step. The back button is hidden at location
		// selection and shown once a selector is opened.
		switch (this.m_RequestStatus)
		{
		case RoomQuestChangerView.Status.SelectLocation:
			this.m_BackButton.SetActive(false);
			this.m_LocationRoot.gameObject.SetActive(true);
			this.m_NormalSelector.gameObject.SetActive(false);
			this.m_EventSelector.gameObject.SetActive(false);
			this.m_LocationList.Open(this.m_Locations, null, new LocationList.OnSelectLocation(this.OnSelectLocation), 0);
			break;
		case RoomQuestChangerView.Status.SelectDifficulty:
		{
			LocationModel currentLocation3 = this.GetCurrentLocation();
			if (currentLocation3 != null)
			{
				ChangeQuestSelector currentSelector3 = this.GetCurrentSelector(currentLocation3);
				currentSelector3.OpenDifficultSelector(currentLocation3, new ChangeQuestSelector.OnSelectDifficult(this.OnSelectDifficulty));
				this.m_BackButton.SetActive(true);
			}
			break;
		}
		case RoomQuestChangerView.Status.SelectQuest:
		{
			LocationModel currentLocation4 = this.GetCurrentLocation();
			if (currentLocation4 != null)
			{
				ChangeQuestSelector currentSelector4 = this.GetCurrentSelector(currentLocation4);
				currentSelector4.OpenQuestSelector(this.m_CurrentDifficuly, new ChangeQuestSelector.OnSelectQuest(this.OnSelectQuest));
				this.m_BackButton.SetActive(true);
			}
			break;
		}
		}
		// m_Status is updated last, so the next call tears down exactly what this call opened.
		this.m_Status = this.m_RequestStatus;
	}

	public const string AssetPath = "UI/Prefabs/Coop/QuestChanger";

	[SerializeField]
	private GameObject m_DialogRoot;

	[SerializeField]
	private ChangeLocationList m_LocationList;

	[SerializeField]
	private GameObject m_LocationRoot;

	[SerializeField]
	private GameObject m_BackButton;

	[SerializeField]
	private ChangeQuestSelector m_NormalSelector;

	[SerializeField]
	private ChangeQuestSelector m_EventSelector;

	private LocationModel[] m_Locations;

	/// <summary>
	/// Zero after Back means no location is chosen.
	/// </summary>
	private int m_CurrentLocationId;

	private int m_CurrentDifficuly;

	private RoomQuestChangerView.Status m_Status;

	/// <summary>
	/// The step to open next; it is set before ChangeStatus, while m_Status still holds the step on
	/// screen.
	/// </summary>
	private RoomQuestChangerView.Status m_RequestStatus;

	/// <summary>
	/// True from sending an update event until OnCompleteChangeQuest clears it.
	/// </summary>
	private bool m_IsRequested;

	private enum Status
	{
		None,
		SelectLocation,
		SelectDifficulty,
		SelectQuest
	}
}
}
