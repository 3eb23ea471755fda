/*
 * Dialog listing campaign login bonus rewards in a vertical column. Build resolves its nodes and
 * hides it, Open fills one icon per reward and shows it, and Close removes the extra icons. The
 * close button only raises a DialogRewardInfoEventArgs to the bound listener; hiding is left to
 * whoever calls Close.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャンペーンログインボーナスの報酬詳細ダイアログ.
/// </summary>
public class UI_CampaignLoginBonusDialogRewardInfo : UI_CampaignLoginBonusViewBase
{
	/// <summary>ダイアログを閉じるボタンが押されたイベント.</summary>
	public class DialogRewardInfoEventArgs : IViewEventArgs
	{
	}

	/// <summary>タイトルラベル.</summary>
	private const string NODE_PATH_LABEL_TITLE = "LabelTitle";
	/// <summary>報酬アイコンのオリジナル.</summary>
	private const string NODE_PATH_REWARD_ICON_ORIGIN = "RewardIconRoot/RewardIcon";

	/// <summary>タイトルラベル.</summary>
	[SerializeField]
	private UILabel m_LabelTitle;
	/// <summary>報酬アイコンの元オブジェクト.</summary>
	[SerializeField]
	private GameObject m_RewardIconOrigin;

	/// <summary>複製した報酬アイコン.</summary>
	private List<GameObject> m_Icons = new List<GameObject>();

	/// <summary>
	/// 静的なプロパティ・数が変わらないものを初期化します.
	/// </summary>
	public void Build()
	{
		Transform t = transform;
		// These node lookups overwrite whatever was assigned in the inspector. They throw if a
		// path is missing.
		m_LabelTitle = t.Find(NODE_PATH_LABEL_TITLE).GetComponent<UILabel>();
		m_RewardIconOrigin = t.Find(NODE_PATH_REWARD_ICON_ORIGIN).gameObject;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ダイアログを開きます.
	/// </summary>
	/// <param name="rewards">表示する報酬.</param>
	/// <param name="title">タイトル.</param>
	public void Open(DailyBonusModel.CampaignLoginBonus.Param[] rewards, string title)
	{
		m_LabelTitle.text = title;

		Transform parent = m_RewardIconOrigin.transform.parent;
		UIWidget widget = m_RewardIconOrigin.GetComponent<UIWidget>();
		// Icons stack downward by the template's height. With a height of 100, reward 2 sits at
		// origin + (0, -200, 0).
		Vector3 row = new Vector3(0f, -widget.height, 0f);
		Vector3 origin = m_RewardIconOrigin.transform.localPosition;

		for (int i = 0; i < rewards.Length; i++)
		{
			GameObject icon;
			if (i == 0)
			{
				// The first reward reuses the template, and only clones go into m_Icons. Close
				// therefore destroys the clones but keeps the template for the next Open.
				icon = m_RewardIconOrigin;
			}
			else
			{
				icon = Instantiate(m_RewardIconOrigin) as GameObject;
				icon.transform.SetParent(parent, false);
				icon.transform.localScale = Vector3.one;
				m_Icons.Add(icon);
			}
			icon.transform.localPosition = origin + row * i;
			UpdateRewardIcon(icon, rewards[i]);
		}
		// With no rewards the template is hidden; otherwise it is shown with the first reward.
		m_RewardIconOrigin.SetActive(rewards.Length > 0);

		gameObject.SetActive(true);
	}

	/// <summary>
	/// ダイアログを閉じます.
	/// </summary>
	public void Close()
	{
		foreach (GameObject icon in m_Icons)
		{
			Destroy(icon);
		}
		m_Icons.Clear();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 報酬アイコン(テクスチャと名前・個数)を更新します.
	/// </summary>
	private void UpdateRewardIcon(GameObject icon, DailyBonusModel.CampaignLoginBonus.Param reward)
	{
		string path = UI_CampaignLoginBonusUtil.GetRewardTextureName(reward);
		// Uses the first UITexture and the first UILabel found in the icon's children, inactive
		// ones included, so the template's hierarchy decides which ones are filled.
		icon.GetComponentsInChildren<UITexture>(true)[0].mainTexture = Singleton<ResourceManager>.I.Load(path) as Texture2D;

		string text = reward.name;
		if (UI_CampaignLoginBonusUtil.IsShowNumReward(reward))
		{
			text += " " + string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), reward.Num);
		}
		icon.GetComponentsInChildren<UILabel>(true)[0].text = text;
	}

	/// <summary>
	/// 閉じるボタン押下時のハンドラです.
	/// </summary>
	private void OnButton(GameObject go)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel, false, 0f);
		RaiseEvent(new DialogRewardInfoEventArgs());
	}
}
