/*
 * Displays an exclusive quest banner: Open stores the quest and tap callback, toggles a completion
 * marker, then loads the banner texture asynchronously. The marker is shown when the quest type is
 * 1 and the current location status is 2. When status is 3, a "_result" variant of the banner is
 * loaded instead. Resources requested with this object as owner are released on destroy.
 */
using UnityEngine;

public class UI_QuestListExclusiveItem : UI_QuestListItem
{
	[SerializeField] private UITexture	m_BannerImage;
	[SerializeField] private GameObject	m_CollectObject;
	private QuestEventListModel.ExclusiveQuest m_ExclusiveQuest;
	private System.Action<UI_QuestListExclusiveItem> m_OnButtonAction;

	public void Open(QuestEventListModel.ExclusiveQuest quest, System.Action<UI_QuestListExclusiveItem> onButton = null)
	{
		m_OnButtonAction = onButton;
		m_ExclusiveQuest = quest;
		// コンプリート状況表示
		m_CollectObject.SetActive(quest.type == 1 && Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 2);
		RequestLoadImage();
	}

	private void RequestLoadImage()
	{
		//コンプ状況で画像変更
		string imageName = m_ExclusiveQuest.bannerImg;
		// For example, bannerImg "abc" with type 1 and status 3 loads "abc_result"; any other
		// combination loads "abc".
		if((m_ExclusiveQuest.type == 1 && Singleton<GlobalDataManager>.I.m_CurrentLocation.status == 3))
		{
			imageName += "_result";
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			LocationEventModel.Param.GetExclusiveImgPath(imageName),
			this,
			OnCompleteLoad,
			true,
			false,
			true);
	}
	private void OnCompleteLoad(AssetModel asset)
	{
		if(m_BannerImage != null)
		{
			m_BannerImage.mainTexture = asset.asset as Texture2D;
			m_BannerImage.gameObject.SetActive(true);
		}
		else if(this != null)
		{
			// With no banner widget but a live component, the same image is requested again.
			RequestLoadImage();
		}
	}
	private void OnButton(GameObject buttonObj)
	{
		if(m_OnButtonAction != null)
		{
			m_OnButtonAction(this);
		}
	}
	public override int GetHeight()
	{
		// Fallback height used when no banner widget is assigned.
		int height = 160;
		if(m_BannerImage != null)
		{
			height = m_BannerImage.height;
		}

		return height;
	}
	private void Unload()
	{
		// Unload is skipped when the ResourceManager singleton is no longer valid.
		if(Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
	public override void ChangeViewMode(ViewMode mode)
	{
	}
	public void OnDestroy()
	{
		Unload();
	}
}
