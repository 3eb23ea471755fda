/*
 * Drives the difficulty and quest pickers for one location inside the quest changer.
 * OpenDifficultSelector has to run first, because the location it stores is what OpenQuestSelector
 * later uses to look up the difficulty model. Opening the difficulty picker also starts
 * asynchronous loads of the help icon and of the banner, event art and campaign stamp, with this
 * component as the load owner. Each load callback checks that the component still exists before
 * touching it. Picks from the inner lists are forwarded to the caller's delegates, with a quest
 * pick paired with the stored location id. Disabling or destroying the component clears the
 * textures, destroys the stamp instance and unloads everything it owns.
 */
using Assets.App.Scripts.UI.Coop.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoopPortal
{
public class ChangeQuestSelector : MonoBehaviour
{
	public ChangeQuestSelector()
	{

	}

	public void OpenDifficultSelector(LocationModel location, OnSelectDifficult onSelect)
	{
		this.m_Location = location;
		this.m_OnSelectDifficulty = onSelect;
		this.m_QuestList.gameObject.SetActive(false);
		this.m_DiffultyList.gameObject.SetActive(true);
		// The inner list reports back through OnSelectDifficulty, which forwards to the delegate
		// stored just above.
		this.m_DiffultyList.Open(location, new ChangeDifficltyList.OnSelectDifficulty(this.OnSelectDifficulty));
		this.SetupHelpButton(location);
		this.SetupEventBanner(location);
	}

	public void CloseDifficultSelector()
	{
		this.m_DiffultyList.Close();
		this.m_DiffultyList.gameObject.SetActive(false);
	}

	private void SetupHelpButton(LocationModel location)
	{
		// With no help button wired, the stored help URL and the button are left untouched.
		if (this.m_HelpButton == null)
		{
			return;
		}
		this.m_HelpURL = location.HelpURL;
		// The button starts hidden and is only shown once an icon choice is made, either right
		// away or after the icon load finishes.
		this.m_HelpButton.gameObject.SetActive(false);
		if (!string.IsNullOrEmpty(this.m_HelpURL))
		{
			this.LoadAndSetupHelpButtonImage(location);
		}
	}

	private void LoadAndSetupHelpButtonImage(LocationModel location)
	{
		// When there is no icon name or the texture fails to load, the button falls back to its
		// sprite; a loaded texture replaces the sprite instead.
		if (string.IsNullOrEmpty(location.HelpIconName))
		{
			this.m_HelpButton.gameObject.SetActive(true);
			this.m_HelpTexture.enabled = false;
			this.m_HelpSprite.enabled = true;
			return;
		}
		string helpIconImagePath = location.GetHelpIconImagePath();
		Singleton<ResourceManager>.I.LoadAsyncRequest(helpIconImagePath, this, delegate(AssetModel asset)
		{
			// Unity's overloaded == makes this true once the component is destroyed, so a late
			// callback leaves destroyed objects alone.
			if (this == null)
			{
				return;
			}
			if (asset == null || asset.asset == null)
			{
				this.m_HelpButton.gameObject.SetActive(true);
				this.m_HelpTexture.enabled = false;
				this.m_HelpSprite.enabled = true;
			}
			else
			{
				this.m_HelpButton.gameObject.SetActive(true);
				this.m_HelpTexture.enabled = true;
				this.m_HelpSprite.enabled = false;
				this.m_HelpTexture.mainTexture = (asset.asset as Texture2D);
			}
		}, true, false, true);
	}

	private void SetupEventBanner(LocationModel location)
	{
		// The request lists the banner path first. Background paths are added only when this
		// selector has event art slots, and the campaign stamp path only when it is set.
		List<string> list = new List<string>(2);
		list.Add(location.BannerImagePath);
		if (Util.Size(this.m_EventArts) > 0 && Util.Size(location.LocationBGPaths) > 0)
		{
			list.AddRange(location.LocationBGPaths);
		}
		if (!string.IsNullOrEmpty(location.NoOffsetCampaignStampPath))
		{
			list.Add(location.NoOffsetCampaignStampPath);
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(list, this, delegate(AssetsModel asset)
		{
			if (this == null)
			{
				return;
			}
			// On a failed batch nothing is updated, so textures from an earlier load stay in
			// place.
			if (asset == null || asset.Error != App.Network.Error.None)
			{
				return;
			}
			if (asset.results.ContainsKey(location.BannerImagePath))
			{
				this.m_Banner.mainTexture = (asset.results[location.BannerImagePath].asset as Texture2D);
			}
			List<string> locationBGPaths = location.LocationBGPaths;
			// Slot i takes background path i, and slots beyond the loaded paths are hidden. For
			// example, with 3 slots and 2 paths, slots 0 and 1 are shown and slot 2 is hidden.
			for (int i = 0; i < Util.Size(this.m_EventArts); i++)
			{
				if (i < Util.Size(locationBGPaths) && asset.results.ContainsKey(locationBGPaths[i]))
				{
					this.m_EventArts[i].mainTexture = (asset.results[locationBGPaths[i]].asset as Texture2D);
					this.m_EventArts[i].gameObject.SetActive(true);
				}
				else
				{
					this.m_EventArts[i].gameObject.SetActive(false);
				}
			}
			// The stamp is only placed on selectors that have event art. Any earlier instance is
			// destroyed first, so at most one stamp sits under m_StampRoot.
			if (asset.results.ContainsKey(location.NoOffsetCampaignStampPath) && Util.Size(this.m_EventArts) > 0)
			{
				UnityEngine.Object asset2 = asset.results[location.NoOffsetCampaignStampPath].asset;
				if (this.m_CampaignStamp != null)
				{
					UnityEngine.Object.Destroy(this.m_CampaignStamp);
					this.m_CampaignStamp = null;
				}
				this.m_CampaignStamp = (GameObject)UnityEngine.Object.Instantiate(asset2);
				this.m_CampaignStamp.transform.SetParent(this.m_StampRoot, false);
			}
		}, true, false, true);
	}

	public void OpenQuestSelector(int difficulty, OnSelectQuest onSelect)
	{
		this.m_OnSelectQuest = onSelect;
		// Depends on m_Location having been set by OpenDifficultSelector.
		DifficultModel difficultModel = this.m_Location.GetDifficultModel(difficulty);
		this.m_QuestList.gameObject.SetActive(true);
		this.m_QuestList.Open(difficultModel, new QuestList.OnSelectQuest(this.OnSelectQuestItem));
	}

	public void CloseQuestSelector()
	{
		this.m_QuestList.gameObject.SetActive(false);
		this.m_QuestList.Close();
	}

	private void OnSelectDifficulty(int difficulty)
	{
		if (this.m_OnSelectDifficulty != null)
		{
			this.m_OnSelectDifficulty(difficulty);
		}
	}

	private void OnSelectQuestItem(int questId)
	{
		if (this.m_OnSelectQuest != null)
		{
			// The quest list reports only a quest id, so the stored location's id is added here.
			this.m_OnSelectQuest(this.m_Location.LocationData.locationId, questId);
		}
	}

	private void OnClickHelp(GameObject button)
	{
		if (string.IsNullOrEmpty(this.m_HelpURL))
		{
			return;
		}
		// The stored help URL is relative; it is prefixed with NetworkManager.APP_HOST before
		// ReplaceUrl and the notification open.
		Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + this.m_HelpURL), null);
	}

	private void OnDisable()
	{
		this.Unload();
	}

	/// <summary>
	/// Shared by OnDisable and OnDestroy, so it may run twice. Each step checks for null, and the
	/// ResourceManager unload is skipped when that singleton is not valid.
	/// </summary>
	private void Unload()
	{
		if (this.m_Banner != null)
		{
			this.m_Banner.mainTexture = null;
		}
		for (int i = 0; i < Util.Size(this.m_EventArts); i++)
		{
			this.m_EventArts[i].mainTexture = null;
		}
		if (this.m_CampaignStamp != null)
		{
			UnityEngine.Object.Destroy(this.m_CampaignStamp);
			this.m_CampaignStamp = null;
		}
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	private void OnDestroy()
	{
		this.Unload();
	}

	[SerializeField]
	private UITexture m_Banner;

	[SerializeField]
	private Transform m_StampRoot;

	[SerializeField]
	private ChangeDifficltyList m_DiffultyList;

	[SerializeField]
	private QuestList m_QuestList;

	[SerializeField]
	private UITexture[] m_EventArts;

	[SerializeField]
	private UIButton m_HelpButton;

	[SerializeField]
	private UISprite m_HelpSprite;

	[SerializeField]
	private UITexture m_HelpTexture;

	private string m_HelpURL;

	private LocationModel m_Location;

	private ChangeQuestSelector.OnSelectDifficult m_OnSelectDifficulty;

	private ChangeQuestSelector.OnSelectQuest m_OnSelectQuest;

	/// <summary>
	/// Instance of the loaded stamp prefab, owned here and destroyed on reload or Unload.
	/// </summary>
	private GameObject m_CampaignStamp;

	public delegate void OnSelectDifficult(int difficulty);

	public delegate void OnSelectQuest(int locationId, int questId);
}
}
