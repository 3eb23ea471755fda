/*
 * Draws one ex-board slot: name, level, rarity stars, lock key and an asynchronously loaded
 * thumbnail. Refresh keeps two paths: the path whose texture is shown and the path still loading.
 * It uses them to avoid reloading the same image and to cancel a download that is no longer
 * wanted. Pressing the slot raises an event carrying its slot number and open state.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class ExBoardIconComponent : ViewBase
	{
		[SerializeField]
		private UILabel m_labelName;

		[SerializeField]
		private UITexture m_texture;

		[SerializeField]
		private GameObject m_key;

		[SerializeField]
		private UISprite[] m_stars;

		[SerializeField]
		private UIButton m_button;

		[SerializeField]
		private UILabel m_labelLv;

		private int m_slotNo;

		private bool m_isOpen;

		private string m_loadingPath = string.Empty;

		private string m_currentTexPath = string.Empty;

		public void SetSlotNo(int slotNo)
		{
			this.m_slotNo = slotNo;
		}

		public void Refresh(bool isOpen, ExBoardModel.Param param)
		{
			this.m_isOpen = isOpen;
			// Content is drawn only for an open slot with a non-zero UfId; an open slot with no
			// board shows the no-skill text.
			bool flag = isOpen && param.UfId != 0uL;
			if (isOpen)
			{
				this.m_labelName.text = ((!flag) ? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL) : param.name);
			}
			else
			{
				this.m_labelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_SOUL_BOARD_NO_RELEASE);
			}
			this.SetRarity(param.rar, param.GetRarityStarSpriteName(false));
			this.m_key.SetActive(!isOpen);
			this.m_texture.gameObject.SetActive(flag);
			if (flag)
			{
				this.m_labelLv.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_SOUL_BOARD_LV), param.lv);
			}
			else
			{
				this.m_labelLv.text = string.Empty;
			}
			string thumbnailPath = param.GetThumbnailPath();
			// With nothing to show, the texture is cleared and any pending download is cancelled,
			// so a late callback cannot restore an old image.
			if (!flag)
			{
				this.m_texture.mainTexture = null;
				this.m_currentTexPath = string.Empty;
				if (!string.IsNullOrEmpty(this.m_loadingPath))
				{
					Singleton<ResourceManager>.I.CancelExec(ResourceManager.CalculateDownloadHash(this.m_loadingPath));
					this.m_loadingPath = string.Empty;
				}
				return;
			}
			// Skip the request when this path is already displayed or already downloading.
			if (this.m_currentTexPath == thumbnailPath || this.m_loadingPath == thumbnailPath)
			{
				return;
			}
			this.SetTextureAsync(thumbnailPath);
		}

		public void SetButtonEnabled(bool isEnabled)
		{
			this.m_button.isEnabled = isEnabled;
		}

		public void SetDisabledButtonColor(Color color)
		{
			this.m_button.disabledColor = color;
		}

		private void SetTextureAsync(string path)
		{
			// Only one download runs per icon: the previous one is cancelled before the new path
			// is recorded.
			if (!string.IsNullOrEmpty(this.m_loadingPath))
			{
				Singleton<ResourceManager>.I.CancelExec(ResourceManager.CalculateDownloadHash(this.m_loadingPath));
			}
			this.m_loadingPath = path;
			this.m_currentTexPath = string.Empty;
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset)
			{
				// The callback may arrive after the component is destroyed; the null check stops
				// it from touching a dead texture.
				if (this.m_texture == null)
				{
					return;
				}
				this.m_loadingPath = string.Empty;
				this.m_currentTexPath = path;
				this.m_texture.mainTexture = asset.asset as Texture2D;
			}, true, false, true);
		}

		private void SetRarity(int rarity, string spriteName)
		{
			// Stars with index below the rarity are shown; for example, rarity 3 with five stars
			// shows stars 0 to 2.
			for (int i = 0; i < Util.Size(this.m_stars); i++)
			{
				this.m_stars[i].gameObject.SetActive(i < rarity);
				this.m_stars[i].spriteName = spriteName;
			}
		}

		private void OnDestroy()
		{
			// During shutdown the resource manager may already be gone, so cancelling is skipped.
			if (!Singleton<ResourceManager>.IsValid())
			{
				return;
			}
			if (!string.IsNullOrEmpty(this.m_loadingPath))
			{
				Singleton<ResourceManager>.I.CancelExec(ResourceManager.CalculateDownloadHash(this.m_loadingPath));
			}
		}

		protected override void OnAnyButton(string name)
		{
			ExBoardIconComponentEvent exBoardIconComponentEvent = new ExBoardIconComponentEvent();
			exBoardIconComponentEvent.slotNo = this.m_slotNo;
			exBoardIconComponentEvent.isOpen = this.m_isOpen;
			this.Raise(exBoardIconComponentEvent);
		}
	}
}
