/*
 * Entry point for picking the difficulty of a cooperative mission or an event mission; the row
 * list itself is built by difficultListMenu. The event-mission path also sets up the news button
 * and the background image, then converts the event mission into a plain Mission and reuses the
 * same list path. Cancel tears the menu down and plays the portal counter animation back to the
 * coop top screen, and the news button opens the stored link.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_PortalDifficultMenu : MonoBehaviour
{
    #region SerializeField

	[SerializeField] private UI_PortalDifficultListMenu difficultListMenu;

    [SerializeField]
    private UIButton m_ButtonLink;

    #endregion

    #region Properties

	public UI_Portal_Old Owner { get; set; }

	#endregion

	#region Variables


    private string m_LinkUrl;

	#endregion

	#region Defalut Unity methods

	public void Awake()
	{

	}

	#endregion

	#region Public

	/// <summary>
	/// Owner is passed on as the list's Portal before Open, because building the list reads quests
	/// from it.
	/// </summary>
	public void Open(CoopQuestModel.Mission mission)
	{
		Close();
		difficultListMenu.Portal = Owner;
		difficultListMenu.Owner = this.gameObject;
		difficultListMenu.Open(mission);
	}

	public void Open(CoopQuestModel.EventMission eventMission)
	{
        // Cleared first so that a mission without a news link leaves OnButton with nothing to
        // open.
        this.m_LinkUrl = string.Empty;
        if (!string.IsNullOrEmpty(eventMission.newsUrl))
        {
			this.m_LinkUrl = eventMission.newsUrl;
            this.Owner.OpenButtonNews();

            this.SetNewsButtonImage(Singleton<GlobalDataManager>.I.m_CurrentLocation, eventMission);
        }
        else
        {
            this.Owner.CloseButtonNews();
        }

		// 現在ダウンロードしたやつが出る必要がある
		if(eventMission.hasBgImg())
		{
			// Only the texture for the first path is applied; a null result leaves the background
			// unchanged.
			List<string> imgAssetPaths = eventMission.GetImageAssetPaths();

			Singleton<ResourceManager>.I.LoadAsyncRequest(imgAssetPaths, this, (assets) =>
			{
				if(assets != null)
				{
					Owner.m_DifficultInfo.m_TextureImage.mainTexture = assets.results[imgAssetPaths[0]].asset as Texture2D;
					Owner.m_DifficultInfo.m_LocationImageBG.SetActive(true);
				}
			},true, false);
		}
		// Only locationId, name and questCountMap are carried over to the plain Mission.
		CoopQuestModel.Mission missionModel = new CoopQuestModel.Mission();
		missionModel.locationId = eventMission.locationId;
		missionModel.name = eventMission.name;
		missionModel.questCountMap = eventMission.questCountMap;

		Open(missionModel);
	}

	public void Close()
	{
		if(null != difficultListMenu)
		{
			difficultListMenu.Close();
		}
	}

	#endregion

	#region Private/Protected
	private void OnButtonCancel()
	{
		Owner.m_DifficultInfo.m_LocationImageBG.SetActive(false);
        this.Owner.CloseButtonNews();

        UI_PortalCounter.Anim anim = UI_PortalCounter.Anim.Normal_Out;
		if(Owner.SelectEventMission != null && Owner.SelectMission == null)
		{// クエスト名入力で来た場合のみアニメーションを変更
			anim = UI_PortalCounter.Anim.Take_0012;
		}
		Close();

		// Close runs before the animation so the rows are gone while it plays; OnSelectCoopTop
		// runs when it ends.
		Owner.PortalCount.Play(anim, Owner.OnFadeOutBlackBG, () => 
		{
			Owner.OnSelectCoopTop();
		});
	}

    /// <summary>
    /// お知らせボタン設定
    /// </summary>
    private void SetNewsButtonImage(LocationModel.Param locationParam, CoopQuestModel.EventMission eventMission)
    {
        // The button needs both a UITexture and a UISprite: the sprite is the default look, and
        // the texture shows the downloaded icon.
        if (this.m_ButtonLink == null)
        {
            return;
        }

        UITexture textureButtonLink = this.m_ButtonLink.gameObject.GetComponent<UITexture>();
        UISprite spriteButtonLink = this.m_ButtonLink.gameObject.GetComponent<UISprite>();

        if (textureButtonLink == null || spriteButtonLink == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(eventMission.newsUrlIcon))
        {
            textureButtonLink.enabled = false;
            spriteButtonLink.enabled = true;
            return;
        }

        string path = LocationModel.Param.GetNewsIconImagePath(eventMission.newsUrlIcon);

        textureButtonLink.enabled = true;
        spriteButtonLink.enabled = false;

        // The button stays hidden during the download; on failure it reappears with the sprite
        // look, and on success with the texture.
        this.m_ButtonLink.gameObject.SetActive(false);

        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
        {
            if (asset == null || asset.asset == null)
            {
                this.m_ButtonLink.gameObject.SetActive(true);
                textureButtonLink.enabled = false;
                spriteButtonLink.enabled = true;
                return;
            }

            this.m_ButtonLink.gameObject.SetActive(true);
            textureButtonLink.mainTexture = (Texture2D)asset.asset;
        }, true, false);
    }

    public void OnButton(GameObject buttonObj)
    {
        if (string.IsNullOrEmpty(this.m_LinkUrl))
        {
            return;
        }

        // The stored link is appended to NetworkManager.APP_HOST and passed through ReplaceUrl
        // before NotificationManager opens it.
        Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(string.Concat(NetworkManager.APP_HOST, this.m_LinkUrl)));
    }
	#endregion
}
