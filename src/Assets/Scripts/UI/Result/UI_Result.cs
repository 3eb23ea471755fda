/*
 * Drives the normal quest result screen. Setup stores the result and hides the reward dialog, and
 * Open shows the reward dialog, starting CloseImp when that dialog closes. CloseImp shows one
 * emblem dialog per earned emblem across all reward infos, waits for each to close, then invokes
 * the stored close callback. GetRewardInfos collects quest, dungeon, area score and raid rewards
 * in that order with nulls removed. Its list feeds both CloseImp and the static advanced job item
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 通常クエストのリザルト画面（報酬ダイアログ → 獲得紋章 → 閉じる）
public class UI_Result : MonoBehaviour
{
	[SerializeField]
	private UI_ResultRewardDialog m_RewardDialog = null;

	private QuestCompleteModel.Param m_Result = null;
	private Action<bool, bool> m_OnClose = null;

	//---------------------------------------------------------
	public void Setup(QuestCompleteModel.Param in_result, Action onSetupComplete)
	{
		m_Result = in_result;
		m_RewardDialog.gameObject.SetActive(false);
		Util.SafeInvoke(onSetupComplete);
	}

	/// <summary>
	/// シェアハウスの連続戦闘演出中のリザルトか
	/// </summary>
	public bool IsShareHousePlayEvent()
	{
		if (m_Result == null || m_Result.retRewards == null || m_Result.retRewards.shareHouseRewards == null)
		{
			return false;
		}
		return m_Result.retRewards.shareHouseRewards.IsPlayEvent;
	}

	/// <summary>
	/// 報酬を出して、閉じたら onClose(リトライか, 再戦か)
	/// </summary>
	public void Open(Action<bool, bool> onClose)
	{
		m_OnClose = onClose;
		// The reward dialog's open callbacks are not used and its reward count is dropped; only
		// the retry and rematch flags reach CloseImp.
		m_RewardDialog.Open(m_Result.retRewards, null, null, (bool isRetry, bool isRematch, int rewardCount) =>
		{
			StartCoroutine(CloseImp(isRetry, isRematch));
		});
	}

	IEnumerator CloseImp(bool isRetry, bool isRematch)
	{
		// 獲得紋章演出
		foreach (QuestCompleteModel.RewardInfo info in GetRewardInfos(m_Result.retRewards))
		{
			if (Util.Size(info.getEmblems) <= 0)
			{
				continue;
			}
			foreach (EmblemModel.Info emblem in info.getEmblems)
			{
				bool bEnd = false;
				ShowEmblemDialog(emblem, transform, delegate() { bEnd = true; });
				// Polls once per frame until the dialog's close callback sets the flag, so emblems
				// appear one at a time.
				while (!bEnd)
				{
					yield return 0;
				}
			}
		}

		// The callback is taken and cleared before the call, so it runs at most once per Open.
		Action<bool, bool> action = m_OnClose;
		m_OnClose = null;
		if (action != null)
		{
			action(isRetry, isRematch);
		}
	}

	/// <summary>
	/// 獲得紋章ダイアログを出す（OKで自分で消える）
	/// </summary>
	public static void ShowEmblemDialog(EmblemModel.Info info, Transform parent, Action onClose)
	{
		GameObject dialogObj = Instantiate(Resources.Load("UI/Prefabs/Emblem/UI_ResultGetEmblem")) as GameObject;
		// Assigning parent keeps world position, so local position and scale are reset right
		// after.
		dialogObj.transform.parent = parent;
		dialogObj.transform.localPosition = Vector3.zero;
		dialogObj.transform.localScale = Vector3.one;

		UI_ResultGetEmblem dialog = dialogObj.GetComponent<UI_ResultGetEmblem>();
		dialog.Setup(info);
		dialog.Open(onClose);
	}

	/// <summary>
	/// ジョブ進化素材の獲得演出（獲得がなければ何もしない）
	/// </summary>
	public static IEnumerator _ResultAdvancedJobItem(QuestCompleteModel.ResultReward rewards)
	{
		int getNum = 0;
		foreach (QuestCompleteModel.RewardInfo info in GetRewardInfos(rewards))
		{
			if (info.getAdvancedJobItems == null)
			{
				continue;
			}
			foreach (AdvancedJobItemModel.Item item in info.getAdvancedJobItems)
			{
				// Only the Normal item id counts; null entries and other ids are skipped.
				if (item != null && item.id == (int)AdvancedJobItemModel.ID.Normal)
				{
					getNum += item.num;
				}
			}
		}
		if (getNum <= 0)
		{
			yield break;
		}

		// 所持数はリザルト表示前に完了通信の結果で更新済み（獲得後の数）
		AdvancedJobItemModel.Param holding = Singleton<GlobalDataManager>.I.m_Player.advancedJobItemInfo;
		AdvancedJobItemModel.Item current = (holding != null) ? holding.GetData(AdvancedJobItemModel.ID.Normal) : null;
		// Example: holding 15 after a gain of 5 plays 10 to 15; with no holding data, afterNum
		// equals the gain and it plays 0 to 5. Max clamps a negative start to 0.
		int afterNum = (current != null) ? current.num : getNum;

		UI_ResultAdvancedJobItemDialog.PlayParam param = new UI_ResultAdvancedJobItemDialog.PlayParam();
		param.currentCount = Mathf.Max(0, afterNum - getNum);
		param.nextCount = param.currentCount + getNum;

		bool isEnd = false;
		UI_ResultAdvancedJobItemDialog.Play(param, () => { isEnd = true; });
		while (!isEnd)
		{
			yield return null;
		}
	}

	// 報酬の入っている RewardInfo を全部集める
	private static List<QuestCompleteModel.RewardInfo> GetRewardInfos(QuestCompleteModel.ResultReward rewards)
	{
		List<QuestCompleteModel.RewardInfo> infos = new List<QuestCompleteModel.RewardInfo>();
		if (rewards == null)
		{
			return infos;
		}
		if (rewards.questRewards != null) infos.Add(rewards.questRewards);
		if (rewards.dungeonPresents != null) infos.AddRange(rewards.dungeonPresents);
		if (rewards.areaScoreAchieveRewards != null && rewards.areaScoreAchieveRewards.getRewards != null) infos.AddRange(rewards.areaScoreAchieveRewards.getRewards);
		if (rewards.raidAchieveRewards != null && rewards.raidAchieveRewards.getRewards != null) infos.AddRange(rewards.raidAchieveRewards.getRewards);
		// Null entries from the added lists are dropped, so callers can use each element without
		// checking.
		infos.RemoveAll(info => info == null);
		return infos;
	}
}
