/*
 * Shows one accessory slot: a list-item icon, a name label and a lock sprite. Create builds the
 * prefab, and Initialize must run next because it makes the item that Refresh and SetButtonEnabled
 * use. Thumbnails load through RefreshTexture, which OnEnable calls so a slot that becomes visible
 * fetches its image.
 */
using System;
using UnityEngine;

namespace EquipmentSet
{
	public class AccessoryViewComponent : ViewBase
	{
		[SerializeField]
		private Transform m_itemRoot;

		[SerializeField]
		private UILabel m_labelName;

		[SerializeField]
		private UISprite m_spriteLock;

		private UI_AccessoryListItem m_accessoryItem;

		public static AccessoryViewComponent Create(Transform parent)
		{
			return UI_Util.CreateUI<AccessoryViewComponent>(parent, Defines.GetUIPrefabPath("AccessoryViewComponent"));
		}

		public void Initialize(Action<UI_AccessoryListItem> onClickAccessory = null)
		{
			m_accessoryItem = UI_AccessoryListItem.Create(m_itemRoot);
			m_accessoryItem.m_OnClick = onClickAccessory;
		}

		public void Refresh(AccessoryData data, bool isIgnoreOpenStatus)
		{
			m_accessoryItem.Setup(data.accessory, true, null);
			// A slot counts as shown when it is open or the caller ignores open status; otherwise
			// the lock shows with the not-released text.
			bool flag = isIgnoreOpenStatus || data.isOpen;
			m_spriteLock.gameObject.SetActive(!flag);
			if (flag)
			{
				m_labelName.text = data.accessory.name;
				// A uaId of "0" marks an empty slot, so its thumbnail load is stopped and a null
				// texture is set.
				if (data.accessory.uaId == "0")
				{
					m_labelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_ACCESSORY_NO_SET);
					m_accessoryItem.StopLoadTexture();
					m_accessoryItem.SetNullTexture();
				}
				return;
			}
			m_labelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_NO_RELEASE);
		}

		public void RefreshTexture()
		{
			// Inactive objects skip loading; OnEnable retries once the object becomes visible.
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			bool flag = m_accessoryItem != null && m_accessoryItem.m_Accessory.uaId != "0";
			if (flag)
			{
				m_accessoryItem.LoadAccessoryThumbnail();
			}
		}

		public void SetButtonEnabled(bool isEnabled, bool isForceMaskOff)
		{
			m_accessoryItem.SetButtonEnabled(isEnabled, isForceMaskOff);
		}

		private void OnEnable()
		{
			RefreshTexture();
		}
	}
}
