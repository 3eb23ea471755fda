/*
 * Shows talk-read rewards in pages, one page holding as many entries as m_itemList has slots. Each
 * SetupReward overload activates the object, clears earlier data, fills m_dataList and calls
 * NextItems, which fills the slots, slides them in and enables OK once every slide ends. OnClickOK
 * slides the page out and either shows the next page or, after the last one, shows one dialog per
 * earned emblem. Then Close applies the stored present count and fires the completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UI_AreaTalkReadReward : MonoBehaviour {

	[SerializeField]
	private UI_ResultRewardListItem[] m_itemList;
	[SerializeField]
	private UIButton okButton;
	[SerializeField]
	private float m_itemSize = 200f;

	private System.Action onCloseComplete;
	private TalkReadModel.Param talkReadParam;

	private List<UI_ResultRewardDialog.ListItemData> m_dataList = new List<UI_ResultRewardDialog.ListItemData>();
	private int m_currentIndex = 0;

	private List<EmblemModel.Info> m_getEmblems = new List<EmblemModel.Info>();

	/// <summary>
	/// Builds a fresh parameter from the separate values, so Close can apply presentNum, and shows
	/// the given message instead of the shared talk-read text.
	/// </summary>
	public void SetupReward(QuestCompleteModel.RewardTypeIndex type, int id, int num, int presentNum, string message, System.Action onComplete) {
		TalkReadModel.Param talkReadParam = new TalkReadModel.Param {
			reward = new QuestCompleteModel.SubMissionReward.ClearIds.Info {
				RewardType = type,
				rewardNum = num,
				rewardId = id,
			},
			presentNum = presentNum,
		};
		gameObject.SetActive(true);
		onCloseComplete = onComplete;
		ClearContext();
		this.talkReadParam = talkReadParam;
		
		UI_ResultRewardDialog.ListItemData itemData = new UI_ResultRewardDialog.ListItemData();
		itemData.iconInfo = new UI_PresentIcon.IconInfo();
		itemData.iconInfo.type = (UI_PresentIcon.IconInfo.Type)talkReadParam.reward.rewardType;
		itemData.iconInfo.id = talkReadParam.reward.rewardId;
		itemData.message = message;

		m_dataList.Add(itemData);

		m_currentIndex = 0;
		NextItems();
	}

	public void SetupReward(TalkReadModel.Param talkReadParam, System.Action onComplete) {
		gameObject.SetActive(true);
		onCloseComplete = onComplete;
		ClearContext();
		this.talkReadParam = talkReadParam;
		
		if (talkReadParam.rewards != null && talkReadParam.rewards.Length > 0) {
			// A non-empty rewards array takes precedence; the single reward field is used only
			// when the array is null or empty.
			m_dataList.AddRange(talkReadParam.rewards.Select(r => ConvToItemData(r)));	
		} else {
			m_dataList.Add(ConvToItemData(talkReadParam.reward));	
		}

		// Emblems are kept for the dialogs shown after the last page.
		if (talkReadParam.rewardDetails != null && talkReadParam.rewardDetails.getEmblems != null) {
			m_getEmblems.AddRange(talkReadParam.rewardDetails.getEmblems);
		}

		m_currentIndex = 0;
		NextItems();
	}

	private static UI_ResultRewardDialog.ListItemData ConvToItemData(QuestCompleteModel.SubMissionReward.ClearIds.Info talkReward) {
		UI_ResultRewardDialog.ListItemData itemData = new UI_ResultRewardDialog.ListItemData();
		itemData.iconInfo = UI_PresentIcon.ToIconInfo(talkReward);
		itemData.message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_TALK_READ);
		return itemData;
	}

	public void SetupReward(CoopTalkReadModel.Param param, System.Action onComplete) {
		gameObject.SetActive(true);
		onCloseComplete = onComplete;
		ClearContext();
		this.talkReadParam = new TalkReadModel.Param();
		this.talkReadParam.reward = param.reward;
		this.talkReadParam.presentNum = param.presentNum;

		UI_ResultRewardDialog.ListItemData itemData = new UI_ResultRewardDialog.ListItemData();
		itemData.iconInfo = new UI_PresentIcon.IconInfo();
		itemData.iconInfo.type = (UI_PresentIcon.IconInfo.Type)talkReadParam.reward.rewardType;
		itemData.iconInfo.id = talkReadParam.reward.rewardId;
		itemData.message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_TALK_READ);

		m_dataList.Add(itemData);

		m_currentIndex = 0;
		NextItems();
	}

	/// <summary>
	/// Unlike the other overloads this one assigns no talkReadParam, and Close updates the present
	/// count only when one is set.
	/// </summary>
	public void SetupReward(QuestCompleteModel.SubMissionReward.ClearIds.Info reward, System.Action onComplete) {
		gameObject.SetActive(true);
		onCloseComplete = onComplete;
		ClearContext();

		UI_ResultRewardDialog.ListItemData itemData = new UI_ResultRewardDialog.ListItemData();
		itemData.iconInfo = new UI_PresentIcon.IconInfo();
		itemData.iconInfo.type = (UI_PresentIcon.IconInfo.Type)reward.rewardType;
		itemData.iconInfo.id = reward.rewardId;
		itemData.message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_TALK_READ);

		m_dataList.Add(itemData);

		m_currentIndex = 0;
		NextItems();
	}

	/// <summary>
	/// Leaves talkReadParam and the callback alone; each caller assigns those around this call.
	/// </summary>
	private void ClearContext() {
		m_dataList.Clear();
		m_getEmblems.Clear();
	}

	private void NextItems() {
		// Layout, the OK button intro and the jingle happen only on the first page; later pages
		// reuse the first page's slot positions.
		bool isFirst = (m_currentIndex == 0);

		SetupItems(m_currentIndex);
		if (isFirst) {
			RepositionItems();	
		}
		
		okButton.isEnabled = false;
		ShowItems(() => {
			okButton.isEnabled = true;
		});

		if (isFirst) {
			okButton.transform.localScale = Vector3.zero;
			iTween.ScaleTo(okButton.gameObject, iTween.Hash(
				"scale", Vector3.one,
				"time", 0.5f
				));

			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget);
		}
	}

	
	private void OnClickOK(GameObject obj) {
		// Pages advance by slot count. With 5 rewards and 3 slots, the first click gives nextIndex
		// 3 and shows entries 3 and 4 with the third slot hidden; the second gives 6, which is at
		// least 5, so that page is the last.
		int nextIndex = m_currentIndex + m_itemList.Length;
		bool isLast = nextIndex >= m_dataList.Count;

		// Disabled at once so a second click cannot advance twice during the slide-out.
		okButton.isEnabled = false;
		HideItems(() => {
			if (isLast) {
				OnCompleteTalkReadResultRemove();
			} else {
				m_currentIndex = nextIndex;
				NextItems();	
			}
		});

		if (isLast) {
			iTween.ScaleTo(okButton.gameObject, iTween.Hash(
				"scale", Vector3.zero,
				"time", 0.5f
				));
		}
	}

	private void OnCompleteTalkReadResultRemove() {
		Util.InvokeAfterCoroutine(this, StartCoroutine(ShowExtraRewards()), () => {
			Close();
		});
	}

	public void Close(bool isCallCompleteEvent = true) {
		gameObject.SetActive(false);

		if (talkReadParam != null) {
			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = talkReadParam.presentNum;
			if (Singleton<OutGameManager>.IsValid()) {
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}
		}

		// The callback is cleared after use so a repeated Close does not fire it again; with
		// isCallCompleteEvent false it stays stored.
		if (isCallCompleteEvent && onCloseComplete != null) {
			onCloseComplete();
			onCloseComplete = null;
		}

		// Cleared so a later Close cannot apply the present count again.
		talkReadParam = null;
	}

	public void ResetDelegateFunc() {
		onCloseComplete = null;

		for (int i = 0, max = m_itemList.Length; i < max; i++) {
			iTween.Stop(m_itemList[i].gameObject);
		}
		iTween.Stop(okButton.gameObject);

		// The parameterless iTween.Stop halts every running tween, not only those on this dialog's
		// objects.
		iTween.Stop();

		if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I != null) {
			Singleton<UIManager>.I.CommonUI.downloadingInfoStopFlagSetTrue();
		}
	}

	#region 演出関連

	private void SetupItems(int startIndex) {
		int dataCount = m_dataList.Count;
		for (int i = 0, max = m_itemList.Length; i < max; i++) {
			// Slots past the remaining data are deactivated, so the active slots always form a
			// prefix of m_itemList.
			if (startIndex + i >= dataCount) {
				m_itemList[i].gameObject.SetActive(false);
				continue;
			}

			m_itemList[i].gameObject.SetActive(true);
			m_itemList[i].SetItem(m_dataList[startIndex + i]);
		}
	}

	private void RepositionItems() {
		// Lays the active slots out centred on y 0, relying on them being a prefix. With 3 active
		// and m_itemSize 200, topY is 200, items sit at 200, 0 and -200, and OK sits at -200 - 183
		// = -383.
		int activeCount = m_itemList.Where(item => item.isActiveAndEnabled).Count();

		float topY = (activeCount - 1) * m_itemSize / 2f;
		int i;
		for (i = 0; i < activeCount; i++) {
			m_itemList[i].transform.localPosition = new Vector3(0f, topY - m_itemSize * i, 0f);
		}

		float bottomY = -topY;
		float buttonHeight = 183f;
		okButton.transform.localPosition = new Vector3(0f, bottomY - buttonHeight, 0f);
	}

	private void ShowItems(System.Action onComplete) {
		int waitCount = 0;
		for (int i = 0, max = m_itemList.Length; i < max; i++) {
			if (!m_itemList[i].isActiveAndEnabled) {
				continue;
			}
			// Every tween is registered before any can finish, so the counter reaches zero only
			// after the last slide; with no active slot onComplete is never called.
			waitCount += 1;

			// X is dropped so the target is column 0 even after HideItems left the slot at -800;
			// the slot then starts 800 to the right.
			Vector3 orgPos = Vector3.Scale(m_itemList[i].transform.localPosition, new Vector3(0, 1, 1));
			Vector3 startPos = orgPos + Vector3.right * 800f;
			m_itemList[i].transform.localPosition = startPos;

			iTween.MoveTo(m_itemList[i].gameObject, iTween.Hash(
				"position", orgPos,
				"islocal" , true,
				"time", 0.5f,
				"oncomplete", (System.Action)(() => {
					waitCount--;
					if (waitCount == 0) {
						onComplete();
					}
				})
				));
		}
	}

	private void HideItems(System.Action onComplete) {
		int waitCount = 0;
		for (int i = 0, max = m_itemList.Length; i < max; i++) {
			if (!m_itemList[i].isActiveAndEnabled) {
				continue;
			}
			waitCount += 1;

			Vector3 orgPos = Vector3.Scale(m_itemList[i].transform.localPosition, new Vector3(0, 1, 1));
			Vector3 endPos = orgPos - Vector3.right * 800f;
			
			iTween.MoveTo(m_itemList[i].gameObject, iTween.Hash(
				"position", endPos,
				"islocal", true,
				"time", 0.5f,
				"oncomplete", (System.Action)(() => {
					waitCount--;
					if (waitCount == 0) {
						onComplete();
					}
				})
				));
		}
	}

	#endregion

	#region GetEmblems

	/// <summary>
	/// Runs the emblem dialogs only when some were collected; otherwise it ends at once.
	/// </summary>
	private IEnumerator ShowExtraRewards() {
		if (m_getEmblems.Count > 0) {
			yield return StartCoroutine(ShowGetEmblemDialog());
		}
	}

	private IEnumerator ShowGetEmblemDialog() {
		// Dialogs come one at a time: each waits until its Open callback reports closed, is
		// destroyed, and one more frame passes before the next.
		foreach (var emblem in m_getEmblems) {
			bool bClosed = false;

			var dialogObj = Instantiate(Resources.Load("UI/Prefabs/Emblem/UI_ResultGetEmblem")) as GameObject;
			var dialog = dialogObj.GetComponent<UI_ResultGetEmblem>();
			
			dialog.transform.parent = transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;

			dialog.Setup(emblem);
			dialog.Open(() => { bClosed = true; });

			while (bClosed == false) {
				yield return 0;
			}

			Destroy(dialogObj);
			yield return 0;
		}
	}

	#endregion
}
