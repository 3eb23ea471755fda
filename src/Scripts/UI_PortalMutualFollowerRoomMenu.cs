/*
 * Fetches the mutual-follower rooms from the server and feeds them to
 * UI_PortalMutualFollowerRoomListMenu. A reload button stays disabled until a cooldown runs out.
 * Each CreateList restarts the cooldown and raises FrontalCollider for the request. On success it
 * wires the list menu to Owner and opens it. On failure a dialog offers a retry or changes to the
 * fatal scene. The cooldown length comes from the previous response's refreshTime.
 */
using UnityEngine;

/// <summary>
/// 相互フォロワーのルーム一覧メニュー
/// </summary>
public class UI_PortalMutualFollowerRoomMenu : MonoBehaviour
{

	/// <summary>
	/// オーナー
	/// </summary>
	public UI_Portal_Old Owner { get; set; }


	[SerializeField]
	private UI_PortalMutualFollowerRoomListMenu MutualFollowerRoomListMenu;

	[SerializeField]
	private UILabel     m_roomIsNothingTxt;

	[SerializeField]
	private UIButton    m_reloadButton;

	[SerializeField]
	private GameObject  infoFooter;

	[SerializeField]
	private GameObject  UI_PortalMutualFollowerRoomList;

	
	/// <summary>
	/// 自動更新までの時間
	/// </summary>
	private float m_reloadTime;
	
	/// <summary>
	/// 自動更新時間
	/// 実はApiから返ってきてるデータ
	/// </summary>
	private float RELOAD_INTERVAL_TIME = 1;

	public void Awake()
	{
	}

	public void Update()
	{
		// The countdown runs every frame, and the button's enabled state and its collider follow
		// it together.
		m_reloadTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if( m_reloadTime <= 0)
		{
			m_reloadButton.isEnabled = true;
			m_reloadButton.collider.enabled = true;
		}
		else
		{
			m_reloadButton.isEnabled = false;
			m_reloadButton.collider.enabled = false;
		}
	}


	// Lifecycle
	//---------------------------------------------------------------------------------------

	public void Open()
	{
		Close(true);
		if ( m_reloadButton != null)
		{
			m_reloadButton.gameObject.SetActive(true);
		}
		CreateList();
	}

	public void Close(bool isCloseTitle = true)
	{
		if ( null != MutualFollowerRoomListMenu )
		{
			MutualFollowerRoomListMenu.Close (isCloseTitle);
		}
		if( m_roomIsNothingTxt != null)
		{
			m_roomIsNothingTxt.gameObject.SetActive( false);
		}
		if( m_reloadButton != null)
		{
			m_reloadButton.gameObject.SetActive( false);
		}
	}

	#region ボタン
	/// <summary>
	/// 戻るボタン
	/// </summary>
	void OnButtonCancel()
	{
		Owner.CloseButtonNews();
		
		UI_PortalCounter.Anim anim = UI_PortalCounter.Anim.Normal_Out;

		// The Take_0012 exit plays when an event mission is selected and no normal mission is,
		// otherwise Normal_Out.
		if (Owner.SelectEventMission != null && Owner.SelectMission == null)
		{
			anim = UI_PortalCounter.Anim.Take_0012;
		}

		Close(true);
		
		Owner.PortalCount.Play(anim, Owner.OnFadeOutBlackBG, delegate(){
			Owner.OnSelectCoopTop ();
		});
	}

	/// <summary>
	/// リロードボタン
	/// </summary>
	private void OnButtonReload()
	{
		// Close(false) keeps the list title shown but hides the reload button, so the button is
		// shown again before the next request.
		Close(false);
		if( m_reloadButton != null)
		{
			m_reloadButton.gameObject.SetActive(true);
		}


		CreateList ();
	}
	#endregion

	/// <summary>
	/// 参加者を探す!
	/// </summary>
	public void CreateList() 
	{
		// The cooldown uses the interval from the previous response, so the first request uses the
		// initial 1.
		m_reloadTime = RELOAD_INTERVAL_TIME;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RequestMutualFollowerRoomList( delegate( MutualFollowerRoomListModel ret ) {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if( ret.Error != App.Network.Error.None ) {
				// エラー

				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					ret.Error,
					( Dialog.Result sel ) => {
						if( sel == Dialog.Result.Yes ) {
							// Yesは再送
							CreateList();
						} else {
							// Noはタイトルへ
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
				return;
			}
			// This is stored for the next CreateList and does not change the countdown already
			// running.
			RELOAD_INTERVAL_TIME = ret.result.refreshTime;

			// An empty lobby list shows the no-rooms text, and the list menu still opens, with no
			// rows.
			if(ret.result.lobbies.Count == 0)
			{
				m_roomIsNothingTxt.gameObject.SetActive(true);
			}
			else
			{
				m_roomIsNothingTxt.gameObject.SetActive(false);
			}
			MutualFollowerRoomListMenu.LobbiesInfo = ret.result.lobbies;
			MutualFollowerRoomListMenu.HelpersInfo = ret.result.friends;
			MutualFollowerRoomListMenu.Portal = Owner;
			MutualFollowerRoomListMenu.Owner = gameObject;
			MutualFollowerRoomListMenu.CampaignIconNames = ret.result.campaignIconNames;
			// 受け取ったデータを渡して
			MutualFollowerRoomListMenu.Open ();
		});
	}

	/// <summary>
	/// 相互フォロワーのルーム一覧を取得する
	/// </summary>
	void RequestMutualFollowerRoomList(System.Action< MutualFollowerRoomListModel > onComplete)
	{
		Singleton<NetworkManager>.I.Request<MutualFollowerRoomListModel>(MutualFollowerRoomListModel.URL, onComplete);
	}

	public void SetActiveForUnitEditList(bool isActive)
	{
		infoFooter.SetActive(isActive);
		UI_PortalMutualFollowerRoomList.SetActive(isActive);
	}
} // UI_PortalMutualFollowerRoomMenu
