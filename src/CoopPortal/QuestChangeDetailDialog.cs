/*
 * Shows the quest-change detail dialog, with a title that depends on whether the viewer is the
 * room owner. The quest's difficulty, name, restriction, clear requirement and team BP fill the
 * labels. The two static openers differ only in the prefab they load: each instantiates it, fills
 * it through Open and then parents it. The help icon, banner, event art and campaign stamp load
 * asynchronously against this component, and each callback returns early if the dialog has been
 * destroyed in the meantime. Unload, called from OnDestroy, clears the textures, destroys the
 * stamp and releases the loads registered to this component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoopPortal
{
	public class QuestChangeDetailDialog : MonoBehaviour
	{
		public const string AssetPath = "UI/Prefabs/Coop/QuestChangeDetailDialog";
		public const string EventAssetPath = "UI/Prefabs/Coop/EventQuestChangeDetailDialog";

		[SerializeField]
		private UITexture m_Banner;

		[SerializeField]
		private Transform m_StampRoot;

		[SerializeField]
		private UITexture[] m_EventArts;

		[SerializeField]
		private UIButton m_HelpButton;

		[SerializeField]
		private UISprite m_HelpSprite;

		[SerializeField]
		private UITexture m_HelpTexture;

		[SerializeField]
		private UI_DifficultInfo m_DifficultInfo;

		[SerializeField]
		private UILabel m_QuestName;

		[SerializeField]
		private UIGrid m_DetailGrid;

		[SerializeField]
		private UILabel m_RestrictText;

		[SerializeField]
		private UILabel m_ClearText;

		[SerializeField]
		private UILabel m_BPText;

		[SerializeField]
		private UILabel m_DialogTitle;

		private GameObject m_CampaignStamp;

		/// <summary>
		/// Stays null or empty when there is no help URL, and OnClickHelp then does nothing.
		/// </summary>
		private string m_HelpURL;

		public static QuestChangeDetailDialog OpenDialog(bool isOwner, LocationModel location, RoomTag[] tagList, QuestModel quest, Transform parent)
		{
			var prefab = Resources.Load(AssetPath);
			var dialogObj = (GameObject)Instantiate(prefab);
			var dialog = dialogObj.GetComponent<QuestChangeDetailDialog>();
			// Open runs before SetParent, and the parent is set with worldPositionStays false.
			dialog.Open(isOwner, location, tagList, quest);
			dialog.transform.SetParent(parent, false);
			return dialog;
		}

		public static QuestChangeDetailDialog OpenEventDialog(bool isOwner, LocationModel location, RoomTag[] tagList, QuestModel quest, Transform parent)
		{
			var prefab = Resources.Load(EventAssetPath);
			var dialogObj = (GameObject)Instantiate(prefab);
			var dialog = dialogObj.GetComponent<QuestChangeDetailDialog>();
			dialog.Open(isOwner, location, tagList, quest);
			dialog.transform.SetParent(parent, false);
			return dialog;
		}

		public void Open(bool isOwner, LocationModel location, RoomTag[] tagList, QuestModel quest)
		{
			if (isOwner)
			{
				m_DialogTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_CHANGE_TITLE_HOST);
			}
			else
			{
				m_DialogTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_CHANGE_TITLE_GUEST);
			}

			SetupQuest(quest);
			SetupHelp(location);
			SetupEventBanner(location);
		}

		private void SetupHelp(LocationModel location)
		{
			// Dialog prefabs without a help button skip the help setup entirely.
			if (m_HelpButton == null)
			{
				return;
			}

			m_HelpURL = location.HelpURL;
			// With no icon name, the built-in sprite is shown. Otherwise the icon loads
			// asynchronously, and a failed load falls back to the same sprite.
			if (string.IsNullOrEmpty(location.HelpIconName))
			{
				m_HelpButton.gameObject.SetActive(true);
				m_HelpTexture.enabled = false;
				m_HelpSprite.enabled = true;
			}
			else
			{
				var path = location.GetHelpIconImagePath();
				Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset)
				{
					// Unity's overloaded == makes this true once the component is destroyed, so a
					// late callback touches nothing.
					if (this == null)
					{
						return;
					}
					if (asset == null || asset.asset == null)
					{
						m_HelpButton.gameObject.SetActive(true);
						m_HelpTexture.enabled = false;
						m_HelpSprite.enabled = true;
					}
					else
					{
						m_HelpButton.gameObject.SetActive(true);
						m_HelpTexture.enabled = true;
						m_HelpSprite.enabled = false;
						m_HelpTexture.mainTexture = asset.asset as Texture2D;
					}
				});
			}
		}

		private void SetupEventBanner(LocationModel location)
		{
			var eventArtPathes = location.LocationBGPaths;
			// Paths are loaded in this order: the banner, then the background paths (only when
			// both art slots and paths exist), then the stamp if one is set. The capacity of 2 is
			// only the initial size.
			var loadPathes = new List<string>(2);
			loadPathes.Add(location.BannerImagePath);
			if (m_EventArts.Size() > 0 && eventArtPathes.Size() > 0)
			{
				loadPathes.AddRange(location.LocationBGPaths);
			}
			if (!string.IsNullOrEmpty(location.NoOffsetCampaignStampPath))
			{
				loadPathes.Add(location.NoOffsetCampaignStampPath);
			}
			Singleton<ResourceManager>.I.LoadAsyncRequest(loadPathes, this, delegate(AssetsModel asset)
			{
				if (this == null)
				{
					return;
				}
				if (asset == null || asset.Error != App.Network.Error.Success)
				{
					// Any load error abandons the banner, the art and the stamp together.
					return;
				}

				if (asset.results.ContainsKey(location.BannerImagePath))
				{
					m_Banner.mainTexture = asset.results[location.BannerImagePath].asset as Texture2D;
				}

				// Art slot i shows path i if it loaded, and slots beyond the path count are
				// hidden. With two slots and one path, slot 0 is shown and slot 1 is hidden.
				for (int i = 0; i < m_EventArts.Size(); ++i)
				{
					if (i < eventArtPathes.Size() && asset.results.ContainsKey(eventArtPathes[i]))
					{
						m_EventArts[i].mainTexture = asset.results[eventArtPathes[i]].asset as Texture2D;
						m_EventArts[i].gameObject.SetActive(true);
					}
					else
					{
						m_EventArts[i].gameObject.SetActive(false);
					}
				}

				// The stamp is instantiated only when this dialog has art slots.
				if (asset.results.ContainsKey(location.NoOffsetCampaignStampPath) && m_EventArts.Size() > 0)
				{
					var obj = asset.results[location.NoOffsetCampaignStampPath].asset;
					m_CampaignStamp = (GameObject)Instantiate(obj);
					m_CampaignStamp.transform.SetParent(m_StampRoot, false);
				}
			});
		}

		private void SetupQuest(QuestModel quest)
		{
			m_DifficultInfo.SetDifficulty(quest.Difficulty);
			m_QuestName.text = quest.Param.name;
			if (quest.Param.restrict != null)
			{
				// The restriction text is appended in red using NGUI's [ff0000]...[-] color tags.
				var format = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_DETAIL_RESTRICT) + "[ff0000]{0}[-]";
				m_RestrictText.text = string.Format(format, quest.Param.restrict.text);
			}
			else
			{
				// A quest with no restriction hides the label instead of leaving it empty.
				m_RestrictText.gameObject.SetActive(false);
			}
			m_ClearText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_DETAIL_CLEAR_REQ) + quest.Param.clearRequirement;
			m_BPText.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_DETAIL_BP), quest.Param.teamBp);
			// Repositions the grid after the labels and the restriction row's visibility have
			// changed.
			m_DetailGrid.Reposition();
		}

		private void Unload()
		{
			if (m_Banner != null)
			{
				m_Banner.mainTexture = null;
			}

			for (int i = 0; i < m_EventArts.Size(); ++i)
			{
				m_EventArts[i].mainTexture = null;
			}

			if (m_CampaignStamp != null)
			{
				Destroy(m_CampaignStamp);
				m_CampaignStamp = null;
			}

			// Skips releasing the loads when the ResourceManager singleton is no longer valid at
			// destroy time.
			if (Singleton<ResourceManager>.IsValid())
			{
				Singleton<ResourceManager>.I.Unload(this);
			}
		}

		void OnDestroy()
		{
			this.Unload();
		}

		void OnClickClose(GameObject button)
		{
			Destroy(this.gameObject);
		}

		void OnClickHelp(GameObject button)
		{
			if (string.IsNullOrEmpty(m_HelpURL))
			{
				return;
			}
			// The help URL is appended to NetworkManager.APP_HOST and passed through ReplaceUrl
			// before it is opened.
			Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + m_HelpURL));
		}
	}
}
