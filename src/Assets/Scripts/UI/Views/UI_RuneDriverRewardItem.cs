/*
 * Fills one reward row for a difficulty mode. Open sets the title text and tint from the mode,
 * then shows either the remaining percentage or the received sprite, then sets the reward name.
 * Last, it starts an asynchronous icon load whose callback assigns the texture. OnDestroy clears
 * the texture and unloads whatever ResourceManager holds under this component.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_RuneDriverRewardItem : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteModeBg;
	[SerializeField] private UILabel m_LabelModeTitle;
	[SerializeField] private UILabel m_LabelProgress;
	[SerializeField] private UILabel m_LabelRewardItem;
	[SerializeField] private UITexture m_TextureReward;
	[SerializeField] private UISprite m_SpriteGetReward;
	[SerializeField] private int m_weaponTextureWidth = 180;
	[SerializeField] private int m_weaponTextureHeight = 117;
	/// <summary>
	/// Indexed by mode: element 0 is used for mode 0, element 1 for mode 1 and element 2 for mode
	/// 3. Mode 2 or any other value leaves the title text and both colours as they were.
	/// </summary>
	[SerializeField] private Color[] bgColors = new Color[]
	{
		new Color(1.0f, 1.0f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 1.0f, 1.0f)
	};

	private AreaModel.Param.AreaModeParam m_rewardPram = new AreaModel.Param.AreaModeParam();

	public void Open(AreaModel.Param.AreaModeParam param)
	{
		m_rewardPram = param;

		switch(param.mode)
		{
		case 0:
			m_LabelModeTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_TYPE_NORMAL);
			Color normalColor = bgColors[0];
			m_LabelRewardItem.color = m_SpriteModeBg.color = normalColor;
			break;
		case 1:
			m_LabelModeTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_TYPE_HARD);
			Color hardColor = bgColors[1];
			m_LabelRewardItem.color = m_SpriteModeBg.color = hardColor;
			break;
		case 3:
			m_LabelModeTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_TYPE_NIGHTMARE);
			Color nightmareColor = bgColors[2];
			m_LabelRewardItem.color = m_SpriteModeBg.color = nightmareColor;
			break;
		}

		// At 100 percent or more, the progress text is emptied and the received sprite shown.
		// Otherwise the message is filled with the remaining amount, so percent 35 shows 65.
		if(param.percent >= 100)
		{
			// 非表示
			m_LabelProgress.text = string.Empty;
			if(m_SpriteGetReward != null)
			{
				m_SpriteGetReward.gameObject.SetActive(true);
			}
		}
		else
		{
			// 表示
			m_LabelProgress.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_REWARD_PROGRESS), 100 - param.percent);
			if(m_SpriteGetReward != null)
			{
				m_SpriteGetReward.gameObject.SetActive(false);
			}
		}

		m_LabelRewardItem.text = param.compRewardData.name;

		DownloadRequest();
	}

	void DownloadRequest()
	{
		PresentModel.Param present_params = m_rewardPram.compRewardData;

		// No texture is requested when the reward data is null or its type is Nothing. The same
		// holds when no image path can be built for it.
		if(present_params == null ||
		   (int)PresentModel.Param.TypeIndex.Nothing == (int)present_params.PresentType)
		{
			return;
		}

		List<string> downloads = new List<string>();

		string texturePath = UI_PresentIcon.GetPresentImgPath(m_rewardPram.compRewardData, true);
		if(string.IsNullOrEmpty(texturePath))
		{
			return;
		}

		downloads.Add(texturePath);

		Singleton<ResourceManager>.I.LoadAsyncRequest(downloads, this, (AssetsModel a)=>
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null, so a
			// load that finishes after this object is gone changes nothing.
			if(this == null)
			{
				return;
			}
			if(a == null || a.results == null)
			{
				return;
			}

			if(a.results.ContainsKey(texturePath))
			{
				m_TextureReward.mainTexture = (Texture2D)a.results[texturePath].asset;

				if(m_rewardPram.compRewardData.PresentType == PresentModel.Param.TypeIndex.Weapon)
				{
					// 武器はサイズ調整が必要なので調制
					m_TextureReward.width = m_weaponTextureWidth;
					m_TextureReward.height = m_weaponTextureHeight;
				}
			}
		}, true, false, true);
	}

	void OnDestroy()
	{
		m_TextureReward.mainTexture = null;
		if(Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
