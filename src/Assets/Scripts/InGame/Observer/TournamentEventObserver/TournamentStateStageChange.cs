/*
 * Tournament variant of the relay stage-change state. On the first stage it advances the floor and
 * plays the UI start animation. On later stages it runs the base relay direction with the in-game
 * HUD roots hidden and shows a rank-gain logo. Both paths end in Complete, called by the UI
 * callback or by the base relay completion, which sends the state to tournament idle.
 */
using System.Linq;
using UnityEngine;

public class TournamentStateStageChange : TowerRelayStateStageChange
{
	private TournamentEventObserver m_Owner;

	private bool m_IsFirstStage;
	private GameObject m_PastLogoObj;

	public TournamentStateStageChange(TournamentEventObserver owner)
	{
		m_Owner = owner;
	}

	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.StageChange;
	}

	protected override void PlayFirstStageStart()
	{
		// Unlike the base, this advances the floor whether or not the quest is a tower time
		// attack.
		Singleton<InGameManager>.I.UpdateTowerAttackFloor(Singleton<InGameManager>.I.TowerAttackFloorLevel + 1);
		m_IsFirstStage = true;
		m_Owner.UI.OnInGameStart(2f, Complete);
	}

	protected override void PlayRelayChangeCharacter()
	{
		base.PlayRelayChangeCharacter();

		Singleton<InGameManager>.I.InGameUI.topLeftRoot.gameObject.SetActive(false);
		Singleton<InGameManager>.I.InGameUI.topRightRoot.gameObject.SetActive(false);
		Singleton<InGameManager>.I.InGameUI.bottomLeftRoot.gameObject.SetActive(false);
		Singleton<InGameManager>.I.InGameUI.bottomRightRoot.gameObject.SetActive(false);

		Singleton<InGameManager>.I.InGameUI.topRoot.gameObject.SetActive(false);
		Singleton<InGameManager>.I.InGameUI.bottomRoot.gameObject.SetActive(false);
		// 自分の現在のフロアのランカーのみ表示
		m_Owner.UI.OnFloorChange(0, false, null );

		// First throws if no entry is the local player; TournamentStateSetup puts that entry at
		// the head of the list. Climbing from rank 4 to rank 2 gives num = 2 and shows the logo
		// parts named num_2, while no gain or a drop shows nothing.
		InGameManager.RankingInfo info = Singleton<InGameManager>.I.tornamentInfo.rankingInfoList.Where(( InGameManager.RankingInfo o ) =>
		{
			return o.IsGhost == false;
		}).First();

		int num = info.prevRank - info.currentRank;
		if (num > 0 )
		{
			CreatePastLog(num);
		}
	}

	private void CreatePastLog(int num)
	{
		m_PastLogoObj = Object.Instantiate(Singleton<ResourceManager>.I.Load(TournamentEventObserver.PastLogPath)) as GameObject;
		m_PastLogoObj.transform.SetParent(Singleton<UIManager>.I.UIParent.transform, false);

		Transform[] array = m_PastLogoObj.GetComponentsInChildren<Transform>(true);
		// Child names are matched by prefix, inactive children included, and every match is
		// switched on.
		string name = string.Format("num_{0}", num);
		for(int i = 0; i < array.Length; ++i)
		{
			Transform t = array[i];
			if (t.name.IndexOf(name) == 0)
			{
				t.gameObject.SetActive(true);
			}
		}
	}

	protected override void Complete()
	{
		
		if (m_IsFirstStage)
		{
			CompleteFirstStageStart();
		}
		else
		{
			CompleteStageChange();
		}

		if (m_PastLogoObj != null)
		{
			Object.Destroy(m_PastLogoObj);
			m_PastLogoObj = null;
		}
	}

	private void CompleteFirstStageStart()
	{
		m_Owner.UI.OnCompleteInGameStart();

		m_NextState = new TournamentStateIdle();
	}

	private void CompleteStageChange()
	{
		m_Owner.UI.OnCompleteFloorChange();

		m_NextState = new TournamentStateIdle();

		// Restores the six HUD roots hidden by PlayRelayChangeCharacter; the first-stage path
		// never hides them.
		Singleton<InGameManager>.I.InGameUI.topLeftRoot.gameObject.SetActive(true);
		Singleton<InGameManager>.I.InGameUI.topRightRoot.gameObject.SetActive(true);
		Singleton<InGameManager>.I.InGameUI.bottomLeftRoot.gameObject.SetActive(true);
		Singleton<InGameManager>.I.InGameUI.bottomRightRoot.gameObject.SetActive(true);

		Singleton<InGameManager>.I.InGameUI.topRoot.gameObject.SetActive(true);
		Singleton<InGameManager>.I.InGameUI.bottomRoot.gameObject.SetActive(true);
	}
}
