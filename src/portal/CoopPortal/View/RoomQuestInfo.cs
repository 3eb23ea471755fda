/*
 * Displays one room's quest in a list row: the quest name, a set of tag badges and an optional
 * campaign stamp that is loaded asynchronously. Setup stores the location, quest, tags and owner
 * slot, and OnChangePage later hands them to a quest detail dialog. The tag slots are redrawn only
 * when the set of tags differs from the set shown. OnDestroy removes the stamp and any open
 * dialog, then unloads resources requested with this component as owner.
 */
using System;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	public class RoomQuestInfo : MonoBehaviour
	{
		//--------------------------------------------------------------------
		// Tag
		//--------------------------------------------------------------------
		[Serializable]
		public class Tag
		{
			private const string NormalBG = "mulch_room_base_setting_01";
			private const string AdvancedBG = "mulch_room_base_setting_02";

			[SerializeField]
			private GameObject m_Root;

			[SerializeField]
			private UILabel m_TagName;

			[SerializeField]
			private UISprite m_BG;

			private RoomTag m_CurrentTag;

			public RoomTag CurrentTag
			{
				get { return m_CurrentTag; }
			}

			public bool IsActive
			{
				get { return m_Root.activeSelf; }
			}

			public void Set(RoomTag tag)
			{
				m_CurrentTag = tag;
				m_Root.SetActive(true);
				m_TagName.text = GetTagName(tag);
				m_BG.SetSprite(GetBGSpriteName(tag), false);
			}

			public void Clear()
			{
				m_Root.SetActive(false);
			}

			/// <summary>
			/// Tag values not listed here give an empty string rather than a message.
			/// </summary>
			public static String GetTagName(RoomTag tag)
			{
				switch (tag) {
				case RoomTag.Free:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_PORTAL_SERCH_ROOM_NOLIMIT);
				case RoomTag.Help:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_PORTAL_SERCH_ROOM_LEG);
				case RoomTag.Optimal:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_PORTAL_SERCH_ROOM_PROP);
				case RoomTag.Professional:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_PORTAL_SERCH_ROOM_OLDHAND);
				case RoomTag.Replay:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_PORTAL_SERCH_ROOM_MANYTIMES);
				case RoomTag.Restriction:
					return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_PORTAL_SERCH_ROOM_CHERA);
				}
				return string.Empty;
			}

			/// <summary>
			/// Free, Help and Replay use the normal background, and the other three listed tags use
			/// the advanced one; any other value falls back to normal.
			/// </summary>
			private String GetBGSpriteName(RoomTag tag)
			{
				switch (tag) {
				case RoomTag.Free:
				case RoomTag.Help:
				case RoomTag.Replay:
					return NormalBG;
				case RoomTag.Professional:
				case RoomTag.Restriction:
				case RoomTag.Optimal:
					return AdvancedBG;
				}
				return NormalBG;
			}
		}

		[SerializeField]
		private UILabel m_QuestName = null;

		[SerializeField]
		private Transform m_CampaignStampParent = null;

		[SerializeField]
		private TweenerGroup m_CampaignStampGroup = null;

		[SerializeField]
		private Tag[] m_TagList = new Tag[0];

		private GameObject m_CampaignStamp = null;

		private LocationModel m_LocationModel;
		private QuestModel m_QuestModel;

		private RoomTag[] m_RoomTags;
		private RoomSlotModel m_OwnerSlotModel;

		QuestDetailDialog m_QuestDetail = null;

		public void Setup(LocationModel location, QuestModel quest, RoomTag[] tags, RoomSlotModel ownerSlot, String campaignStampPath)
		{
			m_LocationModel = location;
			m_QuestModel = quest;
			m_RoomTags = tags;
			m_OwnerSlotModel = ownerSlot;

			m_QuestName.text = quest.Param.name;
			SetupTag(tags);

			// This runs on every Setup, so a reused row drops its previous stamp even when the new
			// path is empty.
			LoadCampaignStamp(campaignStampPath);
		}

		public void SetupTag(RoomTag[] tags)
		{
			// When the tags are unchanged, the slots are left exactly as they are.
			if (!IsChangeTags(tags))
				return;

			m_RoomTags = tags;

			for (int i = 0; i < m_TagList.Length; i++)
				m_TagList[i].Clear();

			// Each tag goes into the slot with the same index, so tags must not have more entries
			// than m_TagList.
			for (int i = 0; i < tags.Length; i++)
				m_TagList[i].Set(tags[i]);
		}

		/// <summary>
		/// Compares the tags as sets: first by length, then by membership, so order is ignored.
		/// Shown [Free, Help] against new [Help, Free] has equal length 2 and both are found, so it
		/// returns false; [Free] against [Free, Help] returns true on the length check.
		/// </summary>
		private bool IsChangeTags(RoomTag[] tags)
		{
			RoomTag[] activeTags = m_TagList.Where(t => t.IsActive)
			                                .Select(t => t.CurrentTag)
			                                .ToArray();

			if (activeTags.Length != tags.Length) {
				return true;
			}

			for (int i = 0; i < tags.Length; i++) {
				if (!activeTags.Contains(tags[i])) {
					return true;
				}
			}

			return false;
		}

		private void LoadCampaignStamp(String path)
		{
			// The stamp animation is stopped and the name colour reset before the old stamp goes,
			// so a row without a stamp keeps neither.
			m_CampaignStampGroup.enabled = false;
			m_QuestName.color = Color.white;
			
			DestroyCampaignStamp();
			if (String.IsNullOrEmpty(path))
				return;

			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) => {
				// The row may be destroyed while the load runs, and Unity's null comparison on
				// this catches that; a failed load leaves the row without a stamp.
				if( this == null || asset.Error != App.Network.Error.None)
					return;
				
				m_CampaignStamp = (GameObject) GameObject.Instantiate(asset.asset);
				m_CampaignStamp.transform.SetParent(m_CampaignStampParent, false);
				// The tween group is re-enabled only once a stamp exists.
				m_CampaignStampGroup.enabled = true;
			}, true, false, true);
		}

		private void OnChangePage(GameObject obj)
		{
			var stacker = Singleton<UIManager>.I.SystemGUIParent.transform;

			// Each row keeps at most one detail dialog, so any earlier one is destroyed first.
			DestroyQuestDetail();

			// A location with at least one background path gets the event variant of the dialog;
			// both variants receive the same stored models and open under the system GUI parent.
			if( Util.Size(m_LocationModel.LocationBGPaths) > 0 ) {
				m_QuestDetail = QuestDetailDialog.OpenEventDialog( m_LocationModel, m_RoomTags, m_QuestModel, m_OwnerSlotModel, stacker );
			} else {
				m_QuestDetail = QuestDetailDialog.OpenDialog( m_LocationModel, m_RoomTags, m_QuestModel, m_OwnerSlotModel, stacker );
			}
		}

		private void DestroyQuestDetail()
		{
			if ( m_QuestDetail != null ) {
				GameObject.Destroy( m_QuestDetail.gameObject );
			}
		}

		private void DestroyCampaignStamp()
		{
			if (m_CampaignStamp != null) {
				GameObject.Destroy(m_CampaignStamp);
				m_CampaignStamp = null;
			}
		}

		private void OnDestroy()
		{
			DestroyCampaignStamp();

			DestroyQuestDetail();

			// The resource manager singleton is checked before use; this is the same owner that
			// was passed to LoadAsyncRequest.
			if( Singleton<ResourceManager>.IsValid() )
				Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
