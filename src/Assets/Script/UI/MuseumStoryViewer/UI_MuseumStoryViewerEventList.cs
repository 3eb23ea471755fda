/*
 * Shows one page of events for a category and leads either to a talk list for the chosen event or
 * back to the category list. Open takes over the museum's current menu and stores the request
 * parameters. ReOpen reuses the same object for another page: it clears the items and runs
 * Open_Imp again. Open_Imp requests the page from the server every time, builds items that slide
 * in, and sets the page labels and page-button states from the reply. The page buttons change
 * sendParam.page in place before calling ReOpen, so sendParam holds the page being requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_MuseumStoryViewerEventList : MonoBehaviour
{

	public GameObject m_PanelMenuList;
	public GameObject m_LabelNotFound;
	public GameObject m_ButtonReturn;
	public UILabel m_LabelPage;
	public UILabel m_LabelPageTotal;
	public UIButton m_ButtonPageP;
	public UIButton m_ButtonPageM;

	private UI_Museum museum = null;
	private MuseumStoryViewerEventListModel.Param resultParam = null;

	/// <summary>
	/// Open and ReOpen store the caller's SendParam object as is, and the page buttons change its
	/// page field directly.
	/// </summary>
	private MuseumStoryViewerEventListModel.SendParam sendParam = new MuseumStoryViewerEventListModel.SendParam();

	/// <summary>
	/// Item n sits at y = 290 - 175 * n, which gives 290, 115 and -60 for the first three items.
	/// </summary>
	private float menu_offset_y = 175;
	private float menu_pos_y = 290;

	private List<GameObject> itemList = new List<GameObject>();
	public List<GameObject> ItemList {
		get { return this.itemList; }
	}

	public void Open( UI_Museum in_museum, MuseumStoryViewerEventListModel.SendParam in_sendParam )
	{
		// Input stays blocked until Open_Imp finishes a successful load.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		this.m_LabelNotFound.SetActive( false );
		this.m_ButtonReturn.transform.localPosition += Vector3.left * 800;

		this.museum = in_museum;
		if( museum != null ) {
			GameObject temp_menu = museum.CurrentMenu;
			museum.CurrentMenu = this.gameObject;
			if( temp_menu != null ) {
				GameObject.Destroy( temp_menu );
			}
		} else {
			GameObject.Destroy( this.gameObject );
		}

		this.sendParam = in_sendParam;
		StartCoroutine( Open_Imp() );
	}

	/// <summary>
	/// Does the same setup as Open but without the menu swap. The old items are destroyed before
	/// the new page is fetched, and the return button is pushed left again so it can slide back in.
	/// </summary>
	public void ReOpen( MuseumStoryViewerEventListModel.SendParam in_sendParam )
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		this.m_LabelNotFound.SetActive( false );
		this.m_ButtonReturn.transform.localPosition += Vector3.left * 800;

		this.sendParam = in_sendParam;

		DestroyListItem();
		StartCoroutine( Open_Imp() );
	}

	IEnumerator Open_Imp()
	{
		this.transform.parent = museum.transform;
		this.transform.localPosition = Vector3.zero;
		this.transform.localRotation = Quaternion.identity;
		this.transform.localScale = Vector3.one;

		bool isGetRequest = false;
		// There is no cache here: every open and every page change requests the page described by
		// sendParam.
		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<MuseumStoryViewerEventListModel.SendParam, MuseumStoryViewerEventListModel>(
			"ajax/theater/locationlist",
			sendParam,
			delegate( MuseumStoryViewerEventListModel ret ) {
				// On error the user is offered a retry: Yes reruns this coroutine with the same
				// sendParam and No leaves for the fatal scene. isGetRequest stays false, so this
				// run stops.
				if( ret.Error != App.Network.Error.None ) {
					Singleton<UIManager>.I.CommonUI.OpenDialog (
						Dialog.Type.YesNo, 
						ret.Error, 
						sel => {
							if (sel == Dialog.Result.Yes) {
								StartCoroutine( Open_Imp() );
							} else {
								SceneManager.ChangeOutGame (OutGameManager.Scene.Fatal);
							}
						}
					);
					return;
				}
				resultParam = ret.result;
				isGetRequest = true;
			},
			string.Empty
		) );
		if( !isGetRequest ) {
			yield break;
		}

		CreateListItem();

		Util.ClearPanelScroll( m_PanelMenuList.GetComponent<UIPanel>(), Vector3.zero );

		// Page numbers use digit grouping; for example, 1234 shows as 1,234 under a culture that
		// groups with commas. Trim removes the trailing space that the first format adds.
		m_LabelPage.text = string.Format( "{0:#,0} ", resultParam.page ).Trim();
		m_LabelPageTotal.text = string.Format( "{0:#,0}", resultParam.pageNumMax );
		
		// Next works only below the last page and previous only above page 1. So page 1 of 3
		// enables only next, page 3 of 3 only previous, and page 1 of 1 neither.
		m_ButtonPageP.collider.enabled = m_ButtonPageP.isEnabled = ( resultParam.page < resultParam.pageNumMax );
		m_ButtonPageM.collider.enabled = m_ButtonPageM.isEnabled = ( resultParam.page > 1 );

		iTween.MoveTo(
			m_ButtonReturn.gameObject,
			iTween.Hash(
				"x", 0f,
				"islocal", true,
				"time", 0.5f
			)
		);

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	public void Close()
	{
		DestroyListItem();
	}

	void OnDestroy()
	{
		Close();
	}

	private void CreateListItem()
	{
		foreach( MuseumStoryViewerEventListModel.Item item in resultParam.locationListData ) {
			GenerateMenuItem( item );
		}

		if( this.itemList.Count <= 0 ) {
			this.m_LabelNotFound.SetActive( true );
		}
	}

	private void GenerateMenuItem( MuseumStoryViewerEventListModel.Item item_param )
	{
		GameObject temp_obj = Instantiate( Resources.Load( "UI/Prefabs/Museum/UI_MuseumStoryViewerEventListItem" ) ) as GameObject;
		temp_obj.transform.parent = this.m_PanelMenuList.transform;
		temp_obj.transform.localPosition = Vector3.up * menu_pos_y + ( Vector3.down * menu_offset_y * this.itemList.Count );
		temp_obj.transform.localScale = Vector3.one;
		UI_MuseumStoryViewerEventListItem temp_menu_item = temp_obj.GetComponent<UI_MuseumStoryViewerEventListItem>();
		// Tap callback: it locks all item buttons, removes this list if it is still current,
		// records the page, then opens the talk list with this list's category and the item's
		// locationId and hard values.
		temp_menu_item.Open( item_param, resultParam.category, () =>
		{
			foreach( GameObject obj in this.itemList ) {
				UIButton button = obj.GetComponentInChildren<UIButton>();
				if( button ) {
					button.collider.enabled = false;
				}
			}
			if( museum != null && museum.CurrentMenu == this.gameObject ) {
				museum.CurrentMenu = null;
				GameObject.Destroy( this.gameObject );
			}

			// Records this list's page number, not the index of the tapped item.
			museum.museumStoryViewerEventListOffset = sendParam.page;	//セレクトした番号を保存しておく

			GameObject temp_list_obj = Instantiate( Resources.Load( "UI/Prefabs/Museum/UI_MuseumStoryViewerTalkList" ) ) as GameObject;
			UI_MuseumStoryViewerTalkList temp_list = temp_list_obj.GetComponent<UI_MuseumStoryViewerTalkList>();
			
			MuseumStoryViewerTalkListModel.SendParam temp_param = new MuseumStoryViewerTalkListModel.SendParam();
			temp_param.category = resultParam.category;
			temp_param.locationId = item_param.locationId;
			temp_param.hard = item_param.hard;

			temp_list.Open( museum, temp_param );
		} );

		// Each item starts 800 units to the right and slides to x = 0, with a stagger of 0.125 s
		// per index; the fourth item (index 3) therefore starts after 0.375 s.
		temp_obj.transform.localPosition += Vector3.right * 800;
		iTween.MoveTo(
			temp_obj.gameObject,
			iTween.Hash(
				"x", 0.0f,
				"islocal", true,
				"delay", this.itemList.Count * 0.125f,
				"time", 0.5f
			)
		);

		this.itemList.Add( temp_obj );
	}

	private void DestroyListItem()
	{
		foreach( GameObject obj in this.itemList ) {
			iTween.Stop( obj );
			GameObject.Destroy( obj );
		}
		this.itemList.Clear();
	}

	public void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name ) {
			// Return rebuilds the category list. That list's Open reuses the category data cached
			// on the museum when the first load succeeded.
			case "Button Return":
				{
					if( museum != null && museum.CurrentMenu == this.gameObject ) {
						museum.CurrentMenu = null;
						GameObject.Destroy( this.gameObject );
					}
					GameObject temp_list_obj = Instantiate( Resources.Load( "UI/Prefabs/Museum/UI_MuseumStoryViewerCategoryList" ) ) as GameObject;
					UI_MuseumStoryViewerCategoryList temp_list = temp_list_obj.GetComponent<UI_MuseumStoryViewerCategoryList>();
					
					temp_list.Open( museum );
				}
				break;

			case "Button Page +":
				// The bounds come from the last reply's pageNumMax. The page is changed on the
				// shared sendParam and then reloaded through ReOpen.
				if( sendParam.page < resultParam.pageNumMax) {
					sendParam.page = sendParam.page + 1;
					ReOpen( sendParam );
				}
				break;
			case "Button Page -":
				if( sendParam.page > 1 ) {
					sendParam.page = sendParam.page - 1;
					ReOpen( sendParam );
				}
				break;
		}
	}
}
