/*
 * Sets up an area button from an EventLevelUpBonusInfo. At max level it shows a complete layout.
 * Otherwise it shows the level text, a progress gauge and an optional reward image. In both cases
 * it builds the link URL that OnButtonPressed opens through NotificationManager.
 */
using UnityEngine;
using System;

public class UI_AreaShiratamaButton : MonoBehaviour
{
	[SerializeField]
	public UISprite Ribon;
	[SerializeField]
	public UILabel LevelLabel;
	[SerializeField]
	public UILabel MaxLevelLabel;
	[SerializeField]
	public UISlider ProgressBar;
	[SerializeField]
	public UISprite ProgressBarForeground;
	[SerializeField]
	public UISprite ProgressBarBackground;
	[SerializeField]
	public UISprite LogoComplete;
	[SerializeField]
	UITexture rewardTexture;
	[SerializeField]
	public UISprite CompleteStarIcon;
	[SerializeField]
	public UISprite Fukidashi;

	/// <summary>
	/// Stays empty until Init runs with non-null info, and OnButtonPressed passes whatever value is
	/// here.
	/// </summary>
	public string jumpURL = string.Empty;

	public void Init(Texture2D texture,EventLevelUpBonusInfo eventLevelUpBonusInfo)
	{
		// Null info returns before any widget is touched and before jumpURL is set, so the button
		// keeps its earlier look and link.
		if(eventLevelUpBonusInfo == null)
		{
			return;
		}

		if( eventLevelUpBonusInfo.IsNowLevelMax)
		{
			// 最大レベルの場合
			CompleteStarIcon.enabled = true;
			Fukidashi.enabled = false;
			rewardTexture.enabled = false;
			MaxLevelLabel.enabled = true;
			ProgressBarForeground.enabled = false;
			ProgressBarBackground.enabled = false;
			LevelLabel.enabled = false;
			LogoComplete.enabled = true;

		}
		else
		{
			// 通常
			Fukidashi.enabled = true;
			CompleteStarIcon.enabled = true;
			MaxLevelLabel.enabled = false;
			LogoComplete.enabled = false;
			LevelLabel.enabled=true;

			LevelLabel.text = "Lv."+eventLevelUpBonusInfo.nowLevel.ToString();

			float progress = eventLevelUpBonusInfo.Progress;

			// A progress of zero or less only hides the foreground and does not write
			// ProgressBar.value, so the slider keeps its previous value. A progress of 0.4 sets
			// the value to 0.4 and shows the bar.
			if(progress <= 0)
			{
				ProgressBarForeground.enabled = false;
			}
			else
			{
				ProgressBarForeground.enabled = true;
				ProgressBar.value = progress;
			}

			if(texture != null)
			{
				rewardTexture.enabled = true;
				rewardTexture.autoResizeBoxCollider = true;
				rewardTexture.mainTexture = texture;
				rewardTexture.width = texture.width;
				rewardTexture.height = texture.height;


				// If either side exceeds 85, both sides become 85 and the aspect ratio is not
				// kept. A 120x60 texture ends at 85x85, while an 80x60 texture stays as it is.
				if(rewardTexture.width > 85|| rewardTexture.height >85)
				{
					rewardTexture.width = 85;
					rewardTexture.height = 85;
				}

			}else{
				rewardTexture.enabled=false;
			}
		}
		// Runs for both the max-level and the normal branch, appending linkUrl to
		// NetworkManager.APP_HOST.
		jumpURL = NetworkManager.APP_HOST+ eventLevelUpBonusInfo.linkUrl;

	}

	public void OnButtonPressed(){
		Singleton<NotificationManager>.I.Open(jumpURL,null);
	}
}
