/*
 * Runs the cooperative-quest portal screen. Open starts Open_Imp, which checks the asset bundles,
 * fetches the quest list, builds the stamp deck menu and the portal counter, gives each sub-menu
 * this object as Owner, and then shows the top menu. After that it can jump straight to a quest or
 * a location when a retry id or location id is pending. ChangePlace drives navigation: CloseMenu
 * shuts the menu for CurrentPlace, then OpenMenu records the new place and opens its menu. The
 * nested serializable classes hold inspector-tuned iTween settings. The unit, enhance-tree and
 * weapon/accessory editors are created on demand and torn down on close, using the OutGameManager
 * m_OnChangeScene hook and m_ForceAction so that a scene change first closes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Network;
using UnityEngine;

/// <summary>
/// Open, Close and OpenUnitEditList override members of UIController; the rest is specific to the
/// portal.
/// </summary>
public class UI_Portal_Old : UIController {
	/// <summary>
	/// Tween settings for the top list. Only the outgoing slide is implemented, and it is driven
	/// entirely by these inspector values.
	/// </summary>
	[Serializable]
	public class TopInfo
	{
		public List<GameObject> m_ListItems = new List<GameObject>();
		public iTween.EaseType m_EaseTypeListItemOut;
		public float m_EaseTimeListItemOut;
		public float m_DelayTimeListItem;
		public float m_EaseListItemLeft;

		/// <summary>
		/// Slides every item left by m_EaseListItemLeft from where it is now, each one starting
		/// m_DelayTimeListItem later than the one before it. Only the last item's tween carries
		/// onComplete. With 3 items, delay 0.1 and time 0.3, the delays are 0, 0.1 and 0.2, so the
		/// callback fires at 0.5 seconds. With an empty list no tween starts and onComplete is
		/// never called.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			Vector3 difference = Vector3.left * m_EaseListItemLeft;

			// No-op completion given to every item but the last, so both branches of the
			// conditional below have the same delegate type.
			System.Action onCompleteListItem = delegate {
			};

			// Wraps the caller's callback, which is invoked without a null check, so onComplete
			// must not be null.
			System.Action onCompleteListFirst = delegate {
				onComplete();
			};

			// Pairs each object with its index; the index sets the stagger delay and identifies
			// the last item.
			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				// The target is relative to the current local x, so calling this again before the
				// items return moves them a further m_EaseListItemLeft.
				float targetX = item.v.transform.localPosition.x + difference.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", targetX,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onCompleteListFirst : onCompleteListItem));
			}
		}
	}

	/// <summary>
	/// Tween settings for the mutual-follower room screen: title, list items and back button. The
	/// incoming animation has no tween and only reports completion.
	/// </summary>
	[Serializable]
	public class MutualFollowerRoomInfo
	{
		public List<GameObject> m_ListItems = new List<GameObject>();
		public GameObject m_LocationName;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public GameObject m_BtnBack;
		public Vector3 m_BtnBackPos;

		/// <summary>
		/// Performs no animation and invokes the callback immediately, on the caller's stack.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			onComplete();
		}

		/// <summary>
		/// Sends the title to an absolute x of -m_EaseTitleLeft, while the list items move by a
		/// relative amount. Only the last list item's tween reports completion.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			m_LocationName.SetActive(true);
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut,
				"easetype", m_EaseTypeTitleOut));

			var differenceLeft = Vector3.left * m_EaseListItemLeft;

			System.Action onCompleteListItem = delegate {
			};

			// Completion depends on the list alone. The title and back-button tweens carry no
			// callback, so they may still be moving when onComplete runs.
			System.Action onCompleteListChecker = delegate {
				onComplete();
			};

			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				float targetx = item.v.transform.localPosition.x + differenceLeft.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", targetx,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onCompleteListChecker : onCompleteListItem));
			}

			// Drops the back button m_EaseButtonDown below its recorded rest position. That
			// position is Vector3.zero until SetupDefaultPos has run.
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut));
		}

        /// <summary>
        /// Call this while the back button sits at its rest position and before any animation,
        /// because the outgoing tween is computed from it.
        /// </summary>
        public void SetupDefaultPos()
        {
            m_BtnBackPos = m_BtnBack.transform.localPosition;
        }
    }

    /// <summary>
    /// Same title, list and back-button animation as MutualFollowerRoomInfo. The texture and
    /// background references are only held here for other code to use.
    /// </summary>
    [Serializable]
	public class DifficultInfo
	{
		public List<GameObject> m_ListItems = new List<GameObject>();
		public GameObject m_LocationName;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public GameObject m_BtnBack;
		public Vector3 m_BtnBackPos;
		public UITexture m_TextureImage;
		public GameObject m_LocationImageBG;

		public void AnimateFromBackWard(System.Action onComplete)
		{
			onComplete();
		}

		public void AnimateToForward(System.Action onComplete)
		{
			m_LocationName.SetActive(true);
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut,
				"easetype", m_EaseTypeTitleOut));

			var differenceLeft = Vector3.left * m_EaseListItemLeft;

			System.Action onCompleteListItem = delegate {
			};

			System.Action onCompleteListChecker = delegate {
				onComplete();
			};

			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				float targetx = item.v.transform.localPosition.x + differenceLeft.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", targetx,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onCompleteListChecker : onCompleteListItem));
			}

			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal",true, "time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut));
		}

		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
		}
	}

	/// <summary>
	/// Tween settings for the location/quest info screen. The incoming animation brings the quest
	/// info, list items and back button into place; the outgoing one sends them away.
	/// </summary>
	[Serializable]
	public class LocationInfo
	{
		public List<GameObject> m_ListItems = new List<GameObject>();
		public GameObject m_LocationName;
		public GameObject m_QuestInfo;
		public UILabel m_LabelBattlePoint;
		public UILabel m_QuestLabel;
		public UILabel m_QuestTitle;
		public UILabel m_QuestClearCondition;
		public UILabel m_QuestRestrict;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public GameObject m_BtnBack;
		public Vector3 m_BtnBackPos;

		/// <summary>
		/// Hides the location name, shifts the quest info left and the items right, then tweens all
		/// of them to x 0. For example, an item at x 0 with m_EaseListItemRight 600 starts at 600
		/// and slides back to 0. Only the last item passes onComplete, so an empty list never
		/// reports completion.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			m_LocationName.SetActive(false);
			// The shift is relative (+=), but the target is the absolute x 0, so the panel always
			// ends at 0 whatever its starting x was.
			m_QuestInfo.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn));

			System.Action onCompleteListItem = delegate {
			};

			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				// Items land at x 0 regardless of where they started, and each one is delayed by
				// its index times m_DelayTimeListItem.
				item.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeListItemIn,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemIn,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onComplete : onCompleteListItem));
			}

			// Places the button below its rest spot at once, so it rises back into place. This
			// tween has no ease type and no completion.
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", m_BtnBackPos, "islocal",true, "time", m_EaseTimeButtonIn));
		}

		/// <summary>
		/// Moves the quest info rather than the location name, which the incoming animation hid.
		/// Items slide left relative to their current x, and only the last one reports completion.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut,
				"easetype", m_EaseTypeTitleOut));

			var differenceLeft = Vector3.left * m_EaseListItemLeft;

			System.Action onCompleteListItem = delegate {
			};

			System.Action onCompleteListChecker = delegate {
				onComplete();
			};

			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				float targetx = item.v.transform.localPosition.x + differenceLeft.x;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", targetx,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onCompleteListChecker : onCompleteListItem));
			}

			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut));
		}

		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
		}
	}

	/// <summary>
	/// Tween settings for the create/join selection screen. The incoming animation puts each object
	/// at a fixed offset and slides it to zero, counting completions down before calling back.
	/// </summary>
	[Serializable]
	public class SelectInfo
	{
		public GameObject m_QuestInfo;
		public GameObject m_CreateButton;
		public GameObject m_JoinButton;
		public GameObject m_InviteGuildButton;
		public GameObject m_BackButton;
		public GameObject m_RandomJoinButton;
		public GameObject m_FollowJoinButton;

		public iTween.EaseType m_EaseTypeLocationOut;
		public iTween.EaseType m_EaseTypeLocationIn;

		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeButtonIn;

		public iTween.EaseType m_EaseTypeBackButtonOut;
		public iTween.EaseType m_EaseTypeBackButtonIn;

		public float m_EaseTimeLocationOut;
		public float m_EaseTimeLocationIn;

		public float m_EaseTimeButtonOut;
		public float m_EaseTimeButtonIn;

		public float m_EaseTimeBackButtonOut;
		public float m_EaseTimeBackButtonIn;

		public float m_EaseLocationOffset;
		public float m_EaseButtonOffset;
		public float m_EaseClaseButtonOffset;

		/// <summary>
		/// Every tween shares the checker closure, which decrements the captured counter.
		/// onComplete runs only on the completion that brings the counter to exactly zero, so it
		/// fires at most once.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			int remainTweenCount = 5;

			System.Action checker = delegate {
				remainTweenCount--;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};

			// Positions are assigned, not offset, so each object starts from the same place every
			// time and its y and z are reset to 0.
			m_QuestInfo.transform.localPosition = Vector3.left * m_EaseLocationOffset;
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeLocationOut,
				"easetype", m_EaseTypeLocationOut,
				"oncomplete", checker));

			m_CreateButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(m_CreateButton, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			m_JoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(m_JoinButton, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			m_InviteGuildButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(m_InviteGuildButton, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			m_RandomJoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
			iTween.MoveTo(m_RandomJoinButton, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			// The follow-join button is optional and is animated only when it is assigned.
			if(null != m_FollowJoinButton)
			{
				m_FollowJoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
				iTween.MoveTo(m_FollowJoinButton, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeButtonOut,
					"easetype", m_EaseTimeButtonOut,
					"oncomplete", checker));
			}

			// The back button comes up from (0, -m_EaseClaseButtonOffset, 0) to y 0, using its own
			// ease type and duration.
			m_BackButton.transform.localPosition = Vector3.down * m_EaseClaseButtonOffset;
			iTween.MoveTo(m_BackButton, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", m_EaseTimeBackButtonOut,
				"easetype", m_EaseTypeBackButtonOut,
				"oncomplete", checker));
		}

		/// <summary>
		/// Counterpart of AnimateFromBackWard that targets the offset directions instead of zero.
		/// It uses the same countdown scheme with a starting count of 5.
		/// </summary>
		public void AnimateListsFromBackWard(System.Action onComplete)
		{
			int remainTweenCount = 5;

			System.Action checker = delegate {
				remainTweenCount--;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};

			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", Vector3.left * m_EaseLocationOffset,
				"islocal", true, "time", m_EaseTimeLocationOut,
				"easetype", m_EaseTypeLocationOut,
				"oncomplete", checker));

			iTween.MoveTo(m_CreateButton, iTween.Hash(
				"x", Vector3.right * m_EaseButtonOffset,
				"islocal", true, "time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			iTween.MoveTo(m_JoinButton, iTween.Hash(
				"x", Vector3.right * m_EaseButtonOffset,
				"islocal", true, "time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			iTween.MoveTo(m_InviteGuildButton, iTween.Hash(
				"x", Vector3.right * m_EaseButtonOffset,
				"islocal", true, "time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			iTween.MoveTo(m_RandomJoinButton, iTween.Hash(
				"x", Vector3.right * m_EaseButtonOffset,
				"islocal", true, "time", m_EaseTimeButtonOut,
				"easetype", m_EaseTimeButtonOut,
				"oncomplete", checker));

			if( null != m_FollowJoinButton)
			{
				iTween.MoveTo(m_FollowJoinButton, iTween.Hash(
					"x", Vector3.right * m_EaseButtonOffset,
					"islocal", true, "time", m_EaseTimeButtonOut,
					"easetype", m_EaseTimeButtonOut,
					"oncomplete", checker));
			}

			iTween.MoveTo(m_BackButton, iTween.Hash(
				"y", Vector3.down * m_EaseClaseButtonOffset,
				"islocal", true, "time", m_EaseTimeBackButtonOut,
				"easetype", m_EaseTypeBackButtonOut,
				"oncomplete", checker));
		}
	}

	/// <summary>
	/// Tween settings for the room-number search screen. The header, number panel and footer come
	/// in from three sides and leave again.
	/// </summary>
	[Serializable]
	public class SearchNumInfo
	{
		public GameObject m_HeaderInfo;
		public GameObject m_NumPanel;
		public GameObject m_FooterInfo;
		public iTween.EaseType m_EaseTypeHeaderOut;
		public iTween.EaseType m_EaseTypePanelOut;
		public iTween.EaseType m_EaseTypeFooterOut;
		public iTween.EaseType m_EaseTypeHeaderIn;
		public iTween.EaseType m_EaseTypePanelIn;
		public iTween.EaseType m_EaseTypeFooterIn;
		public float m_EaseTimeHeaderOut;
		public float m_EaseTimePanelOut;
		public float m_EaseTimeFooterOut;
		public float m_EaseTimeHeaderIn;
		public float m_EaseTimePanelIn;
		public float m_EaseTimeFooterIn;
		public float m_EaseHeaderOffset;
		public float m_EasePanelOffset;
		public float m_EaseFooterOffset;

		/// <summary>
		/// Snaps the header to the left, the panel to the right and the footer below, then tweens
		/// all three to zero. Each of the three tweens decrements the counter, so onComplete runs
		/// after the last one finishes. With offsets 500, 800 and 200, the header travels from
		/// -500, the panel from 800 and the footer from y -200.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			m_HeaderInfo.transform.localPosition = Vector3.left * m_EaseHeaderOffset;
			m_NumPanel.transform.localPosition = Vector3.right * m_EasePanelOffset;
			m_FooterInfo.transform.localPosition = Vector3.down * m_EaseFooterOffset;

			int remainTweenCount = 3;

			System.Action checker = delegate {
				remainTweenCount--;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};

			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeHeaderIn,
				"easetype", m_EaseTypeHeaderIn,
				"oncomplete", checker));

			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePanelIn,
				"easetype", m_EaseTypePanelIn,
				"oncomplete", checker));

			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", m_EaseTimeFooterIn,
				"easetype", m_EaseTypeFooterIn,
				"oncomplete", checker));
		}

		/// <summary>
		/// Sends the header and panel to negative x, both to the left, and the footer to negative
		/// y. The panel therefore leaves on the side opposite to the one it entered from. The
		/// counter of three again waits for every tween.
		/// </summary>
		public void AnimateToForward(System.Action onComplete)
		{
			int remainTweenCount = 3;

			System.Action checker = delegate {
				remainTweenCount--;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};

			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", -m_EaseHeaderOffset,
				"islocal", true, "time", m_EaseTimePanelOut,
				"easetype", m_EaseTypeHeaderOut,
				"oncomplete", checker));

			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", -m_EasePanelOffset,
				"islocal", true, "time", m_EaseTimePanelOut,
				"easetype", m_EaseTypePanelOut,
				"oncomplete", checker));

			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", -m_EaseFooterOffset,
				"islocal", true, "time", m_EaseTimeFooterOut,
				"easetype", m_EaseTypeFooterOut,
				"oncomplete", checker));
		}
	}

	/// <summary>
	/// Tween settings for the room screen, covering the title, members list, footer, member count,
	/// change buttons and emotion object.
	/// </summary>
	[Serializable]
	public class RoomInfo
	{
		public List<GameObject> m_ListItems = new List<GameObject>();
		public GameObject m_LocationName;
		public GameObject m_InfoFooter;
		public GameObject m_MemberNum;
		public GameObject m_ChangeButtons;
		public GameObject m_EmotionObject;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeInfoFooterOut;
		public iTween.EaseType m_EaseTypePopupOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeInfoFooterIn;
		public iTween.EaseType m_EaseTypePopupIn;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeInfoFooterOut;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeInfoFooterIn;
		public float m_EaseTimePopupIn;
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseInfoFooterDown;
		public float m_EasePopupLeft;
		public float m_EaseMemberNum;
		public float m_EaseChange;
		public float m_EaseEmotion;
		public Vector3 m_InfoFooterPos;

		/// <summary>
		/// Brings the title in from the left and the items in from the right with a stagger, then
		/// raises the footer from below its saved position. The popup objects slide in last. Only
		/// the last list item calls onComplete, so an empty list never reports completion.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete)
		{
			m_LocationName.SetActive(true);
			// The relative shift is applied to the current position, but the tween ends at the
			// absolute x 0.
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn));

			System.Action onCompleteListItem = delegate {
			};

			foreach (var item in m_ListItems.Select((v, i) => new { v, i })) {
				item.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				iTween.MoveTo(item.v, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeListItemIn,
					"delay", m_DelayTimeListItem * item.i,
					"easetype", m_EaseTypeListItemIn,
					"oncomplete", item.i >= m_ListItems.Count - 1 ? onComplete : onCompleteListItem));
			}

			// Relies on m_InfoFooterPos having been captured by SetupDefaultPos; otherwise the
			// footer animates around the origin.
			m_InfoFooter.transform.localPosition = m_InfoFooterPos + Vector3.down * m_EaseInfoFooterDown;
			iTween.MoveTo(m_InfoFooter.gameObject, iTween.Hash("position",m_InfoFooterPos, "islocal",true, "time", m_EaseTimeInfoFooterIn));

			// When auto matching is open and this player owns the room, the member count ends at x
			// 0 and the change buttons at x -30. Otherwise the two end positions are swapped.
			if (Singleton<CoopManager>.I.isAutoMatchingOpen && Singleton<CoopManager>.I.IsRoomOwner()) {
				m_MemberNum.transform.localPosition += Vector3.left * m_EaseMemberNum;
				iTween.MoveTo(m_MemberNum, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn));

				m_ChangeButtons.transform.localPosition += Vector3.right * m_EaseChange;
				iTween.MoveTo(m_ChangeButtons, iTween.Hash(
					"x", -30,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn));
			}
			else {
				m_MemberNum.transform.localPosition += Vector3.left * m_EaseMemberNum;
				iTween.MoveTo(m_MemberNum, iTween.Hash(
					"x", -30,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn));

				m_ChangeButtons.transform.localPosition += Vector3.right * m_EaseChange;
				iTween.MoveTo(m_ChangeButtons, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn));
			}

			m_EmotionObject.transform.localPosition += Vector3.left * m_EaseEmotion;
			iTween.MoveTo(m_EmotionObject, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePopupIn,
				"easetype", m_EaseTypePopupIn));
		}

		/// <summary>
		/// Records the footer's rest position. Call it before AnimateFromBackWard moves the footer.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_InfoFooterPos = m_InfoFooter.transform.localPosition;
		}
	}

	/// <summary>
	/// Passed as the first argument to searchNumMenu.Open whenever the Search place is opened.
	/// </summary>
	private const int roomDigitNum = 5;
	/// <summary>
	/// Sub-menus assigned in the inspector. Open_Imp sets each one's Owner and deactivates it
	/// before the first ChangePlace.
	/// </summary>
	[SerializeField]
	private UI_PortalTopMenu		topMenu			= null;
	[SerializeField]
	private UI_PortalDifficultMenu	difficultMenu	= null;
	/// <summary>
	/// Used instead of difficultMenu when the selected event mission reports a background image.
	/// </summary>
	[SerializeField]
	private UI_PortalDifficultMenu	difficultMenuEvent	= null;
    [SerializeField]
    private GameObject             buttonNews       = null;
    [SerializeField]
	private UI_PortalQuestMenu		questMenu		= null;
	[SerializeField]
	private UI_PortalSelectMenu		selectMenu		= null;
	/// <summary>
	/// Chosen over selectMenu for the Select place when the global follow-match flag is on.
	/// </summary>
	[SerializeField]
	private UI_PortalSelectMenu		selectMenu2		= null;
	[SerializeField]
	private UI_PortalSearchNumMenu	searchNumMenu	= null;
	[SerializeField]
	private UI_PortalRoomMenu		roomMenu		= null;
	/// <summary>
	/// Replaced at runtime by the instance Open_Imp creates from Resources. OnDestroy destroys it
	/// because it is parented outside this object.
	/// </summary>
	[SerializeField]
	private UI_StampDeckMenu		stampDeckMenu	= null;
	[SerializeField]
	private UI_PortalMutualFollowerRoomMenu mutualFollowerRoomMenu = null;

	[SerializeField]
	private TownMissionAreaButton   townMissionButton = null;

	[SerializeField]
	private UI_StampDeckButton		stampDeckEditButton = null;

	/// <summary>
	/// Its alpha is driven by OnFadeInBlackBG and OnFadeOutBlackBG and never goes above 0.5.
	/// </summary>
	[SerializeField]
	private UISprite				blackBG = null;
	public UISprite BlackBG {
		get {
			return blackBG;
		}
	}

	[SerializeField]
	public UIPanel					PortalPanel;

	public UIButtonMessage			questDeckButton;

	public UIButtonMessage			select2DeckButton;

	/// <summary>
	/// Public animation settings blocks. This class itself only calls
	/// m_SearchNumInfo.AnimateFromBackWard and toggles m_LocationInfo.m_LocationName.
	/// </summary>
	public TopInfo					m_TopInfo					= new TopInfo();
	public MutualFollowerRoomInfo	m_MutualFollowerRoomInfo	= new MutualFollowerRoomInfo();
	public DifficultInfo			m_DifficultInfo				= new DifficultInfo();
	public LocationInfo				m_LocationInfo				= new LocationInfo();
	public SelectInfo				m_SelectInfo				= new SelectInfo();
	public SelectInfo				m_SelectInfo2				= new SelectInfo();
	public SearchNumInfo			m_SearchNumInfo				= new SearchNumInfo();
	public RoomInfo					m_RoomInfo					= new RoomInfo();

	/// <summary>
	/// Set by UpdateQuestData and null until the first successful quest-list response. Open_Imp
	/// reads it only after that response.
	/// </summary>
	public CoopQuestModel.Param CoopQuest
	{
		get;
		private set;
	}

	/// <summary>
	/// The current selection chain. OpenMenu resets SelectQuest, both missions and SelectDifficult
	/// when it shows the top menu.
	/// </summary>
	public CoopQuestModel.EventMission SelectEventMission
	{
		get;
		private set;
	}

	public CoopQuestModel.Mission SelectMission
	{
		get;
		private set;
	}

	public CoopQuestModel.Quest SelectQuest
	{
		get;
		private set;
	}

	public int SelectDifficult
	{
		get;
		private set;
	}

	/// <summary>
	/// CloseMenu uses CurrentPlace to decide which menu to shut. Both values are written by
	/// OpenMenu and set directly to Top in Open_Imp.
	/// </summary>
	public Place PreviousPlace
	{
		get;
		private set;
	}

	public Place CurrentPlace
	{
		get;
		private set;
	}

	/// <summary>
	/// Event reuses questMenu just as Quest does, and Difficulty and Select each have two menu
	/// variants.
	/// </summary>
	public enum Place
	{
		Top,
		Difficulty,
		Quest,
		Event,
		Select,
		Search,
		Room,
        MutualFollowerRoom,
	}

	/// <summary>
	/// Taken from the portal prefab loaded in Open_Imp. Close destroys it and sets it to null.
	/// </summary>
	private UI_PortalCounter m_PortalCounter;

	public UI_PortalCounter PortalCount
	{
		get
		{
			return m_PortalCounter;
		}
	}

    public Camera cameraPlayer;

	private UI_UnitEditList m_UnitEditList;
	/// <summary>
	/// Continuation stored by a scene-change hook. It is run once after the unit edit list closes
	/// and then cleared.
	/// </summary>
	private System.Action m_ForceAction;

	/// <summary>
	/// At most one enhance tree exists at a time; opening another destroys the previous one.
	/// </summary>
	private UI_UnitEnhanceTree m_UnitEnhanceTree;

	/// <summary>
	/// While the weapon editor is open this camera becomes CameraManager.root3D; cameraPlayer is
	/// restored on close.
	/// </summary>
	[SerializeField]
	private Camera m_WeaponEditPlayerCamera;
	private UI_WeaponEditList m_WeaponEditList;
	private UI_AccessoryEquipList m_AccessoryEquipList;

	/// <summary>
	/// Releases every asset this object loaded as owner. The stamp deck menu is destroyed here
	/// because Open_Imp parents it outside this hierarchy, so it would outlive this object.
	/// </summary>
	public void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}

		if( null != stampDeckMenu)
		{
			Destroy(stampDeckMenu.gameObject);
		}
	}

	/// <summary>
	/// Resets the portal "new" flag and saves it, clears coop state, then hands off to the
	/// coroutine. Open_Imp's retry dialog calls Open again, so a retry repeats these resets.
	/// </summary>
	public override void Open(System.Action<bool> onComplete)
	{
        Singleton<GlobalDataManager>.I.IsEnableDispNewOnPortalButton = false;
		Singleton<GlobalDataManager>.I.SaveApplicationData();

		Singleton<CoopManager>.I.Clear();

		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;

		StartCoroutine(Open_Imp(onComplete));
	}

	/// <summary>
	/// Each early yield break leaves onComplete uncalled. That happens when the bundle check fails
	/// and when the quest list fails, where the retry dialog takes over.
	/// </summary>
	private IEnumerator Open_Imp(System.Action<bool> onComplete)
	{
		if (Singleton<CoopManager>.IsValid())
		{
			Singleton<CoopManager>.I.bgmNameClear = string.Empty;
			Singleton<CoopManager>.I.bgmNameLobby = string.Empty;
		}

		bool IsValidAssetBundle = false;
		// The version check reports through its callback, so the result is copied into a local
		// before the coroutine continues.
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(this, (isValid) =>
		{
			IsValidAssetBundle = isValid;
		}));

		if (IsValidAssetBundle == false)
		{
			yield break;
		}

		bool isGetQuestListComplete = false;
		// On error the dialog either restarts the whole Open sequence or changes to the fatal
		// scene. This run stops either way, because the flag stays false.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CoopQuestModel>("ajax/coop2/questlist", (ret) =>
		{
			switch (ret.Error)
			{
				case Error.None:
					isGetQuestListComplete = true;

					UpdateQuestData(ret.result);
					break;
				
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
					{
						if (sel == Dialog.Result.Yes)
						{
							Open(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty));

		if (isGetQuestListComplete == false)
		{
			yield break;
		}

		// Room stamp slots are set up only when the stamp manager exists.
		if (Singleton<StampManager>.IsValid())
		{
			Singleton<StampManager>.I.SetupRoomStamp(roomMenu.Slots);
		}

		// The stamp deck menu is parented under the OutGameManager menu when that manager is
		// valid, closed, and then hidden. Its close callback refreshes the edit button's new-stamp
		// icon.
		var stampDeckObj = Instantiate(Resources.Load("UI/Prefabs/UI_StampDeckMenu")) as GameObject;
		if( Singleton<OutGameManager>.IsValid() )
		{
			stampDeckObj.transform.parent = Singleton<OutGameManager>.I.Menu.transform;
		}
		stampDeckObj.transform.localScale = Vector3.one;
		stampDeckMenu = stampDeckObj.GetComponent<UI_StampDeckMenu>();
		stampDeckMenu.Close();
		stampDeckMenu.m_OnClose = () =>
		{
			if( stampDeckEditButton != null )
			{
				stampDeckEditButton.SetNewIcon( stampDeckMenu.HasNewStamp() );
			}
		};
		stampDeckObj.gameObject.SetActive(false);

		// The portal prefab is instantiated under OutGameManager with a material disposer
		// attached. Its counter stays hidden until the menus are ready.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("OutGame/Portal/Portal_v2.prefab", this, (asset) =>
		{
			var obj = Instantiate(asset.asset) as GameObject;
			obj.transform.parent = Singleton<OutGameManager>.I.transform;
			// 見やすくするため
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.right * 50;
			obj.AddComponent<MaterialDisposer>();
			m_PortalCounter = obj.GetComponent<UI_PortalCounter>();
            m_PortalCounter.gameObject.SetActive(false);
		}));

        // Preloads every campaign icon in one batch so the menus can show them without waiting.
        if(0 < CoopQuest.campaignIconNames.Count)
        {
            List<string> paths = new List<string>();
            for (int i = 0; i < CoopQuest.campaignIconNames.Count; i++)
            {
                paths.Add(AssetModel.CoopQuest.GetCampaignIconAssetPath(CoopQuest.campaignIconNames[i]));
            }
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
        }
		
		// Every sub-menu gets this object as Owner and starts inactive, so ChangePlace begins with
		// nothing shown.
		topMenu.Owner			= this;
		topMenu.gameObject.SetActive(false);
		difficultMenu.Owner		= this;
		difficultMenu.gameObject.SetActive(false);
		difficultMenuEvent.Owner		= this;
		difficultMenuEvent.gameObject.SetActive(false);
		questMenu.Owner			= this;
		questMenu.gameObject.SetActive(false);
		selectMenu.Owner		= this;
		selectMenu.gameObject.SetActive(false);
		selectMenu2.Owner		= this;
		selectMenu2.gameObject.SetActive(false);
		searchNumMenu.Owner		= this;
		searchNumMenu.gameObject.SetActive(false);
		roomMenu.Owner			= this;
		roomMenu.gameObject.SetActive(false);
		mutualFollowerRoomMenu.Owner = this;
		mutualFollowerRoomMenu.gameObject.SetActive(false);

		// Setting both places to Top makes the first ChangePlace close the top menu, which is
		// harmless, before it opens the top menu.
		PreviousPlace = Place.Top;
		CurrentPlace = Place.Top;

		gameObject.SetActive(true);
		m_PortalCounter.gameObject.SetActive(true);

		SetShowTownMissionButton(true);

		SetShowStampDeckEditButton(true);
		stampDeckEditButton.SetStampNum(CoopQuest.stampNum);
		stampDeckEditButton.m_OnClick = () =>
		{
			if( stampDeckMenu != null )
			{
				stampDeckMenu.Open();
			}
		};

		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

		Singleton<SoundManager>.I.Play(
			SoundManager.BGM.Portal,
			true,
			null);
		
		ChangePlace(Place.Top);

		// Each run adds one handler, and Close removes one.
		Singleton<CoopManager>.I.OnConfirm += OnConfirm;

		Singleton<CameraManager>.I.root3D = cameraPlayer;

		// Cleared by the deep-link branches below, which call onComplete(true) from the counter
		// animation's completion instead.
		bool shouldCallOnComplete = true;

		// ヘルプよりクエストリトライ
		if (Singleton<GlobalDataManager>.I.CoopRetryQuestId > 0)
		{
			// Retry path: finds the quest, then looks for its mission in the normal list first and
			// the event list second. If neither matches, no jump happens and the normal completion
			// below still runs.
			var questId = Singleton<GlobalDataManager>.I.CoopRetryQuestId;
			var targetQuest = CoopQuest.coopQuests.Find((v) => v.questId == questId);
			if (targetQuest != null)
			{
				Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
				SelectMission = CoopQuest.coopLists.Find((v) => v.locationId == targetQuest.listId);
				// When the normal mission is found, the else branch plays the Normal_In counter
				// and then goes straight to Select with the quest's own difficulty.
				if (SelectMission == null)
				{
					SelectEventMission = CoopQuest.coopEventLists.Find((v) => v.locationId == targetQuest.listId);
					if (SelectEventMission != null)
					{
						shouldCallOnComplete = false;
						PortalCount.Play(UI_PortalCounter.Anim.Normal_In, OnFadeInBlackBG, () =>
						{
							Singleton<CoopManager>.I.OnMissionSelected(SelectEventMission);
							SelectQuest = targetQuest;
							SetQuestRestrict();
							SelectDifficult = SelectQuest.difficulty;
							m_LocationInfo.m_LocationName.SetActive(false);
							ChangePlace(Place.Select);
							if (onComplete != null)
							{
								onComplete(true);
							}
						});
					}
				}
				else
				{
					shouldCallOnComplete = false;
					PortalCount.Play(UI_PortalCounter.Anim.Normal_In, OnFadeInBlackBG, () =>
					{
						Singleton<CoopManager>.I.OnMissionSelected(SelectMission);
						SelectQuest = targetQuest;
						SetQuestRestrict();
						SelectDifficult = SelectQuest.difficulty;
						m_LocationInfo.m_LocationName.SetActive(false);
						ChangePlace(Place.Select);
						if (onComplete != null)
						{
							onComplete(true);
						}
					});
				}
			}
			// Cleared whether or not a quest matched, so the retry is attempted only once.
			Singleton<GlobalDataManager>.I.CoopRetryQuestId = -1;
		}

		// ヘルプよりクエストセレクトへ
		if (Singleton<GlobalDataManager>.I.CoopLocationId > 0)
		{
			// Location path: goes to Difficulty. An event mission plays the Event_In counter
			// animation and a normal mission plays Normal_In.
			SelectMission = CoopQuest.coopLists.Find((v) => v.locationId == Singleton<GlobalDataManager>.I.CoopLocationId);
			if (SelectMission == null)
			{
				SelectEventMission = CoopQuest.coopEventLists.Find((v) => v.locationId == Singleton<GlobalDataManager>.I.CoopLocationId);
				if (SelectEventMission != null)
				{
					shouldCallOnComplete = false;
					PortalCount.Play(UI_PortalCounter.Anim.Event_In, OnFadeInBlackBG, () =>
					{
						Singleton<CoopManager>.I.OnMissionSelected(SelectEventMission);
						ChangePlace(Place.Difficulty);
						if (onComplete != null)
						{
							onComplete(true);
						}
					});
				}
			}
			else
			{
				shouldCallOnComplete = false;
				PortalCount.Play(UI_PortalCounter.Anim.Normal_In, OnFadeInBlackBG, () =>
				{
					Singleton<CoopManager>.I.OnMissionSelected(SelectMission);
					ChangePlace(Place.Difficulty);
					if (onComplete != null)
					{
						onComplete(true);
					}
				});
			}
			Singleton<GlobalDataManager>.I.CoopLocationId = -1;
		}

		// Reached synchronously when neither deep link deferred the callback.
		if (onComplete != null)
		{
			if (shouldCallOnComplete)
			{
				onComplete(true);
			}
		}
	}

	/// <summary>
	/// Copies the restriction into a fresh QuestRestrict on the current quest. When the quest has
	/// no restriction, the existing one on m_CurrentQuest is left as it was.
	/// </summary>
	private void SetQuestRestrict()
	{
		if(SelectQuest.restrict!=null)
		{
			QuestRestrict restrict = new QuestRestrict();
			restrict.id = SelectQuest.restrict.id;
			restrict.mainType = SelectQuest.restrict.mainType;
			restrict.subType = SelectQuest.restrict.subType;
			restrict.checkVal = SelectQuest.restrict.checkVal;
			restrict.text = SelectQuest.restrict.text;
			Singleton<GlobalDataManager>.I.m_CurrentQuest.restrict = restrict;
		}
	}

	/// <summary>
	/// Closes whichever menu is current, destroys the counter and unsubscribes OnConfirm, then
	/// hides this object.
	/// </summary>
	public override void Close()
	{
		CloseMenu();

		if (m_PortalCounter != null)
		{
			Destroy(m_PortalCounter.gameObject);
			m_PortalCounter = null;
		}

		Singleton<CoopManager>.I.OnConfirm -= OnConfirm;
		this.gameObject.SetActive(false);

        // Turns the portal "new" flag back on and recomputes it from the last CoopQuest.
        Singleton<GlobalDataManager>.I.IsEnableDispNewOnPortalButton = true;
		Singleton<GlobalDataManager>.I.UpdateIsDispNewOnPortalButton(CoopQuest);

        Singleton<OutGameManager>.I.Menu.InactiveBottomButtonNew(UI_FooterMenu.FooterMainCategory.QUEST);
	}

	/// <summary>
	/// Shuts only the menu belonging to CurrentPlace. The wait-status dialog is closed for every
	/// place.
	/// </summary>
	private void CloseMenu()
	{
		switch (CurrentPlace)
		{
		case Place.Top:
			topMenu.Close();
			topMenu.gameObject.SetActive(false);
			break;

		// Difficulty and Select close both of their variants, because either one may be the open
		// menu.
		case Place.Difficulty:
			difficultMenu.Close();
			difficultMenu.gameObject.SetActive(false);
			difficultMenuEvent.Close();
			difficultMenuEvent.gameObject.SetActive(false);
			break;

		case Place.Quest:
			questMenu.Close();
			questMenu.gameObject.SetActive(false);
			break;

		case Place.Event:
			questMenu.Close();
			questMenu.gameObject.SetActive(false);
			break;

		case Place.Select:
			selectMenu.Close();
			selectMenu.gameObject.SetActive(false);
			selectMenu2.Close();
			selectMenu2.gameObject.SetActive(false);
			break;

		// Search and Room slid the bottom menu out when they opened, so closing them brings it
		// back over 0.4 seconds.
		case Place.Search:
			searchNumMenu.Close();
			searchNumMenu.gameObject.SetActive(false);
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.4f);
			break;

		// Room also shows the town mission button again and closes the waiting message that
		// OnConfirm shows.
		case Place.Room:
			roomMenu.Close();
			roomMenu.gameObject.SetActive(false);
			SetShowTownMissionButton(true);
			UI_WaitStatusDialog.CloseConfirmWaitngMessage();
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.4f);
			break;

		case Place.MutualFollowerRoom:
			mutualFollowerRoomMenu.Close(true);
			mutualFollowerRoomMenu.gameObject.SetActive(false);
			break;
		}

		// Runs after the switch for every place.
		UI_WaitStatusDialog.CloseWaitStatusDialog();
	}

	/// <summary>
	/// Records the place change before opening, so the opened menu can read PreviousPlace.
	/// </summary>
	private void OpenMenu(Place place)
	{
		PreviousPlace = CurrentPlace;
		CurrentPlace = place;

		// Hidden for every place; only the Top branch shows it again.
		SetShowStampDeckEditButton(false);

		switch (place)
		{
		case Place.Top:
			// A pending invitation replaces the top menu with InviteToMulti, which goes back to
			// Top itself if the invite cannot be used.
			if (Singleton<GlobalDataManager>.I.IsValidInviteToMulti())
			{
				InviteToMulti();
			}
			else
			{
				// Returning to the top clears the whole selection chain.
				SelectQuest = null;
				SelectMission = null;
				SelectEventMission = null;
				SelectDifficult = 0;

                topMenu.gameObject.SetActive(true);
				topMenu.Open();
				SetShowStampDeckEditButton(true);
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.0f);
			}
			break;

		// An event mission with a background image uses the event variant. Otherwise difficultMenu
		// opens with the event mission in preference to the normal one. With neither selected, the
		// menu is activated but not opened.
		case Place.Difficulty:
			if(SelectEventMission != null && SelectEventMission.hasBgImg())
			{
				difficultMenuEvent.gameObject.SetActive(true);
				difficultMenuEvent.Open(SelectEventMission);
			}
			else
			{
				difficultMenu.gameObject.SetActive(true);
				if (SelectEventMission != null)
				{
					difficultMenu.Open(SelectEventMission);
				}
				else if (SelectMission != null)
				{
					difficultMenu.Open(SelectMission);
				}
			}
			break;

		// Clears the quest so that a new quest choice starts empty.
		case Place.Quest:
			SelectQuest = null;
			questMenu.gameObject.SetActive(true);
			questMenu.Open(SelectMission);
			break;

		case Place.Event:
			questMenu.gameObject.SetActive(true);
			questMenu.Open(SelectEventMission);
			break;

		case Place.Select:
			if (Singleton<GlobalDataManager>.I.isEnableFollowMatch)
			{
				selectMenu2.gameObject.SetActive(true);
				selectMenu2.Open();
			}
			else
			{
				selectMenu.gameObject.SetActive(true);
				selectMenu.Open();
			}
			break;

		// Requires SelectQuest to be set. A found room goes to Room through OnSelectCoopRoom, and
		// backing out returns to Select.
		case Place.Search:
			searchNumMenu.gameObject.SetActive(true);
			searchNumMenu.Open(
				roomDigitNum,
				SelectQuest.questId,
				SelectQuest.name,
				OnSelectCoopRoom,
				() =>
				{
					ChangePlace(Place.Select);
				});

			m_SearchNumInfo.AnimateFromBackWard(() => { });
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.4f);
			break;

		// Room hides the town mission button and slides the bottom menu out, which CloseMenu
		// reverses.
		case Place.Room:
			roomMenu.gameObject.SetActive(true);
			roomMenu.Open();
			SetShowTownMissionButton(false);
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.4f);
			break;

		case Place.MutualFollowerRoom:
			mutualFollowerRoomMenu.gameObject.SetActive(true);
			mutualFollowerRoomMenu.Open();
			break;
		}
	}

	/// <summary>
	/// Every navigation goes through this close-then-open pair, so the state and the visible menu
	/// stay in step.
	/// </summary>
	public void ChangePlace(Place place)
	{
		CloseMenu();
		OpenMenu(place);
	}

	public void OnSelectRoomList()
	{
		ChangePlace(Place.MutualFollowerRoom);
	}

	public void OnSelectCoopMission(CoopQuestModel.Mission mission)
	{
		SelectMission = mission;
		Singleton<CoopManager>.I.OnMissionSelected(SelectMission);
		ChangePlace(Place.Difficulty);
	}

	public void OnSelectCoopEventMission(CoopQuestModel.EventMission eventMission)
	{
		SelectEventMission = eventMission;
		Singleton<CoopManager>.I.OnMissionSelected(SelectEventMission);
		ChangePlace(Place.Difficulty);
	}

	public void OnSelectCoopQuest(CoopQuestModel.Quest quest)
	{
		SelectQuest = quest;
		ChangePlace(Place.Select);
	}

	/// <summary>
	/// Stores the difficulty and moves to Quest. When neither mission is selected, only the
	/// difficulty is stored.
	/// </summary>
	public void OnSelectDifficulty(int difficulty)
	{
		SelectDifficult = difficulty;

		if (SelectEventMission != null)
		{
			// An event mission is turned into a Mission carrying its location id and name, because
			// the Quest place opens questMenu with SelectMission. SelectEventMission is kept as
			// well.
			SelectMission = new CoopQuestModel.Mission { locationId = SelectEventMission.locationId, name = SelectEventMission.name };
			ChangePlace(Place.Quest);
		}
		else if (SelectMission != null)
		{
			ChangePlace(Place.Quest);
		}
	}

	public void OnSelectCoopTop()
	{
		ChangePlace(Place.Top);
	}

	public void OnSelectCoopRoom()
	{
		ChangePlace(Place.Room);
	}

	public void SetSelectQuest(CoopQuestModel.Quest quest)
	{
		SelectQuest = quest;
	}

	/// <summary>
	/// Maps ratio 0 to 1 onto an alpha of 0 to 0.5; for example, a ratio of 0.6 gives an alpha of
	/// 0.3.
	/// </summary>
	public void OnFadeInBlackBG(float ratio)
	{
		BlackBG.alpha = (0.5f * ratio);
	}

	/// <summary>
	/// Inverse of the fade-in: a ratio of 0.6 gives 0.5 × 0.4 = 0.2, and a ratio of 1 gives 0.
	/// </summary>
	public void OnFadeOutBlackBG(float ratio)
	{
		BlackBG.alpha = (0.5f * (1.0f - ratio));
	}

    /// <summary>
    /// Dispatches on the button object's name and ignores unknown names. The deck buttons do
    /// nothing if their menu is not active, because OpenUnitEditList returns false.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Top Back":
                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                break;
            case "QuestDeckButton":
                OpenUnitEditList(PortalUnitEditState.Quest, () => { });
                break;
            case "Select2DeckButton":
                OpenUnitEditList(PortalUnitEditState.Select2, () => { });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs when CoopManager raises OnConfirm. It forces overlays and any open unit detail closed,
    /// then shows the waiting message.
    /// </summary>
    private void OnConfirm()
    {
        roomMenu.ForceCloseOverlayWindow();

        if (Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen)
        {
            // ユニット設定画面を開いていた途中なら強制的に閉じる
            Singleton<OutGameManager>.I.Menu.CloseUnitDetail();
        }

        // CloseMenu for the Room place closes this message again.
        UI_WaitStatusDialog.ShowConfirmWaitingMessage();
    }

    public void OpenButtonNews()
    {
        buttonNews.SetActive(true);
    }

    public void CloseButtonNews()
    {
        buttonNews.SetActive(false);
    }

    /// <summary>
    /// Each failed precondition falls back to the top menu, as does a join error through the
    /// callback below.
    /// </summary>
    private void InviteToMulti()
    {
        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal())
        {
            ChangePlace(Place.Top); return;
        }

        if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_INVITETOMULTI))
        {
            ChangePlace(Place.Top); return;
        }

        string inviteCode = Singleton<GlobalDataManager>.I.GetInviteToMultiCode();
        if (string.IsNullOrEmpty(inviteCode))
        {
            ChangePlace(Place.Top); return;
        }

        IntoRoomWithInviteCode(inviteCode, () => { ChangePlace(Place.Top); });
    }

    /// <summary>
    /// Expects a non-empty invite code and an invite key in m_AppArgKeys. Both are indexed without
    /// a check.
    /// </summary>
    public void IntoRoomWithInviteCode(string inviteCode, System.Action onError)
    {
        // The first character is parsed as the game type; a code starting with "3" gives
        // (GameType)3. A non-digit first character makes int.Parse throw.
        Singleton<CoopManager>.I.gameType = (CoopManager.GameType)int.Parse(inviteCode.Substring(0, 1));

        // Read before the request so that both outcomes can delete the stored invite from
        // PlayerPrefs.
        string appArgKeyMulti = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI];

        // Blocks input until the success animation finishes or the error branch clears it.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<CoopManager>.I.JoinRoomWithCode(inviteCode, false, false, false, RoomModel.SlotInfo.Status.WAITING, (joinRet) =>
        {
            switch (joinRet)
            {
                case Error.None:
                    {
                        m_LocationInfo.m_LocationName.SetActive(false);
                        // The invite is deleted on success so it is not used again.
                        PlayerPrefs.DeleteKey(appArgKeyMulti);
                        PlayerPrefs.Save();
                        // QuestのUI刷新処理の後にボトムメニューのリロードが呼ばれるとボタンボトムの位置が下がるので
                        // 先にルームの更新を行います
                        if (Singleton<OutGameManager>.IsValid())
                        {
                            Singleton<OutGameManager>.I.Menu.RefreshBottomMenuNotificationIcons();
                        }

                        // After the counter animation, the room's location and quest are copied
                        // into the global data, then the place changes to Room.
                        PortalCount.Play(UI_PortalCounter.Anim.Normal_In, OnFadeInBlackBG, () =>
                        {
                            SetQuestInfo();
                            OnSelectCoopRoom();
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        });
                        break;
                    }
                default:
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    string message = string.Empty;
                    // A restriction violation shares the generic join-failure message with every
                    // unexpected error.
                    switch (joinRet)
                    {
                        case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
                            message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH);
                            break;
                        case Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
                            message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT);
                            break;
                        case Error.ERR_QUEST_RESTRICT_VIOLATE:
                        default:
                            message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN);
                            break;
                    }

                    // The room is cancelled first. The OK dialog opens only after the cancel
                    // returns, and onError runs once it is dismissed.
                    Singleton<CoopManager>.I.CancelRoom(ret =>
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, retDialog =>
                        {
                            onError.Invoke();
                        },false);
                    });

                    // The invite is also removed on failure, so a bad code is not retried.
                    PlayerPrefs.DeleteKey(appArgKeyMulti);
                    PlayerPrefs.Save();
                    if (Singleton<OutGameManager>.IsValid())
                    {
                        Singleton<OutGameManager>.I.Menu.RefreshBottomMenuNotificationIcons();
                    }
                    break;
            }
        });
    }

    /// <summary>
    /// Copies the joined room's location and quest into the global data. Without RoomInfo nothing
    /// changes.
    /// </summary>
    private void SetQuestInfo()
    {
        if (Singleton<CoopManager>.I.RoomInfo != null)
        {
            Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
            Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
            Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
        }
    }

	/// <summary>
	/// Returns false without doing anything when the menu for the requested state is not active.
	/// The invite state skips that check and plays the counter in instead. Otherwise it hides the
	/// shortcut buttons, builds a fresh edit list, screens out the portal and opens the list on the
	/// current deck.
	/// </summary>
	public override bool OpenUnitEditList(PortalUnitEditState unitEditState, System.Action onCloseUnitEditList) {
		// 開く画面で各処理が異なるため個別に対応が必要 : 個別実装が必要な場合はswitchを追加
		switch (unitEditState) {
			case PortalUnitEditState.Quest:
				if (!questMenu.gameObject.activeInHierarchy) {
					return false;
				}
				break;
			case PortalUnitEditState.Select2:
				if (!selectMenu2.gameObject.activeInHierarchy) {
					return false;
				}
				break;
			case PortalUnitEditState.SearchNum:
				if (!searchNumMenu.gameObject.activeInHierarchy) {
					return false;
				}
				break;
			case PortalUnitEditState.MutualFollowerRoom:
				if(!mutualFollowerRoomMenu.gameObject.activeInHierarchy) {
					return false;
				}
				break;
            case PortalUnitEditState.InviteToMulti: // 特殊処理
                PortalCount.Play(UI_PortalCounter.Anim.Normal_In, OnFadeInBlackBG, () => { });
                break;
        }

		// Both buttons stay hidden while the list is open. The close callback shows only the town
		// mission button again.
		SetShowTownMissionButton(false);
		SetShowStampDeckEditButton(false);

		CreateUnitEditList();

		ScreenOut(unitEditState);

		// The enhance-tree and weapon-edit hooks are factories that the list calls with a unit and
		// its own close callback.
		m_UnitEditList.m_OpenSoulTree = SetupEnhanceTree();
		m_UnitEditList.m_OpenWeaponEdit = SetupWeaponEdit();
		m_UnitEditList.gameObject.SetActive(true);

		// Close order: set the coop flag for Select2, restore the portal screen, notify the
		// caller, destroy the list, run any pending scene-change continuation, then clear the
		// hook.
		m_UnitEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, false, (based, units) =>
		{
			if (unitEditState == PortalUnitEditState.Select2) {
				Singleton<CoopManager>.I.IsCoop = true;
			}
			ScreenIn(unitEditState);
			onCloseUnitEditList();
			DestroyUnitEditList();
			// Runs after the list is destroyed. The stored continuation is cleared, so it fires
			// once.
			if (m_ForceAction != null)
			{
				m_ForceAction();
				m_ForceAction = null;
			}
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
			SetShowTownMissionButton(true);

            // 特殊処理
            if (unitEditState == PortalUnitEditState.InviteToMulti)
            {
                PortalCount.Play(UI_PortalCounter.Anim.Normal_Out, OnFadeOutBlackBG, () =>
                {
                    OnSelectCoopTop();
                });
            }
        });
		// A scene change requested while the list is open stores the change's continuation and
		// cancels the list, so the close callback above finishes first. For the invite state the
		// stored invite key is removed as well.
		Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) =>
		{
			string appArgKeyMulti = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI];
			if (unitEditState == PortalUnitEditState.InviteToMulti && !string.IsNullOrEmpty(appArgKeyMulti)) {
				PlayerPrefs.DeleteKey(appArgKeyMulti);
				PlayerPrefs.Save();
			}

			m_ForceAction = oncomplete;
			m_UnitEditList.OnCancelEvent(false);
		};
		return true;
	}

	/// <summary>
	/// Wraps ShowEnhanceTree so the list can open the soul tree for any unit and be told when it
	/// closes.
	/// </summary>
	private System.Action<UnitModel.Param, System.Action> SetupEnhanceTree() {
		System.Action<UnitModel.Param, System.Action> ret =
			(UnitModel.Param unit, System.Action onclose) => {
			System.Action onCloseEnhanceTree = () =>
			{
				onclose();
			};
			ShowEnhanceTree(unit, onCloseEnhanceTree);
		};
		return ret;
	}

	/// <summary>
	/// Switches rendering to the weapon camera for the editor. On close it restores cameraPlayer
	/// and input, then puts the unit-list scene-change hook back, because ShowWeaponEdit replaced
	/// it.
	/// </summary>
	private System.Action<UnitModel.Param, System.Action> SetupWeaponEdit() {
		System.Action<UnitModel.Param, System.Action> ret =
			(UnitModel.Param unit, System.Action onclose) => {
				System.Action onCloseWeaponEdit = () => {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					m_WeaponEditPlayerCamera.enabled = false;
					Singleton<CameraManager>.I.root3D = cameraPlayer;
					onclose();
					// Reinstates the same hook that OpenUnitEditList installed, so a later scene
					// change still closes the unit list.
					Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) =>
					{
						m_ForceAction = oncomplete;
						m_UnitEditList.OnCancelEvent(false);
					};
				};
				// Camera swap happens before the editor is built, so its models render through the
				// weapon camera.
				Singleton<CameraManager>.I.root3D = m_WeaponEditPlayerCamera;
				m_WeaponEditPlayerCamera.enabled = true;
				ShowWeaponEdit(unit, new ShowEquipmentEditConfig(), onCloseWeaponEdit);
			};
		return ret;
	}

	/// <summary>
	/// Loads a fresh list from Resources on each open, parented to this object at identity scale
	/// and origin.
	/// </summary>
	private void CreateUnitEditList()
	{
		var obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitEditList")) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_UnitEditList = obj.GetComponent<UI_UnitEditList>();
	}

	/// <summary>
	/// Hides the top menu at once and the 3D player view. Quest also closes questMenu, which
	/// ScreenIn reopens.
	/// </summary>
	private void ScreenOut(PortalUnitEditState unitEditState)
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0.0f);

		cameraPlayer.gameObject.SetActive(false);

		switch (unitEditState)
		{
			case PortalUnitEditState.Quest:
				questMenu.Close();
				questMenu.SetActiveForUnitEditList(false);
				break;

			case PortalUnitEditState.Select2:
				selectMenu2.SetActiveForUnitEditList(false);
				break;

			case PortalUnitEditState.SearchNum:
				searchNumMenu.SetActiveForUnitEditList(false);
				break;

			case PortalUnitEditState.MutualFollowerRoom:
				mutualFollowerRoomMenu.SetActiveForUnitEditList(false);
				break;
		}
	}

	/// <summary>
	/// Reverses ScreenOut for the same state. The invite state has no case, so only the camera and
	/// the top menu return.
	/// </summary>
	private void ScreenIn(PortalUnitEditState unitEditState)
	{
		cameraPlayer.gameObject.SetActive(true);

		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0.0f);

		switch (unitEditState)
		{
			case PortalUnitEditState.Quest:
				// Reopens with the normal mission when one is set, otherwise with the event
				// mission.
				if(SelectMission != null)
					questMenu.Open(SelectMission);
				else
					questMenu.Open(SelectEventMission);
				questMenu.SetActiveForUnitEditList(true);
				break;

			case PortalUnitEditState.Select2:
				selectMenu2.SetActiveForUnitEditList(true);
				break;

			case PortalUnitEditState.SearchNum:
				searchNumMenu.SetActiveForUnitEditList(true);
				break;

			case PortalUnitEditState.MutualFollowerRoom:
				mutualFollowerRoomMenu.SetActiveForUnitEditList(true);
				break;
		}
	}

	/// <summary>
	/// Leaves m_UnitEditList null. LoadCharacterWeapon and the scene-change hooks dereference it,
	/// so they must not run after this.
	/// </summary>
	private void DestroyUnitEditList()
	{
		Destroy(m_UnitEditList.gameObject);
		m_UnitEditList = null;
	}

	/// <summary>
	/// The button is shown only when the caller asks for it, the global shortcut flag is on, and no
	/// tutorial is running. Its clear icon is reset whenever it ends up active.
	/// </summary>
	private void SetShowTownMissionButton(bool isButtonOn) {
		bool isCmmonButtonOn =	Singleton<GlobalDataManager>.I.isShowTownMissionShortCut &&
								Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false;
		townMissionButton.gameObject.SetActive(isCmmonButtonOn && isButtonOn);
		if( townMissionButton.gameObject.activeSelf )
		{
			townMissionButton.ResetClearIconObject();
		}
	}

	/// <summary>
	/// Does nothing while the stamp deck edit button is unassigned.
	/// </summary>
	private void SetShowStampDeckEditButton(bool isButtonOn) {
		if ( stampDeckEditButton != null) {
			stampDeckEditButton.gameObject.SetActive (isButtonOn);
		}
	}

	/// <summary>
	/// Starts the loading coroutine and returns at once; the tree appears once the unit's model has
	/// loaded.
	/// </summary>
	private void ShowEnhanceTree(UnitModel.Param unit, System.Action onClose = null)
	{
		StartCoroutine(ShowEnhanceTree_Impl(unit, onClose));
	}

	/// <summary>
	/// Loads the unit, spawns its player on the "Player" layer under this object at the origin,
	/// then opens the tree. Closing destroys that player before onClose runs, and onClose is
	/// invoked without a null check.
	/// </summary>
	private IEnumerator ShowEnhanceTree_Impl(UnitModel.Param unit, System.Action onClose = null)
	{
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForSoulBoard(unit));
		// The popped character is reset to identity scale, origin and rotation under this
		// transform.
		Player chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
		chara.gameObject.transform.parent = transform;
		chara.gameObject.transform.localScale = Vector3.one;
		chara.gameObject.transform.localPosition = Vector3.zero;
		chara.gameObject.transform.localRotation = Quaternion.identity;
		System.Action close = () =>
		{
			Destroy(chara.gameObject);
			onClose();
		};
		ShowEnhanceTree(chara, unit, close);
	}

	/// <summary>
	/// Replaces any open tree, hides the edit list and both menus, and opens the new tree for the
	/// given character.
	/// </summary>
	private void ShowEnhanceTree(Player chara, UnitModel.Param unit, System.Action onClose = null)
	{
		if (m_UnitEnhanceTree != null)
		{
			Destroy(m_UnitEnhanceTree.gameObject);
			m_UnitEnhanceTree = null;
		}
		// Assumes the unit edit list exists, since the tree is only reached from it.
		m_UnitEditList.gameObject.SetActive(false);

		m_UnitEnhanceTree = UI_UnitEnhanceTree.Create(transform);
		
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		
		// Restores the menus and the list and destroys the tree before calling the optional
		// onClose.
		m_UnitEnhanceTree.m_OnClose = () =>
		{
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

			m_UnitEditList.gameObject.SetActive(true);
			Destroy(m_UnitEnhanceTree.gameObject);
			m_UnitEnhanceTree = null;

			if (onClose != null)
			{
				onClose();
			}
		};
		m_UnitEnhanceTree.Open(chara, unit);
	}

	/// <summary>
	/// Builds a weapon list and an accessory list that share one camera and one model position,
	/// then wires their callbacks. Weapon changes are saved with RequestWeaponUpdate and the models
	/// reloaded with LoadCharacterWeapon. Accessory outcomes are routed through
	/// AccessoryEditHelper. A scene change is handled by whichever list is visible.
	/// </summary>
	private void ShowWeaponEdit(UnitModel.Param unit, ShowEquipmentEditConfig config, System.Action onClose = null)
	{
		UI_WeaponEditList weaponEditList = UI_WeaponEditList.Create(transform, m_WeaponEditPlayerCamera);
		UI_AccessoryEquipList accessoryEditList = UI_AccessoryEquipList.Create(transform, m_WeaponEditPlayerCamera);
		m_WeaponEditList = weaponEditList;
		m_AccessoryEquipList = accessoryEditList;
		var editUnit = unit;
		weaponEditList.gameObject.SetActive(true);
		// Candidates are stock weapons whose type matches the unit's card; the default weapon for
		// that type is prepended when one exists.
		IEnumerable<WeaponModel.Param> normalWeaponList = Singleton<GlobalDataManager>.I.m_Player.stockWeapons
			.Where(w => w.WeaponType == editUnit.Card.WeaponType);
		List<WeaponModel.Param> ownedWeaponList = normalWeaponList.ToList();
		IEnumerable<WeaponModel.Param> defaultWeaponQuery = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons
			.Where(w => w.WeaponType == editUnit.Card.WeaponType);
		var defaultWeapon = defaultWeaponQuery.FirstOrDefault();
		if (defaultWeapon != null)
		{
			ownedWeaponList.Insert(0, defaultWeapon);
		}
		// Collects every unit in every deck whose weapon id is not "0". A unit placed in several
		// decks is added once per deck.
		var equipmentsWeapon = new List<UnitModel.Param>();
		Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
		{
			var query = deck.units.Where(u => u.uwId != "0");
			equipmentsWeapon.AddRange(query);
		});
		var modelPosition = new Vector3(-0.1f, 0.0f, 9f);
		weaponEditList.Open(ownedWeaponList, modelPosition, equipmentsWeapon, editUnit, config.equipmentType == ShowEquipmentEditConfig.EquipmentType.ACCESSORY);

		// On a scene change while the weapon list is visible, its close handler is replaced so it
		// only saves a changed weapon and then cancels the unit list with the continuation stored.
		// Otherwise the accessory list is asked to wrap up the same way.
		Singleton<OutGameManager>.I.m_OnChangeScene = (oncomplete) => 
		{
			// The save in this branch runs whether the request succeeds or fails, because both
			// outcomes store the continuation and cancel the list.
			if (weaponEditList.gameObject.activeSelf)
			{
				weaponEditList.m_OnClose = weapon =>
				{
					var isChecked = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
					if (isChecked)
					{
						Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
						{
							DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
							sendParam.ueid = editUnit.ueId;
							sendParam.uwid = weapon.uwId;
							RequestWeaponUpdate(sendParam, () =>
							{
								m_ForceAction = oncomplete;
								m_UnitEditList.OnCancelEvent(false);
							}, () =>
							{
								m_ForceAction = oncomplete;
								m_UnitEditList.OnCancelEvent(false);
							});
						});
					}
					else
					{
						m_ForceAction = oncomplete;
						m_UnitEditList.OnCancelEvent(false);
					}
				};
				weaponEditList.OnCancelEvent(false);
			}
			else
			{
				// The accessory list decides what to save before calling back, and the unit list
				// is then cancelled.
				var onCloseListOnlyAccessory = new System.Action(() =>
				{
					m_ForceAction = oncomplete;
					m_UnitEditList.OnCancelEvent(false);
				});
				accessoryEditList.OnChangeScene(onCloseListOnlyAccessory);
			}
		};

		// Normal close: clears the hook and destroys both lists, then saves only when the weapon
		// or its appearance changed. Otherwise it closes at once.
		weaponEditList.m_OnClose = weapon =>
		{
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
			Destroy(m_WeaponEditList .gameObject);
			m_WeaponEditList = null;
			Destroy(m_AccessoryEquipList.gameObject);
			m_AccessoryEquipList = null;
			// isChecked is true for a different weapon, or for the same weapon with a changed
			// appearance.
			var isChecked = false;
			if (weapon != null)
			{
				isChecked = weapon.uwId != editUnit.Weapon.uwId || weaponEditList.m_IsWeaponAppearanceChanged;
			}
			
			// The appearance flag is read, then reset so the next open starts clean.
			var isChangedSub = weaponEditList.m_IsWeaponAppearanceChanged;
			weaponEditList.m_IsWeaponAppearanceChanged = false;
			// If any hand unit holds the chosen weapon, every other hand unit's model is reloaded
			// as well.
			if (isChecked)
			{
				foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
				{
					if (u.Weapon.uwId == weapon.uwId)
					{
						isChangedSub = true;
						break;
					}
				}
			}

			if (isChecked)
			{
				// Runs the favorite update first, then the weapon request. On success the models
				// are reloaded in sequence and onClose runs at the end of the chain. On a failure
				// the request reports, onClose is passed straight through.
				Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
				{
					DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
					sendParam.ueid = editUnit.ueId;
					sendParam.uwid = weapon.uwId;
					// The unit that lost this weapon is captured before the request changes the
					// decks.
					UnitModel.Param snatchedUnit = weaponEditList.GetSnatchedUnit();
					RequestWeaponUpdate(sendParam, () =>
					{
						// Other hand units are reloaded without waiting, while the edited unit's
						// reload drives the callback chain.
						if (isChangedSub)
						{
							foreach (var u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
							{
								if(u.Card.cId != editUnit.Card.cId)
								{
									LoadCharacterWeapon(u, u.Weapon);
								}
							}
						}
						LoadCharacterWeapon(editUnit, weapon, () =>
						{
							if (snatchedUnit == null)
							{
								if (onClose != null)
								{
									onClose();
								}
							}
							else
							{
								// The unit that lost the weapon is given the default weapon of the
								// same type, and that load completes the close.
								var newWeapon = WeaponModel.GetDefaultWeapon(weapon.WeaponType);
								LoadCharacterWeapon(snatchedUnit, newWeapon, onClose);
							}
						});
					}, onClose);
				});
			}
			else
			{
				if (onClose != null)
				{
					onClose();
				}
			}
		};

		// Hands the model over to the accessory list and swaps which list is visible.
		weaponEditList.m_OnSwitchAccessory = () =>
		{
			accessoryEditList.gameObject.SetActive(true);
			accessoryEditList.SetModelParent(weaponEditList.Player, modelPosition);
			accessoryEditList.Resume();
			weaponEditList.gameObject.SetActive(false);
		};

		// Saves a changed weapon before switching to accessories. Success updates editUnit.Weapon
		// locally, and a known request failure still switches. An unchanged weapon switches at
		// once.
		weaponEditList.m_OnUpdateWeapon = weapon =>
		{
			var isChecked = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
			if (isChecked)
			{
				Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
				{
					DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
					sendParam.ueid = editUnit.ueId;
					sendParam.uwid = weapon.uwId;
					RequestWeaponUpdate(sendParam, () =>
					{
						// Updated locally so later comparisons against editUnit.Weapon use the new
						// weapon.
						editUnit.Weapon = weapon;
						UnitModel.Param snatchedUnit = weaponEditList.GetSnatchedUnit();
						LoadCharacterWeapon(editUnit, weapon, () => 
						{
							if (snatchedUnit == null)
							{
								weaponEditList.m_OnSwitchAccessory();
							}
							else
							{
								var newWeapon = WeaponModel.GetDefaultWeapon(weapon.WeaponType);
								LoadCharacterWeapon(snatchedUnit, newWeapon);
								weaponEditList.m_OnSwitchAccessory();
							}
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						});
					}, () =>
					{
						weaponEditList.m_OnSwitchAccessory();
					});
				});
			}
			else
			{
				weaponEditList.m_OnSwitchAccessory();
			}
		};

		// 以下、アクセサリ側の実装
		accessoryEditList.gameObject.SetActive(false);
		// Set up while hidden; the accessory list only appears through m_OnSwitchAccessory.
		accessoryEditList.Setup(editUnit, config.accessoryIndex);

		// Close path for accessory editing. The list teardown runs first, and every outcome then
		// ends in the same onClose.
		var argOfForOnlyW = new AccessoryEditHelper.Argument();
		argOfForOnlyW.ui = accessoryEditList;
		argOfForOnlyW.editUnit = editUnit;
		argOfForOnlyW.atFirst = () => {
			Singleton<OutGameManager>.I.m_OnChangeScene = null;
			Destroy(m_WeaponEditList.gameObject);
			m_WeaponEditList = null;
			Destroy(m_AccessoryEquipList.gameObject);
			m_AccessoryEquipList = null;
		};
		argOfForOnlyW.onComplete = onClose;
		argOfForOnlyW.onFailed = onClose;
		argOfForOnlyW.onKeep = onClose;
		AccessoryEditHelper.SetOnClose(argOfForOnlyW);

		accessoryEditList.m_OnSwitchWeapon = () =>
		{
			weaponEditList.gameObject.SetActive(true);
			weaponEditList.SetModelParent( accessoryEditList.Player, modelPosition);
			weaponEditList.Resume();
			accessoryEditList.gameObject.SetActive(false);
		};

		// Update path: a successful save refreshes the unit's accessories. Every outcome returns
		// to the weapon list.
		var argOfWA = new AccessoryEditHelper.Argument();
		argOfWA.ui = accessoryEditList;
		argOfWA.editUnit = editUnit;
		argOfWA.onComplete = () => { 
			// Accessory ids are copied from the unit with the same id in the first deck, then the
			// accessory cache is rebuilt from stock.
			editUnit.SetUaIds(
				Singleton<GlobalDataManager>.I.m_Player.decks[0].units.FirstOrDefault(u => u.ucId == editUnit.ucId).CreateUaidArray()
				);
			editUnit.RefreshAccessoriesCache(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
			accessoryEditList.m_OnSwitchWeapon();
		};
		argOfWA.onFailed = accessoryEditList.m_OnSwitchWeapon;
		argOfWA.onKeep = accessoryEditList.m_OnSwitchWeapon;
		AccessoryEditHelper.SetOnUpdate(argOfWA);
	}

	/// <summary>
	/// Reloads the weapon model only for a unit that is among the list's selected units. Any other
	/// unit gets onClose immediately. On a load error the dialog either retries with the same
	/// arguments or goes to the fatal scene.
	/// </summary>
	private void LoadCharacterWeapon(UnitModel.Param editUnit, WeaponModel.Param weapon, System.Action onClose = null)
	{
		System.Action onLoaded = null;

		// At most one delegate is added, because the loop stops at the first unit whose id
		// matches.
		var count = m_UnitEditList.SelectUnits.Length;
		for (var i = 0; i < count; ++i) {
			UnitModel.Param unit = m_UnitEditList.SelectUnits[i];
			if (unit == null)
			{
				continue;
			}

			if (unit.UcId == editUnit.UcId) {
				onLoaded += () =>
				{
					m_UnitEditList.SetupWeapon(editUnit, weapon);
				};
				break;
			}
		}

		// Reached when the edited unit is not selected, so there is nothing to redraw.
		if (onLoaded == null)
		{
			if (onClose != null)
			{
				onClose();
			}
			return;
		}

		// Double swords need a second model path for the other blade.
		List<string> paths = new List<string> ();
		paths.Add(WeaponModel.GetModelPath(weapon.appearanceId,false));
		if (weapon.WeaponType == Refer.WeaponType.DoubleSword) {
			paths.Add (WeaponModel.GetModelPath (weapon.appearanceId,true));
		}
			
		// The paths are unloaded before loading, so the assets are fetched again for this owner.
		Singleton<ResourceManager>.I.Unload (paths, this);

		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, assets =>
		{
			// The error branch returns without calling onLoaded or onClose; the dialog decides
			// what happens next.
			if (assets.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, sel =>
				{
					if (sel == Dialog.Result.Yes)
					{
						LoadCharacterWeapon(editUnit, weapon, onClose);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			onLoaded();
            if (onClose != null)
            {
                onClose();
            }
		}));
	}

	// 装備変更
	private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, System.Action onComplete, System.Action onFailed)
	{
		// Input stays blocked for the whole request. On success it is left on, and the callers'
		// success or close paths clear it. The two deck-setting errors clear it and call onFailed,
		// which must not be null. Other errors offer a retry or the fatal scene.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, sendParam, (ret) =>
		{
			switch (ret.Error)
			{
				// Both deck-setting errors share one OK dialog and the failure callback.
				case Error.ERR_DECK_NO_SET_CARD:
				case Error.ERR_DECK_NO_SET_WEAPON:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onFailed();
					});
					break;
				
				case Error.None:
					// The server's cards and decks replace the local copies before the decks are
					// refreshed and onComplete runs.
					Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
					Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();	// ユニット設定情報を更新
					
					if (onComplete != null) {
						onComplete();
					}
					break;
				
				// A retry calls this method again with the same arguments, so callbacks fire only
				// once the retry finally resolves.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
					{
						if (s == Dialog.Result.Yes)
						{
							RequestWeaponUpdate(sendParam, onComplete, onFailed);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty);
	}

	/// <summary>
	/// Same request and error pattern as RequestWeaponUpdate. Here success clears the input block
	/// itself and replaces only the decks.
	/// </summary>
	private void RequestAttachmentUpdate(DeckUpdateAttachmentSendParam sendParam, System.Action onComplete, System.Action onFailed)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DeckUpdateAttachmentSendParam, DeckUpdateAttachmentModel>(DeckUpdateAttachmentModel.URL, sendParam, (ret) =>
			{
				switch (ret.Error)
				{
				case Error.ERR_DECK_NO_SET_CARD:
				case Error.ERR_DECK_NO_SET_WEAPON:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onFailed();
					});
					break;
				
				case Error.None:
					{
						// Unlike the weapon request, success unblocks input here before
						// onComplete.
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();	// ユニット設定情報を更新
						if (onComplete != null)
						{
							onComplete();
						}
					break;
					}
				
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
					{
						if (s == Dialog.Result.Yes)
						{
							RequestAttachmentUpdate(sendParam, onComplete, onFailed);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			}, string.Empty);
	}

	/// <summary>
	/// Mode 1 returns to the quest list, preferring the Event place when an event mission is set
	/// and doing nothing when neither mission is. Mode 2 returns to difficulty. Any other value
	/// reloads the portal scene.
	/// </summary>
	public void ChangePlaceByMission(int viewMode)
	{
		switch (viewMode)
		{
			case 1:
			{
				if(SelectEventMission != null)
				{
					ChangePlace(Place.Event);
				}
				else if (SelectMission != null)
				{
					ChangePlace(Place.Quest);
				}
			}
			break;

			case 2:
			{
				ChangePlace(Place.Difficulty);
			}
			break;

			case 3:
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
			}
			break;

			default:
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
			}
			break;
		}
	}
	
	/// <summary>
	/// Stores the quest list and spreads its footer, shop banner, matching, character-change and
	/// board flags into the managers, then recomputes the portal "new" flag.
	/// </summary>
	public void UpdateQuestData(CoopQuestModel.Param qParam)
	{
		CoopQuest = qParam;

		Singleton<GlobalDataManager>.I.m_FooterData = qParam.footerData;
		Singleton<GlobalDataManager>.I.SetItemShopBannerData( qParam.itemShopBannerData );

		Singleton<CoopManager>.I.isAutoMatchingOpen = qParam.enableOnlineMatch;
		Singleton<CoopManager>.I.isEnableChangeCharaInRestrictedQuest = qParam.changeChara;
		Singleton<GlobalDataManager>.I.m_Player.info.openExBoard = qParam.openExBoard;

		Singleton<GlobalDataManager>.I.UpdateIsDispNewOnPortalButton(qParam);
	}

	/// <summary>
	/// Fetches the quest list again and applies it. An error offers a retry, which starts a new
	/// coroutine, or the fatal scene.
	/// </summary>
	public IEnumerator RequestQuestData(UI_QuestListTalkItem talk, bool hasSkiped)
	{
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CoopQuestModel>("ajax/coop2/questlist", (ret) =>
		{
			switch (ret.Error)
			{
				case Error.None:
					UpdateQuestData(ret.result);
					break;
				
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
					{
						if (sel == Dialog.Result.Yes)
						{
							StartCoroutine(RequestQuestData(talk, hasSkiped));
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
			}
		}, string.Empty));
	}
}
