/*
 * Shows elite ranking rewards fetched from the network. Open blocks input with the frontal
 * collider and requests the reward model. On error it shows an OK dialog that closes the view; on
 * success it fills each rank's threshold label and reward icons. Each rank is matched to a
 * serialized locator that holds its label and icon slots.
 */
using UnityEngine;

public class UI_EliteInfo : MonoBehaviour
{
	[SerializeField]
	private RewardInfoLocator[] rankLocators;

	public System.Action<bool> m_OnClose;

	EliteRankingRewardInfoModel	m_EliteRankingRewardInfoModel;
	
	private void OnDestroy()
	{
	}

	public void Open()
	{
		m_EliteRankingRewardInfoModel = null;
		// Input stays blocked until the request callback clears it.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		RequestEliteInfo((err) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if(err != App.Network.Error.OK) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, err, (sel) => 
				{
					Close();
				});
				return;
			}
			
			InitializeView();
		});
	}
	
	public void Close()
	{
		m_EliteRankingRewardInfoModel = null;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		
		Destroy(gameObject);
	}
	
	public void InitializeView()
	{
		// Icons per rank are capped by both the locator's slots and the rank's rewards: 3 slots
		// and 2 rewards give 2 icons, leaving the third slot empty.
		foreach(EliteRewardRank rewardRankInfo in m_EliteRankingRewardInfoModel.result.rewardRanks) {
			RewardInfoLocator locator = System.Array.Find(rankLocators, l => (int)l.rank == rewardRankInfo.rank);
			UILabel thresholdLabel = locator.thresholdLabel;
			thresholdLabel.text = rewardRankInfo.threshold.ToString();
			
			for (int i = 0; i < locator.iconLocators.Length; i++)
			{
				if (rewardRankInfo.rewards.Count <= i)
				{
					continue;
				}
				Transform iconLocator = locator.iconLocators[i];
				EliteReward rewardData = rewardRankInfo.rewards[i];
				
				InstatiateRewardIcon(rewardData, iconLocator);
			}
		}
	}
	
	public void RequestEliteInfo(System.Action<App.Network.Error> onCompleted)
	{
		var request_data = new EliteRankingRewardInfoModel();
		Singleton<NetworkManager>.I.Request<EliteRankingRewardInfoModel>(EliteRankingRewardInfoModel.URL, (ret) =>
		{
			var err = ret.Error;
			// The model is stored only on success, and the callback gets the error either way, so
			// Open calls InitializeView only after a successful request.
			if( err == App.Network.Error.OK )
			{
				m_EliteRankingRewardInfoModel = ret;
			}
			
			if(onCompleted != null) {
				onCompleted(ret.Error);
			}
		}, string.Empty);
	}
	
	private void OnCloseButton()
	{
		Close();
	}

	private UI_TownMissionIcon InstatiateRewardIcon(EliteReward reward, Transform locator) {
		if (reward == null)
		{
			string errorMsg = "[UI_EliteInfo : InstatiateRewardIcon] reward in null";
			throw new System.Exception(errorMsg);
		}
		
		GameObject rewardTable = (GameObject)Instantiate( Resources.Load("UI/Prefabs/UI_TownMissionIcon") );
		rewardTable.transform.parent = locator;
		rewardTable.transform.localScale = Vector3.one;
		rewardTable.transform.localPosition = Vector3.zero;
		
		UI_TownMissionIcon rewardIcon = rewardTable.GetComponent<UI_TownMissionIcon>();
		UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
		// The reward's type value is cast directly to the icon type, so both must use the same
		// numbering.
		iconInfo.type = (UI_PresentIcon.IconInfo.Type)reward.type;
		iconInfo.id = reward.id;
		rewardIcon.setIcon(iconInfo, reward.Num);
		
		return rewardIcon;
	}

	[System.Serializable]
	public class RewardInfoLocator {
		public EliteRank rank;
		public Transform[] iconLocators;
		public UILabel thresholdLabel;
	}
}
