/*
 * Hosts a UI_TownStorage panel inside the shop frame. Open tears down any earlier panel,
 * instantiates m_StoragePrefab under m_CategoryRoot and hands Close to the panel as its close
 * callback. When the panel reports that it is done, this menu destroys the panel and forwards the
 * bool to the callback given to Open. UpdateDisplay does nothing.
 */
using System;
using UnityEngine;

public class ShopMenuStorage : MonoBehaviour, ShopMenuInterface
{
	[SerializeField]
	private GameObject m_StoragePrefab;

	[SerializeField]
	private GameObject m_CategoryRoot;

	private Action<bool> callbackComplete;

	private Action<bool> m_RequestFrameActiveChange;

	private UI_TownStorage m_Storage;

	private bool IsTutorialEnable
	{
		get;
		set;
	}

	private void RequestFrameActiveChange(bool isActive)
	{
		if (this.m_RequestFrameActiveChange != null)
		{
			this.m_RequestFrameActiveChange.Invoke(isActive);
		}
	}

	public void Initialize(Action<bool> requestFrameActiveChange)
	{
		this.m_RequestFrameActiveChange = requestFrameActiveChange;
	}

	public void Open(Action<bool> onComplete)
	{
		this.Destroy();
		this.callbackComplete = onComplete;
		base.gameObject.SetActive(true);
		this.SetupStorage();
	}

	public void Close(bool decision = false)
	{
		this.Destroy();
		if (this.callbackComplete != null)
		{
			this.callbackComplete(decision);
		}
		this.callbackComplete = null;
	}

	public void UpdateDisplay()
	{
	}

	private void SetupStorage()
	{
		this.m_Storage = ((GameObject)UnityEngine.Object.Instantiate(this.m_StoragePrefab)).GetComponent<UI_TownStorage>();
		this.m_Storage.transform.SetParent(this.m_CategoryRoot.transform, false);
		this.m_Storage.transform.localPosition = Vector3.zero;
		this.m_Storage.transform.localRotation = Quaternion.identity;
		this.m_Storage.transform.localScale = Vector3.one;
		// The panel's close callback is Close, so the bool it reports becomes the decision passed
		// to callbackComplete.
		this.m_Storage.Open(new Action<bool>(this.Close));
	}

	/// <summary>
	/// Deactivates first, then destroys the panel object; a second call only deactivates.
	/// </summary>
	public void Destroy()
	{
		base.gameObject.SetActive(false);
		if (this.m_Storage != null)
		{
			UnityEngine.Object.Destroy(this.m_Storage.gameObject);
			this.m_Storage = null;
		}
	}

	public void SetTutorial(bool isTutorialEnable)
	{
		this.IsTutorialEnable = isTutorialEnable;
	}

	private void OnDestroy()
	{
		this.m_RequestFrameActiveChange = null;
	}
}
