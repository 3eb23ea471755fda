/*
 * Slide-out function bar whose buttons open the guild screen, an event web page, the global chat
 * board or an external community chat, each closing the bar afterwards. Open and Close tween the
 * bar's local x between endX and its starting x. isMoving blocks clicks until iTween calls the
 * oncomplete methods by name to update isOpen. A highlight stays visible until the menu button is
 * first pressed, tracked in PlayerPrefs under FunctionShining.
 */
using UnityEngine;

public class UI_FunctionBarMenu_TW : UIController
{
	[HideInInspector]
	public UI_InGame inGameUI;

	protected Vector3 basePosition;
	private bool isOpen;
	private bool isMoving;

	[SerializeField]
	private GameObject m_goShining;
	[SerializeField]
	private UIController.UIBadge m_BadgeChat;

	// ITween
	private static readonly string ITOpenEmotion = "OpenEmotion";
	private static readonly string ITCloseEmotion = "CloseEmotion";

	public System.Action m_OnPreOpen;
	public System.Action m_OnPostClose;

	protected int endX = 280;
	
	void Awake()
	{

	}
	
	void Start()
	{
		basePosition = this.transform.localPosition;

		// A stored 1 hides the highlight and anything else shows it; a missing key shows it and
		// stores 0.
		if (PlayerPrefs.HasKey("FunctionShining")) {
			if (PlayerPrefs.GetInt("FunctionShining") == 1){
				m_goShining.SetActive(false);
			}
			else{
				m_goShining.SetActive(true);
			}
		}
		else{
			m_goShining.SetActive(true);
			PlayerPrefs.SetInt("FunctionShining", 0);
		}
	}
	
	void Update()
	{

	}
	
	private void OnClickMenuButton()
	{
		// The highlight is dismissed and saved on every press, even one ignored because a tween is
		// running.
		m_goShining.SetActive(false);

		PlayerPrefs.SetInt("FunctionShining", 1);

		if (isMoving) {
			return;
		}
		
		if (isOpen) {
			Close();
		} else {
			Open();
		}
	}

	private void OnButtonGuild()
	{
		GameObject prefab = Instantiate(Resources.Load("UI/Prefabs/UI_Guild")) as GameObject;
		prefab.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localPosition = Vector3.zero;

		Close();
	}

	private void OnButtonEvent()
	{
		// The URL and its <uid/> placeholder pass through ReplaceUrl before NotificationManager
		// opens it.
		string url = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + "eventgrandtotal/show?i=<uid/>");
		Singleton<NotificationManager>.I.Open(url, null);

		Close();
	}

	private void OnButtonChat()
	{
		CreateBoard(UI_Board.TabType.Global);

		Close();
	}

	/// <summary>
	/// Local position and scale are reset after parenting, so they apply relative to the GUI
	/// camera. A board without UI_Board stays in the scene unopened.
	/// </summary>
	private void CreateBoard(UI_Board.TabType tabType)
	{
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_Board"), Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		UI_Board ui = go.GetComponent<UI_Board>();
		if (ui == null) {
			return;
		}
		ui.Open(tabType);
	}

	private void OnLobiChat()
	{
		LobiChatbridge.officialCommunityHandler();

		Close();
	}

	private void Open()
	{
		// The badge shows the total unread chat count, refreshed on every open.
		m_BadgeChat.SetNum(Singleton<GlobalDataManager>.I.m_Player.badgeStatus.chatUnreadCount.getAllCount());

		iTween.Stop(this.gameObject);
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"name", ITOpenEmotion,
			"x", endX,
			"islocal", true,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "OnCompleteOpen"));

		isMoving = true;
	}

	public void Close()
	{
		// Stopping first cancels an open tween, so its OnCompleteOpen never runs.
		iTween.Stop(this.gameObject);
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"name", ITCloseEmotion,
			"x", basePosition.x,
			"islocal", true,
			"time", 0.25f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", "OnCompleteClose"));

		isMoving = true;
	}
	
	private void OnCompleteOpen()
	{
		isOpen = true;
		isMoving = false;
	}
	
	private void OnCompleteClose()
	{
		isOpen = false;
		isMoving = false;

		if (m_OnPostClose != null) {
			m_OnPostClose();
		}
	}
}
