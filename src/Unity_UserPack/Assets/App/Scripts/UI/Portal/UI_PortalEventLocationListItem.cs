/*
 * Displays one event location banner with its period, message and downloaded banner texture, plus
 * a ticket count and icon for monthly events. Open must run first, because it stores the location
 * and tap callback that IsCategoryMatch and OnButton read. Disabled locations are tinted grey in
 * every button state.
 */
using UnityEngine;
using Message;
using Assets.App.Scripts.UI.Coop.Model;

public class UI_PortalEventLocationListItem : UI_PortalLocationListItemBase
{
	#region SerializeField

	[SerializeField] public UILabel m_LabelDate;
	[SerializeField] public UILabel m_LabelMessage;
	[SerializeField] public UITexture m_TextureLabel;
	[SerializeField] public UIButton m_SpriteBG;
    [SerializeField] public UISprite m_BoostCampaignSprite;
	[SerializeField] public UILabel m_monthlyTicketLabel;
	[SerializeField] public UITexture m_monthlyTicketIcon;
	#endregion

	#region Variables

	private LocationEventModel.Param m_EventLocation = null;
	private System.Action<LocationEventModel.Param> m_OnButton = null;

	#endregion

	#region Public
	public void Open(LocationEventModel.Param eventLocation, System.Action<LocationEventModel.Param> onButton)
	{
		m_EventLocation = eventLocation;
		m_OnButton = onButton;

		// 表示日時
		string limitTime = m_EventLocation.limitTimeInfo;
		m_LabelDate.text = limitTime;

		// メッセージ
		m_LabelMessage.text = m_EventLocation.message;
		
		// テキストラベル
		m_TextureLabel.gameObject.SetActive(false);
		// The texture stays hidden until the download finishes; the null check covers the row
		// being destroyed in the meantime.
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_EventLocation.GetBannerImgPath(), this, (asset) =>
        {
			if(m_TextureLabel != null)
			{
				m_TextureLabel.mainTexture = asset.asset as Texture2D;
				m_TextureLabel.gameObject.SetActive(true);
			}
		});
		SetQuestStatus(QuestModel.Param.Status.Normal);

		m_monthlyTicketLabel.gameObject.SetActive(false);

		// バナーの設定
		Color color = Color.white;
		// enable == 0 marks the location disabled; any other value keeps the white tint.
		if(eventLocation.enable == 0)
		{
			color = Color.gray;

			UIButton button = m_SpriteBG.GetComponent<UIButton>();
			if(button != null)
			{
				button.defaultColor = Color.gray;
				button.hover = Color.gray;
				button.pressed = Color.gray;
			}
		}

		// Written after the grey block so defaultColor ends up grey for disabled locations and
		// white otherwise.
		m_SpriteBG.defaultColor = color;
	}

	public void SetMonthlyData(EventMonthlyBossData monthly)
	{
		m_monthlyTicketLabel.text = monthly.Data.item.GetHaveNum();
		m_monthlyTicketLabel.gameObject.SetActive(true);

		m_monthlyTicketIcon.enabled = false;
		// Assigning replaces any OnCloseMenu handler set earlier, so the count refreshes after a
		// menu closes; the label check skips the update once this row is destroyed.
		Singleton<OutGameManager>.I.Menu.OnCloseMenu = () =>
		{
			if (m_monthlyTicketLabel)
			{
				m_monthlyTicketLabel.text = monthly.Data.item.GetHaveNum();
			}
		};

		Singleton<ResourceManager>.I.LoadAsyncRequest(monthly.Data.item.GetImagePath(), this, (asset) =>
		{
			// On a failed load the icon stays disabled.
			if (asset == null || asset.asset == null)
			{
				return;
			}

			m_monthlyTicketIcon.mainTexture = asset.asset as Texture2D;
			m_monthlyTicketIcon.enabled = true;
		});
	}

    public void SetBoostCampaignIcon(int gameType)
    {
        m_BoostCampaignSprite.spriteName = this.GetBoostCampaignIconName(gameType);
    }

	/// <summary>
	/// Throws if Open has not yet stored a location.
	/// </summary>
	public bool IsCategoryMatch(int category)
	{
		return m_EventLocation.category == category;
	}
	#endregion

	#region Input

	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		default: break;
		}

		if(m_OnButton != null)
		{
			m_OnButton(m_EventLocation);
		}
	}

	#endregion
}
