/*
 * Shows one difficulty's completion percentage and reward, and drives the accept button from the
 * stored reward status. Setup fills the view and keeps the data and the callback. The button
 * invokes the callback only while the status is Receivable. OnGetReward marks the data Received
 * and refreshes the button and the mark.
 */
using UnityEngine;
using System;

/// <summary>
/// ルーンの記憶 詳細: 難易度ごとの達成率と達成報酬
/// </summary>
public class UI_JetTravelDifficultyInfo : MonoBehaviour
{
	// 報酬の受け取り状態
	private enum RewardGetStatus
	{
		/// <summary>
		/// The numeric values match rewardGetStatus in the data, which is cast straight to this
		/// enum.
		/// </summary>
		NotAchieved = 0,	// 未達成
		Receivable,			// 受け取り可能
		Received,			// 受け取り済み
	}

	// 難易度 (受け取りリクエストの qm)
	public int difficulty;

	// 難易度表示
	[SerializeField]
	private UISprite m_ModeSprite;

	// 達成率
	[SerializeField]
	private UILabel m_PercentLabel;

	[SerializeField]
	private UISlider m_PercentSlider;

	// 報酬
	[SerializeField]
	private UI_PresentIcon m_RewardIcon;

	[SerializeField]
	private UILabel m_RewardNameLabel;

	// 受け取りボタン / 受け取り済み表示
	[SerializeField]
	private UIButton m_AcceptButton;

	[SerializeField]
	private GameObject m_ReceivedMark;

	private JetTravelLocationModel.JetTravelDifficultyInfo m_Data;
	private Action<UI_JetTravelDifficultyInfo> m_OnAccept;

	public void Setup(JetTravelLocationModel.JetTravelDifficultyInfo data, Action<UI_JetTravelDifficultyInfo> onAccept)
	{
		m_Data = data;
		m_OnAccept = onAccept;

		m_ModeSprite.spriteName = data.modeAssetName;
		m_PercentLabel.text = data.percent.ToString() + "%";
		// The percent is scaled to 0–1 and clamped: 75 gives 0.75 and 130 gives 1, while the label
		// still shows the raw 130%.
		m_PercentSlider.value = Mathf.Clamp01(data.percent / 100f);

		if (data.rewardData != null)
		{
			m_RewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(data.rewardData), 0);
			m_RewardNameLabel.text = data.rewardData.name;
		}
		UpdateRewardStatus();
	}

	/// <summary>
	/// 報酬を受け取った
	/// </summary>
	public void OnGetReward()
	{
		m_Data.rewardGetStatus = (int)RewardGetStatus.Received;
		UpdateRewardStatus();
	}

	private void UpdateRewardStatus()
	{
		RewardGetStatus status = (RewardGetStatus)m_Data.rewardGetStatus;
		// Only Receivable enables the button; NotAchieved leaves the button disabled and the mark
		// hidden, and Received shows the mark.
		m_AcceptButton.isEnabled = (status == RewardGetStatus.Receivable);
		m_ReceivedMark.SetActive(status == RewardGetStatus.Received);
	}

	// 受け取りボタン
	private void OnButton(GameObject button)
	{
		// This repeats the status check, so a press on a disabled or stale button does nothing.
		if ((RewardGetStatus)m_Data.rewardGetStatus != RewardGetStatus.Receivable)
		{
			return;
		}
		if (m_OnAccept != null)
		{
			m_OnAccept(this);
		}
	}
}
