/*
 * Shows the follower or public room list and drives it through view events sent to the
 * controllers, reacting to the model events that come back. Show sets the header and filter
 * controls for the mode and requests a refresh; the list is filled when a ChangePublicRoomList
 * event arrives. Searching sends a filter edit request, and the filter dialog opens when a
 * ChangeRoomFilterLock event reports the filter unlocked; closing the dialog reports the result.
 * The refresh button is disabled on click and re-enabled from Update after two seconds.
 */
using System;
using UnityEngine;
using System.Collections;

namespace CoopPortal
{
	public class RoomSelectorVIew : StackableViewBase
	{
		/// <summary>
		/// Passed to Show. The filter is read only when mode is not Follower.
		/// </summary>
		public class InputData
		{
			public RoomSelectorVIew.Mode mode;
			public RoomFilter filter;
		}

		public enum Mode
		{
			Follower = 0,
			Public,
			PublicNoQuest,
		}

		public const string AssetPath = "UI/Prefabs/Coop/RoomSelectorVIew";
		/// <summary>
		/// Seconds that the refresh button stays disabled after a click.
		/// </summary>
		private const float RefreshInterval = 2.0f;

		[SerializeField] GameObject m_HeaderRoot = null;
		[SerializeField] GameObject m_FooterRoot = null;

		[SerializeField] RoomList m_RoomList = null;

		[SerializeField] UILabel m_HeaderLabel = null;
		[SerializeField] UISprite m_BtnSearchSprite = null;
		[SerializeField] GameObject m_FilteredMark = null;
		[SerializeField] UIButton m_RefreshButton = null;
		[SerializeField] UIButton m_EditButton = null;

		Mode m_CurrentMode = Mode.Follower;

		float m_LastRefreshTime;

		public override void RecvModelEvent(ModelEventBase evBase)
		{
			switch (evBase.GetEventId()) {
			case ModelEventId.ChangePublicRoomList:
				ChangePublicRoomListEvent ev = ( ChangePublicRoomListEvent )evBase;
				// A null room list leaves the current items in place.
				if (ev.RoomList != null) {
					RefreshRoomList(ev.RoomList);
				}
				break;
			case ModelEventId.ChangeRoomFilterLock:
				ChangeRoomFilterLockEvent ev2 = (ChangeRoomFilterLockEvent) evBase;
				// Locked events are ignored, so the dialog opens only on unlock.
				if (ev2.IsLock == false)
				{
					OpenFilterDialog(ev2);
				}
				break;
			}
		}

		public override IEnumerator Show(object param)
		{
			// param must be an InputData; any other object becomes null here, and reading
			// data.mode then throws.
			RoomSelectorVIew.InputData data = param as RoomSelectorVIew.InputData;

			m_CurrentMode = data.mode;
			SetActiveUI(true);
			if (data.mode == Mode.Follower)
			{
				m_HeaderLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOMSELECT_FOLLOWE_HEADER);
			}
			else
			{
				m_HeaderLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOMSELECT_HEADER);
				SetFilteredMark( data.filter.IsFilterd() );
			}
			// Follower mode hides both the search and edit controls, so the filter flow can be
			// reached only in the two public modes.
			m_BtnSearchSprite.gameObject.SetActive((m_CurrentMode != Mode.Follower));
			m_EditButton.gameObject.SetActive((m_CurrentMode != Mode.Follower));

			// The list itself is drawn later, from the ChangePublicRoomList model event.
			m_Manager.SendViewEvent(new RequestRefreshPublicRoomListViewEvent(), ControllerFilter.All);

			yield break;
		}

		public override IEnumerator Hide()
		{
			SetActiveUI(false);
			// Hide drops the items while Suspend only hides them, so Resume shows the same list
			// again.
			m_RoomList.ClearItemList();
			yield break;
		}

		public override IEnumerator Suspend()
		{
			SetActiveUI(false);
			yield break;
		}

		public override IEnumerator Resume()
		{
			SetActiveUI(true);
			yield break;
		}

		private void SetActiveUI( bool isActive )
		{
			m_HeaderRoot.SetActive(isActive);
			m_FooterRoot.SetActive(isActive);
			m_RoomList.gameObject.SetActive(isActive);
		}

		private void RefreshRoomList(PublicRoomModel[] roomList)
		{
			// The frontal collider is switched on when a room is picked or a search starts, and
			// switched off here or in OpenFilterDialog when the answering event arrives.
			m_Manager.SetFrontalCollider(false);
			m_RoomList.Open(roomList, OnSelectRoom);
		}

		private void SetFilteredMark(Boolean isFilterd)
		{
			m_FilteredMark.SetActive(isFilterd);
		}

		//--------------------------------------------------------------------
		// Event
		//--------------------------------------------------------------------
		private void OnSelectRoom(String inviteCode)
		{
			m_Manager.SetFrontalCollider(true);
			// The invite code from the list item identifies the room to join.
			m_Manager.SendViewEvent( new SelectJoinRoomViewEvent( SelectJoinRoomViewEvent.SelectType.PublicRoom, inviteCode), ControllerFilter.All);
		}

		private void OnClickBack()
		{
			m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.None), ControllerFilter.All);
		}

		private void OnClickSearch()
		{
			m_Manager.SetFrontalCollider(true);
			m_Manager.SendViewEvent(new RequestEditRoomFilterViewEvent(), ControllerFilter.All);
		}

		private void OpenFilterDialog(ChangeRoomFilterLockEvent ev)
		{
			m_Manager.SetFrontalCollider(false);

			// Public mode edits the volatile filter and the other modes edit the user filter; the
			// same choice picks the update type when the dialog closes.
			RoomFilter filter = (this.m_CurrentMode == Mode.Public ? ev.Filter.VolatileFilter : ev.Filter.UserFilter);
			RoomFilterDialog.CreateAndOpen(base.transform, filter, ev.LocationList, OnCloseFilterDialog);
		}

		private void OnCloseFilterDialog(Boolean isUpdate, Int32 filterTags, Int32 locationId, Int32[] questIdList)
		{
			// Complete is always sent, so the edit started by OnClickSearch ends even without
			// changes.
			if (isUpdate == false)
			{
				m_Manager.SendViewEvent(new CompleteEditRoomFilterViewEvent(), ControllerFilter.All);
				return;
			}

			var updateType = (this.m_CurrentMode == Mode.Public) ? UpdateRoomFilterViewEvent.UpdateType.VolatileFilter : UpdateRoomFilterViewEvent.UpdateType.UserFilter;
			// The order matters: the new filter is applied, the edit is completed, and then a
			// refresh requests a list under that filter.
			m_Manager.SendViewEvent(new UpdateRoomFilterViewEvent(updateType, filterTags, locationId, questIdList), ControllerFilter.All);
			m_Manager.SendViewEvent(new CompleteEditRoomFilterViewEvent(), ControllerFilter.All);
			m_Manager.SendViewEvent(new RequestRefreshPublicRoomListViewEvent(), ControllerFilter.All);

			// The mark follows only the location and quest selection; filterTags is not passed in.
			Boolean isFilterd = RoomFilter.IsValidateFilterd(locationId, questIdList);
			SetFilteredMark(isFilterd);
		}

		private void OnClickRefresh()
		{
			m_RefreshButton.isEnabled = false;
			m_LastRefreshTime = Time.time;

			m_Manager.SendViewEvent(new RequestRefreshPublicRoomListViewEvent(), ControllerFilter.All);
		}

		private void Update()
		{
			if(IsActiveChangeRefreshButton())
				m_RefreshButton.isEnabled = true;
		}

		/// <summary>
		/// Example: after a click at Time.time 10.0, a diff of 1.5 at 11.5 keeps the button
		/// disabled. At 12.0 this returns true once, and the enabled check then stops it from being
		/// set again on every frame.
		/// </summary>
		private bool IsActiveChangeRefreshButton()
		{
			float diff = Time.time - m_LastRefreshTime;
			if(diff < RefreshInterval)
				return false;

			if(m_RefreshButton.isEnabled == true)
				return false;

			return true;
		}

		private void OnClickEdit( GameObject obj )
		{
			// Opens the deck editor as a modal over this view, with null for both remaining
			// arguments.
			m_UIStacker.OpenModal<DeckEditorView>( "UI/Prefabs/Coop/DeckEditorView", null, null );
		}
	}
}
