/*
 * Drives the first portal screen. Open plays the portal BGM, shows the new or old mission list
 * panel according to the coop quest's publishListOpen flag, and wires up and opens that panel's
 * list menu. On the first visit where low multi mode is available, it also applies the recommended
 * multiplayer graphics setting and sends a graphics log. The room list button shows the list items
 * leaving the screen, then the counter animation, before Owner.OnSelectRoomList runs.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ポータル画面-最初の画面
/// </summary>
public class UI_PortalTopMenu : MonoBehaviour {
	public UI_Portal_Old Owner { get; set; }													// 所属

	[SerializeField]private GameObject m_portalMissionListNewPanel;								// ポータル-クエスト一覧-新方式ギルドフォロー制
	[SerializeField]private GameObject m_portalMissionListOldPanel; 							// ポータル-クエスト一覧-旧方式デッキ制
	[SerializeField]private GameObject m_mutualFollowerRoomListButton; 							// 発生型ギルドフォロー制専用の救援クエストボタン
	[SerializeField]private UI_PortalMissionListMenu missionListMenu;							// クエスト一覧メニュー
	
	public void Open() {
		// Closes whichever list menu is currently referenced before the panels switch and
		// missionListMenu is reassigned.
		this.Close();
		// BGM再生
		Singleton<SoundManager>.I.Play( SoundManager.BGM.Portal, true );
		
		// The list menu reference is taken from whichever panel is made active, so later Close and
		// animation calls act on that panel.
		if( Owner.CoopQuest.publishListOpen == false ){
			this.m_mutualFollowerRoomListButton.SetActive( false );
			this.m_portalMissionListNewPanel.SetActive( false );
			this.m_portalMissionListOldPanel.SetActive( true );
			this.missionListMenu = this.m_portalMissionListOldPanel.GetComponent<UI_PortalMissionListMenu>();
		}else{
			this.m_mutualFollowerRoomListButton.SetActive( true );
			this.m_portalMissionListNewPanel.SetActive( true );
			this.m_portalMissionListOldPanel.SetActive( false );
			this.missionListMenu = this.m_portalMissionListNewPanel.GetComponent<UI_PortalMissionListMenu>();
		}

		//ポータル-クエスト一覧
		this.missionListMenu.Owner = base.gameObject;
		this.missionListMenu.Portal = Owner;
		this.missionListMenu.Open();

		//初回の自動画質変更の案内
		if( Singleton<GlobalDataManager>.I.m_CommonSaveData.isMultiBattleRecommended_v2==false 
		   && Singleton<GlobalDataManager>.I.isEnableLowMultiMode )
		{
			//★まだ設定していないはず
			if( Singleton<GlobalDataManager>.I.m_Config.isLowMultiMode==false )
			{
				// The dialog appears only if low multi mode is still off; the flag, the
				// recommended setting and the log request below follow either way, so this block
				// runs once per save.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
              	                                  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOMMEND_FORCE_SETTING ),
                	                               null, false );
			}
			//案内ずみ
			Singleton<GlobalDataManager>.I.m_CommonSaveData.isMultiBattleRecommended_v2 = true;
			Singleton<GraphicsManager>.I.RecommendMultiSetting();
			
			GraphicOptionLogModel model = new GraphicOptionLogModel();
			GraphicOptionLogSendParam param = model.MakeSendParam();
			// The response is ignored; the callback is empty.
			Singleton<NetworkManager>.I.Request<GraphicOptionLogSendParam, GraphicOptionLogModel>( model.URL, param, ( GraphicOptionLogModel ret ) => {
			}, String.Empty );
		}
	}

	public void Close() {
		this.missionListMenu.Close();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy() {
		this.Close();
	}

	//--------------------------------------------------------------------
	// Message Receivers
	//--------------------------------------------------------------------

	private void OnButtonRoomList() {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		MoveToPortalRoomListView(UI_PortalCounter.Anim.Normal_In, () => {
			Owner.OnSelectRoomList();
		});
	}

	private void MoveToPortalRoomListView(UI_PortalCounter.Anim animMode, System.Action OnAnimationComplete ) {

		List<GameObject> list = new List<GameObject>();

		//画面内の項目のみ表示する
		foreach (GameObject i in this.missionListMenu.ItemList) {
			// Keeps only items whose world y lies in [-1.03, 0.95), the on-screen range, so
			// off-screen items are left out of the animation.
			if( -1.03 <= i.transform.position.y && i.transform.position.y < 0.95 ) {
				list.Add( i );
			}
		}
	
		// A copy is handed over, so clearing it after the animation does not touch the local list.
		Owner.m_TopInfo.m_ListItems = list.ToList();

		Owner.m_TopInfo.AnimateToForward(() => {
			Owner.m_TopInfo.m_ListItems.Clear();
			// Runs only after the forward animation ends: the counter animation fades in the black
			// background and then calls the callback passed in.
			Owner.PortalCount.Play(animMode, Owner.OnFadeInBlackBG, OnAnimationComplete );
		});
	}
}
