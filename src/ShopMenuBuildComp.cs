/*
 * Lists buildings whose construction can be finished and lets the player finish every completed
 * one with one server request. Open tears down any earlier list, stores the completion callback,
 * activates the object and instantiates a ShopTownBuildingList from m_ListPrefab under
 * m_CategoryRoot. UpdateDisplay then fills that list from the town's construct-building data in
 * BuildComp mode. Each frame, Update shows either the enable or the disable button, depending on
 * whether any listed entry reports construction completed. Close destroys the list and then passes
 * the decision to the stored callback once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopMenuBuildComp : MonoBehaviour, ShopMenuInterface
{
	[SerializeField] private GameObject m_ListPrefab;

	[SerializeField] private GameObject m_CategoryRoot;

	[SerializeField] private UIButton m_EnableButton;

	[SerializeField] private UIButton m_DisableButton;

	/// <summary>
	/// Owned list instance: created in SetupShopBuildingList and destroyed in Destroy. While it is
	/// null, the query helpers report that nothing is completed.
	/// </summary>
	private ShopTownBuildingList shopBuildingList;

	/// <summary>
	/// Set by Open and cleared by the first Close, so one Open yields at most one callback.
	/// </summary>
	private Action<bool> callbackComplete;

	private Action<bool> m_RequestFrameActiveChange;

	/// <summary>
	/// Applied to the list only when UpdateDisplay rebuilds it, so SetTutorial must run before Open
	/// to affect the first display.
	/// </summary>
	private bool IsTutorialEnable
	{
		get;
		set;
	}

	private void RequestFrameActiveChange(bool isActive)
	{
		if (m_RequestFrameActiveChange != null)
		{
			m_RequestFrameActiveChange(isActive);
		}
	}

	public void Initialize(Action<bool> requestFrameActiveChange)
	{
		m_RequestFrameActiveChange = requestFrameActiveChange;
	}

	public void Open(Action<bool> onComplete)
	{
		// Destroying first means reopening an open menu replaces the old list instead of stacking
		// a second one.
		Destroy();
		callbackComplete = onComplete;
		base.gameObject.SetActive(true);
		SetupShopBuildingList();
	}

	private void Update()
	{
		UpdateButtonEnable();
	}

	public void Close(bool decision = false)
	{
		Destroy();
		if (callbackComplete != null)
		{
			callbackComplete(decision);
		}
		callbackComplete = null;
	}

	/// <summary>
	/// Rebuilds the contents of the existing list in place and needs shopBuildingList to be
	/// non-null. It runs after setup and again after a bulk completion request returns without a
	/// tutorial.
	/// </summary>
	public void UpdateDisplay()
	{
		shopBuildingList.Close();
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NO_CONSTRUCTION_BUILDING);
		shopBuildingList.CreateShopBuildingList(base.gameObject, ShopMenu.Category.None, Singleton<TownManager>.I.Data.GetAllConstructBuilding(), ShopTownBuildingList.Mode.BuildComp, null, message);
		shopBuildingList.Open();
		shopBuildingList.SetTutorial(IsTutorialEnable);
		UpdateButtonEnable();
	}

	/// <summary>
	/// Exactly one of the two buttons is visible at any time.
	/// </summary>
	private void UpdateButtonEnable()
	{
		if (IsConstructionCompleteAnyone())
		{
			m_EnableButton.gameObject.SetActive(true);
			m_DisableButton.gameObject.SetActive(false);
		}
		else
		{
			m_EnableButton.gameObject.SetActive(false);
			m_DisableButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A second call only deactivates the object, because the list reference is already null.
	/// </summary>
	public void Destroy()
	{
		base.gameObject.SetActive(false);
		if (shopBuildingList != null)
		{
			shopBuildingList.DestroyShopBuildingList();
			UnityEngine.Object.Destroy(shopBuildingList.gameObject);
			shopBuildingList = null;
		}
	}

	private void SetupShopBuildingList()
	{
		shopBuildingList = ((GameObject)UnityEngine.Object.Instantiate(m_ListPrefab)).GetComponent<ShopTownBuildingList>();
		shopBuildingList.transform.SetParent(m_CategoryRoot.transform, false);
		shopBuildingList.transform.localPosition = Vector3.zero;
		shopBuildingList.transform.localRotation = Quaternion.identity;
		shopBuildingList.transform.localScale = Vector3.one;
		UpdateDisplay();
	}

	public void SetTutorial(bool isTutorialEnable)
	{
		IsTutorialEnable = isTutorialEnable;
	}

	private void OnDestroy()
	{
		m_RequestFrameActiveChange = null;
		shopBuildingList = null;
	}

	/// <summary>
	/// Where and Select are deferred, so the result reflects the list's entries when it is
	/// enumerated. With no list, the result is an empty array.
	/// </summary>
	private IEnumerable<TownModel.BuiltBuildingInfo> GetConstructionCompleteBuildingInfoList()
	{
		if (shopBuildingList == null || shopBuildingList.CurrentBuildingDataList == null)
		{
			return new TownModel.BuiltBuildingInfo[0];
		}
		return shopBuildingList.CurrentBuildingDataList.Where((ShopTownBuildingList.BuildingData data) => data.info.IsConstructionCompleted()).Select((ShopTownBuildingList.BuildingData data) => data.info);
	}

	/// <summary>
	/// Scans in order and stops at the first completed entry. For example, with three entries where
	/// the second is complete, it returns true after two checks.
	/// </summary>
	private bool IsConstructionCompleteAnyone()
	{
		if (shopBuildingList == null)
		{
			return false;
		}
		if (shopBuildingList.CurrentBuildingDataList == null || shopBuildingList.CurrentBuildingDataList.Length == 0)
		{
			return false;
		}
		int i = 0;
		int num = shopBuildingList.CurrentBuildingDataList.Length;
		while (i < num)
		{
			if (shopBuildingList.CurrentBuildingDataList[i].info.IsConstructionCompleted())
			{
				return true;
			}
			i++;
		}
		return false;
	}

	/// <summary>
	/// Does nothing when there is no list or no completed entry. Otherwise it hides the list while
	/// the request runs. If the reply reports a tutorial, the whole menu closes with decision
	/// false; if not, the list is rebuilt.
	/// </summary>
	private void OnClickAllComp(GameObject obj)
	{
		if (!(shopBuildingList != null))
		{
			return;
		}
		System.Collections.Generic.IEnumerable<TownModel.BuiltBuildingInfo> constructionCompleteBuildingInfoList = GetConstructionCompleteBuildingInfoList();
		if (constructionCompleteBuildingInfoList.Any())
		{
			shopBuildingList.Close();
			Singleton<TownManager>.I.RequestServerConstructCompleteAllBuilding(constructionCompleteBuildingInfoList, delegate(bool hasTutorial)
			{
				if (hasTutorial)
				{
					Close();
				}
				else
				{
					UpdateDisplay();
				}
			});
		}
	}
}
