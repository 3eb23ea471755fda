/*
 * Shows a dialog where the player picks how to open an online room, random or follower, and
 * chooses one to three room tags. CreateAndOpen builds the dialog from a prefab, full or short,
 * and wraps the caller's callback so the dialog object is destroyed after the callback runs. Open
 * selects random mode and the first tag by default. OK in random mode with an Optimal or
 * Restriction tag first shows a confirmation unless a saved flag says to skip it. Closing reports
 * OnlineMode.None together with the tags that are selected.
 */
using System;
using UnityEngine;
using System.Linq;

namespace CoopPortal
{
	using SelectModeCallBack = OpenOnlineDialog.OnSelectOnlineMode;

	public class OpenOnlineDialog : MonoBehaviour 
	{
		public const string AssetPath = "UI/Prefabs/Coop/OpenOnlineDialog";
		public const string ShortAssetPath = "UI/Prefabs/Coop/OpenOnlineShortDialog";
		public const string HelpUrl = "tos/coop-publish-help";

		[SerializeField] SelectableButton m_RandomButton;
		[SerializeField] SelectableButton m_FollowerButton;
		[SerializeField] SelectableButtonGroup m_TagButtonGroup;

		[SerializeField] GameObject m_ConfirmDialog;
		[SerializeField] UILabel m_ConfirmLabel;
		[SerializeField] UI_Toggle m_ConfirmToggle;

		[SerializeField] GameObject m_helpButton;

		SelectModeCallBack m_OnClose;
		public delegate void OnSelectOnlineMode(OnlineMode mode, RoomTag[] tags);

		public static void CreateAndOpen(Transform parent, SelectModeCallBack onClose, bool isShort = false, string layer = "")
		{
			var prefab = Resources.Load(isShort ? ShortAssetPath: AssetPath);
			var go = (GameObject)GameObject.Instantiate(prefab);
			go.transform.SetParent(parent, false);
			var dialog = go.GetComponent<OpenOnlineDialog>();
			if(!string.IsNullOrEmpty(layer)) 
			{
				Util.SetLayerInChildren(dialog.transform, layer);
			}
			dialog.Open((mode, tags) => 
			{
				if(onClose != null)
				{
					onClose(mode, tags);
				}
				// The dialog destroys itself after the caller's callback returns, whatever mode
				// was chosen.
				GameObject.Destroy(go);
			});
		}

		public void Open (SelectModeCallBack onClose)
		{
			m_RandomButton.AddListener (this.OnClickOnlineModeSelect);
			m_FollowerButton.AddListener (this.OnClickOnlineModeSelect);
			// Random mode is selected by default; after this, clicks keep exactly one of the two
			// mode buttons selected.
			OnClickOnlineModeSelect(m_RandomButton);

			m_ConfirmDialog.SetActive(false);

			var messageMin = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOMTAG_MIN_SELECT);
			var messageMax = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOMTAG_MAX_SELECT);
			// The tag group accepts at least 1 and at most 3 selected tags, with the two messages
			// shown when a limit is hit.
			m_TagButtonGroup.Setup(1, 3, messageMin, messageMax);

			var messageConfirm = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOM_NOT_RANDOM_OPEN);
			// The "<BR>" markers in the message text become real line breaks for the label.
			var converedMessage = messageConfirm.Replace("<BR>", Environment.NewLine);
			m_ConfirmLabel.text = converedMessage;

			for(var i = 0; i < m_TagButtonGroup.ButtonList.Length; i++)
			{
				// Only the first tag button starts selected, which meets the one-tag minimum.
				m_TagButtonGroup.ButtonList[i].SetSelect(i == 0);
			}
			m_OnClose = onClose;

			if(m_helpButton != null)
			{
				m_helpButton.SetActive(true);
			}
		}

		void Close(OnlineMode mode, RoomTag[] tags)
		{
			if(m_OnClose != null)
			{
				m_OnClose(mode, tags);
			}
		}

		void OnClickOnlineModeSelect (SelectableButton button)
		{
			m_RandomButton.SetSelect (button == m_RandomButton);
			m_FollowerButton.SetSelect (button == m_FollowerButton);
		}

		void OnClickClose (GameObject obj)
		{
			Close(OnlineMode.None, GetCurrentTagList());
		}

		void OnClickOK(GameObject button)
		{
			if (m_RandomButton.IsSelect)
			{
				if (IsOpenConfirm())
				{
					OpenComfirm();
				}
				else
				{
				    CallbackRandom();
				}
			} 
			else if (m_FollowerButton.IsSelect)
			{
				Close(OnlineMode.Follower, GetCurrentTagList());
			}
		}

		void OnClickHelp(GameObject obj)
		{
			var url = GlobalDataManager.GetNotificationUrl(HelpUrl);
			Singleton<NotificationManager>.I.Open(url, null);
		}

		void CallbackRandom()
		{
			Close(OnlineMode.Random, GetCurrentTagList());
		}

		bool IsOpenConfirm()
		{
			// Once the player has ticked the toggle and confirmed, the saved flag skips this
			// confirmation from then on.
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_CoopPortalOpenOnlineResirictConfirm)
			{
				return false;
			}
			var tags = GetCurrentTagList();
			return tags.Where(t => t == RoomTag.Optimal || t == RoomTag.Restriction).Any();
		}

		void OpenComfirm()
		{
			m_ConfirmDialog.SetActive(true);
		}

		void OnChangeConfirmToggle (GameObject obj)
		{
			m_ConfirmToggle.IsValid = !m_ConfirmToggle.IsValid;
		}


		void OnClickConfirmOK (GameObject obj)
		{
			// The toggle's state is saved, so a ticked toggle stops the confirmation from showing
			// on later opens.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.m_CoopPortalOpenOnlineResirictConfirm = m_ConfirmToggle.IsValid;
			m_ConfirmDialog.SetActive(false);
			CallbackRandom();
		}

		RoomTag[] GetCurrentTagList ()
		{
			// Every button in the group is cast to SelectableRoomTagButton to read its tag.
			var tags = m_TagButtonGroup.ButtonList
				.Where(b => b.IsSelect)
				.Select(b => ((SelectableRoomTagButton)b).RoomTag)
				.ToArray();
			return tags;
		}
	}
}
